/*
 * Base for every category container, giving each one its id, version and flag cluster, read from
 * child elements with those names.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
    public abstract class CategoryClusterContainer
    {

        [XmlElement("id")]
        public IdCluster Id { get; set; }

        [XmlElement("version")]
        public VersionCluster Version { get; set; }

        [XmlElement("flag")]
        public FlagCluster Flag { get; set; }
    }
}
