using System;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    /// <summary>
    /// Single-bit NFC cluster flags that combine, for example Read | Frag = 0x0A.
    /// </summary>
    [Flags]
    public enum ClusterFlags : byte
    {
        Error = 0b0000_0001,
        Read = 0b0000_0010,
        Write = 0b0000_0100,
        Frag = 0b0000_1000,
        Clone = 0b0001_0000
    }
}
