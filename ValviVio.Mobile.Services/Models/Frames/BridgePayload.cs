/*
 * Decodes a received bridge payload: the first byte becomes the command and the second the battery
 * value.
 */
using System;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class BridgePayload : BasePayload
    {
        public BridgePayload()
            : base()
        {
        }

        public BridgePayload(byte[] payloadBytes)
            : base(payloadBytes)
        {
            // Enum.ToObject keeps byte values that have no named member as raw numbers rather than
            // rejecting them; the array must hold at least two bytes.
            this.Command = (CommandPayload)Enum.ToObject(typeof(CommandPayload), payloadBytes[0]);

            this.Value = (Battery)Enum.ToObject(typeof(Battery), payloadBytes[1]);
        }

        public CommandPayload Command { get; set; }

        public Battery Value { get; set; }

        public override byte[] GeneratePayload()
        {
            throw new NotImplementedException();
        }
    }
}
