/*
 * One text element: its language attribute, its inner text as Value, and an optional help child.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class Text
    {
        [XmlAttribute(AttributeName = "language")]
        public string Language { get; set; }

        [XmlText]
        public string Value { get; set; }

        [XmlElement(ElementName = "help")]
        public Help Help { get; set; }
    }
}
