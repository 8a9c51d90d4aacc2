/*
 * Carries a list of BAESAdressingItemModel together with a file name and full path, passed as
 * navigation data.
 */
using ValviVio.Mobile.Services.Services.BAES;
using System.Collections.Generic;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing.NavigationData
{
    public class AddressingByListViewModelNavigationData
    {
       public List<BAESAdressingItemModel> BAESAdressingItemModels { get; set; }

        public string FileName { get; set; }
        public string FullPath { get; set; }
    }
}
