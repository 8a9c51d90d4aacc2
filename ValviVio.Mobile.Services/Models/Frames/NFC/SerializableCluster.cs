/*
 * The raw bytes of one cluster and the block where they start.
 */
namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class SerializableCluster
    {
        public ushort StartingBlock { get; set; }
        public byte[] RawContent { get; set; }
    }
}
