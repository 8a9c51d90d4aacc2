/*
 * Opens the platform file picker, filtered by the archive type that the platform-specific storage
 * service supplies, and wraps the chosen file for callers. PickZcluFile and PickBaesProjectFile
 * run the same steps with the same filter, so they differ only by name.
 */
using ValviVio.Mobile.Services.Services.FileExplorer;
using Plugin.FilePicker;
using FileData = Plugin.FilePicker.Abstractions.FileData;
using System;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.Services
{
    public class FilePickerService : IFilePickerService
    {
        #region Members
        private IStockeurSpecificService _platformSpecificStorage;
        #endregion Members


        #region Constructor
        public FilePickerService (IStockeurSpecificService platformSpecificStorage)
        {
            _platformSpecificStorage = platformSpecificStorage;
        }
        #endregion Constructor

        public async Task<IFileDataAbstraction> PickZcluFile()
        {
            FileData file = await CrossFilePicker.Current.PickFile(_platformSpecificStorage.ArchiveTypeForPicking);
            // A null result from the picker is passed on as null, not as an empty wrapper, so
            // callers must check it before using the file.
            return (file != null) ? new FileDataAbstraction(file) : null;
        }

        public async Task<IFileDataAbstraction> PickBaesProjectFile()
        {
            FileData file = await CrossFilePicker.Current.PickFile(_platformSpecificStorage.ArchiveTypeForPicking);
            return (file != null) ? new FileDataAbstraction(file) : null;
        }
    }
}
