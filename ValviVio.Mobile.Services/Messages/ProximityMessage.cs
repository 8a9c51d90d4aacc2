/*
 * Message body pairing a ProximityLevel bucket with its raw integer proximity value.
 */
using ValviVio.Mobile.Services.Enums.Ble;

namespace ValviVio.Mobile.Services.Messages
{
    public class ProximityMessage
    {
        public ProximityLevel Proximity { get; set; }

        public int ProximityValue { get; set; }
    }
}
