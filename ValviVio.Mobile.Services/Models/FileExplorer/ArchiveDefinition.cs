/*
 * Holds the level of a file as a ConfigurationDeepness value.
 */
namespace ValviVio.Mobile.Services.Models.FileExplorer
{
    public class ArchiveDefinition
    {
        public ConfigurationDeepness FileLevel { get; set; }
    }
}
