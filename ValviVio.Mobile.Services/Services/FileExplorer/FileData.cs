/*
 * Wraps a FileInfo to expose its short and full names and to open it for reading through the file
 * data abstraction.
 */
using System.IO;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
    public class FileData : IFileDataAbstraction
    {
        private FileInfo _fileInfo;

        public FileData(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        public string FileName => _fileInfo.Name;
        public string FullName => _fileInfo.FullName;

        public Stream GetStream()
        {
            return _fileInfo.OpenRead();
        }
    }
}
