/*
 * Holds the IR power setting as a single byte. It is decoded from the first received byte or
 * supplied by the caller, and serialized back as a one-byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class IRPowerPayload : BasePayload
    {
        public IRPowerPayload(byte[] payloadBytes)
            : base(payloadBytes)
        {
            this.Power = (IRPower)Enum.ToObject(typeof(IRPower), payloadBytes[0]);
        }

        public IRPowerPayload(IRPower power)
        {
            this.Power = power;
        }

        public IRPower Power { get; set; }

        public override byte[] GeneratePayload()
        {
            var payload = new List<byte> { (byte)this.Power };

            return payload.ToArray();
        }
    }
}
