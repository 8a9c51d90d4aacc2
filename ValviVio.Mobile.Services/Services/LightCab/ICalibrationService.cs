/*
 * Declares calibration operations: launch with an AutomaticCalibrationMode, send light-off and
 * light-on settings, switch the device off and on, read the daylight set point and collect a
 * CalibrationResult. It also keeps a reference, the last luminosity level and whether that level
 * is valid.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.LightCab
{
    public interface ICalibrationService {
        string Reference { get; set; }

        int LastLuminosityLevel { get; set; }

        bool IsLuminosityLevelValid { get; set; }

        AutomaticCalibrationMode AutomaticCalibrationMode { get; set; }

        Task<string> GetDesignationProduct();

        CalibrationResult GetResult();

        Task<bool> TryLaunchCalibration(AutomaticCalibrationMode automaticCalibrationMode);

        Task SendLightOffSettings();

        /// <summary>
        /// Unlike SendLightOffSettings, returns an Int32 result.
        /// </summary>
        Task<Int32> SendLightOnSettings();

        Task SendOffToDevice();

        Task SendOnToDevice();

        /// <summary>
        /// Returns the set point as an unsigned 16-bit value.
        /// </summary>
        Task<UInt16> ReadDaylightSetPoint();

        Task SetProductConfiguration();
    }
}
