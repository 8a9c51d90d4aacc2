/*
 * Builds the comparison page in code, adding styles and row templates to Resources first, because
 * later styles, the template selector and both list views look them up by key.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NS.Common.Xamarin.Forms.ViewModels;
using ValviVio.Mobile.Core.Services;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentComparePage : ContentPage
    {
        private static string Translate(string key)
        {
            // Runs the translate markup extension outside XAML with a null service provider and
            // casts its result to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();

            var converter = new Views.Converter.BooleanToCellColorConverter();
            Resources.Add("BooleanToCellColorConverter", converter);

            //Setup file header style
            var fileHeaderStyle = new Style(typeof(StackLayout))
                          {
                              Setters =
                              {
                                  new Setter { Property = Label.BackgroundColorProperty, Value = Color.FromHex("#204b6a") }
                              }
                          };
            Resources.Add("FileHeaderStyle", fileHeaderStyle);

            //Main titel style
            var mainTitleStyle = new Style(typeof(Label))
                          {
                              Setters =
                              {
                                  new Setter { Property = Label.FontSizeProperty, Value = 20d },
                                  new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#204b6a") },
                                  new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                                  new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                                  new Setter { Property = Label.MarginProperty, Value = new Thickness(10, 0, 0, 0) }
                              }
                          };
            Resources.Add("MainTitleStyle", mainTitleStyle);


            //Secondary titel style
            var secondaryTitleStyle = new Style(typeof(Label))
                          {
                              Setters =
                              {
                                  new Setter { Property = Label.BackgroundColorProperty, Value = Color.FromHex("#eeeeee") },
                                  new Setter { Property = Label.FontSizeProperty, Value = 18d },
                                  new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#204b6a") },
                                  new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                                  new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                                  new Setter { Property = Label.MarginProperty, Value = new Thickness(10, 0, 0, 0) }
                              }
                          };
            Resources.Add("SecondaryTitleStyle", secondaryTitleStyle);

            //Parameter text style
            var parameterTextStyle = new Style(typeof(Label))
                          {
                              Setters =
                              {
                                  new Setter { Property = Label.FontSizeProperty, Value = 16d },
                                  new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                              }
                          };
            Resources.Add("ParameterTextStyle", parameterTextStyle);

            //Parameter titel style
            var parameterTitleStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)this.Resources["ParameterTextStyle"],
                Setters =
                              {
                                  new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#204b6a") },
                                  new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start }
                              }
            };
            Resources.Add("ParameterTitleStyle", parameterTitleStyle);

            //Parameter value style
            var parameterValueStyle = new Style(typeof(Label))
                          {
                              BasedOn = (Style)this.Resources["ParameterTextStyle"],
                              Setters =
                              {
                                  new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#204b6a") },
                                  new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End }
                              }
                          };
            Resources.Add("ParameterValueStyle", parameterValueStyle);

            //Parameter grid style
            var parameterGridStyle = new Style(typeof(Grid))
                          {
                              Setters =
                              {
                                  new Setter { Property = Grid.BackgroundColorProperty, Value = Color.White },
                                  new Setter { Property = Grid.ColumnSpacingProperty, Value = 0d }
                              }
                          };
            Resources.Add("ParameterGridStyle", parameterGridStyle);

            //Borderless button
            var borderlessButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Button.HorizontalOptionsProperty,
                        Value = LayoutOptions.Center
                    },
                    new Setter
                    {
                        Property = Button.VerticalOptionsProperty,
                        Value = LayoutOptions.CenterAndExpand
                    },
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = Color.Transparent
                    },
                    new Setter
                    {
                        Property = Button.BorderColorProperty,
                        Value = Color.Transparent
                    },
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = Color.White
                    }
                }
            };
            Resources.Add("BorderlessButton", borderlessButtonStyle);

            //Main title template
            DataTemplate mainTitleTemplate = new DataTemplate(() =>
                {
                    StackLayout root = new StackLayout
                                           {
                                              Spacing = 0, 
                                              Orientation = StackOrientation.Vertical
                                           };
                    var fileComparisonTittle = new Label
                    {
                        AutomationId = "EquipmentConfigurationComparePage_FilesComparisonTitle",
                        Text = Translate("FileComparisonTitle"),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        TextColor = Color.White,
                        FontSize = 20
                    };
                    root.Children.Add(fileComparisonTittle);

                    return new ViewCell { View = root };
                });
            Resources.Add("MainTitleTemplate", mainTitleTemplate);


            //Secondary title template
            DataTemplate secondaryTitleTemplate = new DataTemplate(() =>
                                                        {
                                                            StackLayout root = new StackLayout
                                                                                   {
                                                                                       Spacing = 0,
                                                                                       Orientation = StackOrientation.Vertical
                                                                                   };

                    var closeButton = new Button
                    {
                        AutomationId = "EquipmentConfigurationComparePage_CloseButton",
                        Text = Translate("Close"),
                        Style = (Style)Resources["BorderlessButton"],

                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End
                    };
                    closeButton.SetBinding(Button.CommandProperty, "Close");
                    root.Children.Add(closeButton);

                    Grid grid = new Grid()
                                    {
                                       Padding = new Thickness(0, 7, 10, 7),
                                       Style = (Style)Resources["ParameterGridStyle"]
                                    };

                    grid.RowDefinitions.Add(new RowDefinition() { Height = 30 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    //Show/Hide differences switch
                    var showHideDifferencesToggleStackLayout = new StackLayout()
                                                                   {
                                                                       Padding = new Thickness(10, 0, 0, 0),
                                                                       Orientation = StackOrientation.Horizontal,
                                                                   };
                    var showHideDifferencesLabel = new Label()
                    {
                        AutomationId = "EquipmentConfigurationComparePage_ShowHideDifferencesLabel",
                        Text = Translate("ShowDifferencesOnly"),
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
                    };
                    showHideDifferencesToggleStackLayout.Children.Add(showHideDifferencesLabel);
                    var showhideDifferencesSwitch = new Switch
                    {
                        AutomationId = "EquipmentConfigurationComparePage_ShowHideDifferencesToggle",
                        VerticalOptions = LayoutOptions.Center
                    };
                    showhideDifferencesSwitch.SetBinding(Switch.IsToggledProperty, "ShowHideDifferencesValue");
                    showHideDifferencesToggleStackLayout.Children.Add(showhideDifferencesSwitch);
                    grid.Children.Add(showHideDifferencesToggleStackLayout);

                    //Titel "Current File"
                    var currentFileTitel = new Label
                    {
                        AutomationId = "EquipmentConfigurationComparePage_CurrentFileLabel",
                        Text = Translate("CurrentFile"),
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
                    };
                    Grid.SetColumn(currentFileTitel, 1);
                    grid.Children.Add(currentFileTitel);

                    //Titel "Compared File"
                    var comparesFileTitel = new Label()
                    {
                        AutomationId = "EquipmentConfigurationComparePage_ComparedFileLabel",
                        Text = Translate("ComparedFile"),
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
                    };
                    Grid.SetColumn(comparesFileTitel, 2);
                    grid.Children.Add(comparesFileTitel);

                    root.Children.Add(grid);


                    return new ViewCell { View = root };
                });
            Resources.Add("SecondaryTitleTemplate", secondaryTitleTemplate);


            //Parameter template
            DataTemplate parameterTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    Padding = new Thickness(10, 5, 10, 5),

                    Style = (Style)Resources["ParameterGridStyle"]
                };
                grid.RowDefinitions.Add(new RowDefinition() { Height = 30 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var parameterTitel = new Label()
                {
                    Style = (Style)Resources["ParameterTitleStyle"]
                };
                parameterTitel.SetBinding(Label.TextProperty, "ParameterTitel");
                grid.Children.Add(parameterTitel);

                var initialParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(initialParameterValueLabel, 1);
                initialParameterValueLabel.SetBinding(Label.TextProperty, "ParameterValue");
                initialParameterValueLabel.SetBinding(Label.TextColorProperty, "LabelColorInitialEquipment");
                grid.Children.Add(initialParameterValueLabel);

                var comparisonParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(comparisonParameterValueLabel, 2);
                comparisonParameterValueLabel.SetBinding(Label.TextProperty, "ComparisonParameterValue");
                comparisonParameterValueLabel.SetBinding(Label.TextColorProperty, "LabelColorComparisonEquipment");
                grid.Children.Add(comparisonParameterValueLabel);

                return new ViewCell { View = grid };
            });
            Resources.Add("ParameterTemplate", parameterTemplate);


            //Switch parameter template
            DataTemplate switchParameterTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    Padding = new Thickness(10, 5, 10, 5),

                    Style = (Style)Resources["ParameterGridStyle"]
                };
                grid.RowDefinitions.Add(new RowDefinition() { Height = 30 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var parameterTitel = new Label()
                {
                    Style = (Style)Resources["ParameterTitleStyle"]
                };
                parameterTitel.SetBinding(Label.TextProperty, "ParameterTitel");
                grid.Children.Add(parameterTitel);

                var initialParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"]
                };
                Grid.SetColumn(initialParameterValueLabel, 1);
                initialParameterValueLabel.SetBinding(Label.TextProperty, "ParameterValue");
                grid.Children.Add(initialParameterValueLabel);

                var comparisonParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"]
                };
                Grid.SetColumn(comparisonParameterValueLabel, 2);
                comparisonParameterValueLabel.SetBinding(Label.TextProperty, "ComparisonParameterValue");
                grid.Children.Add(comparisonParameterValueLabel);

                return new ViewCell { View = grid };
            });
            Resources.Add("SwitchParameterTemplate", switchParameterTemplate);

            //Enabled diasble parameter template
            DataTemplate disabledParameterTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    Padding = new Thickness(10, 5, 10, 5),

                    Style = (Style)Resources["ParameterGridStyle"]
                };
                grid.RowDefinitions.Add(new RowDefinition() { Height = 30 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var parameterTitel = new Label()
                {
                    Style = (Style)Resources["ParameterTitleStyle"]
                };
                parameterTitel.SetBinding(Label.TextProperty, "ParameterTitel");
                grid.Children.Add(parameterTitel);

                var initialParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(initialParameterValueLabel, 1);
                initialParameterValueLabel.SetBinding(Label.TextProperty, "ParameterValue");
                grid.Children.Add(initialParameterValueLabel);

                var comparisonParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(comparisonParameterValueLabel, 2);
                comparisonParameterValueLabel.SetBinding(Label.TextProperty, "ComparisonParameterValue");
                grid.Children.Add(comparisonParameterValueLabel);

                return new ViewCell { View = grid };
            });
            Resources.Add("DisabledParameterTemplate", disabledParameterTemplate);

            //Enabled disable switch parameter template
            DataTemplate disabledSwitchParameterTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    Padding = new Thickness(10, 5, 10, 5),

                    Style = (Style)Resources["ParameterGridStyle"]
                };
                grid.RowDefinitions.Add(new RowDefinition() { Height = 30 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var parameterTitel = new Label()
                {
                    Style = (Style)Resources["ParameterTitleStyle"]
                };
                parameterTitel.SetBinding(Label.TextProperty, "ParameterTitel");
                grid.Children.Add(parameterTitel);

                var initialParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"]
                };
                Grid.SetColumn(initialParameterValueLabel, 1);
                initialParameterValueLabel.SetBinding(Label.TextProperty, "ParameterValue");
                grid.Children.Add(initialParameterValueLabel);

                var comparisonParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"]
                };
                Grid.SetColumn(comparisonParameterValueLabel, 2);
                comparisonParameterValueLabel.SetBinding(Label.TextProperty, "ComparisonParameterValue");
                grid.Children.Add(comparisonParameterValueLabel);

                return new ViewCell { View = grid };
            });
            Resources.Add("DisabledSwitchParameterTemplate", disabledSwitchParameterTemplate);

            //Disabled multiple values template
            DataTemplate disabledMultipleValuesTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    Padding = new Thickness(10, 10, 10, 10),

                    Style = (Style)Resources["ParameterGridStyle"]
                };
                grid.RowDefinitions.Add(new RowDefinition() { Height = 80 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var parameterTitel = new Label()
                {
                    Style = (Style)Resources["ParameterTitleStyle"]
                };
                parameterTitel.SetBinding(Label.TextProperty, "ParameterTitel");
                grid.Children.Add(parameterTitel);

                var initialParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(initialParameterValueLabel, 1);
                initialParameterValueLabel.SetBinding(Label.TextProperty, "ParameterValue");
                grid.Children.Add(initialParameterValueLabel);

                var comparisonParameterValueLabel = new Label()
                {
                    Style = (Style)Resources["ParameterValueStyle"],
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(comparisonParameterValueLabel, 2);
                comparisonParameterValueLabel.SetBinding(Label.TextProperty, "ComparisonParameterValue");
                grid.Children.Add(comparisonParameterValueLabel);

                return new ViewCell { View = grid };
            });
            Resources.Add("DisabledMultipleValuesTemplate", disabledMultipleValuesTemplate);

            //Baes template
            DataTemplate baesTemplate = new DataTemplate(() =>
            {
                StackLayout root = new StackLayout();

                return new ViewCell { View = root };
            });
            Resources.Add("BaesTemplate", baesTemplate);

            EquipmentDataTemplateSelector equipmentCompareDataTemplateSelector = new EquipmentDataTemplateSelector()
                                                                                     {
                                                                                         MainTitleTemplate = (DataTemplate)Resources["MainTitleTemplate"],
                                                                                         SecondaryTitleTemplate = (DataTemplate)Resources["SecondaryTitleTemplate"],
                                                                                         ParameterTemplate = (DataTemplate)Resources["ParameterTemplate"],
                                                                                         SwitchParameterTemplate = (DataTemplate)Resources["SwitchParameterTemplate"],
                                                                                         DisabledParameterTemplate = (DataTemplate)Resources["DisabledParameterTemplate"],
                                                                                         DisabledSwitchParameterTemplate = (DataTemplate)Resources["DisabledSwitchParameterTemplate"],
                                                                                         DisabledMultipleValuesTemplate = (DataTemplate)Resources["DisabledMultipleValuesTemplate"],
                                                                                         BaesTemplate = (DataTemplate)Resources["BaesTemplate"]
                                                                                     };
            Resources.Add("EquipmentCompareDataTemplateSelector", equipmentCompareDataTemplateSelector);

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            AbsoluteLayout rootLayout = new AbsoluteLayout();

            StackLayout rootStackLayout = new StackLayout()
                                              {
                                                  Spacing = 0, 
                                                  Orientation = StackOrientation.Vertical
            };

            StackLayout compareTypeStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Style = (Style)Resources["FileHeaderStyle"],
                Padding = new Thickness(10, 15, 0, 15)
            };
            AbsoluteLayout.SetLayoutBounds(compareTypeStackLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(compareTypeStackLayout, AbsoluteLayoutFlags.All);
            
            var compareTypeLabel = new Label
                              {
                                  AutomationId = "EquipmentConfigurationComparePage_FilesComparisonTitle",
                    Text = Translate("FileComparisonTitle"),
                                  VerticalOptions = LayoutOptions.Center,
                                  HorizontalOptions = LayoutOptions.StartAndExpand,
                                  TextColor = Color.White,
                FontSize = 20
            };
            compareTypeStackLayout.Children.Add(compareTypeLabel);

            var headerCloseButton = new Button
            {
                AutomationId = "EquipmentConfigurationComparePage_CloseButton",
                Text = Translate("Close"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Resources["BorderlessButton"]
            };
            headerCloseButton.SetBinding(Button.CommandProperty, "Close");
            compareTypeStackLayout.Children.Add(headerCloseButton);

            rootStackLayout.Children.Add(compareTypeStackLayout);

            //Banner
            Grid bannerGrid = new Grid()
                            {
                                BackgroundColor = Color.FromRgba(198, 207, 214, 255),
                                ColumnSpacing = 0,
                                Padding = new Thickness(0, 7, 10, 7)
                            };

            bannerGrid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            //Show/Hide differences switch
            var bannerToggleStackLayout = new StackLayout()
            {
                Padding = new Thickness(10, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
            };
            var bannerShowHideDifferencesLabel = new Label()
            {
                AutomationId = "EquipmentConfigurationComparePage_ShowHideDifferencesLabel",
                Text = Translate("ShowDifferencesOnly"),
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
            };
            bannerToggleStackLayout.Children.Add(bannerShowHideDifferencesLabel);
            var bannerShowHideDifferencesSwitch = new Switch
            {
                AutomationId = "EquipmentConfigurationComparePage_ShowHideDifferencesToggle",
                VerticalOptions = LayoutOptions.Center
            };
            bannerShowHideDifferencesSwitch.SetBinding(Switch.IsToggledProperty, "ShowHideDifferencesValue");
            bannerToggleStackLayout.Children.Add(bannerShowHideDifferencesSwitch);
            bannerGrid.Children.Add(bannerToggleStackLayout);

            //Titel "Current File"
            var bannerCurrentFileTitel = new Label
            {
                AutomationId = "EquipmentConfigurationComparePage_CurrentFileLabel",
                Text = Translate("CurrentFile"),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
            };
            Grid.SetColumn(bannerCurrentFileTitel, 1);
            bannerGrid.Children.Add(bannerCurrentFileTitel);

            //Titel "Compared File"
            var compareFileTitel = new Label()
            {
                AutomationId = "EquipmentConfigurationComparePage_ComparedFileLabel",
                Text = Translate("ComparedFile"),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
            };
            Grid.SetColumn(compareFileTitel, 2);
            bannerGrid.Children.Add(compareFileTitel);

            rootStackLayout.Children.Add(bannerGrid);

            //Configuration list
            var fullConfigurationListView = new ListView
            {
                AutomationId = "EquipmentConfigurationComparePage_FullConfigurationList",
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = (DataTemplate)Resources["EquipmentCompareDataTemplateSelector"],
                SeparatorVisibility = SeparatorVisibility.None
            };
            fullConfigurationListView.SetBinding(ListView.ItemsSourceProperty, "InitialConfigurationItems", BindingMode.OneWay);
            fullConfigurationListView.SetBinding(VisualElement.IsVisibleProperty, "IsFullListVisible");
            rootStackLayout.Children.Add(fullConfigurationListView);

            //Configuration list
            var differenceOnlyConfigurationList = new ListView
            {
                AutomationId = "EquipmentConfigurationComparePage_DifferenceOnlyConfigurationList",
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = (DataTemplate)Resources["EquipmentCompareDataTemplateSelector"],
                SeparatorVisibility = SeparatorVisibility.None
            };
            differenceOnlyConfigurationList.SetBinding(ListView.ItemsSourceProperty, "DifferenceOnlyConfigurationItems", BindingMode.OneWay);
            differenceOnlyConfigurationList.SetBinding(VisualElement.IsVisibleProperty, "IsDifferenceOnlyListVisible");
            rootStackLayout.Children.Add(differenceOnlyConfigurationList);

            var noDifferenceMessageLabel = new Label()
            {
                AutomationId = "EquipmentConfigurationComparePage_NoDifferenceMessageLabel",
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = new Color(0.1254902035, 0.2941176593, 0.4156862795)
            };
            noDifferenceMessageLabel.SetBinding(Label.TextProperty, "NoDifferenceMessage");
            noDifferenceMessageLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNoDifferenceLabelVisible");
            rootStackLayout.Children.Add(noDifferenceMessageLabel);

            rootLayout.Children.Add(rootStackLayout);
            AbsoluteLayout.SetLayoutBounds(rootStackLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(rootStackLayout, AbsoluteLayoutFlags.All);


            Content = rootLayout;
        }
    }
}
