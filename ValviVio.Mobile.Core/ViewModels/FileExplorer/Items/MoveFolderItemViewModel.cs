/*
 * Folder row for a move-destination list, indented by how deep the folder sits below the
 * explorer's root.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models;
using ValviVio.Mobile.Services.Services;
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public class MoveFolderItemViewModel : FileExplorerFolderViewModel
    {
        public MoveFolderItemViewModel(FileExplorerViewModel viewModel, DirectoryInfo directory) : base(viewModel, directory)
        {
            // Example: "/data/root/a/b" splits into 5 parts; with RootLevel 3, Level is 2 and the
            // name becomes " -  - b".
            Level = Directory.FullName.Split(Path.DirectorySeparatorChar).Length - viewModel.RootLevel;
            Name = Directory.Name;
            for (var i = 0; i < Level; i++)
            {
                Name = " - " + Name;
            }

        }

        public int Level { get; }

    }
}
