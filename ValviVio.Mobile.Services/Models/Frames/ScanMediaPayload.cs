/*
 * Decodes a scan-media reply: byte 0 is read as an application key and an optional byte 1 gives a
 * variant code. VariantCode stays null when only one byte arrives.
 */
using System;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class ScanMediaPayload : BasePayload
    {
        public ScanMediaPayload(byte[] payloadBytes)
            : base(payloadBytes)
        {
            // Enum.ToObject keeps unknown key values as raw numbers; the array must hold at least
            // one byte.
            this.Application = (ApplicationKey)Enum.ToObject(typeof(ApplicationKey), payloadBytes[0]);

            if (payloadBytes.Length > 1)
            {
                this.VariantCode = payloadBytes[1];
            }
        }

        public ApplicationKey Application { get; set; }

        public byte? VariantCode { get; set; }

        public override byte[] GeneratePayload()
        {
            throw new NotImplementedException();
        }
    }

}
