/*
 * Declares a single call that opens the BLE settings.
 */
namespace ValviVio.Mobile.Core.Services
{
	public interface ISettingsService
	{
		void OpenBleSettings();
	}
}
