/*
 * Plain folder row; its icon glyph at size 25 is the same one SharedFolderViewModel uses.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models;
using ValviVio.Mobile.Services.Services;
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public class FolderItemViewModel : FileExplorerFolderViewModel
    {
        public FolderItemViewModel(FileExplorerViewModel viewModel, DirectoryInfo directory) : base(viewModel, directory)
        {
            SitePic = FormattedText.ImageWithText(25, '\ue92d', "calberixV1", 0, string.Empty);
        }

    }
}
