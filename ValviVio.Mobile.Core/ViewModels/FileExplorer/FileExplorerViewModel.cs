/*
 * Lists the subfolders and files of one folder under the file service's root, tracks which of them
 * are selected, and runs create, rename, delete, duplicate, move, sort and select-all actions on
 * that selection, rebuilding the listing after each one. OnNavigatedTo reads the navigation data
 * (extensions, action, optional file name), takes the service's current folder and calls
 * GetMyFolder, which rebuilds Items, the move targets and the selection flags. GetMyFolder reads
 * _extensions, so ReadExtensions has to run before it. Tapping an item either hands a folder to
 * the subclass or opens a file on a page chosen by its extension and the current action. Selected
 * items can also be packed with a definition.json into an archive and passed to the stockeur
 * service, and picked archives are extracted into the current folder after a
 * configuration-deepness check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Xamarin.Forms;

using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Plugin.FilePicker.Abstractions;

using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.ViewModels.DirectAddressing;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Messages;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    /// <summary>
    /// Holds the listing and selection state for one folder; the abstract members below decide how
    /// folders are built, navigated into and offered as move targets, and how popins are titled.
    /// </summary>
    public abstract class FileExplorerViewModel : ViewModelBase
    {
        /// <summary>
        /// Key that ReadExtensions looks up in a Dictionary&lt;string, object&gt; navigation
        /// payload; its value is read as a string array.
        /// </summary>
        public const string NavigationDataExtensionsKey = "Extensions";

        /// <summary>
        /// ComputeDuplicateIconCode picks the folder code when any selected item is a folder and
        /// the file code otherwise.
        /// </summary>
        private const string DuplicateFolderIconCode = "\ue93a";
        private const string DuplicateFileIconCode = "\ue93b";

        private readonly IIhmService _ihmService;
        private readonly IDialogService _dialogService;
        private readonly IStockeurSpecificService _stockeurSpecificService;
        private readonly IMessagingService _messsagingService;
        private readonly IZcluServiceFactory _zcluServiceFactory;
        private readonly IFilePickerService _filePicker;
        private readonly IBaesContext _baesContext;

        private ObservableCollection<FileExplorerItemViewModel> _items;
        private FileExplorerItemViewModel _selectedFileExplorerItemViewModel;
        private MoveFolderItemViewModel _selectedFolderItemViewModel;

        /// <summary>
        /// Backs IsPopin, the visibility of the name popin used both to create a folder and to
        /// rename the selection.
        /// </summary>
        private bool _isCreating;
        private bool _isMenu;
        private string _newSiteName;
        private bool _isFolderSelected;
        private bool _isFileSelected;
        private bool _isMovePopin;
        private ObservableCollection<MoveFolderItemViewModel> _folders;
        private ObservableCollection<MoveFolderItemViewModel> _moveFolders;
        private string _namePopin;
        private bool _oneIsSelected;
        private string _duplicateIconCode;
        private bool _isSaveAsMode;
        /// <summary>
        /// Set by ReadExtensions on every navigation; GetMyFolder checks it for ".bclu", so it must
        /// be set before the first listing.
        /// </summary>
        private string[] _extensions;

        public int RootLevel { get; set; }
        public DirectoryInfo CurrentFolder { get; set; }

        public bool IsAlpha { get; set; }
        /// <summary>
        /// Only SelectAll flips this; selecting items one by one does not update it, so the next
        /// SelectAll flips from the last value SelectAll itself set.
        /// </summary>
        public bool IsAllSelected { get; set; }
        public string NamePopin 
        {
            get => _namePopin;
            set => SetProperty(ref _namePopin, value);
        }
        public MenuConfigurationAction Action { get; set; }

        public string NewSiteName
        {
            get => _newSiteName;
            set => SetProperty(ref _newSiteName, value);
        }
        public bool IsPopin
        {
            get => _isCreating;
            set => SetProperty(ref _isCreating, value);
        }
        public bool IsMovePopin
        {
            get => _isMovePopin;
            set => SetProperty(ref _isMovePopin, value);
        }
        public bool IsMenu
        {
            get => _isMenu;
            set => SetProperty(ref _isMenu, value);
        }
        public bool IsFolderSelected
        {
            get => _isFolderSelected;
            set => SetProperty(ref _isFolderSelected, value);
        }
        public bool IsFileSelected
        {
            get => _isFileSelected;
            set => SetProperty(ref _isFileSelected, value);
        }
        public bool OneIsSelected 
        {
            get =>  _oneIsSelected;
            set => SetProperty(ref _oneIsSelected, value);
        }
        public string DuplicateIconCode
        {
            get => _duplicateIconCode;
            set => SetProperty(ref _duplicateIconCode, value);
        }
        public bool IsSaveAsMode
        {
            get => _isSaveAsMode;
            set => SetProperty(ref _isSaveAsMode, value);
        }

        public FileNamePopinViewModel FileNamePopinViewModel { get; }

        public FormattedString SortPic { get; set; }
        public FormattedString SelectAllPic { get; set; }
        public FormattedString LoadFilePic { get; set; }
        public FormattedString CreateFolderPic { get; set; }
        /// <summary>
        /// Builds a fresh list on each read, so it reflects the selection at that moment; it needs
        /// Items to have been built by GetMyFolder.
        /// </summary>
        public List<FileExplorerItemViewModel> SelectedItems => Items.ToList().FindAll(d => d.IsSelected);

        public ObservableCollection<FileExplorerItemViewModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public ObservableCollection<MoveFolderItemViewModel> Folders
        {
            get => _folders;
            set => SetProperty(ref _folders, value);
        }

        public ObservableCollection<MoveFolderItemViewModel> MoveFolders
        {
            get =>  _moveFolders;
            set => SetProperty(ref _moveFolders, value);
        }

        public MoveFolderItemViewModel SelectedFolderItemViewModel
        {
            get => _selectedFolderItemViewModel;
            // The old item is deselected before the new one is stored, and the new one is marked
            // only when SetProperty reports a change. Assigning the item already held therefore
            // leaves it deselected while it is still the stored value.
            set
            {
                if (_selectedFolderItemViewModel is object)
                    _selectedFolderItemViewModel.IsSelected = false;

                if (SetProperty(ref _selectedFolderItemViewModel, value) && value is object)
                    _selectedFolderItemViewModel.IsSelected = true;
            }
        }

        public FileExplorerItemViewModel SelectedFileExplorerItemViewModel
        {
            get => _selectedFileExplorerItemViewModel;
            // A tap becomes navigation: a folder goes to the abstract NavigateToFolder and a file
            // to NavigateToFile. The field is then cleared without a change notification, so
            // tapping the same item again counts as a new value. While IsBusy is set, the value is
            // stored and no navigation happens.
            set
            {
                if (SetProperty(ref _selectedFileExplorerItemViewModel, value) && value is object && !IsBusy)
                {
                    if (_selectedFileExplorerItemViewModel is FileExplorerFolderViewModel vm)
                        NavigateToFolder(vm.Directory);

                    if (_selectedFileExplorerItemViewModel is FileExplorerFileViewModel fileViewModel)
                        NavigateToFile(fileViewModel.File);

                    _selectedFileExplorerItemViewModel = null;
                }
            }
        }

        public Command CreateFolderCmd { get; private set; }
        public Command CancelCmd { get; private set; }
        public Command SaveFolderCmd { get; private set; }
        public Command ShowMenuCmd { get; private set; }
        public Command RenameFolderCmd { get; private set; }
        public Command DeleteFolderCmd { get; private set; }
        public Command DuplicateFolderCmd { get; private set; }
        public Command MoveFileCmd { get; private set; }
        public Command MoveFileToFolderCmd { get; private set; }
        public Command SortCmd { get; private set; }
        public Command SelectAllCmd { get; private set; }
        public Command LoadFileCmd { get; private set; }
        public Command ExitCommand { get; private set; }
        public Command ShareFileInCloudCommand { get; private set; }
        public Command DownloadFileInCloudCommand { get; private set; }
        private Command _saveAsCmd;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public Command SaveAsCommand => _saveAsCmd ?? (_saveAsCmd = new Command(SaveAs));
        public Command RefreshCmd { get; private set; }

        /// <summary>
        /// Raw payload from the last OnNavigatedTo; ReadExtensions reads its Extensions entry.
        /// </summary>
        protected object NavigationData { get; private set; }
        protected ConfigurationDeepness ConfigurationDeepness { get; private set; }
        protected INavigationService NavigationService { get; }
        protected IResourceService ResourceService { get; }
        protected IFileExplorerService FileExplorerService { get; }

        protected FileExplorerViewModel(IDialogService dialogService, IFileExplorerService fileExplorerService, INavigationService navigationService, IIhmService ihmService, IEquipmentConfigurationService equipmentConfigurationService, IStockeurSpecificService stockeurSpecificService, IMessagingService messsagingService, IResourceService resourceService, ConfigurationDeepness configurationDeepness, IZcluServiceFactory zcluServiceFactory, IFilePickerService filePickerService, IBaesContext baesContext)
        {
            FileExplorerService = fileExplorerService;
            NavigationService = navigationService;
            ResourceService = resourceService;
            _ihmService = ihmService;
            _dialogService = dialogService;
            _stockeurSpecificService = stockeurSpecificService;
            _messsagingService = messsagingService;
            _zcluServiceFactory = zcluServiceFactory;
            _filePicker = filePickerService;
            _baesContext = baesContext;
            ConfigurationDeepness = configurationDeepness;

            // Example: a root of "/data/ValviVio" splits into "", "data" and "ValviVio", which is 3
            // parts, so RootLevel is 4. That is the part count of a path one level below the root.
            RootLevel = FileExplorerService.RootFolder.FullName.Split(Path.DirectorySeparatorChar).Length + 1;
            // Both name commands open the same popin; true means create a new folder, false means
            // rename the current selection.
            CreateFolderCmd = new Command(() => ShowSetNamePopin(true));
            RenameFolderCmd = new Command(() => ShowSetNamePopin(false));
            CancelCmd = new Command(CloseCreateFolder);
            SaveFolderCmd = new Command(SaveFolder);
            ShowMenuCmd = new Command(ShowMenu);
            DeleteFolderCmd = new Command(async () => await ShowComfirmPopin());
            DuplicateFolderCmd = new Command(DuplicateFolder);
            MoveFileCmd = new Command(ShowMovePopin);
            MoveFileToFolderCmd = new Command(MoveFileToFolder);
            SortCmd = new Command(SortList);
            SelectAllCmd = new Command(SelectAll);
            ExitCommand = new Command(ExitFileExplorer);
            LoadFileCmd = new Command(async () => await LoadFile(null));
            ShareFileInCloudCommand = new Command(async () => await ShareFile());
            DownloadFileInCloudCommand = new Command(async () => await DownloadFile());
            RefreshCmd = new Command(RefreshFilesAndFolder);

            // The flags start cleared, and the duplicate icon starts as the folder code until the
            // first CheckSelected recomputes it.
            IsFileSelected = false;
            IsFolderSelected = false;
            OneIsSelected = false;
            IsAlpha = true;
            DuplicateIconCode = DuplicateFolderIconCode;
            // Menu icons are built once here and are not rebuilt on later navigations.
            ComputeMenu();

            FileNamePopinViewModel = new FileNamePopinViewModel(NavigationService, FileExplorerService, _ihmService, equipmentConfigurationService, ResourceService, messsagingService, baesContext);
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            NavigationData = navigationData;

            // Must come before GetMyFolder below, which reads _extensions.
            ReadExtensions();
            // All three overlays are closed on every arrival, so returning to this page shows none
            // of them open.
            IsMenu = false;
            IsPopin = false;
            IsMovePopin = false;

            // A payload that is not a Dictionary<string, object> reaches ComputeAction as null.
            Action = FileExplorerService.ComputeAction(navigationData as Dictionary<string, object>);

            // Macro and Bclu count as save-as too; the same two actions also set the popin's
            // AsMacro and AsBaes flags below.
            IsSaveAsMode = Action == MenuConfigurationAction.SaveAs
                || Action == MenuConfigurationAction.Macro
                || Action == MenuConfigurationAction.Bclu;

            CurrentFolder = FileExplorerService.CurrentFolder;
            // A non-empty ForceMyTitle replaces the folder name as the page title.
            Title = string.IsNullOrEmpty(ForceMyTitle) ? CurrentFolder.Name : ForceMyTitle;

            GetMyFolder();

            FileNamePopinViewModel.AsMacro = Action == MenuConfigurationAction.Macro;
            FileNamePopinViewModel.AsBaes = Action == MenuConfigurationAction.Bclu;

            // An optional "FileName" entry pre-fills the popin's file name; ToString is used, so a
            // value of any type is accepted.
            if (navigationData is Dictionary<string, object> dictionaryData
                && dictionaryData.TryGetValue("FileName", out var fileName))
                FileNamePopinViewModel.NewFileName = fileName.ToString();

            return Task.FromResult(true);
        }

        protected string ForceMyTitle { get; set; } = string.Empty;

        /// <summary>
        /// Recomputes the three flags from Items. Any selected file sets IsFileSelected, any other
        /// selected item counts as a folder, and either sets OneIsSelected. Example: one file and
        /// one folder selected sets all three to true; nothing selected leaves all three false and
        /// gives the file duplicate icon.
        /// </summary>
        public virtual void CheckSelected()
        {
            IsFileSelected = false;
            IsFolderSelected = false;
            OneIsSelected = false;

            foreach (var item in Items)
            {
                if (item.IsSelected && item is FileExplorerFileViewModel)
                {
                    IsFileSelected = true;
                    OneIsSelected = true;
                }
                if (item.IsSelected && !(item is FileExplorerFileViewModel))
                {
                    IsFolderSelected = true;
                    OneIsSelected = true;
                }
            }
            DuplicateIconCode = ComputeDuplicateIconCode();
        }
        
        private void GetMyFolder()
        {
            // With no current folder, the method returns before touching Items, Folders or the
            // flags.
            if (CurrentFolder == null)
                return;
            // The service is moved to CurrentFolder before the GetCurrent calls below query it.
            FileExplorerService.NavigateToFolder(CurrentFolder);

            if (IsAlpha)
            {
                // Folders are added first and files are appended after them, each group sorted on
                // its own. Folders therefore always come before files: ascending gives folders
                // Alpha, Beta, then files x.clu, y.clu.
                Items = new ObservableCollection<FileExplorerItemViewModel>(FileExplorerService.GetCurrentFolders().SelectMany(BuildFolderViewModel).OrderBy(d => d.Name));
                // ".bclu" files are requested only when the navigation extensions include them.
                FileExplorerService.GetCurrentCLUAndMCLUFiles(_extensions.Contains(".bclu")).SelectMany(BuildFileViewModel).OrderBy(d => d.Name).ToList().ForEach(d => Items.Add(d));
            }
            else
            {
                // Descending mode reverses each group but still keeps folders before files.
                Items = new ObservableCollection<FileExplorerItemViewModel>(FileExplorerService.GetCurrentFolders().SelectMany(BuildFolderViewModel).OrderByDescending(d => d.Name));
                FileExplorerService.GetCurrentCLUAndMCLUFiles(_extensions.Contains(".bclu")).SelectMany(BuildFileViewModel).OrderByDescending(d => d.Name).ToList().ForEach(d => Items.Add(d));
            }

            // Every action that calls GetMyFolder also refreshes the move targets and the
            // selection flags through these two calls.
            ComputeMoveFolders();
            CheckSelected();
        }

        internal abstract Task NavigateToFolder(DirectoryInfo directory);

        /// <summary>
        /// Returns a list so SelectMany can flatten it, which lets a subclass produce any number of
        /// items per folder.
        /// </summary>
        internal abstract List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir);

        /// <summary>
        /// Wraps each file in exactly one FileExplorerFileViewModel that points back to this view
        /// model.
        /// </summary>
        internal List<FileExplorerItemViewModel> BuildFileViewModel(FileInfo file)
        {
            return new List<FileExplorerItemViewModel>()
            {
                new FileExplorerFileViewModel(this, file)
            };
        }

        /// <summary>
        /// One move target per folder, used by ComputeMoveFolders.
        /// </summary>
        internal List<MoveFolderItemViewModel> BuildAllFolderViewModel(DirectoryInfo dir)
        {
            return new List<MoveFolderItemViewModel>()
            {
                new MoveFolderItemViewModel(this, dir)
            };
        }

        /// <summary>
        /// Toggling the menu also closes both popins, which keeps the overlays exclusive in the
        /// same way the other show methods do.
        /// </summary>
        protected virtual void ShowMenu(object obj)
        {
            IsMovePopin = false;
            IsPopin = false;
            IsMenu = !IsMenu;
        }

        protected virtual void RefreshFilesAndFolder(object obj)
        {
            GetMyFolder();
        }

        /// <summary>
        /// Takes every folder the service returns for "ValviVio" and orders them by full path, so a
        /// parent sorts before its subfolders. An empty result keeps the previous Folders, which is
        /// null until the first non-empty load.
        /// </summary>
        protected virtual void ComputeMoveFolders()
        {
            var folders = FileExplorerService.GetAllFolders("ValviVio");

            if (folders.FirstOrDefault() is object)
                Folders = new ObservableCollection<MoveFolderItemViewModel>(folders.SelectMany(BuildAllFolderViewModel).OrderBy(d => d.Directory.FullName));
        }

        /// <summary>
        /// Subclass filter; ShowMovePopin applies it only when the selection contains a folder.
        /// </summary>
        internal abstract bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder);

        /// <summary>
        /// Deletes every selected item after the user accepts the warning; Cancel leaves files and
        /// listing untouched. Folders and files go through their own service calls, and the listing
        /// is rebuilt once at the end.
        /// </summary>
        private async Task ShowComfirmPopin()
        {
            var confirm = await _dialogService.ShowMessageAsync(ResourceService.GetTranslationFromKey("Warning"), ResourceService.GetTranslationFromKey("DeleteAll"), ResourceService.GetTranslationFromKey("Ok"), ResourceService.GetTranslationFromKey("Cancel"));
            if (confirm)
            {
                SelectedItems.ForEach(d => {
                    if (d is FileExplorerFolderViewModel vm)
                        FileExplorerService.DeleteFolder(vm.Directory);

                    if (d is FileExplorerFileViewModel file)
                        FileExplorerService.DeleteFile(file.File);
                });

                GetMyFolder();
            }
        }

        private void SaveFolder(object obj)
        {
            // Re-points the service at this page's folder so that a create below lands here.
            FileExplorerService.NavigateToFolder(CurrentFolder);
            // Accepts only a-z, A-Z, digits, space, underscore, dot and the listed accented
            // letters: "Site 2.v1" passes and "Site/2" fails. The empty string also matches, which
            // is why the length is checked first.
            Regex rg = new Regex(@"^[a-zA-Z0-9 _éèêàâÉÈÊÀÂ.]*$");
            // The name must also differ from every listed item's name, compared case-sensitively.
            // On failure the popin stays open and a red toast is shown.
            if (NewSiteName.Length > 0 && !Items.ToList().Exists(d => d.Name.Equals(NewSiteName)) && rg.IsMatch(NewSiteName))
            {
                IsPopin = false;
                PerformModifications();
                GetMyFolder();
            }
            else
            {
                _ihmService.ShowToastTop(ResourceService.GetTranslationFromKey("InvalidName"), System.Drawing.Color.Red, System.Drawing.Color.White);
            }
        }

        /// <summary>
        /// With a selection, every selected item is renamed; with none, a folder is created in the
        /// current folder. Every name after the first gets a counter suffix in Items order: "Site"
        /// applied to three items gives "Site", "Site1" and "Site2".
        /// </summary>
        private void PerformModifications()
        {
            if (SelectedItems.Exists(d => d.IsSelected))
            {
                var i = 0;
                SelectedItems.ForEach(d =>
                {
                    var number = i == 0 ? string.Empty : i.ToString();
                    RenameFileExplorerItem(d, NewSiteName + number);
                    i++;
                });
            }
            else
            {
                FileExplorerService.CreateFolderInCurrentFolder(NewSiteName);
            }
        }

        /// <summary>
        /// Folders take the name as given, while files keep their extension: renaming a.clu to
        /// "Site" gives Site.clu.
        /// </summary>
        private void RenameFileExplorerItem(FileExplorerItemViewModel viewModel, string name)
        {
            if (viewModel is FileExplorerFolderViewModel vm)
                FileExplorerService.RenameFolder(vm.Directory, name);

            if (viewModel is FileExplorerFileViewModel fileViewModel)
                FileExplorerService.RenameFile(fileViewModel.File, name + fileViewModel.File.Extension);
        }

        private void ShowMovePopin(object obj)
        {
            if (SelectedItems.Any(item => item is FileExplorerFolderViewModel))
            {
                // The full paths of the selected folders are used to keep a folder from being
                // moved into itself.
                var selectedFolders = SelectedItems.OfType<FileExplorerFolderViewModel>().Select(f => f.Directory.FullName).ToList();
                // A target is dropped when its full path contains a selected folder's full path as
                // a substring. This removes each selected folder and everything below it.
                var allowedFolders = Folders.Where(f => !selectedFolders.Any(f.Directory.FullName.Contains));

                // The remaining targets then pass through the subclass's ItemsCanMoveToFolder.
                MoveFolders = new ObservableCollection<MoveFolderItemViewModel>(
                    allowedFolders.Where(ItemsCanMoveToFolder)
                );
            }
            else
            {
                // With only files selected, every folder is offered, and MoveFolders shares the
                // same collection instance as Folders.
                MoveFolders = Folders;
            }

            IsMenu = false;
            IsPopin = false;
            IsMovePopin = true;
        }

        /// <summary>
        /// Each selected folder or file is duplicated by the service with AppResources.Copy passed
        /// along, and then the listing is rebuilt.
        /// </summary>
        private void DuplicateFolder()
        {
            FileExplorerService.NavigateToFolder(CurrentFolder);
            SelectedItems.ForEach(d => {
                if (d is FileExplorerFolderViewModel vm)
                    FileExplorerService.DuplicateFolder(vm.Directory, AppResources.Copy);

                if (d is FileExplorerFileViewModel file)
                    FileExplorerService.DuplicateFile(file.File, AppResources.Copy);
            });

            GetMyFolder();
        }

        /// <summary>
        /// Closes the move popin first. Without a chosen destination nothing is moved, but the
        /// listing is still rebuilt.
        /// </summary>
        private void MoveFileToFolder()
        {
            FileExplorerService.NavigateToFolder(CurrentFolder);
            IsMovePopin = false;
            if (SelectedFolderItemViewModel is object)
            {
                SelectedItems.ForEach(d => {
                    if (d is FileExplorerFileViewModel file)
                        FileExplorerService.MoveFileIntoFolder(file.File, SelectedFolderItemViewModel.Directory);

                    if (d is FileExplorerFolderViewModel vm)
                        FileExplorerService.MoveFolderIntoDestinationFolder(vm.Directory, SelectedFolderItemViewModel.Directory);
                });
            }

            GetMyFolder();
        }

        /// <summary>
        /// Cancel closes the menu and both popins without applying the typed name.
        /// </summary>
        private void CloseCreateFolder(object obj)
        {
            CloseMenu();
            IsMovePopin = false;
            IsPopin = false;
        }

        private void CloseMenu()
        { 
            IsMenu = false;
        }

        internal abstract string PopinNameFromMode(bool isNew);
        private void ShowSetNamePopin(bool isNew)
        {
            NamePopin = PopinNameFromMode(isNew);

            // IsFileSelected comes from the last CheckSelected and is read before the create path
            // clears the selection below.
            if (IsFileSelected)
                NamePopin = ResourceService.GetTranslationFromKey("ChangeName");

            // Create mode deselects every item, so PerformModifications takes its create-folder
            // branch instead of renaming.
            if (isNew)
            {
                SelectedItems.ForEach(d =>
                {
                    d.IsSelected = false;
                });
            }
            
            NewSiteName = "";

            // The name field is pre-filled only when exactly one item is selected; with several
            // selected it stays empty.
            if (SelectedItems.Count == 1)
            {
                NewSiteName = SelectedItems.First().Name;
            }

            IsPopin = true;
            IsMenu = false;
            IsMovePopin = false;
        }

        /// <summary>
        /// Flips the sort direction and reloads, which builds new item view models in the new
        /// order.
        /// </summary>
        private void SortList(object obj)
        {
            IsAlpha = !IsAlpha;
            IsMenu = false;
            GetMyFolder();
        }

        /// <summary>
        /// Every item is set to the new toggled value, so a second call clears all items even if
        /// some were deselected by hand in between.
        /// </summary>
        private void SelectAll(object obj)
        {
            IsAllSelected = !IsAllSelected;
            foreach (var item in Items)
            {
                item.IsSelected = IsAllSelected; 
            }
            IsMenu = false;
            CheckSelected();
        }

        #region File Zclu
        /// <summary>
        /// Picks an archive, checks that it fits this page's ConfigurationDeepness, and extracts it
        /// into the current folder. A null pick or a name without the archive extension only closes
        /// the menu.
        /// </summary>
        private async Task LoadFile(object obj)
        {
            FileExplorerService.NavigateToFolder(CurrentFolder);
            IFileDataAbstraction file = await _filePicker.PickZcluFile();

            if (file is object && file.FileName.EndsWith(AppResources.ExtensionArchiveProprietaire))
            {
                // The archive service is disposed at the end of the using block, also when the
                // early return below is taken.
                using (var zcluService = _zcluServiceFactory.Generate(FileExplorerService, file.GetStream()))
                {
                    if (!zcluService.VerifyConfigurationDeepnessCompatibility(ConfigurationDeepness))
                    {
                        // The resource key is "ConfigurationDeepness" followed by the archive's
                        // level, and its translated text is placed into the warning message.
                        var currentFileLevelResourceKey = string.Format("ConfigurationDeepness{0}", zcluService.ArchiveDefinition.FileLevel);
                        var currentFileLevelResourceName = AppResources.ResourceManager.GetString(currentFileLevelResourceKey, AppResources.Culture);

                        _dialogService.ShowWarningMessage(AppResources.LoadArchiveFailedTitle, string.Format(AppResources.LoadArchiveFailedMessage, currentFileLevelResourceName), AppResources.Ok);
                        // Returning here skips both the reload and CloseMenu.
                        return;
                    }

                    // Extraction targets the folder the service was pointed at at the start of
                    // this method.
                    zcluService.ExtractToFileExplorerCurrentFolder();
                }
                GetMyFolder();
            }

            CloseMenu();
        }
        #endregion

        private void ComputeMenu()
        {
            SortPic = FormattedText.ImageWithText(20, '\ue924', "calberixV1", 0, string.Empty);
            LoadFilePic = FormattedText.ImageWithText(20, '\ue91e', "calberixV1", 0, string.Empty);
            SelectAllPic = FormattedText.ImageWithText(20, '\ue926', "calberixV1", 0, string.Empty);
            CreateFolderPic = FormattedText.ImageWithText(20, '\ue927', "calberixV1", 0, string.Empty);
        }

        private void NavigateToFile(FileInfo file)
        {
            // Runs on the main thread and wraps the navigation in a loading message. A ".bclu"
            // extension, compared case-sensitively, opens addressing by list whatever the action.
            // Other files open the compare page as a modal for Compare, or the configuration page
            // for LoadParameters and Bclu. Any other action only shows and closes the loading
            // message.
            Device.BeginInvokeOnMainThread(async () =>
            {
                _ihmService.ShowLoadingMessage();

                if (file.Extension == ".bclu")
                {
                    // The FileInfo itself is passed under "ContextSerialization".
                    await NavigationService.NavigateToAsync<AddressingByListViewModel>(new Dictionary<string, object>
                        {
                            { "ContextSerialization", file},
                        }, isRootNavigate: false);
                }
                else
                {
                    switch (Action)
                    {
                        case MenuConfigurationAction.Compare:
                            await NavigationService.NavigateToModalAsync<EquipmentCompareViewModel>(new Dictionary<string, object> 
                            {
                                { "ContextSerialization", file },
                            }, isRootNavigate: false);
                            break;
                        case MenuConfigurationAction.LoadParameters:
                        case MenuConfigurationAction.Bclu:
                            await NavigationService.NavigateToAsync<EquipmentConfigurationViewModel>(new Dictionary<string, object>
                            {
                                { "ContextSerialization", file},
                            }, isRootNavigate: false);
                            break;
                        default:
                            break;
                    }
                }

                _ihmService.CloseLoadingMessage();
            });
        }

        private string ComputeDuplicateIconPath()
        {
            string svgPath = AppResources.DuplicateIconFilePath;

            if (Items.OfType<FileExplorerFolderViewModel>().Any(i => i.IsSelected))
                svgPath = AppResources.DuplicateIconFolderPath;

            return svgPath;
        }

        private string ComputeDuplicateIconCode()
        {
            // With nothing selected, the file code is returned.
            if (!Items.OfType<FileExplorerFolderViewModel>().Any(i => i.IsSelected))
                return DuplicateFileIconCode;

            return DuplicateFolderIconCode;
        }

        private void SaveAs(object obj)
        {
            FileNamePopinViewModel.IsSavePopinVisible = true;
        }

        private void ExitFileExplorer(object obj)
        {
            // The stack is built from the navigation list without the current page, so its top is
            // the list's last element. Explorer pages are popped from the top until another kind
            // of page is there, and that page's type is passed on. Example: with [Home, Explorer,
            // Explorer, current], both explorers are popped and Home's type is used.
            Stack<ViewModelBase> stackViewModels = new Stack<ViewModelBase>(NavigationService.GetViewModels().FindAll(x => !x.Equals(NavigationService.GetCurrentViewModel())));
            while (stackViewModels.Peek() is FileExplorerViewModel) stackViewModels.Pop();
            NavigationService.RemoveStackRangeFromIndex(stackViewModels.Peek().GetType(), false);

            NavigationService.GoBack();
        }

        private async Task DownloadFile()
        {
            // Calls OpenFileFromSystemAsync with the root path, then subscribes so that each
            // FileDownloadedMessage sent as "FileInStockeurDownloaded" reloads the listing. A new
            // subscription is made on every call.
            _stockeurSpecificService.OpenFileFromSystemAsync(FileExplorerService.RootFolder.ToString());
            _messsagingService.Subscribe<FileDownloadedMessage>(
                this,
                "FileInStockeurDownloaded",
                OnFileInStockeurDownloadedMessageReceived);
        }

        private void OnFileInStockeurDownloadedMessageReceived(FileDownloadedMessage message)
        {
            GetMyFolder();
        }

        /// <summary>
        /// Copies the selection into a temporary folder in the root, keeping each item's path below
        /// the root. It then adds definition.json, zips that folder into an archive beside it,
        /// passes the archive path to SaveFileInCloud and deletes the temporary folder. The archive
        /// file stays in the root.
        /// </summary>
        private async Task ShareFile()
        {
            string rootFolder = FileExplorerService.RootFolder.ToString();

            DateTime datenow = DateTime.Now;
            // The format is the 12-hour hour, minutes, seconds and milliseconds, so 2:05:09.123 PM
            // gives "020509123".
            string zipName = datenow.ToString("hhmmssfff");

            DirectoryInfo directoryOrigin = new DirectoryInfo(rootFolder);
            string fullPath = Path.Combine(rootFolder, zipName);

            SelectedItems.ForEach(d => {
                if (d is FileExplorerFileViewModel fileViewModel)
                {
                    // The file path is wrapped as a DirectoryInfo so that CopyFileInFolder can
                    // walk up its parents.
                    var atomicFile = new DirectoryInfo(fileViewModel.File.FullName);

                    CopyFileInFolder(atomicFile, fullPath, fileViewModel.File);
                }

                if (d is FileExplorerFolderViewModel vm)
                {
                    var atomicFolder = new DirectoryInfo(vm.Directory.FullName);
                    CopyFolderInFolder(atomicFolder, fullPath);
                }
            });

            TryAddArchiveDefinitionFile(fullPath);

            // Any exception from creating the archive is caught and logged, and the upload below
            // still gets the archive path. With nothing selected the temporary folder is never
            // created, so the zip step ends up in this catch.
            try
            {
                ZipFile.CreateFromDirectory(fullPath, Path.Combine(rootFolder, zipName + AppResources.ExtensionArchiveProprietaire));
            }
            catch (Exception)
            {
                Console.WriteLine("ZipFile already exist");
            }

            await _stockeurSpecificService.SaveFileInCloud(null, null, Path.Combine(rootFolder, zipName + AppResources.ExtensionArchiveProprietaire));
            
            // The temporary copy is removed only after the upload has been awaited.
            if (Directory.Exists(fullPath))
                Directory.Delete(fullPath, true);
        }

        /// <summary>
        /// Writes the page's ConfigurationDeepness as JSON into definition.json, using the
        /// ArchiveDefinition type whose FileLevel LoadFile reports on a mismatch. Nothing is
        /// written when no item was copied, because the folder then does not exist.
        /// </summary>
        private void TryAddArchiveDefinitionFile(string fullPath)
        {
            var fileToPackInfo = new DirectoryInfo(fullPath);

            if (fileToPackInfo.Exists)
            {
                var definition = new ArchiveDefinition { FileLevel = ConfigurationDeepness };
                string serializedDefinition = JsonConvert.SerializeObject(definition);
                File.WriteAllText(Path.Combine(fullPath, "definition.json"), serializedDefinition);
            }
        }

        /// <summary>
        /// Copies a file into the export folder, rebuilding its folder chain under the export
        /// folder. Worked example with the root named "ValviVio": a file at ValviVio/A/B/f.clu starts
        /// from "B" and records B at slot 0 and A at slot 1, so the counter is 1. The copy then
        /// lands at export/A/B/f.clu. A file directly in the root gives -1 and lands at
        /// export/f.clu. A file in ValviVio/A gives 0 and lands at export/A/f.clu.
        /// </summary>
        private void CopyFileInFolder(DirectoryInfo directory, string pathCible, FileInfo file)
        {
            string variableTemporaire = directory.Parent.Name;
            Directory.CreateDirectory(pathCible);
            int compteur = 0;
            // Holds up to 20 ancestor names, nearest first, filled in by CreateArborescence.
            string[] tableauTemporaire = new string[20];
            (compteur, tableauTemporaire, variableTemporaire) = CreateArborescence(compteur, directory, variableTemporaire, tableauTemporaire);

            // -1 means the file sits directly in the root.
            if (compteur < 0)
            {
                File.Copy(directory.FullName, Path.Combine(pathCible, file.Name));
            }
            else if (compteur == 0)
            {
                string pathTemporaire1 = Path.Combine(pathCible, directory.Parent.Name);
                Directory.CreateDirectory(Path.Combine(pathCible, directory.Parent.Name));
                File.Copy(directory.FullName, Path.Combine(pathTemporaire1, file.Name));
            }
            else
            {
                // Starts from the outermost ancestor and appends names inward down to slot 0,
                // creating each level on the way.
                string pathTemporaire = Path.Combine(pathCible, tableauTemporaire[compteur]);
                // Combining with an already rooted path returns that path, so with an absolute
                // pathCible this creates pathTemporaire itself.
                Directory.CreateDirectory(Path.Combine(pathCible, pathTemporaire));
                while (compteur > 0)
                {
                    compteur--;
                    pathTemporaire = Path.Combine(pathTemporaire, tableauTemporaire[compteur]);
                    Directory.CreateDirectory(Path.Combine(pathCible, pathTemporaire));
                }
                File.Copy(directory.FullName, Path.Combine(pathTemporaire, file.Name));
            }
        }

        /// <summary>
        /// Walks up from directory, storing each ancestor name in the next slot and counting the
        /// ones that are not the root. The walk stops at the first ancestor whose name equals the
        /// root folder's name, and that name sits one slot past the returned index. The final
        /// decrement makes the count the index of the outermost non-root ancestor, or -1 when the
        /// starting name is already the root's.
        /// </summary>
        private (int, string[], string) CreateArborescence(int compteur, DirectoryInfo directory, string variableTemporaire, string[] tableauTemporaire)
        {
            DirectoryInfo directoryInfo = directory;
            while (variableTemporaire != FileExplorerService.RootFolder.Name)
            {
                directoryInfo = directoryInfo.Parent;
                variableTemporaire = directoryInfo.Name;
                tableauTemporaire[compteur] = variableTemporaire;
                if (variableTemporaire != FileExplorerService.RootFolder.Name)
                {
                    compteur++;
                }
            }
            compteur--;
            return (compteur, tableauTemporaire, variableTemporaire);
        }

        /// <summary>
        /// Copies a folder, with its subfolders, into the export folder under the same relative
        /// path it has below the root. Here the walk starts from the folder's own name, so the
        /// chain holds only its ancestors. ValviVio/A gives -1 and lands at export/A. ValviVio/A/B
        /// gives 0 and lands at export/A/B. ValviVio/A/B/C gives 1 and lands at export/A/B/C.
        /// </summary>
        private void CopyFolderInFolder(DirectoryInfo directory, string pathCible)
        {
            Directory.CreateDirectory(pathCible);
            string variableTemporaire = directory.Name;
            int compteur = 0;
            string[] tableauTemporaire = new string[20];
            (compteur, tableauTemporaire, variableTemporaire) = CreateArborescence(compteur, directory, variableTemporaire, tableauTemporaire);

            if (compteur < 0)
            {
                string pathTemporaire = Path.Combine(pathCible, directory.Name);
                DirectoryCopy(directory.FullName, pathTemporaire, true);
            }
            else
            {
                if (compteur == 0)
                {
                    // 0 means the only ancestor below the root is the folder's parent.
                    string pathTemporaire = Path.Combine(pathCible, directory.Parent.Name);
                    DirectoryCopy(directory.FullName, Path.Combine(pathTemporaire, directory.Name), true);
                }
                else
                {
                    string pathTemporaire = Path.Combine(pathCible, tableauTemporaire[compteur]);
                    Directory.CreateDirectory(Path.Combine(pathCible, pathTemporaire));
                    compteur--;
                    // Appends the remaining ancestors inward down to slot 0. The intermediate
                    // folders are not created one by one here, because DirectoryCopy creates the
                    // whole destination path.
                    while (compteur >= 0)
                    {
                        pathTemporaire = Path.Combine(pathTemporaire, tableauTemporaire[compteur]);
                        compteur--;
                    }
                    DirectoryCopy(directory.FullName, Path.Combine(pathTemporaire, directory.Name), true);
                }
            }
        }

        /// <summary>
        /// Recursive copy: it creates the destination and copies each file without overwriting, so
        /// an existing file of the same name throws IOException. It then recurses into each
        /// subfolder when copySubDirs is true, and the subfolder list is read before any copying
        /// starts.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
        #region helpers

        /// <summary>
        /// A missing key, or a payload that is not a Dictionary&lt;string, object&gt;, gives an
        /// empty array, so GetMyFolder then passes false for ".bclu".
        /// </summary>
        private void ReadExtensions()
        {
            if (NavigationData is Dictionary<string, object> dictionary
                && dictionary.ContainsKey(NavigationDataExtensionsKey))
            {
                _extensions = dictionary[NavigationDataExtensionsKey] as string[];
            }
            else
            {
                _extensions = new string[] { };
            }
        }

        /// <summary>
        /// Lets other code in the assembly reload the listing, with the same effect as RefreshCmd.
        /// </summary>
        internal void Refresh()
        {
            GetMyFolder();
        }

        #endregion
    }
}
