/*
 * A configuration cluster with no behaviour beyond ClusterBase, plus a static helper that renders
 * raw bytes as text for debugging.
 */
using ValviVio.Mobile.Services.Helpers;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class ConfigurationCluster : ClusterBase
    {
        public ConfigurationCluster(byte[] rawContent, ushort startingblock) : base(rawContent, startingblock)
        {
        }

        public static string ReadAscciForDebug(byte[] rawContent)
        {
            var results = string.Empty;
            foreach (var chara in rawContent)
            {
                // Bytes from 0x20 to 0xFE go through AsciiConverterHelper one at a time, and any
                // other byte shows as ░.
                if (chara >= 0x20 && chara <= 0xFE)
                {
                    results += AsciiConverterHelper.ASCII8ToString(new[] { chara });
                }
                else
                {
                    results += "░";
                }
            }

            return results;
        }
    }
}
