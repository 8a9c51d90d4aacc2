/*
 * Picks a data template for each calibration step view model by its runtime type, using templates
 * assigned to the three properties beforehand.
 */
using System;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations.AutomaticCalibrations
{
    public class AutomaticCalibrationItemSelector : DataTemplateSelector
    {
        public DataTemplate DeviceDetectionTemplate { get; set; }
        public DataTemplate InstructionsTemplate { get; set; }
        public DataTemplate CPMeasurementTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Checks run in order and the first match wins; a template property left unset makes
            // this return null.
            if (item is ReferenceViewModel)
                return DeviceDetectionTemplate;

            else if (item is CalibrationInstructionsViewModel)
            {
                return InstructionsTemplate;

            }
            else if (item is CPMeasurementViewModel) {
                return CPMeasurementTemplate;
            }

            // Any other item type, and a null item, ends here and throws.
            throw new InvalidOperationException("No matching DataTemplate found.");
        }
    }
}
