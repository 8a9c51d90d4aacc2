/*
 * Declares two asynchronous file pickers, one per file kind, each yielding a file data
 * abstraction.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Services.FileExplorer;

namespace ValviVio.Mobile.Core.Services
{
    public interface IFilePickerService
    {
        Task<IFileDataAbstraction> PickZcluFile();
        Task<IFileDataAbstraction> PickBaesProjectFile();
    }
}
