/*
 * Chooses a Xamarin.Forms data template for each manual calibration item by testing the item's
 * runtime view model type against five template properties set by the owner.
 */
using System;
using Xamarin.Forms;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations.ManualCalibrations
{
    public class ManualCalibrationItemSelector : DataTemplateSelector
    {
        public DataTemplate DetectionTemplate { get; set; }
        public DataTemplate MeasurementsTemplate { get; set; }
        public DataTemplate CPMeasurementTemplate { get; set; }
        public DataTemplate LightsTemplate { get; set; }
        public DataTemplate InstructionsTemplate { get; set; }
        /// <summary>
        /// Tests run in order and the first match wins, so an item matching several types gets the
        /// earliest template; an unset property returns null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ReferenceViewModel)
                return DetectionTemplate;
            if (item is CPMeasurementViewModel)
                return CPMeasurementTemplate;
            if (item is MeasurementsViewModel)
                return MeasurementsTemplate;
            if (item is LightSettingsViewModel)
                return LightsTemplate;
            if (item is ViewModels.LightsCalibrations.AutomaticCalibrations.CalibrationInstructionsViewModel)
                return InstructionsTemplate;
            // Any other type, and a null item, falls through to this exception.
            throw new InvalidOperationException("No matching DataTemplate found.");
        }
    }
}
