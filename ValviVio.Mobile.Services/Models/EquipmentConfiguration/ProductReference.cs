/*
 * One reference element of the referenceList, giving a product name and firmware version as
 * strings.
 */
using NS.Common.Xamarin.Forms.Model;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class ProductReference
    {
        public ProductReference()
        {
        }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "firmwareVersion")]
        public string FirmwareVersion { get; set; }
    }
}
