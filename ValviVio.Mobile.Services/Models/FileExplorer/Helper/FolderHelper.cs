/*
 * Extension methods on DirectoryInfo that count the entries directly inside a folder or return its
 * parent. Each passes FullName to the static Directory methods.
 */
using System.IO;

namespace ValviVio.Mobile.Services.Models.FileExplorer.Helper
{
    public static class FolderHelper
    {
        public static int GetNbSubFolderOrFiles(this DirectoryInfo folder)
        {
            // Counts files and subfolders together, one level deep only.
            return Directory.GetFileSystemEntries(folder.FullName).Length;
        }

        public static int GetNbFiles(this DirectoryInfo folder)
        {
            return Directory.GetFiles(folder.FullName).Length;
        }

        public static int GetNbSubFolders(this DirectoryInfo folder)
        {
            return Directory.GetDirectories(folder.FullName).Length;
        }

        public static DirectoryInfo GetParent(this DirectoryInfo folder)
        {
            // Directory.GetParent returns null for a root path, so this throws there.
            return new DirectoryInfo(Directory.GetParent(folder.FullName).FullName);
        }
    }
}
