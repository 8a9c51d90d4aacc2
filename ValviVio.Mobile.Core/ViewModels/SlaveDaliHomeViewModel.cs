/*
 * Slave home screen. AskGroupCmd asks the device for its groups and opens
 * GroupDaliForSlaveViewModel only when IDaliService reports success. SetAsMasterCmd switches the
 * device to master after a yes/no confirmation. A successful switch shows a confirmation, pushes
 * MasterDaliHomeViewModel and trims the navigation stack from HomeDaliViewModel, mirroring the
 * switch to slave on the master home.
 */
namespace ValviVio.Mobile.Core.ViewModels
{

    using ValviVio.Mobile.Core.MultilingualResources;
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Services;
    using ValviVio.Mobile.Services.Services.Dali;
    using NS.Common.Xamarin.Forms.Services.Dialog;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class SlaveDaliHomeViewModel : ViewModelBase
    {
        #region Fields
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        private readonly IDaliService _daliService;
        private readonly IResourceService _resourceService;
        #endregion

        #region Constructors

        public SlaveDaliHomeViewModel(INavigationService navigationService, IDaliService daliService,
                                      IResourceService resourceService, IDialogService dialogService)
        {
            _dialogService = dialogService;
            _navigationService = navigationService;
            _daliService = daliService;
            _resourceService = resourceService;

            Title = _resourceService.GetTranslationFromKey("Slave");

            AskGroupCmd = new Command(async () => await NavigateToAskGroup());
            SetAsMasterCmd = new Command(async () => await NavigateToSetAsMaster());
        }

        #endregion

        #region Properties
        public ICommand AskGroupCmd { get; }
        public ICommand SetAsMasterCmd { get; }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods

        private async Task NavigateToAskGroup()
        {
            // A false result leaves the user on this screen with no message. After a true result,
            // GroupDaliForSlaveViewModel builds its rows from the service's CurrentGroups when it
            // refreshes.
            if(await _daliService.AskGroups())
            {
                await _navigationService.NavigateToAsync<GroupDaliForSlaveViewModel>(false);
            }
        }

        private async Task NavigateToSetAsMaster()
        {
            // Declining skips the service call entirely; IsBusy is raised only after a yes.
            if (await _dialogService.ShowMessageAsync(Title,
                                    _resourceService.GetTranslationFromKey("ShouldSetAsMasterDali"),
                                    AppResources.Yes,
                                    AppResources.No))
            {
                IsBusy = true;

                var result = await _daliService.SetAsMaster();

                // IsBusy drops before the success dialog, and a false result ends the command
                // without any message.
                IsBusy = false;

                if (result)
                {
                    await _dialogService.ShowMessageAsync(Title,
                                    _resourceService.GetTranslationFromKey("SetAsMasterDaliDone"),
                                    AppResources.Ok);

                    // The master home is pushed before the stack is trimmed from
                    // HomeDaliViewModel, in the same order as the other role-switch paths.
                    await  _navigationService.NavigateToAsync<MasterDaliHomeViewModel>(false);

                    _navigationService.RemoveStackRangeFromIndex(typeof(HomeDaliViewModel), false);
                }
            }
        }
        #endregion
    }
}
