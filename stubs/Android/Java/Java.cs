// Stand-in for the Java.* bindings of Mono.Android: Java objects, strings, files and the reflection
// the head calls. Java reflection finds the binding's method by its Java name (createBond → CreateBond).
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Java.Lang
{
    public class Object
    {
        public Class Class => new Class(GetType());
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public sealed class Class : Object
    {
        private readonly Type _type;

        internal Class(Type type) { _type = type; }

        public string Name => _type.FullName;

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var method = _type.GetMethods().FirstOrDefault(m => m.GetParameters().Length == parameterTypes.Length
                && m.Name == char.ToUpperInvariant(name[0]) + name.Substring(1));
            return method != null ? new Reflect.Method(method) : throw new Exception("NoSuchMethodException: " + name);
        }
    }

    public sealed class String : Object
    {
        private readonly string _value;

        public String(string value) { _value = value; }

        // Java charset names ("UTF8", "UTF-8", "ISO-8859-1") matched to .NET's, ignoring '-' and '_'.
        public byte[] GetBytes(string charsetName)
        {
            string Norm(string n) => n.Replace("-", "").Replace("_", "").ToUpperInvariant();
            var info = Encoding.GetEncodings().FirstOrDefault(e => Norm(e.Name) == Norm(charsetName))
                ?? throw new Exception("UnsupportedEncodingException: " + charsetName);
            return info.GetEncoding().GetBytes(_value);
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Object
    {
        private readonly MethodInfo _method;

        internal Method(MethodInfo method) { _method = method; }

        public Object Invoke(Object obj, params Object[] args)
        {
            try
            {
                return _method.Invoke(obj, args) as Object;
            }
            catch (TargetInvocationException e)
            {
                throw new Exception("InvocationTargetException: " + e.InnerException?.Message);
            }
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string path) { _path = path; }

        // Java joins child to parent ("a", "/" is "a").
        public File(string parent, string child) { _path = parent + "/" + child; }

        public string AbsolutePath => System.IO.Path.TrimEndingDirectorySeparator(System.IO.Path.GetFullPath(_path));
    }
}

namespace Java.Net
{
    // Only imported by the head; the namespace has to exist.
    internal static class Namespace { }
}
