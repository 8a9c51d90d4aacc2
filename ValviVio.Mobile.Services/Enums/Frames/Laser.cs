/*
 * Laser switch values as bytes: 1 turns it on, 0 off.
 */
namespace ValviVio.Mobile.Services.Enums.Frames
{
    public enum Laser : byte
    {
        LaserOn = 0x01,
        LaserOff = 0x00
    }
}
