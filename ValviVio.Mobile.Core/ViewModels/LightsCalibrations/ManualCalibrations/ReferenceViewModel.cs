/*
 * Backs the first, reference page of the manual calibration sequence; it holds no state and
 * completes navigation immediately.
 */
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations
{
    public class ReferenceViewModel : ViewModelBase
    {
        #region OverridenMethods

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        #endregion
    }
}
