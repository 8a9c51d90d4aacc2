using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentComparePage : ContentPage
    {
#if false // a second constructor, for a layout with a ComparedParametersListView that no file holds
        public EquipmentComparePage(EquipmentCompareViewModel viewModel)
        {
            InitializeComponent();
            // All rows share one height, so each two-line stack has to fit within that fixed row
            // height.
            ComparedParametersListView.HasUnevenRows = false;
            BindingContext = viewModel;
        }
#endif

        private DataTemplate CreateDisabledMultipleValuesParameterTemplate()
        {
            // The factory runs once for every cell the list creates, so the resource lookups below
            // repeat per cell.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Style = (Style)FindResource("ParameterGridStyle"),
                    Padding = new Thickness(10, 0, 10, 0)
                };
                // The converter turns the AreValuesDifferent flag of the row item into the
                // background colour, so rows whose values differ stand out.
                grid.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("AreValuesDifferent", converter: (IValueConverter)FindResource("BooleanToCellColorConverter")));
                // With a 2:1:1 star split the title takes half the width. For example, a 400-unit
                // row minus 20 units of padding leaves 190 for the title and 95 for each value
                // column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var titleStack = new StackLayout();
                titleStack.Children.Add(CreateDisabledParameterLabel(
                    "EquipmentConfigurationComparePage_DisabledParameterTitleLabel", "ParameterTitleStyle", Label.TextProperty, "Title"));
                titleStack.Children.Add(CreateDisabledParameterLabel(
                    "EquipmentConfigurationComparePage_DisabledParameterTitleLabel2", "ParameterTitleStyle", Label.TextProperty, "Title2"));
                // No column is set here, so the title stack stays in column 0.
                grid.Children.Add(titleStack);

                var valueStack = new StackLayout();
                Grid.SetColumn(valueStack, 1);
                valueStack.Children.Add(CreateDisabledParameterLabel(
                    "EquipmentConfigurationComparePage_DisabledParameterValueLabel", "ParameterValueStyle", Label.FormattedTextProperty, "Value"));
                valueStack.Children.Add(CreateDisabledParameterLabel(
                    "EquipmentConfigurationComparePage_DisabledParameterValueLabel2", "ParameterValueStyle", Label.TextProperty, "Value2"));
                grid.Children.Add(valueStack);

                var comparedValueStack = new StackLayout();
                Grid.SetColumn(comparedValueStack, 2);
                comparedValueStack.Children.Add(CreateDisabledParameterLabel(
                    "EquipmentConfigurationComparePage_ComparedDisabledParameterValueLabel", "ParameterValueStyle", Label.TextProperty, "ComparedValue"));
                comparedValueStack.Children.Add(CreateDisabledParameterLabel(
                    "EquipmentConfigurationComparePage_ComparedDisabledParameterValueLabel2", "ParameterValueStyle", Label.TextProperty, "ComparedValue2"));
                grid.Children.Add(comparedValueStack);

                return new ViewCell
                {
                    AutomationId = "EquipmentConfigurationComparePage_DisabledMultipleValuesParamterCell",
                    View = grid
                };
            });
        }

        private Label CreateDisabledParameterLabel(string automationId, string styleKey, BindableProperty targetProperty, string path)
        {
            var label = new Label
            {
                AutomationId = automationId,
                Style = (Style)FindResource(styleKey),
                TextColor = (Color)FindResource("TextMenu"),
                FontSize = 14
            };
            // The path resolves against the cell's BindingContext, which is the list item, not the
            // page view model.
            label.SetBinding(targetProperty, path);
            return label;
        }

        /// <summary>
        /// Page-level resources take precedence over application resources with the same key. If
        /// the key is in neither, the application dictionary indexer throws.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
