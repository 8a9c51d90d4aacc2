/*
 * Provides a lux-meter measurement page that validates a single typed value. The page checks the
 * value against the range 0 to MaxMeasure, keeps it or clears it, and broadcasts the outcome as a
 * CPMeasureLuxTaken message that the CP wizards use to enable their Next button. OnNavigatedTo
 * completes at once without calling the base page's navigation logic.
 */
using System.Drawing;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class CPMeasurementViewModel : MeasurementsViewModel
    {
        private readonly IMessagingService _messagingService;
        private readonly IIhmService _ihmService;

        private string _measureValue;

        public CPMeasurementViewModel(IMessagingService messagingService, IIhmService ihmService, string imageSource, string title, string subtitle, bool isOff) : base(messagingService, ihmService, imageSource, title, subtitle, isOff)
        {
            _ihmService = ihmService;
            _messagingService = messagingService;
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        public string Measure1Value
        {
            get => _measureValue;
            set
            {
                // An in-range value is stored and announces true. An out-of-range value shows the
                // error toast, announces false, and resets the property to empty, which later
                // makes short.TryParse fail in the wizards.
                if (!ValueOutOfBound(0, MaxMeasure, value))
                {
                    SetProperty(ref _measureValue, value);
                    _messagingService.Send(new CPMeasureMessage { Value = true }, "CPMeasureLuxTaken");
                }
                else
                {
                    _ihmService.ShowToastTop(_errorMessage, Color.Red, Color.White);
                    _messagingService.Send(new CPMeasureMessage { Value = false }, "CPMeasureLuxTaken");
                    SetProperty(ref _measureValue, string.Empty, null, nameof(Measure1Value));
                }
            }
        }
    }
}
