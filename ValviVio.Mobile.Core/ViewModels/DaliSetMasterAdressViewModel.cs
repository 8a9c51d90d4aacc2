/*
 * Lets a slave detector receive its master address and leave the screen. AddGroupCmd runs
 * AddAddressToSlave, which asks IDaliService to associate the slave with its master and reports
 * the outcome in a warning dialog chosen by the returned bool. CloseCmd trims earlier pages from
 * the navigation stack before going back, so the back step does not pass through the trimmed
 * screens.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Core.MultilingualResources;
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Services;
    using ValviVio.Mobile.Services.Services.Dali;

    using NS.Common.Xamarin.Forms.ViewModels;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.Services.Dialog;

    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class DaliSetMasterAdressViewModel : ViewModelBase
    {
        #region Fields
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        private readonly IDaliService _daliService;
        #endregion


        #region Constructors

        public DaliSetMasterAdressViewModel(INavigationService navigationService, IDialogService dialogService, IResourceService resourceService, IDaliService daliService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _resourceService = resourceService;
            _daliService = daliService;

            CloseCmd = new Command(async () => await Close());
            // AddGroupCmd is bound to AddAddressToSlave even though the names differ, so bindings
            // must use AddGroupCmd.
            AddGroupCmd = new Command(async () => await AddAddressToSlave());
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public ICommand CloseCmd { get; set; }

        public ICommand AddGroupCmd { get; set; }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods
        private async Task Close()
        {
            // Both removals run before GoBack, so the back step is taken on the already trimmed
            // stack; reordering would navigate back first and trim afterwards.
            _navigationService.RemoveStackRangeFromIndex(typeof(SlaveDaliHomeViewModel), false);
            _navigationService.RemoveStackRangeFromIndex(typeof(VisualisationDaliViewModel), false);

            await _navigationService.GoBack();
        }

        private async Task AddAddressToSlave()
        {
            // IsBusy stays true for the whole round trip to the device and is cleared only after
            // the dialog call returns.
            IsBusy = true;

            if (await _daliService.AssociateSlaveToMaster())
            {
                // Success and failure both use a warning dialog with an empty title; only the
                // translation key differs.
                _dialogService.ShowWarningMessage(string.Empty,
                                                  _resourceService.GetTranslationFromKey("DaliSetMasterAddressReceived"),
                                                  AppResources.Ok);
            }
            else
            {
                _dialogService.ShowWarningMessage(string.Empty,
                                  _resourceService.GetTranslationFromKey("DaliSetMasterAddressNotReceived"),
                                   AppResources.Ok);
            }

            IsBusy = false;
        }

        #endregion

    }
}
