/*
 * Folder item for the buildings level that sets its SitePic to a size-25 icon glyph drawn with the
 * "calberixV1" font.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public class BuildingItemViewModel : FileExplorerFolderViewModel
    {
        public BuildingItemViewModel(FileExplorerViewModel viewModel, DirectoryInfo directory)
            : base(viewModel, directory)
        {
            SitePic = FormattedText.ImageWithText(25, '\ue936', "calberixV1");
        }
    }
}
