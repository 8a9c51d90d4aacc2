/*
 * Builds the manual calibration page in code: page resources hold a converter, five item templates
 * and a selector that picks among them, and a view-model-bound carousel fills the top 90 percent
 * above a footer, progress bar and busy overlay.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValviVio.Mobile.Core.Services;
using Xamarin.Forms.Internals;
using NS.Common.Xamarin.Forms.ViewModels;
using ValviVio.Mobile.Core.Views.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Core.Views.Converter;
using CarouselView.FormsPlugin.Abstractions;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    public partial class CPManualCalibrationPage : ContentPage
    {
        /// <summary>
        /// Progress segments 1 to 3 take their colour from Position through the converter, with the
        /// column number as its parameter, while segment 0 stays a fixed colour.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var colorConverter = new ProgressionCalibrationConverter();
            resources.Add("ColorConverter", colorConverter);

            var detectionTemplate = CreateDeviceDetectionTemplate();
            resources.Add("DetectionTemplate", detectionTemplate);
            var measurementsTemplate = new DataTemplate(LoadMeasurementsTemplate);
            resources.Add("MeasurementsTemplate", measurementsTemplate);
            var lightsTemplate = CreateLightSettingsTemplate();
            resources.Add("LightsTemplate", lightsTemplate);
            var instructionsTemplate = CreateCalibrationStepTemplate();
            resources.Add("InstructionsTemplate", instructionsTemplate);
            var cpMeasurementTemplate = CreateCPMeasurementTemplate();
            resources.Add("CPMeasurementTemplate", cpMeasurementTemplate);

            var itemTemplateSelector = new ManualCalibrationItemSelector
            {
                DetectionTemplate = detectionTemplate,
                CPMeasurementTemplate = cpMeasurementTemplate,
                InstructionsTemplate = instructionsTemplate,
                MeasurementsTemplate = measurementsTemplate,
                LightsTemplate = lightsTemplate
            };
            resources.Add("ManualItemTemplateSelector", itemTemplateSelector);

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            SetBinding(Page.TitleProperty, new Binding("Title"));

            var rootLayout = new AbsoluteLayout();

            var carouselContainer = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(carouselContainer, new Rectangle(0d, 0d, 1d, 0.9));
            AbsoluteLayout.SetLayoutFlags(carouselContainer, AbsoluteLayoutFlags.All);

            var carouselView = new CarouselViewControl
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "ManualCalibrationPage_carouselView",
                IsSwipeEnabled = false,
                AnimateTransition = true,
                Orientation = CarouselViewOrientation.Horizontal,
                InterPageSpacing = 10,
                ItemTemplate = itemTemplateSelector
            };
            carouselView.SetBinding(CarouselViewControl.PositionProperty, new Binding("Position"));
            carouselView.SetBinding(CarouselViewControl.ItemsSourceProperty, new Binding("ManualCalibrationPages", BindingMode.TwoWay));
            carouselContainer.Children.Add(carouselView);
            rootLayout.Children.Add(carouselContainer);

            var bottomLayout = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(bottomLayout, new Rectangle(0d, 1d, 1d, 0.1));
            AbsoluteLayout.SetLayoutFlags(bottomLayout, AbsoluteLayoutFlags.All);

            var footer = new Grid
            {
                AutomationId = "ManualCalibrationPage_footer",
                ColumnSpacing = 0d,
                VerticalOptions = LayoutOptions.End
            };

            var previousButton = new Button
            {
                AutomationId = "ManualCalibrationPage_previousButton",
                Text = Translate("Previous"),
                Style = (Style)FindStaticResource("CalibrationButton"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(previousButton, 0);
            previousButton.SetBinding(Button.CommandProperty, new Binding("PreviousCmd"));
            previousButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPreviousVisible"));
            footer.Children.Add(previousButton);

            var progressLabel = new Label
            {
                AutomationId = "ManualCalibrationPage_progressLabel",
                TextColor = (Color)FindStaticResource("BackBlue"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(progressLabel, 1);
            progressLabel.SetBinding(Label.FormattedTextProperty, new Binding("Progression"));
            footer.Children.Add(progressLabel);

            var nextButton = new Button
            {
                AutomationId = "ManualCalibrationPage_nextBtn",
                Text = Translate("Next"),
                Style = (Style)FindStaticResource("CalibrationButton"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(nextButton, 2);
            nextButton.SetBinding(Button.CommandProperty, new Binding("NextCmd"));
            nextButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNextVisible"));
            nextButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("NextIsEnabled"));
            footer.Children.Add(nextButton);

            bottomLayout.Children.Add(footer);

            var progressBar = new Grid
            {
                AutomationId = "ManualCalibrationPage_progressBar",
                ColumnSpacing = 0d,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 5d
            };

            var firstStep = new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("PinkBtn")
            };
            Grid.SetColumn(firstStep, 0);
            progressBar.Children.Add(firstStep);

            for (var column = 1; column <= 3; column++)
            {
                var step = new BoxView();
                Grid.SetColumn(step, column);
                step.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Position", converter: colorConverter, converterParameter: column.ToString()));
                progressBar.Children.Add(step);
            }

            bottomLayout.Children.Add(progressBar);
            rootLayout.Children.Add(bottomLayout);

            var busyLayout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.All);
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));

            var busyBackground = new StackLayout
            {
                BackgroundColor = Color.White,
                Opacity = 0.7
            };
            AbsoluteLayout.SetLayoutBounds(busyBackground, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(busyBackground, AbsoluteLayoutFlags.All);
            busyLayout.Children.Add(busyBackground);

            var busyIndicator = new ActivityIndicator
            {
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(busyIndicator, new Rectangle(0.5, 0.5, 0.5, 0.5));
            AbsoluteLayout.SetLayoutFlags(busyIndicator, AbsoluteLayoutFlags.All);
            busyLayout.Children.Add(busyIndicator);

            rootLayout.Children.Add(busyLayout);

            Content = rootLayout;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources with the same key, and null comes back
            // when neither has the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
