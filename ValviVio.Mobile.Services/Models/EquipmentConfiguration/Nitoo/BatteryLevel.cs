/*
 * Battery levels stored in the high bits, matching MaskHelper's battery level mask.
 */
namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo
{
    public enum BatteryLevel : byte
    {
        Critical = 0b0000_0000,
        OneThird = 0b0100_0000,
        TwoThird = 0b1000_0000,
        Full = 0b1010_0000
    }
}
