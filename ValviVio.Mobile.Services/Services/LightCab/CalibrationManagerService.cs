/*
 * Chooses which calibration implementation to use for the device found over BLE, either the Nitoo
 * or the CP service, and exposes it through CalibrationService. ScanDevice runs a BLE scan, reads
 * the application key from the scan payload and, for Nitoo devices, fetches and stores the product
 * reference. It then selects the service through ForceService and asks it to set its product
 * configuration, so CalibrationService is only usable after a scan or a ForceService call. Dispose
 * clears the selection.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Services.Ble;

namespace ValviVio.Mobile.Services.Services.LightCab
{
    public class CalibrationManagerService : ICalibrationManagerService
    {
        private readonly IBleMessagingService _bleMessagingService;
        private readonly NitooCalibrationService _nitooCalibrationService;
        private readonly CPCalibrationService _cPCalibrationService;

        public CalibrationManagerService(IBleMessagingService bleMessagingService,
            NitooCalibrationService nitooCalibrationService,
            CPCalibrationService cPCalibrationService)
        {
            _bleMessagingService = bleMessagingService;
            _nitooCalibrationService = nitooCalibrationService;
            _cPCalibrationService = cPCalibrationService;
        }

        public AbstractCalibrationService CalibrationService { get; set; }
        public bool IsAuto { get; set; }

        /// <summary>
        /// Asks the gateway for its luminosity and reads the payload as an unsigned short. Any
        /// failure, such as a timeout or a payload of another type making the cast throw, returns
        /// 0, so callers cannot tell a failed read from a real reading of 0.
        /// </summary>
        public async Task<ushort> ReadLuxGateway()
        {
            try
            {
                var response = await _bleMessagingService.RequestLuminosityLevel();
                var frame = (LuminosityPayload)response.Payload;
                // The boolean result of TryReadUshort is not checked; whatever the out value holds
                // is returned.
                frame.TryReadUshort(out ushort luminosity);
                return luminosity;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The order matters: the reference is stored on the Nitoo service before ForceService
        /// selects it, and SetProductConfiguration runs on whichever service ends up selected.
        /// </summary>
        public async Task ScanDevice()
        {
            try
            {
                var scanResponse = await _bleMessagingService.Scan();
                var scanPayload = (ScanMediaPayload)scanResponse.Payload;
                ApplicationKey deviceType = scanPayload.Application;
                var reference = string.Empty;
                switch (deviceType)
                {
                    case ApplicationKey.IrNitoo:
                        // For Nitoo devices the reference is requested with argument 1, and only
                        // the first item of the returned tuple is kept.
                        reference = (await _bleMessagingService.RequestNitooReference(1)).Item1;
                        _nitooCalibrationService.Reference = reference;
                        break;
                    case ApplicationKey.IrCP:
                        _nitooCalibrationService.Reference = reference;
                        break;
                }
                ForceService(deviceType);
                await CalibrationService.SetProductConfiguration();
            }
            catch (Exception e)
            {
                // The original exception is not kept as an inner exception; its text is appended
                // to the message instead.
                throw new InvalidOperationException("No matching Device found." + e);
            }

        }

        /// <summary>
        /// Any key other than IrNitoo or IrCP leaves CalibrationService unchanged, whether that is
        /// a previously chosen service or null. When ScanDevice then calls SetProductConfiguration
        /// on a null service, the exception is caught and rethrown as the "No matching Device
        /// found." error.
        /// </summary>
        public void ForceService(ApplicationKey key)
        {
            switch (key)
            {
                case ApplicationKey.IrNitoo:
                    CalibrationService = _nitooCalibrationService;
                    break;
                case ApplicationKey.IrCP:
                    CalibrationService = _cPCalibrationService;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only drops the reference to the selected service. The injected Nitoo and CP services
        /// keep their state, so the next scan reuses them.
        /// </summary>
        public void Dispose()
        {
            CalibrationService = null;
        }

    }
}
