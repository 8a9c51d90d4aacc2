/*
 * Declares platform-dependent operations: app version, download path, asset directory, closing the
 * app, locking and unlocking the screen, and asynchronous pairing with a BLE device.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models.Ble;

namespace ValviVio.Mobile.Core.Services
{
    public interface IPlatformSpecificService
    {
        string Version { get; }
        string DownloadFilesPath { get; }
        string PlatformSpecificHello();
        void CloseApplication();
        string AssetDirectory();
        void LockScreenActive();
        void UnlockScreenActive();
        Task PairDevice(BleDevice result);
    }
}
