/*
 * Row for one file in a file explorer list. It keeps the FileInfo and shows a name without
 * extension and the creation date, as a UTC short date string. It also carries a download icon and
 * a flag that says whether the row can be checked.
 */
using System;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models;
using ValviVio.Mobile.Services.Services;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public class FileExplorerFileViewModel : FileExplorerItemViewModel
    {
        public FileExplorerFileViewModel(FileExplorerViewModel viewModel, FileInfo file) : base(viewModel)
        {
            File = file;
            // Strips the extension for display, e.g. "report.xml" becomes "report"; a file with no
            // extension keeps its full name.
            Name = string.IsNullOrEmpty(file.Extension) ? file.Name : file.Name.Replace(file.Extension, string.Empty);
            CreateTime = file.CreationTimeUtc.ToShortDateString();
            DownloadPic = FormattedText.ImageWithText(30, '\ue91e', "calberixV1", 0, string.Empty);
            CanBeChecked = true;

            // Files are always checkable, except in a SitesViewModel, where IsMyFolder decides.
            if (viewModel is SitesViewModel)
            {
                CanBeChecked = (viewModel as SitesViewModel).IsMyFolder;
            }

        }
        
        public FormattedString DownloadPic { get; set; }
        public string CreateTime { get; set; }
        public bool CanBeChecked { get; set; }

        public FileInfo File { get; set; }
    }
}
