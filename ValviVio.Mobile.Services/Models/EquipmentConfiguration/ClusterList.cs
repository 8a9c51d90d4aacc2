/*
 * Maps a clusterList XML element to seven category containers for XmlSerializer, one per child
 * element name. Each container carries id, version and flag clusters from its shared base. All but
 * the allocation one also carry an address and a size cluster. A child element that is absent
 * leaves its property null.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    [XmlRoot(ElementName = "clusterList")]
    public class ClusterList
    {
        [XmlElement(ElementName = "allocation")]
        public AllocationCategoryContainer Allocation { get; set; }

        [XmlElement(ElementName = "identification")]
        public IdentificationCategoryContainer Identification { get; set; }

        [XmlElement(ElementName = "diagnostic")]
        public DiagnosticCategoryContainer Diagnostic { get; set; }

        [XmlElement(ElementName = "manufacturing")]
        public ManufacturingCategoryContainer Manufacturing { get; set; }

        [XmlElement(ElementName = "configuration")]
        public ConfigurationCategoryContainer Configuration { get; set; }

        [XmlElement(ElementName = "private")]
        public PrivateCategoryContainer Private { get; set; }

        [XmlElement(ElementName = "request")]
        public RequestCategoryContainer Request { get; set; }
    }
}
