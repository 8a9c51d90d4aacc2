using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Dali;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// Start of a DALI installation: with the gateway under the master, the master groups its
    /// gears and the addressing screen shows the first one.
    /// </summary>
    public class BeginInstallationViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDaliService _daliService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;

        public BeginInstallationViewModel(INavigationService navigationService, IDaliService daliService,
            IDialogService dialogService, IResourceService resourceService)
        {
            _navigationService = navigationService;
            _daliService = daliService;
            _dialogService = dialogService;
            _resourceService = resourceService;

            Title = _resourceService.GetTranslationFromKey("CreateDaliInstallation");
            BeginInstallationCmd = new Command(async () => await BeginInstallation());
        }

        public ICommand BeginInstallationCmd { get; }

        private async Task BeginInstallation()
        {
            IsBusy = true;
            bool created = await _daliService.CreateInstallation();
            IsBusy = false;

            if (created)
                await _navigationService.NavigateToAsync<LaunchingLightingAddressingViewModel>(false);
            else
                _dialogService.ShowWarningMessage(string.Empty, _resourceService.GetTranslationFromKey("NoAnswerFromDetector"), AppResources.Ok);
        }
    }
}
