/*
 * Frame direction: Inward sets only the top bit, 0x80; Outward is zero.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum Direction : byte
    {
        Outward = 0x00,
        Inward = 0x80
    }
}
