/*
 * Parses the ASCII text of an identification block of NFC memory into key and value entries once,
 * in the constructor, and serves them through read-only properties. The text is split on the
 * separator character, and each kept part starts with its key, so a part such as "SW0105" yields
 * key SW and value 0105. Keys that never appear read as an empty string. While parsing, the ID
 * entry also records where its value sits in the decoded text and how long it is.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValviVio.Mobile.Services.Helpers;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class IdentificationCluster : ClusterBase
    {
        public const string ProductNumberKey = "PN";
        public const string MacAdressKey = "MAC";
        public const string ProductIdKey = "ID";
        public const string SoftwareVersionKey = "SW";
        public const string EtatTechniqueKey = "ET";
        public const string DateConceptionKey = "DC";

        private readonly Dictionary<string, string> _content;

        public IdentificationCluster(byte[] rawContent, ushort startingBlock) : base(rawContent, startingBlock)
        {
            // The ProductId position properties are filled as a side effect of this call, so they
            // hold their values as soon as the object exists.
            _content = ReadContent(rawContent);
        }

        internal string SoftwareVersion => ReadKey(SoftwareVersionKey);

        internal string MacAdress => ReadKey(MacAdressKey);

        internal string Reference => ReadKey(ProductNumberKey);

        internal string ProductId => ReadKey(ProductIdKey);

        internal string EtatTechnique => ReadKey(EtatTechniqueKey);

        internal string DateConception => ReadKey(DateConceptionKey);

        /// <summary>
        /// Index in the decoded text just past the first "ID" found; stays 0 when no ID entry is
        /// parsed.
        /// </summary>
        internal int ProductIdStartIndex { get; set; }

        /// <summary>
        /// Character count of the ID value, for example 6 for "ID123456"; stays 0 without an ID
        /// entry.
        /// </summary>
        internal int ProductIdLength { get; set; }

        /// <summary>
        /// Byte 7 is the separator. The part before the first separator is skipped, and parts of
        /// two characters or fewer are dropped.
        /// </summary>
        private Dictionary<string, string> ReadContent(byte[] rawcontent)
        {
            var localdictionary = new Dictionary<string, string>();
            // Fewer than eight raw bytes make this call throw before any parsing.
            var separator = Encoding.ASCII.GetChars(rawcontent, 7,1)[0];
            
            var content = AsciiConverterHelper.ASCII8ToString(rawcontent);
            
            System.Console.WriteLine("Identification: " + content);

            
            var splitted = content.Split(separator);

            for (var i = 1; i < splitted.Length; i++)
            {
                if (splitted[i].Length > 2)
                {
                    var key = splitted[i].Substring(0, 2);
                    var value = splitted[i].Substring(2);
                    // Only the MAC key is three letters long; all others are two.
                    if (key == "MA")
                    {
                         key = splitted[i].Substring(0, 3);
                         value = splitted[i].Substring(3);
                    }
                    // Start and length are set only by the ID entry.
                    if (key == ProductIdKey)
                    {
                        ProductIdStartIndex = ComputeIdStartIndex(key, content);
                        ProductIdLength = ComputeIdLength(key, value);
                    }
                    // A repeated key throws here.
                    localdictionary.Add(key, value);
                }
            }

            return localdictionary;
        }

        private int ComputeIdStartIndex(string key, string content)
        {
            if (key == ProductIdKey)
            {
                // If "ID" first occurs at index 8 of the text, the value starts at 10.
                return content.IndexOf(key, StringComparison.Ordinal) + key.Length;
            }

            return 0;
        }

        private int ComputeIdLength(string key, string value)
        {
            if (key == ProductIdKey)
            {
                return value.Length;
            }

            return 0;
        }

        /// <summary>
        /// Looks up the dictionary built at construction; later writes to the raw bytes are not
        /// reflected here.
        /// </summary>
        private string ReadKey(string key)
        {
            if (!_content.ContainsKey(key))
            {
                return string.Empty;
            }

            return _content[key];
        }
    }
}
