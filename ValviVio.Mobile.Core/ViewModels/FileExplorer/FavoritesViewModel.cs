/*
 * Lists the contents of the current folder in the favorites tree and lets the user move items
 * between folders under the favorite root. GetMyFolder points the shared file explorer service at
 * CurrentFolder, then rebuilds Items with folders first and MCLU files after, each group sorted by
 * name in the direction IsAlpha selects. Opening a folder changes the service's current folder
 * before a new FavoritesViewModel page is pushed, so that page reads the folder the service now
 * holds. The base class receives ConfigurationDeepness.None, and move targets are every folder
 * found under the favorite folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    public class FavoritesViewModel : FileExplorerViewModel
    {
        public FavoritesViewModel(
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
            : base(dialogService,
                   fileExplorerService, 
                   navigationService, 
                   ihmService, 
                   equipmentService, 
                   stockeurSpecificService, 
                   messsagingService, 
                   resourceService, 
                   ConfigurationDeepness.None, 
                   zcluServiceFactory,
                   filePicker,
                   baesContext)
        {
            // The page title comes from the translation key, so it follows the active language
            // when the view model is built.
            Title = ResourceService.GetTranslationFromKey("MenuFavConf");
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            // The base task is not awaited; this method returns an already completed task whether
            // or not the base work has finished.
            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Does nothing when no folder is selected. Otherwise it replaces Items entirely rather
        /// than updating it, so bindings receive a new collection.
        /// </summary>
        public void GetMyFolder()
        {
            if (CurrentFolder == null) return;

            // The service must be moved to CurrentFolder first, because GetCurrentFolders and
            // GetCurrentMCLUFiles read from the service's current folder.
            FileExplorerService.NavigateToFolder(CurrentFolder);
            List<FileExplorerItemViewModel> files;

            // IsAlpha picks ascending or descending name order for both groups, so names "B" and
            // "A" give A, B when it is true and B, A when it is false.
            if (IsAlpha)
            {
                Items = new System.Collections.ObjectModel.ObservableCollection<FileExplorerItemViewModel>(
                        FileExplorerService.GetCurrentFolders()
                                .SelectMany(BuildFolderViewModel)
                                .OrderBy(d => d.Name)
                    );

                files = FileExplorerService.GetCurrentMCLUFiles()
                                    .SelectMany(BuildFileViewModel)
                                    .OrderBy(d => d.Name).ToList();
            }
            else
            {
                Items = new System.Collections.ObjectModel.ObservableCollection<FileExplorerItemViewModel>(
                        FileExplorerService.GetCurrentFolders()
                                .SelectMany(BuildFolderViewModel)
                                .OrderByDescending(d => d.Name)
                    );

                files = FileExplorerService.GetCurrentMCLUFiles()
                                    .SelectMany(BuildFileViewModel)
                                    .OrderByDescending(d => d.Name).ToList();
            }


            // Files are appended after the folders, so folders stay at the top in either sort
            // direction.
            files.ForEach(d => Items.Add(d));
            // These run only after Items has been rebuilt for the new folder.
            ComputeMoveFolders();
            CheckSelected();

        }

        /// <summary>
        /// Updates the service's current folder, then opens another FavoritesViewModel with the
        /// same NavigationData, and that page lists the folder now held by the service.
        /// </summary>
        internal override async Task NavigateToFolder(DirectoryInfo directory)
        {
            FileExplorerService.NavigateToFolder(directory);
            await NavigationService.NavigateToAsync<FavoritesViewModel>(NavigationData, true, false);
        }

        /// <summary>
        /// Each directory becomes exactly one FolderItemViewModel. It is wrapped in a list so
        /// GetMyFolder can flatten the results with SelectMany.
        /// </summary>
        internal override List<FileExplorerItemViewModel> BuildFolderViewModel(DirectoryInfo dir)
        {
            return new List<FileExplorerItemViewModel> { new FolderItemViewModel(this, dir) };
        }

        internal override string PopinNameFromMode(bool isNew)
        {
            // Chooses the popup title: the new-folder text when creating, the rename text
            // otherwise.
            return isNew ? ResourceService.GetTranslationFromKey("NewFolder") : ResourceService.GetTranslationFromKey("RenameFolder");
        }

        internal override bool ItemsCanMoveToFolder(MoveFolderItemViewModel targetFolder)
        {
            // In favorites, every folder is accepted as a move target without further checks.
            return true;
        }

        protected override void ComputeMoveFolders()
        {
            // Gathers every folder under the favorite folder, found by its name.
            var folders = FileExplorerService.GetAllFolders(FileExplorerService.FavoriteFolder.Name);
            // If no folder is found, Folders is left unchanged rather than cleared. Sorting by
            // full path puts a parent before its children, for example ".../A" before ".../A/B".
            if (folders.FirstOrDefault() != null)
                Folders = new System.Collections.ObjectModel.ObservableCollection<MoveFolderItemViewModel>(folders
                    .SelectMany(BuildAllFolderViewModel).OrderBy(d => d.Directory.FullName));
        }
    }
}
