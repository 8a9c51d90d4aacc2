/*
 * Decodes a packed BCD byte: 0x25 gives 10 * 2 + 5 = 25.
 */
namespace ValviVio.Mobile.Services.Helpers
{
    public static class ByteHelper
    {
        public static int ReadBCD(this byte hexVale)
        {
            return 10 * (hexVale / 16) + (hexVale % 16);
        }
    }
}
