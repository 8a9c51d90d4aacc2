/*
 * Exposes a single read-only string, RootFolder, for callers that need the root folder path.
 */
namespace ValviVio.Mobile.Services.Services.FileExplorer {
    public interface IRootFolderLocatorService {
        string RootFolder { get; }
    }
}
