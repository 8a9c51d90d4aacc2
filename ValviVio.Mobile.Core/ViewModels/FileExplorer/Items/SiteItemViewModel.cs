/*
 * Folder row for a site directory; it only sets its own icon glyph at size 25.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models;
using ValviVio.Mobile.Services.Services;
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public class SiteItemViewModel : FileExplorerFolderViewModel
    {
        public SiteItemViewModel(FileExplorerViewModel viewModel, DirectoryInfo directory) : base(viewModel, directory)
        {
            SitePic = FormattedText.ImageWithText(25, '\ue935', "calberixV1", 0, string.Empty);
        }
    }
}
