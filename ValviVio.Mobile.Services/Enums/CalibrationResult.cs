/*
 * Calibration outcome codes, stored as bytes 0 to 3.
 */
namespace ValviVio.Mobile.Services.Enums
{
    public enum CalibrationResult : byte
    {
        Failed = 0x00,
        TooMuch = 0x01,
        NotEnough = 0x02,
        Well = 0x03
    }
}
