/*
 * Holds a cluster's bytes as a run of 4-byte NFC memory blocks starting at block StartingBlock,
 * and lets callers read or overwrite bytes addressed by absolute block plus byte offset. Each
 * SetValue records which blocks it touched. GetUpdatedBlocs turns those marks into NfcMemoryBloc
 * entries holding the current bytes, and ClearUpdatedMarks resets them, so the expected order is
 * writes, then GetUpdatedBlocs, then ClearUpdatedMarks. GenerateMemoryBlocs returns every block
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class ClusterBase
    {
        public ClusterBase(byte[] rawContent, ushort startingBlock)
        {
            _rawContent = rawContent;
            StartingBlock = startingBlock;
            _modifiedblocsIndex = new List<ushort>();
        }

        public ushort StartingBlock { get; set; }

        protected byte[] RawContent => _rawContent;

        private readonly byte[] _rawContent;

        private List<ushort> _modifiedblocsIndex;

        public byte[] Read(int startBlocAddress, int startByteAddress, int length)
        {
            // Converts the absolute block to a byte position: with StartingBlock 10, block 12 and
            // byte 1 skip 2*4+1 = 9 bytes. A block before StartingBlock counts as zero blocks, and
            // a length of 0 reads one byte.
            var blocsToSkip = startBlocAddress - StartingBlock;
            var byteToSkip = (blocsToSkip > 0 ? blocsToSkip * 4 : 0) + startByteAddress;
            return RawContent.Skip(byteToSkip).Take(length == 0 ? 1 : length).ToArray();
        }

        internal void SetValue(int bloc, int offset, byte[] value, bool reverseEndian = false)
        {
            // Blocks are marked before reversing, and with reverseEndian the caller's own array is
            // reversed in place.
            MarkModifiedBlocs(bloc, offset, value);
            if (reverseEndian && value.Length > 1)
            {
                Array.Reverse(value);
            }

            var blockInCluster = bloc - StartingBlock;
            for (var i = 0; i < value.Length; i++)
            {
                // With StartingBlock 10, bloc 11 and offset 2, value[0] lands at index 6.
                var index = blockInCluster * 4 + offset + i;
                RawContent[index] = value[i];
            }
        }

        internal SerializableCluster GetSerializableCluster()
        {
            return new SerializableCluster()
            {
                StartingBlock = this.StartingBlock,
                RawContent = this.RawContent
            };
        }

        /// <summary>
        /// Only a single byte whose bit range stays within bits 0-7 is merged bit by bit; anything
        /// else is written whole.
        /// </summary>
        internal void SetValue(int bloc, int offset, byte[] value, int bitOffset, int bitLength, bool reverseEndian = false)
        {
            if (value.Length > 1 || bitOffset + bitLength > 0x08)
            {
                this.SetValue(bloc, offset, value, reverseEndian);
                return;
            }
            MarkModifiedBlocs(bloc, offset, value);

            var lengthOffset = (bloc - StartingBlock) * 4 + offset;
            var bit = RawContent[lengthOffset];
            // BitArray numbers bits from the least significant, so raw 0x00, value 0x03, bitOffset
            // 2 and bitLength 2 give 0x0C.
            var arrayBitFromRaw = new BitArray(new[] {bit});
            var arrayBitFromValue = new BitArray(new[] {value[0]});
            for (var i = 0; i < bitLength; i++)
            {
                var index = bitOffset + i;
                arrayBitFromRaw[index] = arrayBitFromValue[i];
            }

            var changedByte = new byte[1];
            arrayBitFromRaw.CopyTo(changedByte, 0);
            RawContent[lengthOffset] = changedByte[0];
        }

        internal List<NfcMemoryBloc> GenerateMemoryBlocs()
        {
            var memoryBlocs = new List<NfcMemoryBloc>();
            // Integer division drops a trailing partial block, so 10 bytes give two blocks.
            var blocLength = RawContent.Length / 4;
            var rawContent = RawContent.ToList();

            for (ushort blocPosition = 0; blocPosition < blocLength; blocPosition++)
            {
                var bloc = rawContent.Skip(blocPosition * 4).Take(4).ToArray();
                memoryBlocs.Add(new NfcMemoryBloc()
                {
                    BlocAddress = (ushort)(StartingBlock + blocPosition),
                    BlocContent = bloc
                });
            }

            return memoryBlocs;
        }

        internal List<NfcMemoryBloc> GetUpdatedBlocs()
        {
            var result = new List<NfcMemoryBloc>();
            foreach (var index in _modifiedblocsIndex)
            {
                // The marks are absolute addresses, so each one is turned back into a position
                // within RawContent.
                var blocPosition = (ushort)(index - StartingBlock);
                result.Add(new NfcMemoryBloc
                {
                    BlocAddress = index,
                    BlocContent = RawContent.Skip(blocPosition * 4).Take(4).ToArray()
                });
            }

            return result;
        }

        internal void ClearUpdatedMarks()
        {
            // Until this is called, every later GetUpdatedBlocs returns the same blocks again.
            _modifiedblocsIndex = new List<ushort>();
        }

        private void MarkModifiedBlocs(int address, int offset, byte[] value)
        {
            // With offset 3 and 2 bytes, (3+2-1)/4+1 = 2, so address and address+1 are marked.
            var numberOfModifiedBlocs = (offset + value.Length - 1) / 4 + 1; //Formule pour trouver le nb de bloc touché par la partie de code
            for (var i = 0; i < numberOfModifiedBlocs; i++)
            {
                var modifiedBlocAddress = (ushort)(address + i);
                // Each block address is kept once, in the order it was first marked.
                if (!_modifiedblocsIndex.Contains(modifiedBlocAddress))
                {
                    _modifiedblocsIndex.Add(modifiedBlocAddress);
                }
            }
        }
    }
}
