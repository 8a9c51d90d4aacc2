using ValviVio.Mobile.Core.ViewModels.Tutoriel;
using ValviVio.Mobile.Services.Services.Storage;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// First detail page of the shell: sends the user to the tutorial, or straight to the
    /// connection screen once "never show again" was ticked.
    /// </summary>
    public class SwitchViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;

        public SwitchViewModel(INavigationService navigationService, IStorageService storageService)
        {
            _navigationService = navigationService;
            _storageService = storageService;
        }

        /// <summary>
        /// The target replaces this page, so it runs once per start.
        /// </summary>
        public void SwitchNavigation()
        {
            if (_storageService.TryRead(StorageKey.NeverShowAgain, out bool neverShowAgain) && neverShowAgain)
                _navigationService.NavigateToAsync<ConnectionViewModel>(true);
            else
                _navigationService.NavigateToAsync<TutorielViewModel>(true);
        }
    }
}
