// Stand-in for Mono.Android's Android.App, Android.Content(.PM), Android.Net, Android.Provider and
// Android.Support.V4.Content: the activity, intents, contexts and files the head uses. Intents that
// start another app (settings, share sheet, file picker) are shown on the screen, not carried out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public static class Application
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Activity() { Application.Context = this; }

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        // The user allows what is asked; the grant stays with the app's data, as with an install.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            File.AppendAllLines(GrantedFile, permissions);
            Screen.Asked(permissions);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Screen.StartForResult(this, intent, requestCode);

        public void Finish() => IsFinishing = true;

        public void FinishAffinity() => Finish();
    }

    // What the system does to launch an activity.
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            Screen.Clear();
            activity.OnCreate(icicle);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
        public string DataHost { get; set; }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, NewTask = 0x10000000 }

    public class Context : Java.Lang.Object
    {
        public const string PowerService = "power";
        private PowerManager _powerManager;

        public string PackageName => GetType().Assembly.GetName().Name;
        public PackageManager PackageManager { get; } = new PackageManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.Lang.Object GetSystemService(string name) => name == PowerService ? _powerManager ??= new PowerManager() : null;

        // The app's private data folder.
        internal string DataFolder => Directory.CreateDirectory(Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), PackageName)).FullName;
        internal string GrantedFile => Path.Combine(DataFolder, "permissions");

        public Permission CheckSelfPermission(string permission) =>
            File.Exists(GrantedFile) && File.ReadAllLines(GrantedFile).Contains(permission) ? Permission.Granted : Permission.Denied;

        public void StartActivity(Intent intent) => Screen.Start(intent);

        // Delivered to the receivers the app's manifest declares: its enabled [BroadcastReceiver]
        // classes whose [IntentFilter] names the action.
        public void SendBroadcast(Intent intent)
        {
            foreach (var type in GetType().Assembly.GetTypes().Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Enabled == true
                && t.GetCustomAttributes<App.IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent);
        }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        private readonly List<string> _categories = new List<string>();
        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }

        public Intent AddCategory(string category) { _categories.Add(category); return this; }

        public Intent SetType(string type) { Type = type; return this; }

        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, IParcelable value) { _extras[name] = value; return this; }

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser).PutExtra(ExtraIntent, target);
            chooser._extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString() => string.Join(" ", new[] { Action, Type, Data?.ToString() }.Concat(_categories)
            .Concat(_extras.Select(e => $"{e.Key}=({e.Value})")).Where(s => s != null));
    }

    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }

    public enum PackageInfoFlags { }

    public class PackageManager
    {
        // The package's version is its assembly's.
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            VersionName = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == packageName).GetName().Version.ToString(3)
        };
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;

        internal Uri(string text, string path) { _text = text; Path = path; }

        public string Path { get; }
        public string LastPathSegment => System.IO.Path.GetFileName(Path);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath, file.AbsolutePath);

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            new Android.Net.Uri($"content://{authority}{file.AbsolutePath}", file.AbsolutePath);
    }
}
