/*
 * Builds the row template for a list that shows one parameter's help icon, title and on/off value,
 * with the switch shown but not changeable by the user. Each row binds to properties of its own
 * binding context: HelpIcon, HaveDescription, InfoCmd, Title and SwitchValue. Styles and the title
 * color are looked up from the page when a row is created.
 */
using ValviVio.Mobile.Core.Services;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentComparePage : ContentPage
    {
        /// <summary>
        /// The lambda runs each time the list needs a new cell, so every row gets its own controls.
        /// </summary>
        private object LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell
                {
                    AutomationId = "EquipmentConfigurationComparePage_DisabledSwitchParameterCell"
                };
                var grid = new Grid
                {
                    Style = this.Resources["ParameterGridStyle"] as Style,
                    Padding = new Thickness(10, 0, 0, 0)
                };
                // Star widths split the row as 0.3 : 2 : 1; for example, 330 units of width gives
                // 30, 200 and 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("0.3*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                var Hgrid = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
                Grid.SetColumn(Hgrid, 0);
                var Help = new Label
                {
                    AutomationId = "EquipmentConfigurationPage_ParameterHelp",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Help.SetBinding(Label.FormattedTextProperty, new Binding("HelpIcon"));
                // The help icon is hidden when HaveDescription is false.
                Help.SetBinding(Label.IsVisibleProperty, new Binding("HaveDescription"));
                var oHelpTapGestureRecognizer = new TapGestureRecognizer();
                // Tapping the help icon runs the row's InfoCmd.
                oHelpTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InfoCmd"));
                Help.GestureRecognizers.Add(oHelpTapGestureRecognizer);
                Hgrid.Children.Add(Help);
                grid.Children.Add(Hgrid);
                var Title = new Label
                {
                    AutomationId = "EquipmentConfigurationPage_ParameterSwitchTitleLabel"
                };
                Grid.SetColumn(Title, 1);
                Title.SetBinding(Label.TextProperty, new Binding("Title"));
                Title.Style = this.Resources["ParameterTitleStyle"] as Style;
                // The direct cast to Color fails if the resource found is not a Color.
                Title.TextColor = (Color)FindResource("TextMenu");
                grid.Children.Add(Title);
                var SwitchValue = new Switch
                {
                    AutomationId = "EquipmentConfigurationPage_ParameterSwitchValueLabel"
                };
                Grid.SetColumn(SwitchValue, 2);
                SwitchValue.SetBinding(Switch.IsToggledProperty, new Binding("SwitchValue"));
                // Disabling the switch blocks user toggling, while the binding still shows
                // SwitchValue.
                SwitchValue.IsEnabled = false;
                SwitchValue.HorizontalOptions = LayoutOptions.End;
                grid.Children.Add(SwitchValue);
                cell.View = grid;
                return cell;
            });
        }
    }
}
