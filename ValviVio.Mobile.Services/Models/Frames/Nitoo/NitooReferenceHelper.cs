/*
 * Maps Nitoo device type codes, written as uppercase four-digit hex strings, to reference text.
 */
using System.Collections.Generic;

namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    public static class NitooReferenceHelper
    {
        /// <summary>
        /// A key is either one four-digit code or two such codes joined, and several keys share the
        /// same text.
        /// </summary>
        private static readonly Dictionary<string, string> _dictionary = new Dictionary<string, string>() 
        {
            {"0014", "088291-048831"},
            {"0015", "048814"},
            {"0035", "048835"},

            {"0021", "048805"},

            {"0031", "048806"},


            {"0011", "048817"},
            {"0012", "048820 - 048829 – 048830 – 048824 – 048825 – 048826 – Device 9"},
            {"0092", "048820 - 048829 – 048830 – 048824 – 048825 – 048826 – Device 9"},

            {"0022", "048821"},
            {"00A2", "048821"},

            {"0032", "048822"},
            {"00B2", "048822"},
             {"0082", "048828"},


             {"0009", "Refs HF (Sarlam 514703)"},
            {"00110001", "048804 – 048807 – 048808"},
            {"00210001", "048805"},
            {"00310001", "048806 – 048809"},
            {"00110003", "048817"},
           {"0201", "Applique dynamique"},
           {"0111", "Automation sensor 2"},
        };

        public static string GetReference(ushort type1, ushort? type2)
        {
            var referenceString = string.Empty;
            // type1 0x0011 with type2 0x0001 looks up "00110001", and type1 0x0014 with no type2
            // looks up "0014". A miss returns null.
            var type1String = type1.ToString("X4");
            var type2String = type2.HasValue? type2.Value.ToString("X4"): null;
            _dictionary.TryGetValue(type1String + type2String, out referenceString);
            return referenceString;
        }

        public static string GetReference(string type1)
        {
            // On a miss TryGetValue overwrites this with null, so the fallback to type1 comes from
            // the return line, which also covers an empty mapping.
            var referenceString = type1;
            _dictionary.TryGetValue(type1, out referenceString);
            return !string.IsNullOrEmpty(referenceString) ?  referenceString  : type1;
        }
    }
}
