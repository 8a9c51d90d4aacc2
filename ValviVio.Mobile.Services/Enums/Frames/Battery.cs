/*
 * Gateway battery states as bytes, from Empty (0) to Charged (3).
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum Battery : byte
    {
        Empty = 0x00,
        AlmostEmpty = 0x01,
        Correct = 0x02,
        Charged = 0x03
    }
}
