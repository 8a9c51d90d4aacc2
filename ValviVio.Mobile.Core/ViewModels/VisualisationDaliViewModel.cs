/*
 * Screen for visualising a DALI installation. The start command asks the DALI service to begin
 * identification, and the associate command opens the page for getting a master address; nothing
 * is loaded when the page opens.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Dali;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Command = Xamarin.Forms.Command;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class VisualisationDaliViewModel : ViewModelBase
    {
        private readonly IResourceService _resourceService;
        private readonly IDaliService _daliService;
        private readonly INavigationService _navigationService;
      
        public VisualisationDaliViewModel(INavigationService navigationService, IResourceService resourceService, IDaliService daliService)
        {
            _daliService = daliService;
            _navigationService = navigationService;
            _resourceService = resourceService;

            StartCmd = new Command(async () => { await StartIdentify(); });
            AssociateCmd = new Command(async () => { await Associate(); });

            Title = _resourceService.GetTranslationFromKey("VisuDaliInstallation");
        }

        public ICommand StartCmd { get; set; }

        public ICommand AssociateCmd { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        private async Task StartIdentify()
        {
            // The command only awaits the service, and the view model keeps no state about the
            // identification.
            await _daliService.StartIdentify();
        }

        private async Task Associate()
        {
            await _navigationService.NavigateToAsync<DaliGetMasterAdressViewModel>(false);
        }
    }
}
