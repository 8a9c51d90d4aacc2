/*
 * Message body carrying the gateway's battery state as a Battery enum value.
 */
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Messages
{
    public class GatewayBatteryLevelUpdateMessage
    {
        public Battery GatewayBatteryLevel { get; set; }
    }
}
