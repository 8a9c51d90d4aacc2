/*
 * Adapts the shared file explorer base to the buildings level of a project. The base class
 * receives its services and a Building depth. The overrides supply what changes per level: one
 * building item for each directory, the popin titles, the move rule, and navigation on to
 * FloorsViewModel. Navigation relies on the state held in FileExplorerService: the current folder
 * is set there before the next page is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using ValviVio.Mobile.Services.Models.FileExplorer;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;


namespace ValviVio.Mobile.Core.ViewModels.FileExplorer
{
    /// <summary>
    /// File explorer level that lists the buildings of a project; opening one goes to the floors
    /// level.
    /// </summary>
    public class BuildingsViewModel : FileExplorerViewModel
    {
        
        /// <summary>
        /// All dependencies are forwarded unchanged. The only value this level adds is
        /// ConfigurationDeepness.Building, where FavoritesViewModel passes None.
        /// </summary>
        public BuildingsViewModel(
            IDialogService dialogService,
            IFileExplorerService fileExplorerService,
            INavigationService navigationService,
            IIhmService ihmService,
            IEquipmentConfigurationService equipmentService,
            IStockeurSpecificService stockeurSpecificService,
            IMessagingService messsagingService,
            IResourceService resourceService,
            IZcluServiceFactory zcluServiceFactory,
            IFilePickerService filePicker,
            IBaesContext baesContext)
            : base(
                  dialogService, 
                  fileExplorerService, 
                  navigationService, 
                  ihmService, 
                  equipmentService, 
                  stockeurSpecificService, 
                  messsagingService, 
                  resourceService, 
                  ConfigurationDeepness.Building, 
                  zcluServiceFactory,
                  filePicker,
                  baesContext)
        {
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            base.OnNavigatedTo(navigationData);
            // Returns an already completed task, so callers awaiting OnNavigatedTo continue at
            // once.
            return Task.FromResult(true);
        }

        internal override async Task NavigateToFolder(DirectoryInfo directory)
        {
            // The service's current folder must be set before navigating, as the next view model
            // lists whatever folder the service points to.
            FileExplorerService.NavigateToFolder(directory);
            // NavigationData is handed on as is, so the floors level receives the same data this
            // level was opened with.
            await NavigationService.NavigateToAsync<FloorsViewModel>(NavigationData);
        }

        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            // Each directory yields exactly one item. It is wrapped in a list because callers
            // flatten these results with SelectMany.
            return new List<FileExplorerItemViewModel> { new BuildingItemViewModel(this, dir) };
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            // isNew true gives the NewBuilding translation and false gives RenameBuilding, so the
            // same popin serves both creating and renaming.
            return isNew ? ResourceService.GetTranslationFromKey("NewBuilding") : ResourceService.GetTranslationFromKey("RenameBuilding");
        }

        /// <summary>
        /// Buildings may only be moved into a level-1 folder, keeping them directly under a
        /// project.
        /// </summary>
        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder)
        {
            // For example, a target folder at level 2 returns false, so a building cannot be moved
            // there.
            return targetFolder.Level == 1;
        }
    }
}
