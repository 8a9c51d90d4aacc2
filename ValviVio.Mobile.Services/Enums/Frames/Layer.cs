/*
 * Layer codes occupying single bits, 0x10 and 0x20, of a byte.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum Layer : byte
    {
        Application = 0b0001_0000,
        Transport = 0b0010_0000
    }
}
