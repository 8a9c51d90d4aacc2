/*
 * Builds, in code, the cell shown for each equipment parameter row: a long-press view cell holding
 * a three-column grid with a selection box and help icon, the parameter title, and its value.
 * Every visual state comes from bindings to the row's binding context (IsMacro, IsSelected,
 * HaveDescription, IsChanged and others), and both taps and the check box forward to bound
 * commands. Styles, colours and converters are resolved by FindResource, which searches the
 * elements in parentValues and then the application resources, so parentValues should be set
 * before LoadDataTemplate runs.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Views.CustomViews;

using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration {
    public partial class EquipmentConfigurationPage : ContentPage {
        private sealed partial class ParameterCellTemplate {
            /// <summary>
            /// Elements whose resource dictionaries are searched in array order before the
            /// application's; if null, only application resources are used.
            /// </summary>
            internal object[] parentValues;

            /// <summary>Loads the data template.</summary>
            /// <returns>The data template.</returns>
            internal object LoadDataTemplate() {
                var parameterCell = new LongPressViewCell();
                parameterCell.AutomationId = "EquipmentConfigurationPage_ParameterCell";

                var screenGrid = new Grid {
                    Style = (Style)FindResource("ParameterGridStyle"),
                    Padding = new Thickness(10, 0, 10, 0)
                };
                // Star widths 0.3 : 2 : 1 split the width left after padding over a total of 3.3,
                // giving about 9% for the icons, 61% for the title and 30% for the value.
                screenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
                screenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                screenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var infoStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
                Grid.SetColumn(infoStack, 0);
                // Tapping the icon column runs the same InfoCmd as tapping the title.
                var infoTap = new TapGestureRecognizer();
                infoTap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
                infoStack.GestureRecognizers.Add(infoTap);

                var checkBoxLayout = new AbsoluteLayout {
                    HeightRequest = 30d,
                    WidthRequest = 30d,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Start
                };
                // The whole check box, including its mark, is shown only for rows where IsMacro is
                // true.
                checkBoxLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMacro");

                var checkButton = new Button {
                    BackgroundColor = Color.White,
                    AutomationId = "FloorsPage_FileCheckBox"
                };
                checkButton.BorderColor = (Color)FindResource("PinkBtn");
                checkButton.SetValue(Button.BorderRadiusProperty, 5);
                checkButton.BorderWidth = 1d;
                // Proportional bounds (0, 0, 1, 1) make the button fill the 30 by 30 box.
                AbsoluteLayout.SetLayoutBounds(checkButton, new Rectangle(0d, 0d, 1d, 1d));
                AbsoluteLayout.SetLayoutFlags(checkButton, AbsoluteLayoutFlags.All);
                checkButton.SetBinding(Button.CommandProperty, "CheckCmd");
                checkBoxLayout.Children.Add(checkButton);

                var checkMarkLayout = new StackLayout();
                checkMarkLayout.BackgroundColor = (Color)FindResource("PinkBtn");
                // Lets taps on the mark fall through to the button underneath, so CheckCmd still
                // fires when the row is already selected.
                checkMarkLayout.InputTransparent = true;
                // Proportional size 0.94 of 30 gives 28.2; position 0.4 places it at (30 − 28.2) ×
                // 0.4 = 0.72 from the top-left, a slight inset.
                AbsoluteLayout.SetLayoutBounds(checkMarkLayout, new Rectangle(0.4, 0.4, 0.94, 0.94));
                AbsoluteLayout.SetLayoutFlags(checkMarkLayout, AbsoluteLayoutFlags.All);
                checkMarkLayout.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

                var checkMarkInner = new StackLayout {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal
                };

                var checkMarkLabel = new Label();
                // Bound as formatted text, so the mark glyph and its spans come from the row's
                // CheckPic.
                checkMarkLabel.SetBinding(Label.FormattedTextProperty, "CheckPic");
                checkMarkLabel.HorizontalOptions = LayoutOptions.Center;
                checkMarkLabel.BackgroundColor = Color.Transparent;
                checkMarkLabel.TextColor = Color.White;
                checkMarkLabel.HorizontalTextAlignment = TextAlignment.Center;
                checkMarkLabel.VerticalTextAlignment = TextAlignment.Center;
                checkMarkInner.Children.Add(checkMarkLabel);
                checkMarkLayout.Children.Add(checkMarkInner);
                checkBoxLayout.Children.Add(checkMarkLayout);
                infoStack.Children.Add(checkBoxLayout);

                var helpLabel = new Label { AutomationId = "EquipmentConfigurationPage_ParameterHelp" };
                helpLabel.SetBinding(Label.FormattedTextProperty, "HelpIcon");
                helpLabel.HorizontalOptions = LayoutOptions.Center;
                helpLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                // The help icon is hidden when the row has no description.
                helpLabel.SetBinding(VisualElement.IsVisibleProperty, "HaveDescription");
                infoStack.Children.Add(helpLabel);
                screenGrid.Children.Add(infoStack);

                var titleLabel = new Label { AutomationId = "EquipmentConfigurationPage_ParameterTitleLabel" };
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.Style = (Style)FindResource("ParameterTitleStyle");
                var titleTap = new TapGestureRecognizer();
                titleTap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
                titleLabel.GestureRecognizers.Add(titleTap);
                screenGrid.Children.Add(titleLabel);

                var valueLabel = new Label { AutomationId = "EquipmentConfigurationPage_ParameterValueLabel" };
                Grid.SetColumn(valueLabel, 2);
                valueLabel.SetBinding(Label.FormattedTextProperty, "Value");
                valueLabel.Style = (Style)FindResource("ParameterValueStyle");
                // One IsChanged flag drives both colour and bold weight through two resource
                // converters, marking edited values.
                valueLabel.SetBinding(Label.TextColorProperty, "IsChanged", converter: (IValueConverter)FindResource("colorConvert"));
                valueLabel.SetBinding(Label.FontAttributesProperty, "IsChanged", converter: (IValueConverter)FindResource("boldConvert"));
                screenGrid.Children.Add(valueLabel);

                parameterCell.View = screenGrid;
                return parameterCell;
            }

            /// <summary>
            /// Returns the first match: parent elements in order, then the application dictionary,
            /// otherwise null.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        // Elements that are not VisualElement, or have no resources, are skipped
                        // rather than failing the search.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // Checked only after no parent element held the key, so page-level resources
                // override application-wide ones.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
