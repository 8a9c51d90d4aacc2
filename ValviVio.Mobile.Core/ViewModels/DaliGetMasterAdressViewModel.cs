/*
 * Asks the Dali service for the master address when GetAddressCmd runs and marks the model busy
 * while waiting. On success it moves on to the set-master-address screen; otherwise it shows a
 * translated warning and stays.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Dali;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class DaliGetMasterAdressViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        private readonly IDaliService _daliService;

        public DaliGetMasterAdressViewModel(INavigationService navigationService, IDialogService dialogService, 
            IResourceService resourceService, IDaliService daliService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _resourceService = resourceService;
            _daliService = daliService;

            // The lambda awaits the lookup, so Execute returns to the caller before the lookup
            // finishes.
            GetAddressCmd = new Command(async () => await GetAddressFromMaster());
        }

        public System.Windows.Input.ICommand GetAddressCmd { get; set; }

        /// <summary>
        /// Nothing needs loading on arrival, so this returns an already completed task.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        async Task GetAddressFromMaster()
        {
            IsBusy = true;

            // Only this boolean result picks the branch below.
            var success = await _daliService.GetMasterAddress();

            if (success)
            {
                await _navigationService.NavigateToAsync<DaliSetMasterAdressViewModel>(false);
            }
            else
            {
                // The warning has an empty title and a message looked up by its resource key.
                _dialogService.ShowWarningMessage(string.Empty, _resourceService.GetTranslationFromKey("DaliGetMasterAddressNotReceived"), AppResources.Ok);
            }

            // Runs after either branch, so the busy flag is cleared whether or not navigation
            // happened.
            IsBusy = false;
        }
    }
}
