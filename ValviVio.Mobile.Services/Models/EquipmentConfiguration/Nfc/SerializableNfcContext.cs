/*
 * Serializable snapshot of NFC memory: the allocation cluster and its header, each a start block
 * with raw bytes, plus further clusters keyed by cluster type.
 */
using ValviVio.Mobile.Services.Enums.Frames.NFC;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using System.Collections.Generic;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc
{
    public class SerializableNfcContext
    {
        public SerializableCluster Allocations { get; set; }
        public SerializableCluster AllocationsHeader { get; set; }
        public Dictionary<ClusterType, SerializableCluster> Clusters { get; set; }
    }
}
