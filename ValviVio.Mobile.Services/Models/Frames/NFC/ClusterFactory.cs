/*
 * Picks the ClusterBase subclass that matches a cluster type. Any other type, Unknown included,
 * gets a plain ClusterBase over the same bytes and starting block.
 */
using ValviVio.Mobile.Services.Enums.Frames.NFC;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    internal static class ClusterFactory
    {
        /// <summary>
        /// The address becomes the new cluster's StartingBlock.
        /// </summary>
        public static ClusterBase Make(ClusterType type, byte[] rawContent, ushort address)
        {
            switch (type)
            {
                
                case ClusterType.Identification:
                    return new IdentificationCluster(rawContent, address);
                case ClusterType.Configuration:
                    return new ConfigurationCluster(rawContent, address);
                case ClusterType.Manufacturing:
                    return new ManufacturingCluster(rawContent, address);
                default:
                    return new ClusterBase(rawContent, address);
            }
        }
    }
}
