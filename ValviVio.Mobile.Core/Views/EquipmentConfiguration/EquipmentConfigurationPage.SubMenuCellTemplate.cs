/*
 * Builds a submenu list cell in code: a white horizontal row with an icon label and a title label,
 * bound to the item's IconSource and Title. Styles, colours and the icon converter come from
 * FindResource, which searches the parentValues elements and then the application resources.
 * parentValues must be set before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
	public partial class EquipmentConfigurationPage : ContentPage
	{
		private sealed partial class SubMenuCellTemplate
		{
			/// <summary>
			/// Searched in array order, so when several elements define the same key, the earliest
			/// one wins.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				ViewCell viewCell = new ViewCell
				{
					AutomationId = "EquipmentConfigurationPage_SubMenuCell"
				};
				StackLayout stackLayout = new StackLayout
				{
					Padding = new Thickness(5.0, 0.0, 5.0, 0.0),
					BackgroundColor = Color.White,
					Orientation = StackOrientation.Horizontal
				};

				Label label = new Label
				{
					AutomationId = "EquipmentConfigurationPage_SubMenuItemIconPic",
					WidthRequest = 30.0
				};
				// The icon is text produced from IconSource by the "pictoConvert" converter.
				label.SetBinding(Label.TextProperty, new Binding("IconSource", converter: (IValueConverter)FindResource("pictoConvert")));
				label.Style = (Style)FindResource("MenuImage");
				label.TextColor = (Color)FindResource("PinkBtn");
				label.VerticalTextAlignment = TextAlignment.Center;
				label.VerticalOptions = LayoutOptions.FillAndExpand;
				stackLayout.Children.Add(label);

				Label label2 = new Label
				{
					AutomationId = "EquipmentConfigurationPage_SubMenuItemLabel"
				};
				label2.SetBinding(Label.TextProperty, "Title");
				label2.HorizontalOptions = LayoutOptions.FillAndExpand;
				label2.TextColor = (Color)FindResource("TextBlue");
				label2.HorizontalTextAlignment = TextAlignment.Start;
				label2.VerticalTextAlignment = TextAlignment.Center;
				stackLayout.Children.Add(label2);

				viewCell.View = stackLayout;
				return viewCell;
			}

			/// <summary>
			/// Entries that are not VisualElements are ignored, and an unknown key throws
			/// KeyNotFoundException, which aborts building the cell.
			/// </summary>
			private object FindResource(string key)
			{
				foreach (object parent in parentValues)
				{
					VisualElement provider = parent as VisualElement;
					// A provider whose dictionary lacks the key is skipped.
					if (provider != null && provider.Resources != null && provider.Resources.TryGetValue(key, out object value))
					{
						return value;
					}
				}
				// Falls back to the application-wide dictionary, skipped when no Application is
				// running.
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
				{
					return appValue;
				}
				throw new KeyNotFoundException("Static resource not found for key " + key);
			}
		}
	}
}
