/*
 * XML-mapped Nitoo parameter adding an index and read and write codes, all kept as text.
 */
using NS.Common.Xamarin.Forms.Model;
using System;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo
{
    public class NitooParameter : ProductParameter
    {
        [XmlAttribute(AttributeName = "index")]
        public string Index { get; set; }

        [XmlAttribute(AttributeName = "readCode")]
        public string ReadCode { get; set; }

        [XmlAttribute(AttributeName = "writeCode")]
        public string WriteCode { get; set; }

        /// <summary>
        /// Uses an ordinal string comparison, so only the exact text "308" or "307" gives true;
        /// "0308" or " 308" give false.
        /// </summary>
        public override bool IsFireAndForget
        {
            get
            {
                return this.Index == "308" || this.Index == "307";
            }
        }
    }
}
