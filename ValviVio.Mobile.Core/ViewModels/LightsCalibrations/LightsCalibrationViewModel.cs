/*
 * Provides the entry page for light calibration, where the user picks manual or automatic. Each
 * choice removes this page from navigation and opens the CP wizard when the current application
 * key is IrCP, otherwise the general wizard. Navigation errors are caught and only written to the
 * console.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class LightsCalibrationViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;

        public LightsCalibrationViewModel(INavigationService navigationService, IResourceService resourceService, IEquipmentConfigurationService equipmentConfigurationService)
        {
            Title = resourceService.GetTranslationFromKey("CalibrationLightsTitle");
            ManualCmd = new Command(async () => await GoToManual());
            AutomaticCmd = new Command(async () => await GoToAutomatic());

            _navigationService = navigationService;
            _equipmentConfigurationService = equipmentConfigurationService;
            
            // Runs after the commands are set, so LightPic is ready before the page is bound.
            ComputeAssets();
        }

        public FormattedString LightPic { get; set; }
        public Command ManualCmd { get; set; }
        public Command AutomaticCmd { get; set; }
        public string CalberixCharcoal { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        private void ComputeAssets()
        {
            // Builds a 100-size glyph image with the "calberixV1" text for the page picture.
            LightPic = FormattedText.ImageWithText(100, '\ue907', "calberixV1");
        }

        private async Task GoToManual()
        {
            try
            {
                // Removed before navigating, so the page is already gone even if the navigation
                // that follows fails.
                _navigationService.RemoveViewModel<LightsCalibrationViewModel>();
                // The IrCP key selects the CP manual wizard, and return skips the general manual
                // wizard.
                if(_equipmentConfigurationService.CurrentApplicationKey == ApplicationKey.IrCP)
                {
                    await _navigationService.NavigateToAsync<CPManualCalibrationViewModel>(false);
                    return;
                }

                await _navigationService.NavigateToAsync<ManualCalibrationViewModel>(false);
            }
            catch
            {
                Console.WriteLine("Navigation Failed");
            }
        }
        private async Task GoToAutomatic()
        {
            try
            {
                // Same order as GoToManual: remove this page, then pick the CP or the general
                // automatic wizard.
                _navigationService.RemoveViewModel<LightsCalibrationViewModel>();
                if (_equipmentConfigurationService.CurrentApplicationKey == ApplicationKey.IrCP)
                {
                    await _navigationService.NavigateToAsync<CPAutomaticCalibrationViewModel>(false);
                    return;
                }

                await _navigationService.NavigateToAsync<AutomaticCalibrationViewModel>(false);
            }
            catch
            {
                Console.WriteLine("Navigation Failed");
            }
        }
    }
}
