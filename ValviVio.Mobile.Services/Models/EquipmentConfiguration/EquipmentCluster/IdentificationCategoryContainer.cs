/*
 * Identification category: id, version, flag, address and size. The property names differ from the
 * other containers, but the XML element names are the same.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
    public class IdentificationCategoryContainer : CategoryClusterContainer
    {
        [XmlElement("address")]
        public AddressCluster Address { get; set; }

        [XmlElement("size")]
        public SizeCluster Size { get; set; }
    }
}
