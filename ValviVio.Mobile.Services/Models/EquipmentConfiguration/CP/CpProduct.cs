/*
 * XML-serializable product rooted at element "view" that adds a "configuration" element to
 * Product.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP
{
    [XmlRoot("view")]
    public class CPProduct : Product
    {
        [XmlElement("configuration")]
        public CPConfigurationContainer Configuration { get; set; }
    }
}
