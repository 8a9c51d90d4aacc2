/*
 * XML-mapped CP parameter that adds to ProductParameter its table, byte offset, bit offset, bit
 * width and channel, and maps the irwritecode attribute to WriteCode. All of these stay text and
 * are copied unchanged onto display parameters.
 */
using NS.Common.Xamarin.Forms.Model;
using System.Xml.Serialization;


namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP
{
    public class CPParameter : ProductParameter
    {
        [XmlAttribute(AttributeName = "table")]
        public string @Table { get; set; }

        [XmlAttribute(AttributeName = "byteOffset")]
        public string @ByteOffset { get; set; }

        [XmlAttribute(AttributeName = "bitOffset")]
        public string @BitOffset { get; set; }

        [XmlAttribute(AttributeName = "irwritecode")]
        public string WriteCode { get; set; }

        [XmlAttribute(AttributeName = "bitwidth")]
        public string @BitWidth { get; set; }

        [XmlAttribute(AttributeName = "channel")]
        public string @Channel { get; set; }

        /// <summary>
        /// Returns false for every CP parameter, whereas the Nitoo variant decides from its Index.
        /// </summary>
        public override bool IsFireAndForget
        {
            get
            {
                return false;
            }
        }
    }
}
