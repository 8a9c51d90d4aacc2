/*
 * Builds the read-only list cell for a parameter that shows two title/value pairs: a help column,
 * a title column and a value column. Every label and the tap commands bind by path, so their
 * values come from whatever binding context the cell receives. Styles and colors are looked up
 * when the cell is built, starting at the owner element and falling back to the application
 * resources.
 */
using System.Collections.Generic;
using ValviVio.Mobile.Core.Services;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
	public partial class EquipmentConfigurationPage : ContentPage
	{
		private sealed class DisabledMultipleValuesParameterCellTemplate
		{
			/// <summary>
			/// Starting point for resource lookup; its parent chain is searched upward.
			/// </summary>
			private readonly Element owner;

			internal DisabledMultipleValuesParameterCellTemplate(Element owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// The return type matches the Func&lt;object&gt; factory that a DataTemplate
			/// constructor accepts, and each call builds a fresh cell.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell
				{
					AutomationId = "EquipmentConfigurationPage_DisabledMultipleValuesParamterCell"
				};

				var grid = new Grid
				{
					Style = (Style)this.FindResource("ParameterGridStyle"),
					Padding = new Thickness(10d, 0d, 10d, 0d)
				};
				// The help column gets 0.3 of the 2.3 star units; with 230 units of width that
				// gives 30, 100 and 100.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3d, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var helpLayout = new StackLayout
				{
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetColumn(helpLayout, 0);
				// The help area and both title labels each get their own recognizer bound to
				// InfoCmd, so tapping any of them runs the same command.
				helpLayout.GestureRecognizers.Add(CreateInfoTap());

				var helpLabel = new Label
				{
					AutomationId = "EquipmentConfigurationPage_ParameterHelp",
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				helpLabel.SetBinding(Label.FormattedTextProperty, "HelpIcon");
				// Only the icon hides when there is no description; the tap on its layout stays
				// attached.
				helpLabel.SetBinding(VisualElement.IsVisibleProperty, "HaveDescription");
				helpLayout.Children.Add(helpLabel);
				grid.Children.Add(helpLayout);

				var titleLayout = new StackLayout();
				Grid.SetColumn(titleLayout, 1);

				var titleLabel = this.CreateLabel("EquipmentConfigurationPage_DisabledParameterTitleLabel", "Title", "ParameterTitleStyle");
				titleLabel.GestureRecognizers.Add(CreateInfoTap());
				titleLayout.Children.Add(titleLabel);

				var secondTitleLabel = this.CreateLabel("EquipmentConfigurationPage_DisabledParameterTitleLabel2", "Title2", "ParameterTitleStyle");
				secondTitleLabel.GestureRecognizers.Add(CreateInfoTap());
				titleLayout.Children.Add(secondTitleLabel);
				grid.Children.Add(titleLayout);

				var valueLayout = new StackLayout();
				Grid.SetColumn(valueLayout, 2);
				valueLayout.Children.Add(this.CreateLabel("EquipmentConfigurationPage_DisabledParameterValueLabel", "Value", "ParameterValueStyle"));
				valueLayout.Children.Add(this.CreateLabel("EquipmentConfigurationPage_DisabledParameterValueLabel2", "Value2", "ParameterValueStyle"));
				grid.Children.Add(valueLayout);

				cell.View = grid;
				return cell;
			}

			private static TapGestureRecognizer CreateInfoTap()
			{
				var tap = new TapGestureRecognizer();
				tap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
				return tap;
			}

			private Label CreateLabel(string automationId, string textPath, string styleKey)
			{
				var label = new Label
				{
					AutomationId = automationId
				};
				label.SetBinding(Label.TextProperty, textPath);
				label.Style = (Style)this.FindResource(styleKey);
				// A value set directly takes precedence over the style's setters, so every label
				// uses this color and size whatever the style says.
				label.TextColor = (Color)this.FindResource("TextMenu");
				label.FontSize = 14d;
				return label;
			}

			private object FindResource(string key)
			{
				// The first dictionary on the way up that holds the key wins, so nearer resources
				// override ones further up.
				for (Element element = this.owner; element != null; element = element.Parent)
				{
					if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
					{
						return value;
					}

					if (element is Application application && application.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
					{
						return applicationValue;
					}
				}

				// Covers an owner that is not yet attached to the application tree.
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var currentValue))
				{
					return currentValue;
				}

				// A missing key fails here, naming the key.
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
