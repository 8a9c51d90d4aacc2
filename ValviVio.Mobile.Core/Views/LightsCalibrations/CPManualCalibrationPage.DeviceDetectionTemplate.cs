/*
 * Builds a Xamarin.Forms DataTemplate for the device detection step of the manual calibration
 * page: a padded vertical stack holding a large title, a centered image and a medium-size
 * instruction label, both labels colored from the "BackBlue" resource.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValviVio.Mobile.Core.Services;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    public partial class CPManualCalibrationPage : ContentPage
	{
		private DataTemplate CreateDeviceDetectionTemplate ()
		{
			// The factory lambda runs each time the template is instantiated, so each use gets its
			// own new view tree.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(10, 10, 10, 10),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					AutomationId = "ManualCalibrationPage_ligthOffSettings"
				};

				var titleLabel = new Label
				{
					Text = Translate("DeviceDetection"),
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
				};
				// SetDynamicResource ties the color to the resource key, so later changes to
				// "BackBlue" update the label.
				titleLabel.SetDynamicResource(Label.TextColorProperty, "BackBlue");
				layout.Children.Add(titleLabel);

				// The 280 width request sets the bounds that the AspectFill image is scaled and
				// cropped to.
				var imageLayout = new StackLayout
				{
					WidthRequest = 280,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};
				imageLayout.Children.Add(new CachedImage
				{
					Aspect = Aspect.AspectFill,
					Source = "manual_step1.png",
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Center
				});
				layout.Children.Add(imageLayout);

				var instructionLabel = new Label
				{
					Text = Translate("DirectAZAPTheGateway"),
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					VerticalOptions = LayoutOptions.End
				};
				instructionLabel.SetDynamicResource(Label.TextColorProperty, "BackBlue");
				layout.Children.Add(instructionLabel);

				return layout;
			});
		}
	}
}
