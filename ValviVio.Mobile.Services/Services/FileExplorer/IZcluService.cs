/*
 * Declares a factory that builds an IZcluService from a file explorer service and a stream. The
 * returned service holds an ArchiveDefinition, checks a ConfigurationDeepness and extracts into
 * the current folder.
 */
using System;
using System.IO;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
    public interface IZcluServiceFactory
    {
        IZcluService Generate(IFileExplorerService fileExplorerService, Stream zcluStream);
    }

    /// <summary>
    /// Extends IDisposable, so callers should dispose each generated instance, for example with a
    /// using block.
    /// </summary>
    public interface IZcluService : IDisposable
    {
        ArchiveDefinition ArchiveDefinition { get; set; }

        bool VerifyConfigurationDeepnessCompatibility(ConfigurationDeepness configurationDeepness);

        void ExtractToFileExplorerCurrentFolder();
    }
}
