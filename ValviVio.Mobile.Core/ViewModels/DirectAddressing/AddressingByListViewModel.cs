/*
 * Shows the BAES addressing items of one loaded file as collapsible zone groups and saves their
 * addressed state back to a file. OnNavigatedTo takes the items either from typed navigation data
 * or from a FileInfo in a dictionary. It groups them by Zone and fills AddressingItems with one
 * GroupBAESAddressingViewModel per zone. Selecting a group row splices its child rows into that
 * same flat list, and the next selection removes them. Save either overwrites the current .bclu
 * file or hands the items to the BAES context and opens the file explorer for a save-as; the
 * "SaveOk" message from that save then updates Title and _fileFullPath, so the next Save
 * overwrites.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.ViewModels.DirectAddressing.NavigationData;
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.DirectAddressing;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing
{
    public class AddressingByListViewModel : ViewModelBase
    {
        private readonly IDirectAddressingService _addressingService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Old-generation block references, read once from the addressing service at construction;
        /// each group uses them to flag its children as IsOG.
        /// </summary>
        private readonly List<string> _oldBlocksReferences;
        private readonly IResourceService _resourceService;
        private readonly IBaesContext _baesContext;
        private readonly ILVS2FileReaderService _reader;
        private readonly IFileExplorerService _fileExplorer;
        private readonly INavigationService _navigationService;

        private ObservableCollection<ViewModelBase> _addressingItems;
        private IEnumerable<IGrouping<string, BAESAdressingItemModel>> _groupByZone;
        private ViewModelBase _selectedAddressingItemViewModel;
        private bool _isToastVisible;
        /// <summary>
        /// Path of the file the list came from or was last saved to; when it is null or empty, Save
        /// goes the save-as way.
        /// </summary>
        private string _fileFullPath;
        private string _toastText = string.Empty;

        public AddressingByListViewModel(
                INavigationService navigationService,
                IDirectAddressingService addressingService,
                IDialogService dialogService,
                IResourceService resourceService,
                IBaesContext baesContext,
                IMessagingService messagingService,
                ILVS2FileReaderService reader,
                IFileExplorerService fileExplorer)
        {
            _addressingService = addressingService;
            _dialogService = dialogService;
            _oldBlocksReferences = addressingService.OldGenerationsBlocks;
            _resourceService = resourceService;
            _baesContext = baesContext;
            _reader = reader;
            _fileExplorer = fileExplorer;
            // When a save-as completes, SaveFileSuccess adopts the new file name and path and
            // shows the saved toast.
            messagingService.Subscribe<SaveFileMessage>(this, "SaveOk", async (message) => await SaveFileSuccess(message), null);
            Title = resourceService.GetTranslationFromKey("AddressingByList");
            _navigationService = navigationService;
            SaveCmd = new Command(async o => await Save(o));
        }

        public bool IsToastVisible
        {
            get => _isToastVisible;
            set => SetProperty(ref _isToastVisible, value);
        }

        public string ToastText
        {
            get => _toastText;
            set => SetProperty(ref _toastText, value);
        }

        public ObservableCollection<ViewModelBase> AddressingItems
        {
            get => _addressingItems;
            set => SetProperty(ref _addressingItems, value);
        }

        public Command SaveCmd { get; set; }

        public ViewModelBase SelectedAddressingItemViewModel
        {
            get => _selectedAddressingItemViewModel;
            set
            {
                // Selection acts as a tap. The setter handles the row and then sets itself back to
                // null, so tapping the same row again is a real change and fires again. The nested
                // null assignment skips the switch because of the value != null test. Item rows
                // are only deselected, while group rows also toggle their children.
                if (SetProperty(ref _selectedAddressingItemViewModel, value) && value != null)
                {
                    switch (_selectedAddressingItemViewModel)
                    {
                        case BAESAdressingItemViewModel _:
                            SelectedAddressingItemViewModel = null;
                            break;
                        case GroupBAESAddressingViewModel _:
                            DealChildVisibility(_selectedAddressingItemViewModel as GroupBAESAddressingViewModel);
                            SelectedAddressingItemViewModel = null;
                            break;
                    }
                }
            }
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            List<BAESAdressingItemModel> baesAdressingItemModels = SetUpFromNavigationData(navigationData);
            // GroupBy keeps zones in order of first appearance and each zone's rows are built by
            // OrderByKey; only group rows are added, so every group starts collapsed.
            _groupByZone = baesAdressingItemModels.GroupBy(d => d.Zone);

            AddressingItems = new ObservableCollection<ViewModelBase>();

            foreach (var g in _groupByZone)
            {
                AddressingItems.Add(new GroupBAESAddressingViewModel(
                    OrderByKey(g), g.Key, _oldBlocksReferences, _resourceService));
            }

            // Runs after AddressingItems is built, handing the navigation service the
            // LoadAddressingFileViewModel type for its stack-range removal.
            _navigationService.RemoveStackRangeFromIndex(typeof(LoadAddressingFileViewModel), false);

            return Task.FromResult(true);
        }

        /// <summary>
        /// Accepts two shapes of navigation data: AddressingByListViewModelNavigationData that
        /// already holds parsed items, or a dictionary whose "ContextSerialization" entry is a
        /// FileInfo to parse with the file reader. Both set Title to the file name and record the
        /// full path. Any other input, or any exception from the cast or the reader, ends in GoBack
        /// and an empty list, so OnNavigatedTo still builds an empty AddressingItems.
        /// </summary>
        private List<BAESAdressingItemModel> SetUpFromNavigationData(object navigationData)
        {
            if (navigationData is AddressingByListViewModelNavigationData)
            {
                var data = navigationData as AddressingByListViewModelNavigationData;
                Title = data.FileName;
                _fileFullPath = data.FullPath;
                return data.BAESAdressingItemModels;
            }

            try
            {
                if (navigationData is Dictionary<string, object> data && data.ContainsKey("ContextSerialization"))
                {
                    FileInfo file = (FileInfo)data["ContextSerialization"];
                    Title = file.Name;
                    _fileFullPath = file.FullName;
                    return _reader.GetBAESAdressingItemsFromFile(new FileData(file));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            _navigationService.GoBack();

            return new List<BAESAdressingItemModel>();

        }

        /// <summary>
        /// Sorts by Numero descending because AddChild inserts each child directly after its group,
        /// which reverses them, so rows appear ascending on screen. Example: Numero 5, 3, 1 give
        /// G,5 then G,3,5 then G,1,3,5.
        /// </summary>
        private List<BAESAdressingItemViewModel> OrderByKey(IGrouping<string, BAESAdressingItemModel> items)
        {
            var test = new List<BAESAdressingItemViewModel>();

            foreach (var item in items.OrderByDescending(d => d.Numero))
            {
                test.Add(new BAESAdressingItemViewModel(
                    item, _navigationService, _addressingService, _dialogService, _resourceService));
            }

            return test;
        }

        private void AddChild(GroupBAESAddressingViewModel group)
        {
            foreach (var child in group.Children)
            {
                AddressingItems.Insert(AddressingItems.IndexOf(group) + 1, child);
            }

            group.ChildrenAreVisibile = true;
        }

        /// <summary>
        /// Decides on the ChildrenAreVisibile flag, which AddChild and RemoveChild keep in step
        /// with what AddressingItems actually contains.
        /// </summary>
        private void DealChildVisibility(GroupBAESAddressingViewModel groupBAESAddressingItemModel)
        {
            if (groupBAESAddressingItemModel.ChildrenAreVisibile)
            {
                RemoveChild(groupBAESAddressingItemModel);
            }
            else
            {
                AddChild(groupBAESAddressingItemModel);
            }
        }

        /// <summary>
        /// Removes each child by reference; Remove simply returns false for a child not present in
        /// the list.
        /// </summary>
        private void RemoveChild(GroupBAESAddressingViewModel group)
        {
            foreach (var child in group.Children)
            {
                AddressingItems.Remove(child);
            }

            group.ChildrenAreVisibile = false;
        }

        /// <summary>
        /// A title ending in ".bclu" (case-sensitive) with a known path is overwritten in place and
        /// the toast shown. Anything else, such as a freshly loaded .csv, stores the items in the
        /// BAES context and opens SitesViewModel for a save-as.
        /// </summary>
        private async Task Save(object obj)
        {
            if (Title.EndsWith(".bclu") && !string.IsNullOrEmpty(_fileFullPath))
            {
                _fileExplorer.OverwriteBclu(GetItems(), _fileFullPath);
                await ShowSaveSuccess();
            }
            else
            {
                _baesContext.SetBAESAdressingItemModels(GetItems());
                GoToFileExplorerForSaveAs();
            }
        }

        private void GoToFileExplorerForSaveAs()
        {
            _navigationService.NavigateToAsync<SitesViewModel>(new Dictionary<string, object>
            {
                { "SaveAsConfiguration", MenuConfigurationAction.Bclu},
                { "FileName", GetFileName() }
            }, false);
        }

        /// <summary>
        /// Builds the suggested save-as name by dropping the extension, e.g. "site.csv" becomes
        /// "site"; a null or empty Title is passed through unchanged.
        /// </summary>
        private string GetFileName()
        {
            if (string.IsNullOrEmpty(Title))
            {
                return Title;
            }

            return System.IO.Path.GetFileNameWithoutExtension(Title);
        }

        /// <summary>
        /// Reads items only through group rows and each group's full Children list. Collapsed
        /// groups are therefore saved too, and expanded child rows in AddressingItems are not
        /// counted twice. The order is zones first, then Numero descending.
        /// </summary>
        private List<BAESAdressingItemModel> GetItems()
        {
            List<BAESAdressingItemModel> items = new List<BAESAdressingItemModel>();

            foreach (var viewModel in AddressingItems)
            {
                if (viewModel is GroupBAESAddressingViewModel)
                {
                    List<BAESAdressingItemViewModel> viewModels = (viewModel as GroupBAESAddressingViewModel).Children;
                    items.AddRange(viewModels.Select(d => d.Item));
                    continue;
                }
            }

            return items;
        }

        private async Task SaveFileSuccess(SaveFileMessage saveFileMessage)
        {
            Title = saveFileMessage.FileName;
            _fileFullPath = saveFileMessage.FilePath;
            await ShowSaveSuccess();
        }

        /// <summary>
        /// Shows the translated "SavedConfiguration" toast for 2.5 seconds; callers awaiting this
        /// wait for the whole delay.
        /// </summary>
        private async Task ShowSaveSuccess()
        {
            ToastText = _resourceService.GetTranslationFromKey("SavedConfiguration");
            IsToastVisible = true;
            await Task.Delay(2500);
            IsToastVisible = false;
        }

    }
}
