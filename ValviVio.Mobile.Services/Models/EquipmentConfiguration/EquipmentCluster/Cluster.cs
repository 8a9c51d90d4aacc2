/*
 * Base for clusters read from XML. It adds the sector, start block address, start byte address,
 * length and bit index attributes to the product parameter fields, all kept as unparsed strings.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
    public abstract class Cluster : ProductParameter
    {
        [XmlAttribute(AttributeName = "sector")]
        public string Sector { get; set; }

        [XmlAttribute(AttributeName = "startBlocAddress")]
        public string StartBlocAddress { get; set; }

        [XmlAttribute(AttributeName = "startByteAddress")]
        public string StartByteAddress { get; set; }

        [XmlAttribute(AttributeName = "length")]
        public string Length { get; set; }

        [XmlAttribute(AttributeName = "bitIndex")]
        public string BitIndex { get; set; }

        /// <summary>
        /// Clusters answer false here, and none of the category subclasses override it.
        /// </summary>
        public override bool IsFireAndForget => false;
    }
}
