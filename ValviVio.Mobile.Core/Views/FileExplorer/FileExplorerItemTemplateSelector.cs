/*
 * Picks a list item's display template from the runtime type of its view model, using templates
 * assigned to the properties below, typically from XAML.
 */
using ValviVio.Mobile.Core.ViewModels.FileExplorer.Items;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    public class FileExplorerItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FileExplorerFileTemplate { get; set; }

        public DataTemplate SiteTemplate { get; set; }

        public DataTemplate BuildingTemplate { get; set; }

        public DataTemplate FloorTemplate { get; set; }

        public DataTemplate SpaceTemplate { get; set; }

        public DataTemplate SharedFolderTemplate { get; set; }


        /// <summary>
        /// The type checks run in order and the first match wins, so a template property left unset
        /// yields null for its type.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is FileExplorerFileViewModel)
                return FileExplorerFileTemplate;

            // Folder items reuse the site template rather than one of their own.
            if (item is FolderItemViewModel)
                return SiteTemplate;

            if (item is SiteItemViewModel)
                return SiteTemplate;

            if (item is BuildingItemViewModel)
                return BuildingTemplate;

            if (item is FloorItemViewModel)
                return FloorTemplate;

            if (item is SpaceItemViewModel)
                return SpaceTemplate;

            if (item is SharedFolderViewModel)
                return SharedFolderTemplate;

            // A null item or any unlisted type ends here, so each new item view model needs its
            // own branch above.
            throw new System.InvalidOperationException("No matching DataTemplate found.");
        }
    }
}
