/*
 * Builds the row template for the favorites list: each row is a horizontal stack holding a pink
 * label bound to SitePic and a blue label bound to Name that fills the remaining width. Colors are
 * looked up in the page's own resources first and in the application's resources otherwise.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using NS.Common.Xamarin.Forms.ViewModels;
using Plugin.BluetoothLE;
using System.Net.Http;
using Newtonsoft.Json;
using FFImageLoading.Transformations;
using ValviVio.Mobile.Core.Views.UserControls;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
	public partial class FavoritesPage : ContentPage
	{
		private DataTemplate CreateFavoriteItemTemplate()
		{
			// The factory runs once for each cell the list creates, so every row gets its own
			// fresh views.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};

				var sitePicLabel = new Label
				{
					BackgroundColor = Color.Transparent,
					TextColor = GetResourceColor("PinkBtn"),
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				// The binding targets FormattedText, so SitePic must supply a FormattedString
				// rather than plain text.
				sitePicLabel.SetBinding(Label.FormattedTextProperty, "SitePic");
				layout.Children.Add(sitePicLabel);

				var nameLabel = new Label
				{
					AutomationId = "FavoritesPage_SharedNameLabel",
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = GetResourceColor("TextBlue")
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");
				layout.Children.Add(nameLabel);

				return new ViewCell { View = layout };
			});
		}

		private Color GetResourceColor(string key)
		{
			object value;
			// A page-level entry overrides an application-wide entry with the same key.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return (Color)value;
			// The cast throws if the entry found is not a Color.
			return (Color)Application.Current.Resources[key];
		}
	}
}
