/*
 * Builds the per-item template for light settings on the manual calibration page: a padded stack
 * with a bold title bound to Title, a fixed translated instruction and a 400-high cached image
 * bound to ImageSource. Text colors are looked up in the page's resources first, then the
 * application's.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels;
using ValviVio.Mobile.Services.Models;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
	public partial class CPManualCalibrationPage : ContentPage
	{
		private DataTemplate CreateLightSettingsTemplate()
		{
			// The factory runs for each item, so every item gets its own controls, with bindings
			// resolved against that item.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(10, 10, 10, 10),
					AutomationId = "ManualCalibrationPage_ligthSettings"
				};

				var titleLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
					TextColor = GetColorResource("BackBlue")
				};
				titleLabel.SetBinding(Label.TextProperty, "Title");
				layout.Children.Add(titleLabel);

				var instructionLabel = new Label
				{
					Text = (string)new TranslateExtension { Text = "DirectTheGateway" }.ProvideValue(null),
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					TextColor = GetColorResource("BackBlue")
				};
				layout.Children.Add(instructionLabel);

				var image = new CachedImage
				{
					HeightRequest = 400
				};
				image.SetBinding(CachedImage.SourceProperty, "ImageSource");
				layout.Children.Add(image);

				return layout;
			});
		}

		private Color GetColorResource(string key)
		{
			// A page-level entry overrides the application one; without either, the application
			// dictionary lookup throws.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Color)value;
			return (Color)Application.Current.Resources[key];
		}
	}
}
