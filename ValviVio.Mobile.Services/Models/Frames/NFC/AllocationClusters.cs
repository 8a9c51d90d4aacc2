/*
 * Splits the allocation table, stored from block 1, into 8-byte AllocationClusterDefinition
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ValviVio.Mobile.Services.Enums.Frames.NFC;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class AllocationClusters : ClusterBase
    {
        public AllocationClusters(byte[] rawContent) : base(rawContent, 1)
        {
            // The list must exist before Read runs, because Read adds to it.
            ClusterDefinitions = new List<AllocationClusterDefinition>();
            Read(rawContent);
        }

        public List<AllocationClusterDefinition> ClusterDefinitions { get; internal set; }

        private void Read(byte[] rawcontent)
        {
            // Trailing bytes that don't fill a whole entry are ignored, so 20 bytes give two
            // definitions.
            for (var index = 0; index < rawcontent.Length / 8; index++)
            {
                var index2 = index * 8;
                var taken = new byte[8];
                // Each definition gets its own copy of its bytes, so later SetValue calls on this
                // cluster don't change it.
                Array.Copy(rawcontent, index2, taken, 0, 8);
                ClusterDefinitions.Add(new AllocationClusterDefinition(taken, this.StartingBlock));
            }
        }
    }
}
