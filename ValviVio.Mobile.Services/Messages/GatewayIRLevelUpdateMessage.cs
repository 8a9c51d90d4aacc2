/*
 * Message body carrying the gateway's IR power level as an IRPower value.
 */
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Messages
{
    public class GatewayIRLevelUpdateMessage
    {
        public IRPower GatewayIRLevel { get; set; }
    }
}
