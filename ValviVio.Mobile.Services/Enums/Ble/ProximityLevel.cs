/*
 * Four proximity buckets, ordered from nearest (0) to farthest (3).
 */
namespace ValviVio.Mobile.Services.Enums.Ble
{
    public enum ProximityLevel
    {
        Nearest,
        Near,
        Far,
        Farest
    }
}
