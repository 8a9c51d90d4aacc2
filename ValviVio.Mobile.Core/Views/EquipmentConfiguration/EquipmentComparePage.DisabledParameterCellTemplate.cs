/*
 * Builds the list cell for a disabled parameter row as a two-column grid, with a tappable help
 * icon on the left and a styled action button on the right. Each call to LoadDataTemplate creates
 * a new ViewCell, and its text, visibility and commands all come from bindings to the cell's
 * binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentComparePage : ContentPage
    {
        private sealed class DisabledParameterCellTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs; if it is null, styles are looked up only
            /// in application resources.
            /// </summary>
            internal EquipmentComparePage root;

            /// <summary>
            /// Page resources take precedence over application resources. A key found in neither
            /// gives null, which leaves the element unstyled.
            /// </summary>
            private Style FindStyle(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var pageValue))
                    return (Style)pageValue;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return (Style)appValue;
                return null;
            }

            internal object LoadDataTemplate()
            {
                //ViewCell 
                var cell = new ViewCell { AutomationId = "EquipmentConfigurationPage_DisabledParamterCell" };
                // Gives each cell its own name scope, separate from the page's.
                NameScope.SetNameScope(cell, new NameScope());
                //Grid 
                var grid = new Grid { Style = FindStyle("ParameterGridStyle"), Padding = new Thickness(10, 0, 10, 0), ColumnDefinitions = { new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("0.3*") } , new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*") }  }};
                //StackLayout 
                var helpLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
                // Star widths split the grid in a 0.3:3 ratio, so 330 units of width give 30 to
                // this column and 300 to the button.
                Grid.SetColumn(helpLayout, 0);
                //Label 
                var helpIconLabel = new Label { AutomationId = "EquipmentConfigurationPage_ParameterHelp", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
                helpIconLabel.SetBinding(Label.FormattedTextProperty, new Binding("HelpIcon"));
                // The icon is hidden when HaveDescription is false, so InfoCmd cannot be tapped.
                helpIconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HaveDescription"));
                var helpTap = new TapGestureRecognizer();
                helpTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InfoCmd"));
                helpIconLabel.GestureRecognizers.Add(helpTap);
                helpLayout.Children.Add(helpIconLabel);
                grid.Children.Add(helpLayout);
                //Button 
                var actionButton = new Button();
                Grid.SetColumn(actionButton, 1);
                actionButton.SetBinding(Button.TextProperty, new Binding("Title"));
                actionButton.SetBinding(Button.CommandProperty, new Binding("ActionCmd"));
                actionButton.Style = FindStyle("PinkButtonStyle");
                // This is only a size request; the star column's width still bounds the button.
                actionButton.WidthRequest = 300;
                grid.Children.Add(actionButton);
                cell.View = grid;
                return cell;
            }
        }
    }
}
