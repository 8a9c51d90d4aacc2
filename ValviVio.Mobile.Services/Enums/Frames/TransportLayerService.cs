/*
 * Transport service codes use only the top two bits, the bits MaskHelper's transport mask keeps.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum TransportLayerService : byte
    {
        Read = 0x00,
        Write = 0x40,
        Answer = 0x80
    }
}
