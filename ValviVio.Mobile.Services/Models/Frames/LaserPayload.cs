/*
 * Holds a laser setting that is decoded from, and serialized to, one payload byte. Function,
 * ExtendedCommand, ParameterNumber and ParameterValue are carried as properties, but
 * GeneratePayload writes only Laser1, so the payload built here never contains them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class LaserPayload : BasePayload
    {
        public const short TypeParameterNumber = 0x0100;
        public const short FirmwareParameterNumber = 0x0103;
        public const short Type2ParameterNumber = 0x0200;

        public LaserPayload()
        {
        }

        public LaserPayload(byte[] payloadBytes)
            : base(payloadBytes)
        {
            // Only the first byte is read; any later bytes are ignored.
            this.Laser1 = (Laser)Enum.ToObject(typeof(Laser), payloadBytes[0]);
        }

        public LaserPayload(Laser laser)
        {
            this.Laser1 = laser;
        }

        public Laser Laser1 { get; set; }

        public FunctionCode Function { get; set; }

        public ExtendedCommandCode ExtendedCommand { get; set; }

        public short ParameterNumber { get; set; }

        public short ParameterValue { get; set; }

        public override byte[] GeneratePayload()
        {
            // The result is always exactly one byte long.
            var payload = new List<byte> { (byte)this.Laser1 };

            return payload.ToArray();
        }

        public enum FunctionCode : byte
        {
            WithValue = (byte)0xF1,
            Without = (byte)0xB1,
            OnCommand = (byte)1,
            OffCommand = (byte)2,
        }

        public enum ExtendedCommandCode : byte
        {
            Write = (byte)3,
            Read = (byte)4,
            Answer = (byte)5,
        }
    }

}
