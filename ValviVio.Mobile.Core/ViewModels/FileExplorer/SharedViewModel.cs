/*
 * Explorer for shared folders, created with ConfigurationDeepness.None. It has no depth-specific
 * popup title and accepts moves into any folder. Opening a folder pushes another SharedViewModel,
 * so browsing deeper stacks screens of the same type. GetMyFolder reloads the listing of
 * CurrentFolder. It builds folder items first and then .clu/.mclu file items, both sorted by name
 * in the direction IsAlpha selects, and then recomputes move targets and selection state.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    public class SharedViewModel : FileExplorerViewModel
    {
        public SharedViewModel(IDialogService dialogService, IFileExplorerService fileExplorerService, INavigationService navigationService,
            IIhmService ihmService, IEquipmentConfigurationService equipmentService, IStockeurSpecificService stockeurSpecificService,
            IMessagingService messsagingService, IResourceService resourceService, IZcluServiceFactory zcluServiceFactory, IFilePickerService filePicker, IBaesContext baesContext)
            : base(dialogService, fileExplorerService, navigationService, ihmService, equipmentService, stockeurSpecificService, messsagingService, resourceService, ConfigurationDeepness.None, zcluServiceFactory,  filePicker, baesContext)
        {

        }

        public override Task OnNavigatedTo(object navigationData)
        {
            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);
        }

        internal override async Task NavigateToFolder(DirectoryInfo directory)
        {
            FileExplorerService.NavigateToFolder(directory);
            // The two extra flags are passed to the navigation service as given. The pushed
            // instance reads the folder the service was just moved into.
            await NavigationService.NavigateToAsync<SharedViewModel>(NavigationData, true, false);
        }

        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            return new List<FileExplorerItemViewModel> { new SharedFolderViewModel(this, dir) };
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            // An empty title, because shared folders have no create or rename popup text of their
            // own.
            return string.Empty;
        }

        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel folder)
        {
            return true;
        }

        /// <summary>
        /// Does nothing until CurrentFolder is set. The service is moved to it first, so the Get
        /// calls below list that folder.
        /// </summary>
        public void GetMyFolder()
        {
            if (CurrentFolder == null)
                return;

            FileExplorerService.NavigateToFolder(CurrentFolder);
            List<FileExplorerItemViewModel> files;

            // Folders and files are sorted separately, and files are appended after the folders.
            // For example, with IsAlpha and folders B and A and files x.clu and a.clu, the order
            // is A, B, a.clu, x.clu. Without IsAlpha it is B, A, x.clu, a.clu.
            if (IsAlpha)
            {
                Items = new ObservableCollection<FileExplorerItemViewModel>(FileExplorerService.GetCurrentFolders().SelectMany(BuildFolderViewModel).OrderBy(d => d.Name));
                files = FileExplorerService.GetCurrentCLUAndMCLUFiles().SelectMany(BuildFileViewModel).OrderBy(d => d.Name).ToList();
            }
            else
            {
                Items = new ObservableCollection<FileExplorerItemViewModel>(FileExplorerService.GetCurrentFolders().SelectMany(BuildFolderViewModel).OrderByDescending(d => d.Name));
                files = FileExplorerService.GetCurrentCLUAndMCLUFiles().SelectMany(BuildFileViewModel).OrderByDescending(d => d.Name).ToList();
            }

            files.ForEach(d => Items.Add(d));

            // Both steps run after Items is rebuilt, because move targets and selection flags
            // depend on the new list.
            ComputeMoveFolders();
            CheckSelected();
        }
    }
}
