/*
 * Calibrates a Nitoo daylight sensor over BLE by comparing the lux measured at the gateway with
 * what the device reports. LaunchCalibrationAsync reads the gateway level, stores it as the
 * light-on or light-off measure, and writes it to the device's daylight-level parameter.
 * SendLightOnSettings and SendLightOffSettings write a stored measure and read it back, and the
 * light-on pass also reads the setpoint. GetResult then grades that setpoint against the gap
 * between the on and off measures. SetProductConfiguration loads the scaling factors from the
 * equipment configuration that these conversions use.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;

namespace ValviVio.Mobile.Services.Services.LightCab
{
    public class NitooCalibrationService : AbstractCalibrationService
    {
        /// <summary>
        /// The daylight-level parameter index; the setpoint parameter sits two below it, at 25.
        /// </summary>
        private const short DaylightlevelIndex = 27;
        /// <summary>
        /// Stays 0 until SetProductConfiguration parses it, so setpoint reads scale to 0 before
        /// that call.
        /// </summary>
        private decimal _daylightSetpointFactor;
        /// <summary>
        /// Raw device values are multiplied by this factor to get lux, and lux is divided by it
        /// before writing; 5 is kept until SetProductConfiguration replaces it.
        /// </summary>
        private decimal _daylightLevelFactorForDevice = 5;
        private decimal _daylightLevelFactorForGateway = 1;
        /// <summary>
        /// Holds only the index until SetProductConfiguration swaps in the configured parameter
        /// with the same index.
        /// </summary>
        private NitooParameter _setPointParam = new NitooParameter
        {
            Index = $"{DaylightlevelIndex - 2}"
        };
        private NitooParameter _daylightLevelParam = new NitooParameter
        {
            Index = $"{DaylightlevelIndex}"
        };

        public NitooCalibrationService(IBleMessagingService bleMessagingService, IResourceService resourceService, IEquipmentConfigurationService equipmentConfigurationService)
            : base(bleMessagingService, resourceService, equipmentConfigurationService)
        {
            CurrentApplicationKey = ApplicationKey.IrNitoo;
        }

        /// <summary>
        /// Failures inside LaunchCalibrationAsync are caught there and returned as false.
        /// </summary>
        public override Task<bool> TryLaunchCalibration(AutomaticCalibrationMode automaticCalibrationMode)
        {
            try
            {
                return LaunchCalibrationAsync(automaticCalibrationMode);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }

        public override async Task SendLightOffSettings()
        {
            await SetDeviceLuminosity(LightOffMeasure);
            await BleMessagingService.SetOnTest();
        }

        public override async Task<int> SendLightOnSettings()
        {
            LastLuminosityLevel = await SetDeviceLuminosity(LightOnMeasure);
            // Valid only if the read-back equals the measure rounded down to a whole device step:
            // 503 lux with factor 5 gives 100 steps, so 500 is expected.
            IsLuminosityLevelValid = LastLuminosityLevel == (int)((int)(LightOnMeasure / _daylightLevelFactorForDevice) * _daylightLevelFactorForDevice);
            Daylightsetpoint = await ReadDaylightSetPoint();
            return LastLuminosityLevel;
        }

        public override async Task<ushort> ReadDaylightSetPoint()
        {
            var response = (NitooPayload)(await BleMessagingService.RequestNitooParameter(_setPointParam.MakeReadCommand())).Payload;
            response.TryReadUshort(out var daylightLevelSetPoint);
            // Raw setpoint times its factor; for example, 200 with factor 0.5 gives 100.
            return (ushort)(daylightLevelSetPoint * _daylightSetpointFactor);
        }

        public override async Task SetProductConfiguration()
        {
            EquipmentConfigurationService.SetUpProduct(ApplicationKey.IrNitoo, null, Reference);
            var equipmentConfig = await EquipmentConfigurationService.GetEquipmentConfigurationAsync();
            var parameters = ((NitooProduct)equipmentConfig.ConfigurationProduct).Configuration.ConfigurationClusterParameters;

            _setPointParam = parameters.Find(d => d.Index == _setPointParam.Index);
            // The en-GB culture makes a factor such as "0.5" parse with a dot whatever the phone's
            // locale; if parsing fails, the out field becomes 0.
            decimal.TryParse(_setPointParam.Factor, NumberStyles.AllowDecimalPoint, CultureInfo.CreateSpecificCulture("en-GB"), out _daylightSetpointFactor);

            _daylightLevelParam = parameters.Find(d => d.Index == _daylightLevelParam.Index);
            decimal.TryParse(_daylightLevelParam.Factor, NumberStyles.AllowDecimalPoint, CultureInfo.CreateSpecificCulture("en-GB"), out _daylightLevelFactorForDevice);
        }

        public override CalibrationResult GetResult()
        {
            // Fails when the read-back differs from the light-on measure by more than 20 percent:
            // a measure of 500 read back as 450 gives about 11, which passes.
            if (Math.Abs(LightOnMeasure / (decimal)LastLuminosityLevel * 100 - 100) > 20)
            {
                return CalibrationResult.Failed;
            }

            // With on 500 and off 100 the gap is 400, so a setpoint above 600 is NotEnough, one
            // below 80 is TooMuch, and anything else is Well.
            if (Daylightsetpoint > (LightOnMeasure - LightOffMeasure) * 1.5)
            {
                return CalibrationResult.NotEnough;
            }

            if (Daylightsetpoint < (LightOnMeasure - LightOffMeasure) * 0.2)
            {
                return CalibrationResult.TooMuch;
            }

            return CalibrationResult.Well;
        }

        private async Task<int> SetDeviceLuminosity(int luminosity)
        {
            await WriteLuminosity(luminosity);
            var paramMessage = new NitooMessageParameter
            {
                Index = DaylightlevelIndex,
                FunctionAndCommandCode = 45316
            };

            var response = (NitooPayload)(await BleMessagingService.RequestNitooParameter(paramMessage)).Payload;
            response.TryReadUshort(out var ligthLevelRead);
            // Raw read-back times the device factor, so 100 steps reads as 500 lux.
            return (int)(ligthLevelRead * _daylightLevelFactorForDevice);
        }

        private async Task WriteLuminosity(int luminosity)
        {
            // Steps of zero or less, or of 65535 and more, are sent as ushort.MaxValue; 503 lux
            // with factor 5 is sent as 100.
            ushort newPointLum = ushort.MaxValue;
            var factorizedLuminosity = (int)(luminosity / _daylightLevelFactorForDevice);
            if (factorizedLuminosity < ushort.MaxValue && factorizedLuminosity > 0)
            {
                newPointLum = (ushort)factorizedLuminosity;
            }

            // A write failure is ignored, so callers go on to read back whatever the device holds.
            try
            {
                await BleMessagingService.WriteNitooParameter(new NitooMessageParameter
                {
                    Index = DaylightlevelIndex,
                    FunctionAndCommandCode = 61699
                }, newPointLum);
            }
            catch (Exception)
            {
            }
        }

        private async Task<bool> LaunchCalibrationAsync(AutomaticCalibrationMode automaticCalibrationMode)
        {
            AutomaticCalibrationMode = automaticCalibrationMode;
            try
            {
                var payload = (LuminosityPayload)(await BleMessagingService.RequestLuminosityLevel()).Payload;
                payload.TryReadUshort(out var luminosityLevel);
                // The gateway factor is 1, so the raw gateway reading is used as lux unchanged.
                LastLuminosityLevel = (int)(luminosityLevel * _daylightLevelFactorForGateway);
                int lux = LastLuminosityLevel;
                if (AutomaticCalibrationMode.Equals(AutomaticCalibrationMode.LightsOn))
                {
                    LightOnMeasure = lux;
                }
                else
                {
                    LightOffMeasure = lux;
                }

                // Writing the measured lux gives the device the same daylight level that the
                // gateway saw.
                await WriteLuminosity(lux);
                IsLuminosityLevelValid = true;

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
