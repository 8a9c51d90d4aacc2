/*
 * Builds, in code, a list cell for the equipment compare page that shows a parameter title beside
 * two read-only switches, one for the parameter's value and one for the value it is compared with.
 * LoadDataTemplate creates the cell and gets its styles and converter through FindResource, which
 * searches the parentValues elements before the application resources.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
	public partial class EquipmentComparePage : ContentPage
	{
		private sealed partial class SwitchParameterCellTemplate
		{
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				cell.AutomationId = "EquipmentConfigurationComparePage_SwitchParameterCell";

				var grid = new Grid();
				grid.Style = (Style)FindResource("ParameterGridStyle");
				grid.Padding = new Thickness(10, 0, 0, 0);
				// The background color comes from converting the row's AreValuesDifferent flag, so
				// the highlight changes whenever that bound value changes.
				grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("AreValuesDifferent")
				{
					Converter = (IValueConverter)FindResource("BooleanToCellColorConverter")
				});
				// The star widths 2:1:1 give the title half the row width and each switch a
				// quarter.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				var titleLabel = new Label();
				titleLabel.AutomationId = "EquipmentConfigurationComparePage_ParameterSwitchTitleLabel";
				Grid.SetColumn(titleLabel, 0);
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				titleLabel.Style = (Style)FindResource("ParameterTitleStyle");
				grid.Children.Add(titleLabel);

				var valueSwitch = new Switch();
				valueSwitch.AutomationId = "EquipmentConfigurationComparePage_ParameterSwitchValueLabel";
				Grid.SetColumn(valueSwitch, 1);
				valueSwitch.SetBinding(Switch.IsToggledProperty, new Binding("SwitchValue"));
				valueSwitch.HorizontalOptions = LayoutOptions.End;
				// Disabled switches only display the bound values, so a user tap cannot change
				// SwitchValue or ComparedValue.
				valueSwitch.IsEnabled = false;
				grid.Children.Add(valueSwitch);

				var comparedValueSwitch = new Switch();
				comparedValueSwitch.AutomationId = "EquipmentConfigurationComparePage_ParameterComparedSwitchValueLabel";
				Grid.SetColumn(comparedValueSwitch, 2);
				comparedValueSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ComparedValue"));
				comparedValueSwitch.HorizontalOptions = LayoutOptions.End;
				comparedValueSwitch.IsEnabled = false;
				grid.Children.Add(comparedValueSwitch);

				cell.View = grid;
				return cell;
			}

			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					// The first element in array order that holds the key wins, and entries that
					// are not VisualElements are skipped.
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
					return applicationValue;

				// Throwing instead of returning null means the casts in LoadDataTemplate never
				// receive a missing resource.
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}

		private sealed partial class SwitchParameterCellTemplate
		{
			/// <summary>
			/// When this is null, FindResource searches only the application resources.
			/// </summary>
			internal object[] parentValues;
			internal EquipmentComparePage root;

			public SwitchParameterCellTemplate()
			{
			}
		}
	}
}
