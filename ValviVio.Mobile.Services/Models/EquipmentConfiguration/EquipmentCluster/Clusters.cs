/*
 * Root of the cluster groups. XmlSerializer maps each named child element (diagnostic,
 * manufacturing, configuration, identification, commissioning, request, private) to its typed
 * container. A group whose element is absent leaves that property null.
 */
using NS.Common.Xamarin.Forms.Model;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
	public class Clusters : ModelBase
	{
		#region Public Properties

		[XmlElement("diagnostic")]
		public DiagnosticClusterContainer Diagnostic { get; set; }

		[XmlElement("manufacturing")]
		public ManufacturingClusterContainer Manufacturing { get; set; }

		[XmlElement("configuration")]
		public ConfigurationClusterContainer Configuration { get; set; }

		[XmlElement("identification")]
		public IdentificationClusterContainer Identification { get; set; }

		[XmlElement("commissioning")]
		public CommissioningClusterContainer Commissioning { get; set; }

		[XmlElement("request")]
		public RequestClusterContainer Request { get; set; }

		[XmlElement("private")]
		public PrivateClusterContainer Private { get; set; }

		#endregion
	}
}
