/*
 * Handles setting the detected device as master. SetAsMasterCmd either shows a "no answer"
 * warning, or confirms and moves to the master home screen, trimming the stack from
 * FoundDaliDeviceViewModel. The choice depends only on the _fakeBadResponse field, since no device
 * service is injected here.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Services;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using NS.Common.Xamarin.Forms.Services.Dialog;
    using ValviVio.Mobile.Core.MultilingualResources;

    public class NewDaliInstallationViewModel : ViewModelBase
    {
        #region Fields
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        /// <summary>
        /// Starts true, so the first command run takes the warning branch. That branch sets it to
        /// false, and nothing here sets it back.
        /// </summary>
        private bool _fakeBadResponse = true;
        #endregion

        #region Constructors

        public NewDaliInstallationViewModel(INavigationService navigationService, IDialogService dialogService,
                                            IResourceService resourceService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _resourceService = resourceService;

            SetAsMasterCmd = new Command(async () => await SetAsMasterAndNavigate());
        }
        #endregion

        #region Properties
        public ICommand SetAsMasterCmd { get; }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Set detector as master and move to configuration choice
        /// </summary>
        /// <returns>Task</returns>
        private async Task SetAsMasterAndNavigate()
        {
            //If is not OK display alert
            if(_fakeBadResponse)
            {
                // Negating a true value yields false, so every later run takes the success branch.
                _fakeBadResponse = !_fakeBadResponse;
                // The warning is called without await, and the method returns right after
                // requesting it.
                _dialogService.ShowWarningMessage(string.Empty, _resourceService.GetTranslationFromKey("NoAnswerFromDetector"), AppResources.Ok);
            }
            else
            {
                await _dialogService.ShowMessageAsync(string.Empty, _resourceService.GetTranslationFromKey("MasterWellDefined"), AppResources.Ok);
                // The confirmation message is awaited first, then the master home is pushed before
                // the stack is trimmed from FoundDaliDeviceViewModel.
                await _navigationService.NavigateToAsync<MasterDaliHomeViewModel>(false);
                _navigationService.RemoveStackRangeFromIndex(typeof(FoundDaliDeviceViewModel), false);
            }
        }
        #endregion
    }
}
