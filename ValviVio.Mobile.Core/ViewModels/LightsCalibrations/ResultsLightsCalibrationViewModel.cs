/*
 * Presents the final light calibration verdict. The constructor asks the current calibration
 * service once for its application key and result, and turns the result into a picture, a colour
 * and a localized label. These properties have no change notification, so their values are fixed
 * before any view binds. The two commands either return to the calibration page with the laser
 * off, or dispose the calibration manager and leave the calibration modal.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class ResultsLightsCalibrationViewModel : ViewModelBase
    {
        private readonly IResourceService _resourceService;
        private readonly INavigationService _navigationService;
        private readonly ICalibrationManagerService _calibrationManagerService;
        /// <summary>
        /// Read once; decides whether the too-much result uses the longer panel message.
        /// </summary>
        private ApplicationKey _currentApplicationKey;
        
        public ResultsLightsCalibrationViewModel(INavigationService navigationService,
            ICalibrationManagerService calibrationManagerService,
            IResourceService resourceService)
        {
            _resourceService = resourceService;
            _navigationService = navigationService;
            _calibrationManagerService = calibrationManagerService;
            _currentApplicationKey = calibrationManagerService.CalibrationService.CurrentApplicationKey;
            
            Title = _resourceService.GetTranslationFromKey("ResultsCalibrationLightsTitle");
            CloseCalibrationCmd = new Command(async () => await GoToScan());
            BackCmd = new Command(async () => await GoBack());

            // Runs after Title is set, because the panel too-much case clears it.
            ComputeAssets(calibrationManagerService.CalibrationService.GetResult());
        }
        
        public string LightPic { get; set; }
        
        public Color Color { get; set; }

        public string ResultLabel { get; set; }
        
        public Command CloseCalibrationCmd { get; set; }
        
        public Command BackCmd { get; set; }
        
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// If the navigation service reports a calibration page as current, its laser is switched
        /// off before this modal is closed.
        /// </summary>
        public async Task GoBack()
        {
            if (_navigationService.GetCurrentViewModel() is CalibrationViewModelBase calibrationViewModel)
            {
                calibrationViewModel.SendLaserMessage(Laser.LaserOff);
            }
            await _navigationService.CloseModal();
        }

        /// <summary>
        /// Disposes the calibration manager first, then closes this modal and calls GoBack on the
        /// navigation service. Any exception is only written to the console, so the remaining steps
        /// are skipped without notice to the user.
        /// </summary>
        private async Task GoToScan()
        {
            try
            {
                _calibrationManagerService.Dispose();
                await _navigationService.CloseModal();
                await _navigationService.GoBack();
            }
            catch
            {
                System.Console.WriteLine("Can't close modal");
            }
        }

        /// <summary>
        /// Each listed result picks an image, a colour resource and a label. The colour falls back
        /// to Green when there is no current Application. A result not listed leaves all three at
        /// their defaults.
        /// </summary>
        private void ComputeAssets(CalibrationResult result)
        {
            switch (result)
            {
                case CalibrationResult.Failed:
                    LightPic = "Failed_Calibrated.png";
                    Color = Application.Current != null
                        ? (Color) Application.Current.Resources["CalibrationFailed"]
                        : Color.Green;
                    ResultLabel = _resourceService.GetTranslationFromKey("CalibrationFailed");
                    break;
                case CalibrationResult.TooMuch:
                    LightPic = "Too_Much_Calibrated.png";
                    Color = Application.Current != null
                        ? (Color) Application.Current.Resources["CalibrationTooMuch"]
                        : Color.Green;
                    // For the panel application, the title is emptied and the label gets two more
                    // lines of localized text, separated by newlines.
                    if (_currentApplicationKey.Equals(ApplicationKey.Panel))
                    {
                        Title = string.Empty;
                        ResultLabel = _resourceService.GetTranslationFromKey("CalibrationTooMuch") + "\n" + 
                                      _resourceService.GetTranslationFromKey("CalibrationShutLights") + "\n" +
                                      _resourceService.GetTranslationFromKey("CalibrationShutCurtents");
                    }
                    else
                    {
                        ResultLabel = _resourceService.GetTranslationFromKey("CalibrationTooMuch");
                    }

                    break;
                case CalibrationResult.NotEnough:
                    LightPic = "Enough_Calibrated.png";
                    Color = Application.Current != null
                            ? (Color) Application.Current.Resources["CalibrationEnough"]
                            : Color.Green;
                    ResultLabel = _resourceService.GetTranslationFromKey("CalibrationEnough");
                    break;
                case CalibrationResult.Well:
                    LightPic = "Well_Calibrated.png";
                    Color = Application.Current != null
                        ? (Color) Application.Current.Resources["CalibrationTooWell"]
                        : Color.Green;
                    ResultLabel = _resourceService.GetTranslationFromKey("CalibrationTooWell");
                    break;
            }
        }
    }
}
