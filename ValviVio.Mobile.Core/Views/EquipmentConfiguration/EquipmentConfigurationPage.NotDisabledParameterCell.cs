using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#if false // another app's view model: EquipmentConfigurationPageViewModel is in no file
using NS.Common.Xamarin.Forms.ViewModels.EquipmentConfiguration;
#endif
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentConfigurationPage : ContentPage
    {
#if false
        public EquipmentConfigurationPage (EquipmentConfigurationPageViewModel viewModel)
		{
			InitializeComponent ();
            BindingContext = viewModel;

            //Action en cas de retour arrière physique
            viewModel.IPageManager.BackAction = () =>
            {
                viewModel.IPageManager.ClosePopup();
                return false;
            };
        }
#endif

        public DataTemplate NotDisabledParamterCell
        {
            get
            {
                // A new template is built on each read, and its factory runs once per cell, so
                // every row gets its own grid and controls.
                return new DataTemplate(() =>
                {
                    // Widths 0.3* and 3* split the row 0.3:3, so the help column gets about 9% of
                    // the width left after padding.
                    var grid = new Grid()
                    {
                        Padding = new Thickness(10, 0),
                        Style = FindStyle("ParameterGridStyle"),
                        ColumnDefinitions =
                        {
                            new ColumnDefinition() {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("0.3*") },
                            new ColumnDefinition() {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*") }
                        }
                    };
                    var stackLayout = new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    // The tap sits on the layout, not the label, so it covers the whole first
                    // column and still fires when the help icon is hidden.
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // Bindings resolve against the row item that is the cell's context, not the
                    // page view model.
                    tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InfoCmd"));
                    stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
                    stackLayout.SetValue(Grid.ColumnProperty, 0);
                    var label = new Label
                    {
                        AutomationId = "EquipmentConfigurationPage_ParameterHelp",
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    label.SetBinding(Label.FormattedTextProperty, new Binding("HelpIcon"));
                    label.SetBinding(Label.IsVisibleProperty, new Binding("HaveDescription"));
                    stackLayout.Children.Add(label);
                    grid.Children.Add(stackLayout);

                    var button = new Button
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Style = FindStyle("PinkButtonStyle"),
                        HeightRequest = 40,
                        WidthRequest = 300
                    };
                    button.SetValue(Grid.ColumnProperty, 1);
                    button.SetBinding(Button.TextProperty, new Binding("Title"));
                    button.SetBinding(Button.CommandProperty, new Binding("ActionCmd"));
                    grid.Children.Add(button);
                    var viewCell = new ViewCell() { AutomationId = "EquipmentConfigurationPage_DisabledParamterCell", View = grid };
                    return viewCell;
                });
            }
        }

        /// <summary>
        /// Page resources win over application ones; null comes back when the key is absent or its
        /// value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
