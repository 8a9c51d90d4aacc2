/*
 * Represents a file by its name, its full name and a Stream returned by GetStream.
 */
using System.IO;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
    public interface IFileDataAbstraction
    {
        string FileName { get; }

        string FullName { get; }

        Stream GetStream();
    }
}
