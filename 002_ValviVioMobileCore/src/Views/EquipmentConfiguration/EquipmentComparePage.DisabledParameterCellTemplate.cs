using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentComparePage : ContentPage
    {
        private sealed class DisabledParameterCellTemplate
        {
            internal EquipmentComparePage root;

            /// <summary>
            /// Page resources win over application resources for the same key; null if neither has
            /// it. A found value that is not a Style makes the cast throw.
            /// </summary>
            private Style FindStyle(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var pageValue))
                    return (Style)pageValue;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return (Style)appValue;
                return null;
            }

            /// <summary>
            /// Builds a fresh cell on each call; every binding resolves against the list item set
            /// as the cell's BindingContext.
            /// </summary>
            internal object LoadDataTemplate()
            {
                //ViewCell 
                var EquipmentConfigurationPage_DisabledParamterCell = new ViewCell { AutomationId = "EquipmentConfigurationPage_DisabledParamterCell" };
                // Gives each cell its own name scope so cells created from this template do not
                // share names.
                NameScope.SetNameScope(EquipmentConfigurationPage_DisabledParamterCell, new NameScope());
                //Grid 
                var Grid_55901 = new Grid { Style = FindStyle("ParameterGridStyle"), Padding = new Thickness(10, 0, 10, 0), ColumnDefinitions = { new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("0.3*") } , new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*") }  }};
                //StackLayout 
                var StackLayout_55902 = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
                // Column 0 has star weight 0.3 against 3, so it gets 0.3/3.3, about 9%, of the
                // width inside the 10-unit side padding.
                Grid.SetColumn(StackLayout_55902, 0);
                //Label 
                var HelpIconLabel_55902 = new Label { AutomationId = "EquipmentConfigurationPage_ParameterHelp", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
                HelpIconLabel_55902.SetBinding(Label.FormattedTextProperty, new Binding("HelpIcon"));
                // When HaveDescription is false the label is hidden and cannot be tapped, so
                // InfoCmd runs only for parameters with a description.
                HelpIconLabel_55902.SetBinding(VisualElement.IsVisibleProperty, new Binding("HaveDescription"));
                var helpTap = new TapGestureRecognizer();
                helpTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InfoCmd"));
                HelpIconLabel_55902.GestureRecognizers.Add(helpTap);
                StackLayout_55902.Children.Add(HelpIconLabel_55902);
                Grid_55901.Children.Add(StackLayout_55902);
                //Button 
                var Button_55904 = new Button();
                Grid.SetColumn(Button_55904, 1);
                Button_55904.SetBinding(Button.TextProperty, new Binding("Title"));
                Button_55904.SetBinding(Button.CommandProperty, new Binding("ActionCmd"));
                Button_55904.Style = FindStyle("PinkButtonStyle");
                // A value set directly on the button outranks any WidthRequest from
                // PinkButtonStyle.
                Button_55904.WidthRequest = 300;
                Grid_55901.Children.Add(Button_55904);
                EquipmentConfigurationPage_DisabledParamterCell.View = Grid_55901;
                return EquipmentConfigurationPage_DisabledParamterCell;
            }
        }
    }
}
