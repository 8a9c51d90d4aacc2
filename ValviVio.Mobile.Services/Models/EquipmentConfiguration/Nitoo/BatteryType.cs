/*
 * Battery types as single bits in the low nibble, matching MaskHelper's type mask; Undefined is
 * zero.
 */
namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo
{
    public enum BatteryType : byte
    {
        ConstantPower = 0b0001,
        Rechargeable = 0b0010,
        Disposable = 0b0100,
        BatteryLess = 0b1000,
        Undefined = 0b0000,
    }
}
