/*
 * Deletes a directory tree depth-first: each folder's files are truncated and deleted, its
 * subfolders are emptied the same way, and then the folder itself is removed.
 */
using System.IO;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Helpers
{
    public static class FileExplorerHelper
    {
        public static async Task DeleteAsync(string path)
        {
            // Yield hands control back to the caller before any disk work runs.
            await Task.Yield();
            await DeleteInnerAsync(path);
        }

        private static async Task DeleteInnerAsync(string path)
        {
            foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.TopDirectoryOnly))
            {
                await DeleteFileAsync(file);
            }
            foreach (var inner in Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly))
            {
                await DeleteInnerAsync(inner);
            }

            // A non-recursive Delete needs the folder empty, hence the order above.
            Directory.Delete(path);
        }

        private static async Task DeleteFileAsync(string file)
        {
            using (var stream = new FileStream(file, FileMode.Truncate, FileAccess.Write, FileShare.Delete, 4096, true))
            {
                await stream.FlushAsync();

                File.Delete(file);
            }
        }
    }
}
