/*
 * Calibration modes: lights off, lights on, or fully automatic, in that order.
 */
namespace ValviVio.Mobile.Services.Enums.LightsCalibration
{
    public enum AutomaticCalibrationMode
    {
        LightsOff,
        LightsOn,
        FullAutomatic
    }
}
