using NS.Common.Xamarin.Forms.Model;
using System;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{   
    /// <summary>
    /// An Adress cluster is defining a start block address and a offset for nfc write a read operations
    /// For example AdressCluster<value='CurrentStartAddress' startBlocAddress='31' startByteAddress='15'/> value can be defined by feeding variables CurrentStartAddress, startBlocAddress and starByteAddress are variables used in xsd containing values related to allocation cluster
    /// </summary>
    [XmlRoot(ElementName = "address")]
    public class AddressCluster : ClusterCategory
    {
        
    }

    /// <summary>
    /// Flag entry of a category.
    /// </summary>
    [XmlRoot(ElementName = "flag")]
    public class FlagCluster : ClusterCategory
    {
    }

    /// <summary>
    /// Defines the id of the cluster among cluster list ex IdCluster valu="2"
    /// </summary>
    [XmlRoot(ElementName = "id")]
    public class IdCluster : ClusterCategory
    {
    }

    /// <summary>
    /// Number of clusters set in the categories definition within xsd
    /// </summary>
    [XmlRoot(ElementName = "nbCluster")]
    public class NbCluster : ClusterCategory
    {
    }

    /// <summary>
    /// Size cluster is a variable representing the length of the cluster within the cluster list starting from StartingAddress. <size value="Size"/>
    /// </summary>
    [XmlRoot(ElementName = "size")]
    public class SizeCluster : ClusterCategory
    {
    }

    /// <summary>
    /// Version within the category
    /// </summary>
    [XmlRoot(ElementName = "version")]
    public class VersionCluster : ClusterCategory
    {
    }

    /// <summary>
    /// Every category entry carries its value attribute as text, which may name a variable rather
    /// than hold a number.
    /// </summary>
    public abstract class ClusterCategory : Cluster
    {
        /// <summary>
        /// Read as a string, so numeric parsing is left to the consumer.
        /// </summary>
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
