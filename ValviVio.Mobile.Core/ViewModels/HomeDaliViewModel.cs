/*
 * Entry screen of the DALI section: DetectCmd queries the master through IDaliService and opens
 * FoundDaliDeviceViewModel with the returned designation as navigation data.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Services.Dali;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Xamarin.Forms;
    using ValviVio.Mobile.Services.Services;

    public class HomeDaliViewModel : ViewModelBase
    {
        #region Fields
        private readonly IDaliService _daliService;
        private readonly INavigationService _navigationService;
        private readonly IResourceService _resourceService;
        #endregion

        #region Constructors

        public HomeDaliViewModel(INavigationService navigationService, IResourceService resourceService, IDaliService daliService)
        {
            _daliService = daliService;
            _navigationService = navigationService;
            _resourceService = resourceService;

            DetectCmd = new Command(async () => await LaunchDetection());
        }
        #endregion

        #region Properties
        public ICommand DetectCmd { get; }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            // Title is set on every navigation rather than in the constructor, so it is refreshed
            // each time this page is navigated to.
            Title = _resourceService.GetTranslationFromKey("MenuDALI");

            // The navigation data itself is returned as the task result; through the Task return
            // type callers only see a completed task.
            return Task.FromResult(navigationData);

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Launch the master interrogation
        /// </summary>
        /// <returns>Task</returns>
        private async Task LaunchDetection()
        {
            IsBusy = true;

            var designation = await _daliService.GetMasterCommunication();

            // The designation string is the navigation data that FoundDaliDeviceViewModel casts
            // back with as string. IsBusy stays set until the navigation has completed.
            await _navigationService.NavigateToAsync<FoundDaliDeviceViewModel>(designation, false);

            IsBusy = false;
        }
        #endregion
    }
}
