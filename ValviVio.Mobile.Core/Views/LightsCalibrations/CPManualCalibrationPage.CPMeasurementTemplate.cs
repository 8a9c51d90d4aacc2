using System.Collections.Generic;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;
using NS.Common.Xamarin.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    public partial class CPManualCalibrationPage : ContentPage
    {
        private DataTemplate CreateCPMeasurementTemplate()
        {
            // The factory builds a fresh cell view for each item. Translated texts and colours are
            // resolved once per created cell. They do not follow later culture or resource
            // changes.
            return new NSDataTemplate(() =>
            {
                var root = new StackLayout
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    AutomationId = "ManualCalibrationPage_measurements",
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var leftStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                };

                var imageButton = new FFImageLoading.Forms.CachedImage();
                imageButton.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ImageSource"));

                leftStack.Children.Add(imageButton);

                var nameDevice = new Label
                {
                    Text = (string)new TranslateExtension { Text = "CPLevelLuminosity" }.ProvideValue(null),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["BackBlue"]
                };

                leftStack.Children.Add(nameDevice);

                root.Children.Add(leftStack);

                var name = new Label
                {
                    Text = (string)new TranslateExtension { Text = "CPLevelLuminosityInfo" }.ProvideValue(null),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["BackBlue"]
                };
                root.Children.Add(name);

                var middleStack = new StackLayout
                {
                    Padding = new Thickness(0, 10, 0, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                var name2 = new Label
                {
                    Text = (string)new TranslateExtension { Text = "LuxLevel" }.ProvideValue(null),
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["PinkBtn"]
                };
                middleStack.Children.Add(name2);

                var entry = new Entry
                {
                    Keyboard = Keyboard.Telephone
                };
                // Two-way by Entry default, so typed text is written back to the item's
                // Measure1Value. The telephone keyboard only limits the on-screen keys and does
                // not validate input.
                entry.SetBinding(Entry.TextProperty, new Binding("Measure1Value"));

                middleStack.Children.Add(entry);

                root.Children.Add(middleStack);

                return root;
            });
#if false // another page's handlers: IManualCalibrationViewModel is in no file and this page has no ListView
            ListView.ItemSelected += OnClainSelect;
#endif
        }
#if false

        /// <summary>
        /// Forwards a selection only when the selected item is itself an IEnumerable&lt;object&gt;.
        /// Any other item type is ignored, so no command runs for it.
        /// </summary>
        private void OnClainSelect(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is IEnumerable<object> tab)
            {
                // Casts without checking, so a binding context that is null or of another type
                // throws here rather than skipping.
                var viewModel = (IManualCalibrationViewModel)BindingContext;
                viewModel.SensorSelectionCommand.Execute(tab);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = (IManualCalibrationViewModel)BindingContext;

#pragma warning disable CS4014
            // Fire-and-forget: the returned task is not awaited, so exceptions from the refresh
            // are not observed by this method. Also runs when the binding context is cleared,
            // where the cast yields null and the refresh is skipped.
            viewModel?.ValueChangedCommand.ExecuteAsync();
#pragma warning restore CS4014
        }
#endif
    }
}
