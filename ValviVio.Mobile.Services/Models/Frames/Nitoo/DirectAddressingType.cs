/*
 * Direct addressing kinds, each a single bit: 0x20, 0x08 and 0x10.
 */
namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    public enum DirectAddressingType : int
    {
        Interrogation = 0b0010_0000,
        Attribution = 0b0000_1000,
        Erase = 0b0001_0000
    }
}
