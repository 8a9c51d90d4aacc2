/*
 * Message body carrying the gateway's new name as a plain string.
 */
namespace ValviVio.Mobile.Services.Messages
{
    public class GatewayNameUpdateMessage
    {
        public string GatewayName { get; set; }
    }
}
