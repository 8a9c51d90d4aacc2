/*
 * Builds the view template for a calibration step in code. Each view it produces is a vertical
 * stack with a header row (an icon and a bold label), a step image and a description. Each part is
 * bound by property name to the item it shows. Text colors come from a helper that checks the
 * page's resources before the application's.
 */
using FFImageLoading.Forms;

using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CarouselView.FormsPlugin.Abstractions;


using NS.Common.Xamarin.Forms.ViewModels;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Views.LightsCalibrations.ManualCalibrations;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    public partial class CPManualCalibrationPage : ContentPage
    {
        private DataTemplate CreateCalibrationStepTemplate()
        {
            // The factory runs each time the template is instantiated, so every item gets its own
            // controls rather than sharing one set.
            return new DataTemplate(() =>
            {
                var headerIcon = new CachedImage
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // Binding paths are plain strings, so if a name does not match a property on the
                // item, the control is left empty without an error.
                headerIcon.SetBinding(CachedImage.SourceProperty, "LightBulbIcon");

                var headerLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)GetStaticResource("TextBlue"),
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold
                };
                headerLabel.SetBinding(Label.TextProperty, "LightLabel");

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(15),
                    Children = { headerIcon, headerLabel }
                };

                // AspectFill scales the image to cover its whole area and crops whatever
                // overflows.
                var stepImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                stepImage.SetBinding(CachedImage.SourceProperty, "ImageFileName");

                var description = new Label
                {
                    Margin = new Thickness(10),
                    TextColor = (Color)GetStaticResource("TextBlue"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                description.SetBinding(Label.TextProperty, "Description");

                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { header, stepImage, description }
                };
            });
        }

        /// <summary>
        /// Page resources win when both dictionaries define the key. If neither does, the result is
        /// null.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
