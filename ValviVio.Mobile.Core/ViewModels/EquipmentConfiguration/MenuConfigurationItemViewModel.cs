/*
 * Holds an icon source and a MenuConfigurationAction for one configuration menu entry; navigating
 * to it completes immediately, and both values are set by whoever creates it.
 */
using ValviVio.Mobile.Services.Enums.FileExplorer;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class MenuConfigurationItemViewModel : ViewModelBase
    {
        public MenuConfigurationItemViewModel() { }

        public string IconSource { get; set; }

        public MenuConfigurationAction Action { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
    }
}
