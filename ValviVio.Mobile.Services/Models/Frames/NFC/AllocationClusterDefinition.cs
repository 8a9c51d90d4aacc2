/*
 * Decodes one 8-byte entry of the NFC allocation table. Byte 0 is a cluster type code, bytes 2–3
 * an address, bytes 4–5 a size, and byte 7 a set of ClusterFlags read once in the constructor.
 */
using System;
using ValviVio.Mobile.Services.Enums.Frames.NFC;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class AllocationClusterDefinition : ClusterBase
    {
        public AllocationClusterDefinition(byte[] rawContent, ushort startingBlock) : base(rawContent, startingBlock)
        {
            _flag = (ClusterFlags)rawContent[7];
        }

        public byte ClusterTypeCode => RawContent[0];

        /// <summary>
        /// BitConverter uses platform byte order, so on a little-endian device byte 2 is the low
        /// byte: bytes 0x10, 0x00 give 16.
        /// </summary>
        public ushort Address => BitConverter.ToUInt16(new[] { RawContent[2], RawContent[3] }, 0);

        public ushort Size => BitConverter.ToUInt16(new[] { RawContent[4], RawContent[5] }, 0);

        public bool IsClonable => _flag.HasFlag(ClusterFlags.Clone);

        public bool IsWritable => _flag.HasFlag(ClusterFlags.Write);
        
        public bool IsReadable => _flag.HasFlag(ClusterFlags.Read);
        
        private readonly ClusterFlags _flag;


        public ClusterType ReadClusterType()
        {
            // Codes missing from ClusterType map to Unknown instead of being cast.
            if (Enum.IsDefined(typeof(ClusterType), ClusterTypeCode))
            {
                return (ClusterType)ClusterTypeCode;
            }

            return ClusterType.Unknown;
        }
    }
}
