/*
 * Holds the inner text of a help element as its Value.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class Help
    {
        [XmlText]
        public string Value { get; set; }
    }
}
