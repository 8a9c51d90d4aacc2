/*
 * Builds the row template used to show disabled parameters when comparing equipment. Each row is a
 * three-column grid holding the parameter's title, its value and the compared value, all drawn in
 * the TextMenu color. The grid's background color is bound to AreValuesDifferent through
 * BooleanToCellColorConverter, which lets differing rows stand out. AddBinding attaches each
 * binding inline, so the whole cell is built as one expression.
 */
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration {
    public partial class EquipmentComparePage : ContentPage {

        /// <summary>
        /// Stays null until InitializeDisabledParameterDataTemplate runs, so that method must be
        /// called before the template is used.
        /// </summary>
        private DataTemplate DisabledParameterDataTemplate { get; set; }

        private void InitializeDisabledParameterDataTemplate() {
            // The factory lambda runs once for each cell created, so every row gets its own grid
            // and labels, and FindResource looks up the styles, colors and converter at that
            // moment.
            DisabledParameterDataTemplate = new DataTemplate(() => new ViewCell {
                AutomationId = "EquipmentConfigurationComparePage_DisabledParamterCell",
                View = new Grid {
                    Style = (Style)FindResource("ParameterGridStyle"),
                    Padding = new Thickness(10, 0, 10, 0),
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    Children = {
                        {
                            new Label {
                                // Each child entry is view, column, row. All three labels sit in
                                // row 0, in columns 0, 1 and 2, and the title column takes half
                                // the width (2 of 4 stars).
                                AutomationId = "EquipmentConfigurationComparePage_DisabledParameterTitleLabel",
                                Style = (Style)FindResource("ParameterTitleStyle"),
                                TextColor = (Color)FindResource("TextMenu")
                            }.AddBinding(Label.TextProperty, nameof(ParameterViewModel.Title)),
                            0, 0
                        },
                        {
                            new Label {
                                // Unlike the other two labels, this one binds FormattedText rather
                                // than Text.
                                AutomationId = "EquipmentConfigurationComparePage_DisabledParameterValueLabel",
                                Style = (Style)FindResource("ParameterValueStyle"),
                                TextColor = (Color)FindResource("TextMenu")
                            }.AddBinding(Label.FormattedTextProperty, nameof(ParameterViewModel.Value)),
                            1, 0
                        },
                        {
                            new Label {
                                AutomationId = "EquipmentConfigurationComparePage_ParameterCompareValueLabel",
                                Style = (Style)FindResource("ParameterValueStyle"),
                                TextColor = (Color)FindResource("TextMenu")
                            }.AddBinding(Label.TextProperty, nameof(ParameterViewModel.ComparedValue)),
                            2, 0
                        }
                    }
                }.AddBinding(Label.BackgroundColorProperty, nameof(ParameterViewModel.AreValuesDifferent), 
                             converter: (IValueConverter)FindResource("BooleanToCellColorConverter"))
            });
        }
    }

    internal static class BindableObjectExtensions {
        /// <summary>
        /// Binds the property and hands the object back, so it can be bound inside an initializer.
        /// </summary>
        public static T AddBinding<T>(this T bindable, BindableProperty property, string path, IValueConverter converter = null) where T : BindableObject {
            // A null converter leaves the bound value unconverted.
            bindable.SetBinding(property, new Binding(path, converter: converter));
            // Returning the same instance lets the call stand inside an object or collection
            // initializer.
            return bindable;
        }
    }
}
