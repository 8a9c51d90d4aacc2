/*
 * Compares a gateway version string, returning a result type nested in CheckGatewayVersionService.
 */
namespace ValviVio.Mobile.Core.Services
{
	public interface ICheckGatewayVersionService
	{
		CheckGatewayVersionService.FirmwareComparaisonResult CompareFirmware(string gatewayVersion);
	}
}
