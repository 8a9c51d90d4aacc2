// Stand-in for Xam.Plugin.FilePicker: asks the screen for a file path through MessagingCenter.
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new ScreenFilePicker();

        private class ScreenFilePicker : IFilePicker
        {
            /// <summary>
            /// The screen completes the request with the chosen path, or null when the user backs
            /// out; the file types are left to the user.
            /// </summary>
            public async Task<FileData> PickFile(string[] allowedTypes = null)
            {
                var request = new TaskCompletionSource<string>();
                MessagingCenter.Send<object, TaskCompletionSource<string>>(this, "PickFile", request);
                string path = await request.Task;
                return path == null ? null : new FileData(path);
            }
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }

    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public string FileName => Path.GetFileName(FilePath);

        public Stream GetStream() => File.OpenRead(FilePath);
    }
}
