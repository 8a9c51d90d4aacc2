/*
 * Shows a lux reading fetched from the gateway through the calibration service, read once each
 * time the page is navigated to and again whenever ReadLuxCmd runs.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class LuxMeterViewModel : ViewModelBase
    {
        #region Attributes

        private readonly ICalibrationManagerService _calibrationManagerService;

        private string _luxValue;

        #endregion Attributes

        public LuxMeterViewModel(ICalibrationManagerService calibrationService)
        {
            _calibrationManagerService = calibrationService;
            ReadLuxCmd = new Command(async () => await ReadLuxFromGateway());
            // The info icon is built once from a character code, a font name and two sizes through
            // FormattedText.ImageWithText.
            InfoPic = FormattedText.ImageWithText(16, '\ue929', "calberixV1", 20, string.Empty);
        }

        public string LuxValue
        {
            get => _luxValue;
            set => SetProperty(ref _luxValue, value);
        }

        public ICommand ReadLuxCmd { get; }

        public FormattedString InfoPic { get; set; }

        public override async Task OnNavigatedTo(object navigationData)
        {
            await ReadLuxFromGateway();
        }

        private async Task ReadLuxFromGateway()
        {
            // IsBusy brackets the read, and the result is shown with a " Lux" suffix; for example,
            // 350 is displayed as "350 Lux".
            IsBusy = true;
            var lux = await _calibrationManagerService.ReadLuxGateway();
            LuxValue = $"{lux} Lux";
            IsBusy = false;
        }
    }
}
