/*
 * Lists each folder of the current location as a space. Opening a space points the file explorer
 * service at it and pushes SpaceContentViewModel, which then lists that space's files. Loading,
 * sorting and actions come from FileExplorerViewModel. This class supplies its hooks for folder
 * items, navigation, popup titles and which move targets accept items.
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
    /// <summary>
    /// Space level; opening a space shows its content. The base is given the Space depth, the
    /// same as SpaceContentViewModel.
    /// </summary>
    public class SpacesViewModel : FileExplorerViewModel
    {
        /// <summary>
        /// Every dependency, including baesContex, goes to the base unchanged.
        /// </summary>
        public SpacesViewModel(IDialogService dialogService, IFileExplorerService fileExplorerService, INavigationService navigationService,
            IIhmService ihmService, IEquipmentConfigurationService equipmentService, IStockeurSpecificService stockeurSpecificService,
            IMessagingService messsagingService, IResourceService resourceService, IZcluServiceFactory zcluServiceFactory, IFilePickerService filePicker, IBaesContext baesContex)
            : base(dialogService, fileExplorerService, navigationService, ihmService, equipmentService, stockeurSpecificService, messsagingService, resourceService, ConfigurationDeepness.Space, zcluServiceFactory, filePicker, baesContex)
        {

        }

        public override Task OnNavigatedTo(object navigationData)
        {
            // The base's task is dropped rather than awaited, so this page reports navigation done
            // straight away.
            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);

        }

        internal override async Task NavigateToFolder(DirectoryInfo directory)
        {
            // The service's folder is set first so that the content page lists this space.
            FileExplorerService.NavigateToFolder(directory);
            // This page's NavigationData is handed on unchanged to the content page.
            await NavigationService.NavigateToAsync<SpaceContentViewModel>(NavigationData);
        }

        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            // Each directory yields exactly one SpaceItemViewModel, given this page and the
            // directory.
            return new List<FileExplorerItemViewModel> { new SpaceItemViewModel(this, dir) };
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            // isNew set to true gives the "NewSpace" text, and false gives the "RenameSpace" text.
            return isNew ? ResourceService.GetTranslationFromKey("NewSpace") : ResourceService.GetTranslationFromKey("RenameSpace");
        }

        /// <summary>
        /// A target at level 2 returns false, and one at level 3 returns true.
        /// </summary>
        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder)
        {
            // Items can only move into folders at level 3 of the move tree.
            return targetFolder.Level == 3;
        }
    }
}
