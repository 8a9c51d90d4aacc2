/*
 * Maps one cluster group of the equipment configuration XML onto objects for XmlSerializer. Each
 * container reads its type attribute into Name through the shared base. Each subclass collects its
 * repeated child elements directly into a list, with no wrapping element. Most containers read
 * elements named parameter as ClusterParameter items; the identification container reads
 * identificationParameter elements instead.
 */
using NS.Common.Xamarin.Forms.Model;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
	/// <summary>
	/// Base for the containers below, so they all share the Name mapping.
	/// </summary>
	public abstract class ClusterContainer : ModelBase 
	{
		#region Protected Constructors

		/// <summary>
		/// Protected, so the abstract base is only built through a subclass; XmlSerializer uses the
		/// subclasses' implicit public parameterless constructors.
		/// </summary>
		protected ClusterContainer()
		{
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Filled from the element's type attribute, not from anything called Name.
		/// </summary>
		[XmlAttribute(AttributeName = "type")]
		public string Name { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Commissioning Clusters
	/// </summary>
	public class CommissioningClusterContainer : ClusterContainer
	{
		#region Public Properties

		/// <summary>
		/// Each parameter child becomes one list item in document order; the elements sit directly
		/// under the container element.
		/// </summary>
		[XmlElement("parameter")]
		public List<ClusterParameter> CommissioningClusterParameters { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Configuration Clusters
	/// </summary>
	public class ConfigurationClusterContainer : ClusterContainer
	{
		#region Public Properties

		[XmlElement("parameter")]
		public List<ClusterParameter> ConfigurationClusterParameters { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Diagnostic Clusters
	/// </summary>
	public class DiagnosticClusterContainer : ClusterContainer
	{
		#region Public Properties

		[XmlElement("parameter")]
		public List<ClusterParameter> ConfigurationClusterParameters { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Identification Clusters
	/// </summary>
	public class IdentificationClusterContainer : ClusterContainer
	{
		#region Public Properties

		/// <summary>
		/// Unlike the other containers, reads identificationParameter elements into the base
		/// parameter type rather than ClusterParameter.
		/// </summary>
		[XmlElement("identificationParameter")]
		public List<IdentificationClusterParameter> IdentificationClusterParameters { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Manufactured Clusters
	/// </summary>
	public class ManufacturingClusterContainer : ClusterContainer
	{
		#region Public Properties

		[XmlElement("parameter")]
		public List<ClusterParameter> ManufacturerClusterParameters { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Private Clusters
	/// </summary>
	public class PrivateClusterContainer : ClusterContainer
	{
		#region Public Properties

		[XmlElement("parameter")]
		public List<ClusterParameter> PrivateClusterParameters { get; set; }

		#endregion
	}

	/// <summary>
	/// Представляет контейнер Request Clusters
	/// </summary>
	public class RequestClusterContainer : ClusterContainer
	{
		#region Public Properties

		[XmlElement("parameter")]
		public List<ClusterParameter> RequestClusterParameters { get; set; }

		#endregion
	}
}
