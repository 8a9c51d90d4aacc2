/*
 * Private category: the shared id, version and flag, plus an address cluster and a size cluster
 * read from elements of those names.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
    public class PrivateCategoryContainer : CategoryClusterContainer
    {
        [XmlElement("address")]
        public AddressCluster AddressCluster { get; set; }

        [XmlElement("size")]
        public SizeCluster SizeCluster { get; set; }
    }
}
