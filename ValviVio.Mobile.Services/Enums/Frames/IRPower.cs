/*
 * IR power levels as bytes, from Low (0) to High (2).
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum IRPower : byte
    {
        Low = 0x00,
        Normal = 0x01,
        High = 0x02
    }
}
