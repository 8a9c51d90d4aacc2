/*
 * Shared base for folder rows: it holds the DirectoryInfo, takes its name for display, and leaves
 * SitePic for subclasses to set.
 */
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public abstract class FileExplorerFolderViewModel : FileExplorerItemViewModel
    {
        private DirectoryInfo _directory;

        protected FileExplorerFolderViewModel(FileExplorerViewModel viewModel, DirectoryInfo directory) : base(viewModel)
        {
            Directory = directory;
            Name = directory.Name;
        }


        /// <summary>
        /// Plain field-backed property with no change notification, unlike Name.
        /// </summary>
        public DirectoryInfo Directory
        {
            get { return _directory; }
            set { _directory = value; }
        }

        public Xamarin.Forms.FormattedString SitePic { get; set; }
    }
}
