/*
 * Wraps a file picked through Plugin.FilePicker behind IFileDataAbstraction and forwards its name,
 * path and content stream.
 */
using ValviVio.Mobile.Services.Services.FileExplorer;
using FileData = Plugin.FilePicker.Abstractions.FileData;
using System.IO;

namespace ValviVio.Mobile.Core.Services
{
    public class FileDataAbstraction : IFileDataAbstraction
    {
        private readonly FileData _fileData;

        public FileDataAbstraction(FileData fileData)
        {
            _fileData = fileData;
        }

        /// <summary>
        /// Only FileName tolerates a null FileData; FullName and GetStream dereference it directly.
        /// </summary>
        public string FileName => _fileData?.FileName;

        public string FullName => _fileData.FilePath;

        public Stream GetStream()
        {
            return _fileData.GetStream();
        }
    }
}
