/*
 * Base class for device-specific light calibration services. It holds the calibration state that
 * callers read and write: the application key, reference, on and off light measures, last
 * luminosity level, automatic mode and daylight setpoint. Each subclass supplies the
 * device-specific steps (settings, setpoint read, launch, product configuration, result). The BLE
 * on/off test commands and the product designation lookup are shared and implemented here.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;

namespace ValviVio.Mobile.Services.Services.LightCab
{
    public abstract class AbstractCalibrationService : ICalibrationService
    {
        private readonly IResourceService _resourceService;

        /// <summary>
        /// Subclasses reach the BLE channel and the equipment configuration through the protected
        /// properties this constructor fills.
        /// </summary>
        protected AbstractCalibrationService(IBleMessagingService bleMessagingService, IResourceService resourceService, IEquipmentConfigurationService equipmentConfigurationService)
        {
            EquipmentConfigurationService = equipmentConfigurationService;
            _resourceService = resourceService;
            BleMessagingService = bleMessagingService;
            // The luminosity level starts at 1, not 0, until a caller records a measured level.
            LastLuminosityLevel = 1;
        }

        public ApplicationKey CurrentApplicationKey { get; set; }
        public bool IsLuminosityLevelValid { get; set; }
        public string Reference { get; set; }
        public int LastLuminosityLevel { get; set; }
        public int LightOnMeasure { get; set; }
        public int LightOffMeasure { get; set; }
        public AutomaticCalibrationMode AutomaticCalibrationMode { get; set; }
        public ushort Daylightsetpoint { get; set; }

        public abstract CalibrationResult GetResult();
        public abstract Task SendLightOffSettings();
        public abstract Task<int> SendLightOnSettings();
        public abstract Task<ushort> ReadDaylightSetPoint();
        public abstract Task<bool> TryLaunchCalibration(AutomaticCalibrationMode automaticCalibrationMode);
        public abstract Task SetProductConfiguration();

        protected IBleMessagingService BleMessagingService { get; }
        protected IEquipmentConfigurationService EquipmentConfigurationService { get; }

        /// <summary>
        /// Passes the product designation straight through from the equipment configuration
        /// service.
        /// </summary>
        public async Task<string> GetDesignationProduct()
        {
            return await EquipmentConfigurationService.GetProductDesignation();
        }

        /// <summary>
        /// Any exception from the BLE call is written to the console and swallowed, so the returned
        /// task completes normally even when the device never received the command.
        /// </summary>
        public async Task SendOffToDevice()
        {
            try
            {
                await BleMessagingService.SetOffTest();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Mirrors SendOffToDevice: a failed BLE call is logged and swallowed, never rethrown.
        /// </summary>
        public async Task SendOnToDevice()
        {
            try
            {
                await BleMessagingService.SetOnTest();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

    }
}
