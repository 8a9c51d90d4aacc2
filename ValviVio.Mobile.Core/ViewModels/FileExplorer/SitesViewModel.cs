/*
 * Top-level explorer screen for loading settings, created with ConfigurationDeepness.Site. It
 * switches between three mutually exclusive sources: the user's configuration folder, the shared
 * template folder, and the favorite (macro) folder. Each mode command sets the flags, clears the
 * selection, moves the file service to the matching folder and refreshes. The current flags then
 * decide how folders are shown, which screen opening a folder pushes, whether the item menu is
 * offered, where items can be moved, and how a selection is classed. Shared and macro modes cannot
 * be entered while the base is in save-as mode.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    public class SitesViewModel : FileExplorerViewModel
    {
        /// <summary>
        /// Exactly one of the three mode flags is set by each Set*Mode method. NavigateToFolder
        /// depends on that to push a single screen.
        /// </summary>
        private bool _isMyFolder;
        private bool _isMacro;
        private bool _isShared;
        /// <summary>
        /// Cleared only in shared mode, where ShowMenu then suppresses the item menu.
        /// </summary>
        private bool _isWithOption;

        #region parameters
        public bool IsMyFolder
        {
            get { return _isMyFolder; }
            set { SetProperty(ref _isMyFolder, value); }
        }

        public bool IsShared
        {
            get { return _isShared; }
            set { SetProperty(ref _isShared, value); }
        }

        public bool IsMacro
        {
            get { return _isMacro; }
            set { SetProperty(ref _isMacro, value); }
        }

        public bool IsWithOption
        {
            get { return _isWithOption; }
            set { SetProperty(ref _isWithOption, value); }
        }

        public Command MyFoldersCmd { get; }
        public Command SharedFoldersCmd { get; }
        public Command MacroFoldersCmd { get; }
        #endregion

        public SitesViewModel(IDialogService dialogService, IFileExplorerService fileExplorerService, INavigationService navigationService,
            IIhmService ihmService, IEquipmentConfigurationService equipmentService, IStockeurSpecificService stockeurSpecificService,
            IMessagingService messsagingService, IResourceService resourceService, IZcluServiceFactory zcluServiceFactory, IFilePickerService filePicker, IBaesContext baesContext)
            : base(dialogService, fileExplorerService, navigationService, ihmService, equipmentService, stockeurSpecificService, messsagingService, resourceService, ConfigurationDeepness.Site, zcluServiceFactory, filePicker, baesContext)
        {
            // Starts in "my folders" mode with the menu enabled, which matches SetMyFolderMode
            // without its folder load.
            Title = ResourceService.GetTranslationFromKey("LoadSettings");
            IsMyFolder = true;
            IsWithOption = true;
            MyFoldersCmd = new Command(SetMyFolderMode);
            SharedFoldersCmd = new Command(SetSharedFolderMode);
            MacroFoldersCmd = new Command(SetMacroMode);
            ForceMyTitle = MultilingualResources.AppResources.MyFoldersRoot;
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            // Ensures a "ValviVio" folder exists under the root and enters it before the base loads
            // content; the lookup relies on its creation succeeding, otherwise null would be
            // passed on.
            FileExplorerService.NavigateToRootFolder();

            // This runs before the lookup below, so the "ValviVio" folder exists under the root
            // when Find runs.
            FileExplorerService.CreateFolderInCurrentFolder("ValviVio");

            var valviVioFolder = FileExplorerService.GetCurrentFolders().Find(d => d.Name.Equals("ValviVio"));
            FileExplorerService.NavigateToFolder(valviVioFolder);

            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);
        }

        internal override async Task NavigateToFolder(DirectoryInfo directory)
        {
            FileExplorerService.NavigateToFolder(directory);

            // Each mode pushes its own next level: buildings for the user's folders, a
            // SharedViewModel for templates, and favorites without navigation data for macros.
            if (IsMyFolder)
                await NavigationService.NavigateToAsync<BuildingsViewModel>(NavigationData);

            if (IsShared)
                await NavigationService.NavigateToAsync<SharedViewModel>(NavigationData);

            if (IsMacro)
                await NavigationService.NavigateToAsync<FavoritesViewModel>();
        }

        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            // Macro folders use the generic folder item. Every other mode shows directories as
            // site items.
            if (IsMacro)
                return new List<FileExplorerItemViewModel> { new FolderItemViewModel(this, dir) };
            return new List<FileExplorerItemViewModel> { new SiteItemViewModel(this, dir) };
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            return isNew ? ResourceService.GetTranslationFromKey("NewSite") : ResourceService.GetTranslationFromKey("RenameSite");
        }

        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder)
        {
            return true;
        }

        protected override void ShowMenu(object obj)
        {
            // Shared mode has IsWithOption false, so the base menu never opens there.
            if (IsWithOption)
            {
                base.ShowMenu(obj);
            }
        }

        /// <summary>
        /// Called on every mode switch so that selection flags from the previous listing do not
        /// carry over.
        /// </summary>
        private void ResetSelection()
        {
            IsFileSelected = false;
            IsFolderSelected = false;
            OneIsSelected = false;
        }

        private void SetMyFolderMode()
        {
            IsMyFolder = true;
            IsShared = false;
            IsMacro = false;
            IsWithOption = true;
            ResetSelection();
            GetMyFolder();
        }

        private void SetSharedFolderMode()
        {
            // Ignored during save-as, which keeps saving within the user's own folders.
            if (IsSaveAsMode)
                return;
            IsMyFolder = false;
            IsShared = true;
            IsMacro = false;
            IsWithOption = false;
            ResetSelection();
            GetSharedFolder();
        }
        private void SetMacroMode()
        {
            if (IsSaveAsMode)
                return;
            IsShared = false;
            IsMyFolder = false;
            IsMacro = true;
            IsWithOption = true;
            ResetSelection();
            GetMacroFolder();
        }

        private void GetSharedFolder()
        {
            FileExplorerService.NavigateToFolder(FileExplorerService.TemplateFolder);
            CurrentFolder = FileExplorerService.CurrentFolder;
            Refresh();
        }

        private void GetMacroFolder()
        {
            FileExplorerService.NavigateToFolder(FileExplorerService.FavoriteFolder);
            CurrentFolder = FileExplorerService.CurrentFolder;
            Refresh();
        }


        /// <summary>
        /// Stops when CurrentFolder is null or another mode is active. SetMyFolderMode sets
        /// IsMyFolder first, so from that path only a null CurrentFolder stops it.
        /// </summary>
        public void GetMyFolder()
        {
            if (CurrentFolder == null || !IsMyFolder)
                return;

            FileExplorerService.NavigateToFolder(FileExplorerService.ConfigurationFolder);
            CurrentFolder = FileExplorerService.CurrentFolder;
            Refresh();
        }

        protected override void ComputeMoveFolders()
        {
            if (IsMacro)
            {
                // Macro mode offers every folder under the favorite folder's name as a move
                // target, ordered by full path.
                var result = FileExplorerService.GetAllFolders(FileExplorerService.FavoriteFolder.Name);
                // When the lookup returns nothing, Folders keeps its previous contents rather than
                // being emptied.
                if (result.FirstOrDefault() != null)
                {
                    Folders = new ObservableCollection<MoveFolderItemViewModel>(result.SelectMany(BuildAllFolderViewModel).OrderBy(d => d.Directory.FullName));
                }
            }
            else
            {
                base.ComputeMoveFolders();
            }
        }

        public override void CheckSelected()
        {
            base.CheckSelected();
            // In macro mode any single selection also counts as a file. For example, selecting one
            // macro folder leaves IsFileSelected true even if the base set it false.
            IsFileSelected = IsFileSelected || (OneIsSelected && IsMacro);
        }
    }
}
