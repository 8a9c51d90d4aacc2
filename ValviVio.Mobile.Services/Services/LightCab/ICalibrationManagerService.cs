/*
 * Declares a manager holding the active AbstractCalibrationService and an auto flag, with device
 * scanning, a gateway lux read returning UInt16, and ForceService taking an ApplicationKey.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services.Ble.Bootloader;
using ValviVio.Mobile.Services.Services.Ble;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.LightCab
{
    public interface ICalibrationManagerService {
        AbstractCalibrationService CalibrationService { get; set; }

        bool IsAuto { get; set; }

        Task ScanDevice();

        Task<UInt16> ReadLuxGateway();

        void ForceService(ApplicationKey irCP);

        /// <summary>
        /// Dispose is declared directly rather than through IDisposable, so a using statement
        /// cannot take this interface type.
        /// </summary>
        void Dispose();
    }
}
