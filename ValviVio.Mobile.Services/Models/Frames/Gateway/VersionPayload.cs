/*
 * Turns the payload bytes of a version reply into a dotted version string, one decimal number per
 * byte.
 */
using System;

namespace ValviVio.Mobile.Services.Models.Frames.Gateway
{
    public class VersionPayload : BasePayload
    {
        public VersionPayload(byte[] payloadBytes) : base(payloadBytes)
        {
            // Each payload byte becomes one number, so bytes 1, 4, 0 give "1.4.0".
            VersionValue = string.Join(".", payloadBytes);
        }

        /// <summary>
        /// Byte 0x0A shows as 10, and an empty payload gives an empty string.
        /// </summary>
        public string VersionValue { get; set; }

        public override byte[] GeneratePayload()
        {
            throw new NotImplementedException();
        }
    }
}
