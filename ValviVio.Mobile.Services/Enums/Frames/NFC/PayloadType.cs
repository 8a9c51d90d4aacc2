/*
 * NFC payload kinds; Undefined is 0 and the rest take implicit values 1 to 8.
 */
namespace ValviVio.Mobile.Services.Enums.Frames.NFC
{
    public enum PayloadType : byte
    {
        Undefined = 0,
        ReadSingleBlock,
        WriteSingleBlock,
        ReadMultiBlock,
        PresentPassword,
        WritePassword,
        LockSector,
        GetSystemInfo,
        GetUUID
    }
}
