/*
 * Serves as the last level of the file explorer, opened by SpacesViewModel after it has pointed
 * the file explorer service at a space. Listing, sorting and file actions come from
 * FileExplorerViewModel. This class only fills the hooks that decide folder items, folder opening,
 * the popup title and move targets, and each hook gives a fixed answer.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    /// <summary>
    /// Leaf page of the hierarchy: subfolders are not listed or opened, and nothing can be moved
    /// in.
    /// </summary>
    public class SpaceContentViewModel : FileExplorerViewModel
    {
        /// <summary>
        /// All services are forwarded unchanged, with ConfigurationDeepness.Space as the depth
        /// given to the base.
        /// </summary>
        public SpaceContentViewModel(IDialogService dialogService, IFileExplorerService fileExplorerService, INavigationService navigationService,
            IIhmService ihmService, IEquipmentConfigurationService equipmentService, IStockeurSpecificService stockeurSpecificService,
            IMessagingService messsagingService, IResourceService resourceService, IZcluServiceFactory zcluServiceFactory, IFilePickerService filePicker, IBaesContext baesContext)
            : base(dialogService, fileExplorerService, navigationService, ihmService, equipmentService, stockeurSpecificService, messsagingService, resourceService, ConfigurationDeepness.Space, zcluServiceFactory, filePicker, baesContext)
        {

        }

        public override Task OnNavigatedTo(object navigationData)
        {
            // The base call's task is not awaited, so the completed task below is returned at
            // once.
            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);
        }

        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            // An empty list hides any subfolders at this level.
            return new List<FileExplorerItemViewModel>();
        }

        internal override Task  NavigateToFolder(DirectoryInfo directory)
        {
            // Completes at once without changing the service's folder or navigating.
            return Task.FromResult(true);
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            // isNew is ignored, so creating and renaming both get the "NewBuilding" title.
            return ResourceService.GetTranslationFromKey("NewBuilding");
        }

        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder)
        {
            // Every target is refused whatever its level, whereas SpacesViewModel accepts level 3.
            return false;
        }
    }
}
