/*
 * Byte command codes placed in a frame payload, including battery request and response.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum CommandPayload : byte
    {
        Set_boot_mode = 0x01,
        Request_bat = 0x42,
        Response_bat = 0x82,
    }
}
