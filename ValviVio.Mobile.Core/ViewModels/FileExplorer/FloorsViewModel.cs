/*
 * Explorer level for floors inside a building, set up with ConfigurationDeepness.Floor. It
 * supplies the floor-specific hooks the FileExplorerViewModel base calls: opening a floor moves
 * the file service into that directory and pushes the spaces screen, each directory becomes a
 * floor item, popup titles come from the floor resource keys, and moves are accepted only into
 * folders at level 2.
 */
using System.Collections.Generic;
using System.IO;
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    public class FloorsViewModel : FileExplorerViewModel
    {
        public FloorsViewModel(IDialogService dialogService, IFileExplorerService fileExplorerService, INavigationService navigationService,
            IIhmService ihmService, IEquipmentConfigurationService equipmentService, IStockeurSpecificService stockeurSpecificService,
            IMessagingService messsagingService, IResourceService resourceService, IZcluServiceFactory zcluServiceFactory, IFilePickerService filePicker, IBaesContext baesContext)
            : base(dialogService, fileExplorerService, navigationService, ihmService, equipmentService, stockeurSpecificService, messsagingService, resourceService, ConfigurationDeepness.Floor, zcluServiceFactory, filePicker, baesContext)
        {

        }

        public override Task OnNavigatedTo(object navigationData)
        {
            // Base loading is started but its task is not returned. The caller gets a completed
            // task right away.
            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);
        }

        internal override async Task NavigateToFolder(DirectoryInfo directory)
        {
            FileExplorerService.NavigateToFolder(directory);
            // The service's current folder is set before the push, so SpacesViewModel lists the
            // chosen floor's contents. NavigationData is passed along unchanged.
            await NavigationService.NavigateToAsync<SpacesViewModel>(NavigationData);
        }

        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            // Returns a one-item list so the base can flatten every directory with SelectMany.
            return new List<FileExplorerItemViewModel> { new FloorItemViewModel(this, dir) };
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            // isNew chooses between the create title and the rename title.
            return isNew ? ResourceService.GetTranslationFromKey("NewFloor") : ResourceService.GetTranslationFromKey("RenameFloor");
        }

        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder)
        {
            // Only targets at level 2 are valid. A folder at any other depth refuses the move.
            return targetFolder.Level == 2;
        }
    }
}
