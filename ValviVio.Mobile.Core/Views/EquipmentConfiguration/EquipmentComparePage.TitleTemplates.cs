/*
 * Builds the list cells for the compare page's main and secondary titles, each a ViewCell holding
 * a StackLayout with the shared background colour, which wraps a Label bound to the item's Title.
 * Styles are resolved by key from the page's own resources first, then from the application's.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
	public partial class EquipmentComparePage : ContentPage
	{
		private static readonly Color TitleBackgroundColor = new Color(0.9333333373069763, 0.9333333373069763, 0.9333333373069763, 1d);

		private void __InitComponentRuntime()
		{
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ValviVio.Mobile.Core.Views.EquipmentConfiguration.EquipmentComparePage));
		}

		private DataTemplate CreateMainTitleTemplate()
		{
			// The factory runs once per cell the list creates, so each row gets its own label and
			// layout.
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					AutomationId = "EquipmentConfigurationComparePage_MainTitleLabel"
				};
				// The path resolves against the cell's binding context, which is the list item the
				// row shows.
				label.SetBinding(Label.TextProperty, new Binding("Title"));
				label.Style = GetStyleResource("MainTitleStyle");
				label.VerticalOptions = LayoutOptions.FillAndExpand;

				var layout = new StackLayout
				{
					BackgroundColor = TitleBackgroundColor
				};
				layout.Children.Add(label);

				return new ViewCell
				{
					AutomationId = "EquipmentConfigurationComparePage_MainTitleCell",
					View = layout
				};
			});
		}

		private DataTemplate CreateSecondaryTitleTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					AutomationId = "EquipmentConfigurationComparePage_SecondaryTitleLabel",
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				label.SetBinding(Label.TextProperty, new Binding("Title"));
				label.Style = GetStyleResource("SecondaryTitleStyle");

				var layout = new StackLayout
				{
					BackgroundColor = TitleBackgroundColor
				};
				layout.Children.Add(label);

				return new ViewCell
				{
					AutomationId = "EquipmentConfigurationComparePage_SecondaryTitleCell",
					View = layout
				};
			});
		}

		private Style GetStyleResource(string key)
		{
			object value;
			// A page entry overrides an application entry with the same key; a non-Style value
			// makes the cast throw.
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return (Style)value;
			}

			// If the application lacks the key as well, the indexer throws rather than returning
			// null.
			return (Style)Application.Current.Resources[key];
		}
	}
}
