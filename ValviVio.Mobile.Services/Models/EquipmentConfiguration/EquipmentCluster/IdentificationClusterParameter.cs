/*
 * Declares no members beyond what it inherits from Cluster.
 */
namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster
{
	public class IdentificationClusterParameter : Cluster
	{
	}
}
