/*
 * Wraps the allocation table header, stored from block 0, and takes the number of clusters from
 * byte 1.
 */
using ValviVio.Mobile.Services.Enums.Frames.NFC;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class AllocationClusterHeader : ClusterBase
    {
        public AllocationClusterHeader(byte[] rawContent) : base(rawContent, 0)
        {
            NbClusters = rawContent[1];
        }

        public int NbClusters { get; internal set; }
    }
}
