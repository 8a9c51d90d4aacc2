/*
 * Master home screen: offers creating, verifying and viewing a DALI installation, erasing the DALI
 * system and switching the device to slave. The three installation commands only push
 * BeginInstallation, VerificationDali or VisualisationDali view models. Erasing and switching to
 * slave both ask for a yes/no confirmation, call IDaliService under IsBusy and show a confirmation
 * only when the service returns true; a false result shows nothing. After a successful switch the
 * screen moves to SlaveDaliHomeViewModel and trims the stack from HomeDaliViewModel, mirroring
 * SlaveDaliHomeViewModel's switch to master.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Services.Services;
    using ValviVio.Mobile.Core.MultilingualResources;
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Services.Dali;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using NS.Common.Xamarin.Forms.Services.Dialog;

    public class MasterDaliHomeViewModel : ViewModelBase
    {
        #region Fields
        private readonly INavigationService _navigationService;
        private readonly IResourceService _resourceService;
        private readonly IDaliService _daliService;
        private readonly IDialogService _dialogService;
        #endregion

        #region Constructors

        public MasterDaliHomeViewModel(INavigationService navigationService, IDaliService daliService,
                                        IResourceService resourceService,
                                        IDialogService dialogService)
        {
            _navigationService = navigationService;
            _resourceService = resourceService;
            _daliService = daliService;
            _dialogService = dialogService;

            // Title is also used as the caption of every dialog this screen shows.
            Title = _resourceService.GetTranslationFromKey("Master");

            CreateInstallationCmd = new Command(async () => await CreateInstallation());
            VerifDaliInstallationCmd = new Command(async () => await VerifDaliInstallation());
            VisualDaliInstallationCmd = new Command(async () => await VisualDaliInstallation());
            DeleteDaliInstallationCmd = new Command(async () => await DeleteInstallation());
            SetAsSlaveCmd = new Command(async () => await SetAsSlave());
        }
        #endregion

        #region Properties

        public ICommand CreateInstallationCmd { get; }

        public ICommand VerifDaliInstallationCmd { get; }

        public ICommand VisualDaliInstallationCmd { get; }

        public ICommand DeleteDaliInstallationCmd { get; }

        public ICommand SetAsSlaveCmd { get; }

        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Creation of an installation
        /// </summary>
        /// <returns>Task</returns>
        private async Task CreateInstallation()
        {
            await _navigationService.NavigateToAsync<BeginInstallationViewModel>(false);
        }

        /// <summary>
        /// Verification of the installation
        /// </summary>
        /// <returns>Task</returns>
        private async Task VerifDaliInstallation()
        {
            // Verification and visualisation are pure navigation; no service call is made here.
            await _navigationService.NavigateToAsync<VerificationDaliViewModel>(false);
        }

        /// <summary>
        /// Visualisation of the installation
        /// </summary>
        /// <returns>Task</returns>
        private async Task VisualDaliInstallation()
        {
            await _navigationService.NavigateToAsync<VisualisationDaliViewModel>(false);
        }

        /// <summary>
        /// Deleting of the installation
        /// </summary>
        /// <returns>Task</returns>
        private async Task DeleteInstallation()
        {
            // Declining the dialog returns without touching the service.
            if (await _dialogService.ShowMessageAsync(Title,
                                    _resourceService.GetTranslationFromKey("ShouldDeleteDali"),
                                    AppResources.Yes,
                                    AppResources.No))
            {
                // IsBusy is raised only after the user confirms, so the confirmation dialog is
                // shown while the screen is not busy.
                IsBusy = true;

                var result = await _daliService.EraseDaliSystem();

                // IsBusy is cleared as soon as the erase call returns, before any result dialog is
                // awaited.
                IsBusy = false;

                // A false result ends the command silently; no failure message is shown.
                if(result)
                {
                    await _dialogService.ShowMessageAsync(Title,
                                    _resourceService.GetTranslationFromKey("DeleteDaliDone"),
                                    AppResources.Ok);
                }
            }
        }

        private async Task SetAsSlave()
        {
            // Same confirmation, busy flag, service call and result check order as
            // DeleteInstallation, but a true result also changes screen.
            if (await _dialogService.ShowMessageAsync(Title,
                                    _resourceService.GetTranslationFromKey("ShouldSetAsSlaveDali"),
                                    AppResources.Yes,
                                    AppResources.No))
            {
                IsBusy = true;

                var result = await _daliService.SetAsSlave();

                IsBusy = false;

                if (result)
                {
                    await _dialogService.ShowMessageAsync(Title,
                                    _resourceService.GetTranslationFromKey("SetAsSlaveDaliDone"),
                                    AppResources.Ok);

                    // The success dialog is awaited first, then the slave home is pushed, and only
                    // afterwards is the stack trimmed from HomeDaliViewModel.
                    await _navigationService.NavigateToAsync<SlaveDaliHomeViewModel>(false);
                    _navigationService.RemoveStackRangeFromIndex(typeof(HomeDaliViewModel), false);
                }
            }
        }
        #endregion
    }
}
