/*
 * Byte values: 0 selects UsePayload and 1 selects Ack, as the names give.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum MessageException : byte
    {
        UsePayload = 0x00,
        Ack = 0x01
    }
}
