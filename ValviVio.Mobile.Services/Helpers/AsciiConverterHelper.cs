/*
 * Converts between strings and bytes with code page 437, one byte per character.
 */
using System.Text;

namespace ValviVio.Mobile.Services.Helpers
{
    public static class AsciiConverterHelper
    {
        /// <summary>
        /// Registering the code-pages provider is what lets GetEncoding("437") resolve on .NET
        /// Core-based runtimes.
        /// </summary>
        static AsciiConverterHelper() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        public static string ASCII8ToString(byte[] aSCIIData)
        {
            Encoding encoder = Encoding.GetEncoding("437");

            return encoder.GetString(aSCIIData);
        }

        public static byte[] StringToASCII8(string str)
        {
            Encoding encoder = Encoding.GetEncoding("437");

            return encoder.GetBytes(str);
        }
    }
}
