/*
 * Backs a manual-calibration page that shows a title and a picture. Both are given once at
 * construction, and the image can later be swapped through ImageSource, which raises change
 * notification.
 */
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations
{
    public class LightSettingsViewModel : ViewModelBase
    {
        #region Attributes

        private string _imageSource;

        public LightSettingsViewModel(string title, string imageSource)
        {
            Title = title;
            // Assigned to the field directly, so no change event fires during construction.
            _imageSource = imageSource;
        }

        public string ImageSource
        {
            get => _imageSource;
            set
            {
                SetProperty(ref _imageSource, value, null, nameof(ImageSource));
            }
        }

        #endregion

        #region Overriden Methods

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        #endregion
    }
}
