/*
 * Application service codes; all fit the six low bits MaskHelper keeps, and Tunnelling fills them.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum ApplicationLayerService : byte
    {
        Tunnelling = 0x3F,
        ScanMedia = 0x09,
        Information = 0x0A,
        IRPower = 0x0C,
        Laser = 0x0D,
        Version = 0x0E,
        EndOfNfcSession = 0x0F
    }
}
