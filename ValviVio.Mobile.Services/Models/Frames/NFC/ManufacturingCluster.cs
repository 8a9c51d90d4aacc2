/*
 * Marks a cluster as the manufacturing type, and all its behaviour comes from ClusterBase.
 */
namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class ManufacturingCluster : ClusterBase
    {
        public ManufacturingCluster(byte[] rawContent, ushort startingblock) : base(rawContent, startingblock)
        {
        }
    }
}
