/*
 * Offers two ways into addressing: ByListCmd opens LoadAddressingFileViewModel and DirectCmd opens
 * DirectAddressingViewModel. Arrival on the page sets up no state.
 */
using ValviVio.Mobile.Core.Helpers;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.Services.Navigation;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing
{
    public class SelectAddressingViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public SelectAddressingViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            ByListCmd = new Command(GoToAddressingByList);
            DirectCmd = new Command(GotToDirectAddressing);
        }
        public Command ByListCmd { get; set; }
        public Command DirectCmd { get; set; }

        
        /// <summary>
        /// Built once when the view model is created and not changed afterwards.
        /// </summary>
        public FormattedString AddressingPic { get; set; } = FormattedText.ImageWithText(100, '\uE905', "calberixV1");

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        private void GotToDirectAddressing(object obj)
        {
            // The navigation task is not awaited, so the command returns before the page opens;
            // GoToAddressingByList works the same way.
            _navigationService.NavigateToAsync<DirectAddressingViewModel>(false);
        }

        private void GoToAddressingByList(object obj)
        {
            _navigationService.NavigateToAsync<LoadAddressingFileViewModel>(false);
        }
    }
}
