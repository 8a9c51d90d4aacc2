/*
 * Starting page for addressing by list. It picks a .csv BAES project file, parses it and opens
 * AddressingByListViewModel with the parsed items. Alternatively, it opens SitesViewModel filtered
 * to .bclu files to load a saved list. Load failures, including a wrong extension, end in a
 * warning dialog and leave the user on this page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.DirectAddressing.NavigationData;
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using MultiLingualResources = ValviVio.Mobile.Core.MultilingualResources;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing
{
    public class LoadAddressingFileViewModel : ViewModelBase
    {
        private IFilePickerService _filePickerService;
        private ILVS2FileReaderService _fileReader;
        private IDialogService _dialogService;
        private INavigationService _navigationService;

        public FormattedString AddressingPic { get; set; } = FormattedText.ImageWithText(100, '\uE905', "calberixV1", 0, string.Empty);

        public LoadAddressingFileViewModel(
            IFilePickerService filePickerService,
            ILVS2FileReaderService fileReader,
            IDialogService dialogService, 
            INavigationService navigationService)
        {
            _filePickerService = filePickerService;
            _fileReader = fileReader;
            _dialogService = dialogService;
            _navigationService = navigationService;
            LoadFileCmd = new Command(async () => await LoadFile());
            // Cancel only navigates back; nothing is picked or parsed.
            CancelCmd = new Command(async () => await _navigationService.GoBack());
            LoadSavedCmd = new Command(async () => await NavigateToBcluPicker());
        }

        public Command LoadFileCmd { get; }

        public Command CancelCmd { get; }
        public Command LoadSavedCmd { get; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// A null pick means the picker returned no file, and nothing happens. The extension test
        /// is case-sensitive, so "LIST.CSV" is rejected. Parsing and navigation share one try, so
        /// an exception from either shows the generic load error. The items, file name and full
        /// path travel as typed navigation data, the first shape AddressingByListViewModel checks
        /// for.
        /// </summary>
        private async Task LoadFile()
        {
            IFileDataAbstraction pick = await _filePickerService.PickBaesProjectFile();
            if (pick != null)
            {
                if (!pick.FileName.EndsWith(".csv"))
                {
                    OnLoadFileError(string.Format(
                        MultiLingualResources.AppResources.UnexpectedFileType, ".csv"));
                    return;
                }

                try
                {
                    List<BAESAdressingItemModel> items = _fileReader.GetBAESAdressingItemsFromFile(pick);

                    await _navigationService.NavigateToAsync<AddressingByListViewModel>(
                        new AddressingByListViewModelNavigationData
                        {
                            FileName = pick.FileName,
                            BAESAdressingItemModels = items,
                            FullPath = pick.FullName
                        }, false);
                }
                catch (Exception)
                {
                    OnLoadFileError(MultiLingualResources.AppResources.LoadFileErrorMessage);
                }
            }
        }

        /// <summary>
        /// Shows the warning without awaiting it, so callers return right after the dialog is
        /// requested.
        /// </summary>
        private void OnLoadFileError(string errorMessage)
        {
            _dialogService.ShowWarningMessage(
                MultiLingualResources.AppResources.LoadArchiveFailedTitle,
                errorMessage,
                MultiLingualResources.AppResources.Ok);
        }

        /// <summary>
        /// Passes SitesViewModel an "Extensions" entry holding only ".bclu" as its navigation data.
        /// </summary>
        private async Task NavigateToBcluPicker()
        {
            var navData = new Dictionary<string, object>
            {
                {"Extensions", new[] {".bclu"}}
            };

            await _navigationService.NavigateToAsync<SitesViewModel>(navData, false);
        }
    }
}
