/*
 * Root of an nfc XML document describing tag memory: product references with name and firmware
 * version, the cluster list of category containers, and a clusters element.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using NS.Common.Xamarin.Forms.Model;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    [XmlRoot("nfc")]
    public class Eeprom : ModelBase
    {

        [XmlArray("referenceList")]
        [XmlArrayItem("reference")]
        public List<ProductReference> ProductReferences { get; set; }

        [XmlElement("clusterList")]
        public ClusterList ClusterList { get; set; }

        [XmlElement("clusters")]
        public Clusters Clusters { get; set; }
    }
}
