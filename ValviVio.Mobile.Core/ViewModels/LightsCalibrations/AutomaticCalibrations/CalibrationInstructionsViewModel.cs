/*
 * Holds the four display values for one instruction page of the automatic calibration wizard: a
 * light-bulb icon, the light label, the step image and the step text. The values are set once in
 * the constructor, and each setter raises a change notification through SetProperty.
 */
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations
{
    public class CalibrationInstructionsViewModel : ViewModelBase
    {
        private string _lightBulbIcon;
        private string _lightLabel;
        private string _imageFileName;
        private string _description;

        /// <summary>
        /// The first argument fills LightBulbIcon. All values are stored as given, with no checks.
        /// </summary>
        public CalibrationInstructionsViewModel(string lightBulbImagePath, string lightLabel, string imageFileName, string description)
        {
            LightBulbIcon = lightBulbImagePath;
            LightLabel = lightLabel;
            ImageFileName = imageFileName;
            Description = description;
        }

        public string LightBulbIcon
        {
            get => _lightBulbIcon;
            set => SetProperty(ref _lightBulbIcon, value);
        }

        public string LightLabel
        {
            get => _lightLabel;
            set => SetProperty(ref _lightLabel, value);
        }

        public string ImageFileName
        {
            get => _imageFileName;
            set => SetProperty(ref _imageFileName, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// Has no data to load on navigation, so it returns a completed task straight away.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
    }
}
