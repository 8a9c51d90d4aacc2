/*
 * Declares archive types offered for picking, saving a file to the cloud with a title and message,
 * and opening a file by path.
 */
using System.Threading.Tasks;
using Plugin.FilePicker;

namespace ValviVio.Mobile.Core.Services
{
    public interface IStockeurSpecificService
    {
        string[] ArchiveTypeForPicking { get; }
        Task SaveFileInCloud(string title, string message, string filePath);
        void OpenFileFromSystemAsync(string path);
    }
}
