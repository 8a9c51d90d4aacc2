/*
 * Decodes a gateway battery report whose first payload byte is the battery level. The array must
 * hold at least one byte, and values that match no Battery member are kept as raw numbers.
 */
using System;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class GatewayBatteryPayload : BasePayload
    {
        public GatewayBatteryPayload(byte[] payloadBytes)
            : base(payloadBytes)
        {
            this.BatteryLevel = (Battery)Enum.ToObject(typeof(Battery), payloadBytes[0]);
        }
        
        public Battery BatteryLevel { get; set; }

        public override byte[] GeneratePayload()
        {
            throw new NotImplementedException();
        }
    }
}
