/*
 * Message body telling receivers whether the calibration Next step is enabled.
 */
namespace ValviVio.Mobile.Services.Messages
{
    public class CalibrationNextMessage
    {
        public bool NextIsEnabled { get; set; }
    }
}
