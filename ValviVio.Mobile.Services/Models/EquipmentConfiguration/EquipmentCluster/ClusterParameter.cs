/*
 * Extends the identification parameter with text read from the element's description attribute.
 */
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
	public class ClusterParameter : IdentificationClusterParameter
	{
		#region Public Properties
		[XmlAttribute(AttributeName = "description")]
		public string Description { get; set; }
		#endregion
	}
}
