/*
 * Builds the measurement section of the manual calibration page in code, as a vertical stack. It
 * holds a header with a bound image and title, a subtitle, then three entries bound to
 * Measure1Value, Measure2Value and Measure3Value, and a label bound to AverageValue. Each binding
 * path is a string resolved against the inherited binding context, so the view model must expose
 * those exact property names. The second and third entries are disabled while the first is empty.
 * Colors come from the page's resources first, then from the application's.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    public partial class CPManualCalibrationPage : ContentPage
    {
        private CPManualCalibrationViewModel _viewModel;

        private View LoadMeasurementsTemplate()
        {
            var root = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                AutomationId = "ManualCalibrationPage_measurements",
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var header = new StackLayout { Orientation = StackOrientation.Horizontal };

            var image = new CachedImage();
            // A misspelled path here does not throw; the binding simply yields no value and the
            // control stays blank.
            image.SetBinding(CachedImage.SourceProperty, "ImageSource");
            header.Children.Add(image);

            var title = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            title.SetBinding(Label.TextProperty, "Title");
            title.TextColor = GetResourceColor("BackBlue");
            header.Children.Add(title);

            root.Children.Add(header);

            var subtitle = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            subtitle.SetBinding(Label.TextProperty, "Subtitle");
            subtitle.TextColor = GetResourceColor("BackBlue");
            root.Children.Add(subtitle);

            // The top padding of 10 separates the measurement block from the subtitle;
            // StartAndExpand keeps the fields at the top while the block takes the remaining
            // height.
            var measurements = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var measure1Label = new Label
            {
                Text = Translate("Measure1"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = GetResourceColor("PinkBtn")
            };
            measurements.Children.Add(measure1Label);

            // Only this entry gets a StyleId, and the triggers on the other two entries watch it
            // directly.
            var firstEntry = new Entry { StyleId = "firstEntry", Keyboard = Keyboard.Telephone };
            firstEntry.SetBinding(Entry.TextProperty, "Measure1Value");
            measurements.Children.Add(firstEntry);

            var measure2Label = new Label
            {
                Text = Translate("Measure2"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.Black
            };
            measurements.Children.Add(measure2Label);

            var secondEntry = new Entry { Keyboard = Keyboard.Telephone };
            secondEntry.SetBinding(Entry.TextProperty, "Measure2Value");
            // Both triggers watch the first entry, not the entry just above. So the third entry is
            // enabled as soon as the first has text, even if the second is still empty.
            secondEntry.Triggers.Add(CreateDisabledWhenEmptyTrigger(firstEntry));
            measurements.Children.Add(secondEntry);

            var measure3Label = new Label
            {
                Text = Translate("Measure3"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.Black
            };
            measurements.Children.Add(measure3Label);

            var thirdEntry = new Entry { Keyboard = Keyboard.Telephone };
            thirdEntry.SetBinding(Entry.TextProperty, "Measure3Value");
            thirdEntry.Triggers.Add(CreateDisabledWhenEmptyTrigger(firstEntry));
            measurements.Children.Add(thirdEntry);

            var average = new StackLayout { Orientation = StackOrientation.Horizontal };
            average.Children.Add(new Label { Text = Translate("AverageMeasure") });
            var averageValue = new Label();
            averageValue.SetBinding(Label.TextProperty, "AverageValue");
            average.Children.Add(averageValue);
            measurements.Children.Add(average);

            // A one-unit-high BoxView draws the closing rule below the average.
            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = GetResourceColor("BackBlue")
            };
            measurements.Children.Add(separator);

            root.Children.Add(measurements);
            return root;
        }

        private static DataTrigger CreateDisabledWhenEmptyTrigger(Entry source)
        {
            // The trigger binds to the source entry's text length. While the text is null, the
            // path cannot resolve and FallbackValue 0 applies, so null counts as empty. For
            // example, text "" gives length 0 and the entry is disabled, while text "12" gives
            // length 2 and it is enabled.
            var trigger = new DataTrigger(typeof(Entry))
            {
                Binding = new Binding("Text.Length", source: source) { FallbackValue = 0 },
                Value = "0"
            };
            // When the condition stops matching, the trigger removes this setter and IsEnabled
            // returns to its previous value.
            trigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
            return trigger;
        }

        private Color GetResourceColor(string key)
        {
            // Page-level resources take precedence, so the page can override an application color.
            // If the key is in neither dictionary, the application indexer throws; a value that is
            // not a Color fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
