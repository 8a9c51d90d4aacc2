/*
 * Builds the list cell for one compared parameter: a three-column grid showing the parameter's
 * title, its value and the value it is compared against, all bound by path to the cell's binding
 * context. The grid's background comes from the item's AreValuesDifferent flag through a
 * converter. Styles and the converter are looked up by key, first in the page's resources and then
 * in the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentComparePage : ContentPage
    {
        private ViewCell CreateParameterCell()
        {
            var cell = new ViewCell
            {
                AutomationId = "EquipmentConfigurationComparePage_ParameterCell"
            };

            var grid = new Grid
            {
                Style = (Style)FindStaticResource("ParameterGridStyle"),
                Padding = new Thickness(10, 0, 10, 0)
            };
            // AreValuesDifferent is passed through the converter to a colour, so the whole row is
            // tinted rather than a single label.
            grid.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("AreValuesDifferent", converter: (IValueConverter)FindStaticResource("BooleanToCellColorConverter")));
            // Star widths 2:1:1 give the title half the row and each value a quarter; in a
            // 400-wide grid with 10 padding per side, that is 190, 95 and 95.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var titleLabel = new Label
            {
                AutomationId = "EquipmentConfigurationComparePage_ParameterTitleLabel"
            };
            Grid.SetColumn(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.Style = (Style)FindStaticResource("ParameterTitleStyle");
            grid.Children.Add(titleLabel);

            var valueLabel = new Label
            {
                AutomationId = "EquipmentConfigurationComparePage_ParameterValueLabel"
            };
            Grid.SetColumn(valueLabel, 1);
            valueLabel.SetBinding(Label.FormattedTextProperty, "Value");
            valueLabel.Style = (Style)FindStaticResource("ParameterValueStyle");
            grid.Children.Add(valueLabel);

            var compareValueLabel = new Label
            {
                AutomationId = "EquipmentConfigurationComparePage_ParameterCompareValueLabel"
            };
            Grid.SetColumn(compareValueLabel, 2);
            compareValueLabel.SetBinding(Label.TextProperty, "ComparedValue");
            compareValueLabel.Style = (Style)FindStaticResource("ParameterValueStyle");
            grid.Children.Add(compareValueLabel);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Page resources are checked first, so a page key hides an application key of the same
        /// name. If neither has the key, it throws rather than returning null. Callers cast the
        /// result, so a resource of the wrong type fails at the cast.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
