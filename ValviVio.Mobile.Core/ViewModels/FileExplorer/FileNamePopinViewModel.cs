/*
 * Collects a file name in a save popup and writes either the BAES addressing list or the
 * serialized equipment configuration to storage. Save picks the target from AsBaes. On failure it
 * shows a toast. On success it clears the popup, trims the navigation stack back to the screen
 * that started the flow, goes back, and broadcasts a SaveFileMessage under "SaveOk". Cancel only
 * hides the popup. NewFileName, AsMacro and AsBaes are bindable state that Save reads when it
 * runs.
 */
using System.Drawing;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.DirectAddressing;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    public class FileNamePopinViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IMessagingService messagingService;
        private readonly IBaesContext _baesContext;
        private readonly IResourceService _resourceService;
        private readonly IFileExplorerService _fileExplorerService;
        private readonly IIhmService _ihmService;
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;

        public string NewFileName
        {
            get => _newFileName;
            set => SetProperty(ref _newFileName, value);
        }

        public bool IsSavePopinVisible
        {
            get => _isSavePopinVisible;
            set => SetProperty(ref _isSavePopinVisible, value);
        }

        public bool AsMacro
        {
            get => _asMacro;
            set => SetProperty(ref _asMacro, value);
        }

        public bool AsBaes
        {
            get => _asBaes;
            set => SetProperty(ref _asBaes, value);
        }

        /// <summary>
        /// Each command is created on first read and reused after that, so bindings always see the
        /// same instance.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(Save));

        public System.Windows.Input.ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(Cancel));
        private string _newFileName;
        private bool _isSavePopinVisible;
        private bool _asMacro;
        private bool _asBaes;
        private System.Windows.Input.ICommand _saveCommand;
        private System.Windows.Input.ICommand _cancelCommand;

        public FileNamePopinViewModel(INavigationService navigationService, IFileExplorerService fileExplorerService, IIhmService ihmService, 
            IEquipmentConfigurationService equipmentConfigurationService, IResourceService resourceService, IMessagingService messagingService, IBaesContext baesContext)
        {
            _resourceService = resourceService;
            _fileExplorerService = fileExplorerService;
            _ihmService = ihmService;
            _equipmentConfigurationService = equipmentConfigurationService;
            _navigationService = navigationService;
            this.messagingService = messagingService;
            _baesContext = baesContext;
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// typeToKill names the view model whose screen the flow returns to. It is the addressing
        /// list for BAES saves and the equipment configuration otherwise.
        /// </summary>
        private void Save()
        {
            var typeToKill = typeof(AddressingByListViewModel);

            var result = false;
            SaveFileMessage saveFileMessage= null; 
            if (AsBaes)
            {
                typeToKill = typeof(AddressingByListViewModel);
               // The BAES branch takes its success flag and the written path and name from the
               // tuple returned by CreateBclu, so only this branch's message carries FilePath and
               // FileName.
               var backup = _fileExplorerService.CreateBclu(_baesContext.BAESAdressingItemModels, NewFileName);
               result = backup.created;
               saveFileMessage = new SaveFileMessage {Result = "Ok", FilePath = backup.filePath ,FileName = backup.fileName};
            }
            else
            {
                typeToKill = typeof(EquipmentConfigurationViewModel);
                var serializeConfig = _equipmentConfigurationService.GetSerializedConfiguration();
                // The extension follows the macro flag. For example, the name "Hall" is saved as
                // "Hall.mclu" when AsMacro is true and as "Hall.clu" otherwise.
                result = _fileExplorerService.SaveAs(NewFileName + (_asMacro? ".mclu": ".clu"), serializeConfig);
                saveFileMessage = new SaveFileMessage {Result = "Ok"};
                // The explorer view model in the stack, if there is one, is refreshed here even
                // when SaveAs returned false.
                RefreshFileExplorer();
            }

            // The message is sent only after GoBack, so subscribers act once the popup's stack
            // entries are gone.
            if (result)
            {
                ResetSaveAs();
                // Stack entries above the flow's view model are removed before GoBack, so
                // going back lands on the originating screen.
                _navigationService.RemoveStackRangeFromIndex(typeToKill);
                _navigationService.GoBack();
                messagingService.Send(saveFileMessage,  "SaveOk");
            }
            else
            {
                // Any false result is reported as an invalid name. The popup stays open and keeps
                // the typed name so the user can correct it.
                _ihmService.ShowToastTop(_resourceService.GetTranslationFromKey("InvalidName"), System.Drawing.Color.Red, System.Drawing.Color.White);
            }
        }

        /// <summary>
        /// Used only on success. It hides the popup and clears the name so the next save starts
        /// empty.
        /// </summary>
        private void ResetSaveAs()
        {
            IsSavePopinVisible = false;
            NewFileName = string.Empty;
        }

        /// <summary>
        /// Only hides the popup. NewFileName keeps its value and shows again the next time the
        /// popup opens.
        /// </summary>
        private void Cancel()
        {
            IsSavePopinVisible = false;
        }

        private void RefreshFileExplorer()
        {
            // Looks for the first FileExplorerViewModel, including subclasses, among the view
            // models the navigation service holds. A null result skips the refresh.
            var fileExplorerVM = _navigationService.GetViewModels().Find(d => d is FileExplorerViewModel) as FileExplorerViewModel;
            fileExplorerVM?.Refresh();
        }


    }
}
