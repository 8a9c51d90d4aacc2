using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
    /// <summary>
    /// Contains identificators for each established cluster
    /// </summary>
    public class AllocationCategoryContainer : CategoryClusterContainer
    {
        /// <summary>
        /// Allocation is the only category that also states how many clusters exist.
        /// </summary>
        [XmlElement("nbCluster")]
        public NbCluster NbCluster { get; set; }
    }
}
