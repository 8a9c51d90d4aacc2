/*
 * Splits a services byte into its top two bits (transport) and its low six bits (application
 * service), and a battery byte into its high and low nibbles. The results stay unshifted so they
 * compare directly with enum values; for example, 0x4E gives 0x40 and 0x0E.
 */
namespace ValviVio.Mobile.Services.Helpers
{
    internal static class MaskHelper
    {
        private const byte TransportMask = 0b11000000;
        private const byte LayerMask = 0b00111111;

        private const byte BatteryLevelMask = 0b11110000;
        private const byte BatteryTypeMask = 0b00001111;

        public static byte GetApplicationServiceValue(byte servicesByte) => (byte)(servicesByte & LayerMask);

        public static byte GetTransportLayerServiceValue(byte servicesByte) => (byte)(servicesByte & TransportMask);

        public static byte GetBatteryLevel(byte servicesByte) => (byte)(servicesByte & BatteryLevelMask);

        public static byte GetBatteryType(byte servicesByte) => (byte)(servicesByte & BatteryTypeMask);
    }
}
