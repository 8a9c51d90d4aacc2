/*
 * Folder levels as bytes, from Site (0) down to Space (3).
 */
namespace ValviVio.Mobile.Services.Enums.FileExplorer
{
    public enum FolderType : byte
    {
        Site = 0,
        Building = 1,
        Stage = 2,
        Space = 3
    }
}
