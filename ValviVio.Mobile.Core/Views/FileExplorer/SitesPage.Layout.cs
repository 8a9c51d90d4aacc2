/*
 * Builds the sites page's whole view tree in code: a three-tab folder switcher, an option bar, a
 * list whose item templates come from a selector, and overlay layers for renaming, moving, file
 * naming and a submenu. Each overlay is shown by its own bound flag. All controls bind by path to
 * the auto-wired view model. Bind, Place and InColumn set a value on an element and return that
 * same element, so they can nest inside collection initializers.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Views.Converter;
using FFImageLoading.Forms;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    public partial class SitesPage : ContentPage
    {
        /// <summary>
        /// Each converter and template instance is created once and used both in the resource
        /// dictionary and in the inline bindings.
        /// </summary>
        private void InitializeComponent()
        {
            var folderLabelConverter = new FolderTypeLabelSelectedConverter();
            var folderBoxConverter = new FolderTypeBoxSelectedConverter();
            var fileExplorerFileTemplate = CreateFileItemTemplate();
            var siteTemplate = CreateSiteItemTemplate();
            var sharedFolderTemplate = new DataTemplate(new SiteCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            var itemTemplateSelector = new FileExplorerItemTemplateSelector
            {
                FileExplorerFileTemplate = fileExplorerFileTemplate,
                SiteTemplate = siteTemplate,
                SharedFolderTemplate = sharedFolderTemplate,
            };

            ViewModelLocator.SetAutoWireViewModel(this, true);

            this.SetBinding(TitleProperty, "Title");

            ToolbarItem item = new ToolbarItem();
            item.SetBinding(ToolbarItem.CommandProperty, "ShowMenuCmd");
            item.AutomationId = nameof(SitesPage) + "_MenuBtn";
            item.Icon = new OnPlatform<FileImageSource>
            {
                iOS = "more.png",
                Android = "more.png",
                WinPhone = "Assets/more.png"
            };
            this.ToolbarItems.Add(item);

            this.Resources = new ResourceDictionary
            {
                { "pictoConverter", new PictoConverter() },
                { "BorderConverter" , new CheckBoxBorderConverter() },
                { "BackgroundConverter", new CheckBoxBackgroundConverter() },
                { "NegateConverter", new NegateBooleanConverter() },
                { "FolderLabelConverter", folderLabelConverter },
                { "FolderBoxConverter", folderBoxConverter },
                { "tintConverter", new ActivatedSubMenuFileExplorerConverter() },
                { "FileExplorerFileTemplate", fileExplorerFileTemplate },
                { "SiteTemplate", siteTemplate },
                { "SharedFolderTemplate", sharedFolderTemplate },
                { "FileExplorerItemTemplateSelector", itemTemplateSelector },
            };

            var appearingBehavior = new Behavior.EventToCommandBehavior
            {
                EventName = nameof(Appearing),
            };
            appearingBehavior.SetBinding(Behavior.EventToCommandBehavior.CommandProperty, "RefreshCmd");
            Behaviors.Add(appearingBehavior);

            this.Content = new AbsoluteLayout
            {
                Children =
                {
                    Place(new StackLayout
                    {
                        Children =
                        {
                            new Grid
                            {
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                },
                                ColumnSpacing = 0,
                                HeightRequest = 80,
                                RowSpacing = 0,
                                Padding = new Thickness(0),
                                BackgroundColor= (Color)Application.Current.Resources["BackBlue"],
                                Children =
                                {
                                    InColumn(new AbsoluteLayout
                                    {
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        Children =
                                        {
                                            Place(Bind(new Button
                                            {
                                                AutomationId = nameof(SitesPage) + "_MyFoldersButton",
                                                BackgroundColor=Color.Transparent,
                                            }, Button.CommandProperty, "MyFoldersCmd"), new Rectangle(0, 0, 1, 1)),
                                            Place(new StackLayout
                                            {
                                                InputTransparent=true,
                                                Children =
                                                {
                                                    Bind(new Label
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        Text = Localized("MyFolders"),
                                                    }, Label.TextColorProperty, "IsMyFolder", folderLabelConverter, "False"),
                                                    Bind(new BoxView
                                                    {
                                                        HeightRequest=3,
                                                        Margin =new Thickness(10,0,0,0),
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    }, VisualElement.BackgroundColorProperty, "IsMyFolder", folderBoxConverter, "False"),
                                                }
                                            }, new Rectangle(0, 0, 1, 1)),
                                        }
                                    }, 0),
                                    InColumn(new AbsoluteLayout
                                    {
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        Children =
                                        {
                                            Place(Bind(new Button
                                            {
                                                AutomationId = nameof(SitesPage) + "_MacroFoldersButton",
                                                BackgroundColor=Color.Transparent,
                                            }, Button.CommandProperty, "MacroFoldersCmd"), new Rectangle(0, 0, 1, 1)),
                                            Place(new StackLayout
                                            {
                                                InputTransparent=true,
                                                Children =
                                                {
                                                    Bind(new Label
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        Text ="Macro",
                                                    }, Label.TextColorProperty, "IsMacro", folderLabelConverter, "False"),
                                                    Bind(new BoxView
                                                    {
                                                        HeightRequest=3,
                                                        Margin =new Thickness(0,0,0,0),
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    }, VisualElement.BackgroundColorProperty, "IsMacro", folderBoxConverter, "False"),
                                                }
                                            }, new Rectangle(0, 0, 1, 1)),
                                        }
                                    }, 1),
                                    InColumn(new AbsoluteLayout
                                    {
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        Children =
                                        {
                                            Place(Bind(new Button
                                            {
                                                AutomationId = nameof(SitesPage) + "_SharedFoldersButton",
                                                BackgroundColor=Color.Transparent,
                                            }, Button.CommandProperty, "SharedFoldersCmd"), new Rectangle(0, 0, 1, 1)),
                                            Place(new StackLayout
                                            {
                                                InputTransparent=true,
                                                Children =
                                                {
                                                    Bind(new Label
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        Text = Localized("SharedFolders")
                                                    }, Label.TextColorProperty, "IsShared", folderLabelConverter, "False"),
                                                    Bind(new BoxView
                                                    {
                                                        HeightRequest =3,
                                                        Margin =new Thickness(0,0,10,0),
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    }, VisualElement.BackgroundColorProperty, "IsShared", folderBoxConverter, "False"),
                                                }
                                            }, new Rectangle(0, 0, 1, 1)),
                                        }
                                    }, 2),
                                }
                            },
                            Bind(new AbsoluteLayout
                            {
                                HeightRequest = (double)(OnPlatform<double>)Application.Current.Resources["FolderFileOption"],
                                VerticalOptions=LayoutOptions.Start,
                                Children=
                                {
                                    Place(new Grid{
                                        HeightRequest= (double)(OnPlatform<double>)Application.Current.Resources["FolderFileOption"],
                                        ColumnSpacing=0d,
                                        Children={
                                            InColumn(CreateExplorerButton("_DeleteFileButton", "\ue92e", "DeleteFolderCmd", "OneIsSelected"), 0),
                                            InColumn(new AbsoluteLayout{
                                                Children = {
                                                    //Duplicate folder
                                                    Place(CreateExplorerButton("_DuplicateFolderButton", "\ue93a", "DuplicateFolderCmd", "OneIsSelected", 45),
                                                        new Rectangle(0,1,1,1.3)),
                                                }}, 1),
                                            //RenameFolder
                                            InColumn(CreateExplorerButton("_RenameFolderButton", "\ue930", "RenameFolderCmd", "OneIsSelected"), 2),
                                            InColumn(new AbsoluteLayout{
                                                Children = {
                                                    //MoveFile
                                                    Place(CreateExplorerButton("_MoveFileButton", "\ue939", "MoveFileCmd", "IsFileSelected", 45),
                                                        new Rectangle(0,1,1,1.3)),
                                                }}, 3),
                                            InColumn(CreateExplorerButton("_ShareFileButton", "\ue92b", "ShareFileInCloudCommand", "OneIsSelected"), 4),
                                        }
                                    }, new Rectangle(0, 0, 1, 1.3)),
                                }
                            }, VisualElement.IsVisibleProperty, "IsWithOption"),
                            Bind(Bind(new ListView
                            {
                                SeparatorVisibility =SeparatorVisibility.None,
                                AutomationId = nameof(SitesPage) + "_ItemsList",
                                ItemTemplate = itemTemplateSelector,
                                Margin = new Thickness(12,24),
                                VerticalOptions=LayoutOptions.StartAndExpand,
                            }, ListView.ItemsSourceProperty, "Items"),
                                ListView.SelectedItemProperty, "SelectedFileExplorerItemViewModel", mode: BindingMode.TwoWay),

                            Bind(new Button
                            {
                                AutomationId = nameof(SitesPage) + "_ExitButton",
                                VerticalOptions = LayoutOptions.End,
                                Style = (Style)Application.Current.Resources["BorderPinkButtonStyle"],
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Text =Localized("Cancel"),
                                Margin = new Thickness(10),
                            }, Button.CommandProperty, "ExitCommand"),
                            Bind(Bind(new Button
                            {
                                //Select current Folder as destination
                                AutomationId = nameof(SitesPage) + "_SubmitButton",
                                VerticalOptions = LayoutOptions.End,

                                Style = (Style)Application.Current.Resources["PinkButtonStyle"],
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Text =Localized("SaveHere"),
                                Margin = new Thickness(10),
                            }, Button.CommandProperty, "SaveAsCommand"), VisualElement.IsVisibleProperty, "IsSaveAsMode"),

                        }
                    }, new Rectangle(0, 0, 1, 1)),
                    //RENAME FILE POPIN
                    Bind(Place(new StackLayout{

                        AutomationId = nameof(SitesPage) + "_RenameLayout",
                        Orientation = StackOrientation.Vertical,
                        Children=
                        {
                            new Frame
                            {
                                HorizontalOptions =LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                WidthRequest = 300,
                                HeightRequest =150,

                                Content =new StackLayout
                                {
                                    Children =
                                    {
                                        Bind(new Label
                                        {
                                           AutomationId = nameof(SitesPage) + "_TitleRenameLabel",
                                           HorizontalOptions = LayoutOptions.Center,
                                        }, Label.TextProperty, "NamePopin"),

                                        new StackLayout{
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalOptions = LayoutOptions.Fill,
                                            Children ={
                                                Bind(new Entry{
                                                    Placeholder = Localized("NewName"),
                                                }, Entry.TextProperty, "NewSiteName")
                                            }
                                        },
                                        new StackLayout
                                        {
                                            Spacing =5,
                                            VerticalOptions = LayoutOptions.End,
                                            Orientation = StackOrientation.Horizontal,
                                            Children = {
                                                Bind(new Button {
                                                    AutomationId = nameof(SitesPage) + "_SetNameCancelButton",
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    Style = (Style)Application.Current.Resources["PopInCancelButton"],
                                                    Text = Localized("Cancel"),
                                                }, Button.CommandProperty, "CancelCmd"),
                                                Bind(new Button {
                                                    AutomationId = nameof(SitesPage) + "_SetNameActionButton",
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    Style = (Style)Application.Current.Resources["PopInActionButton"],
                                                    Text = Localized("Save"),
                                                }, Button.CommandProperty, "SaveFolderCmd")
                                            }
                                        }

                                    }
                                }
                            }
                        }

                    }, new Rectangle(0, 0, 1, 1)), VisualElement.IsVisibleProperty, "IsPopin"),
                    Bind(Place(new StackLayout{

                        AutomationId = nameof(SitesPage) + "_MoveFileLayout",
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children=
                        {
                            Bind(new UserControls.MovePopin(), BindableObject.BindingContextProperty, ".")
                        }

                    }, new Rectangle(0, 0, 1, 1)), VisualElement.IsVisibleProperty, "IsMovePopin"),
                    Bind(Place(new StackLayout{

                        AutomationId = nameof(SitesPage) + "_MoveFileLayout",
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            Bind(new UserControls.FileNamePopin(), BindableObject.BindingContextProperty, "FileNamePopinViewModel")
                        }
                    }, new Rectangle(0, 0, 1, 1)), VisualElement.IsVisibleProperty, "FileNamePopinViewModel.IsSavePopinVisible"),
                    //SUBMENU LAYOUT
                    Bind(Place(new AbsoluteLayout
                    {
                        GestureRecognizers =
                        {
                            Bind(new TapGestureRecognizer(), TapGestureRecognizer.CommandProperty, "ShowMenuCmd")
                        },
                        Children =
                        {
                               Place(new StackLayout
                               {
                                    AutomationId = nameof(SitesPage) + "_SubMenuLayout",
                                    Children =
                                    {
                                        new StackLayout
                                        {
                                            Spacing = 1,
                                            BackgroundColor = (Color)Application.Current.Resources["TextBlue"],
                                            Children =
                                            {
                                                new AbsoluteLayout
                                                {
                                                    Padding = new Thickness(10,0,0,0),
                                                    BackgroundColor = Color.White,
                                                    Children =
                                                    {
                                                        Place(Bind(new Button
                                                        {
                                                            AutomationId = nameof(SitesPage) + "_SortButton",
                                                            BackgroundColor= Color.Transparent,
                                                        }, Button.CommandProperty, "SortCmd"), new Rectangle(0, 0, 1, 1)),
                                                        Place(new StackLayout
                                                        {
                                                            InputTransparent = true,
                                                            Children =
                                                            {
                                                                new StackLayout
                                                                {
                                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                    Orientation= StackOrientation.Horizontal,
                                                                    Children = {
                                                                        Bind(new Label{
                                                                            TextColor = (Color)Application.Current.Resources["PinkBtn"],
                                                                            HeightRequest = 28,
                                                                            WidthRequest = 28,
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }, Label.FormattedTextProperty, "SortPic"),
                                                                        new Label{
                                                                            Text = Localized("Sort"),
                                                                            HeightRequest =28,
                                                                            TextColor = (Color)Application.Current.Resources["TextBlue"],
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }, new Rectangle(0, 0, 1, 1)),
                                                    }
                                                },
                                                new AbsoluteLayout
                                                {
                                                    Padding = new Thickness(10,0,0,0),
                                                    BackgroundColor = Color.White,
                                                    Children =
                                                    {
                                                        Place(Bind(new Button
                                                        {
                                                            AutomationId = "BuildingsPage_OpenFile",
                                                            BackgroundColor= Color.Transparent,
                                                        }, Button.CommandProperty, "LoadFileCmd"), new Rectangle(0, 0, 1, 1)),
                                                        Place(new StackLayout
                                                        {
                                                            InputTransparent = true,
                                                            Children =
                                                            {
                                                                new StackLayout
                                                                {
                                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                    Orientation= StackOrientation.Horizontal,
                                                                    Children = {
                                                                        Bind(new Label{
                                                                            TextColor =(Color)Application.Current.Resources["PinkBtn"],
                                                                            HeightRequest= 28,
                                                                            WidthRequest = 28,
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }, Label.FormattedTextProperty, "LoadFilePic"),
                                                                        new Label{
                                                                            Text = Localized("LoadFile"),
                                                                            HeightRequest = 28,
                                                                            TextColor = (Color)Application.Current.Resources["TextBlue"],
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }, new Rectangle(0, 0, 1, 1)),
                                                    }
                                                },
                                                new AbsoluteLayout
                                                {
                                                    Padding = new Thickness(10,0,0,0),
                                                    BackgroundColor=Color.White,
                                                    Children =
                                                    {
                                                        Place(Bind(new Button
                                                        {
                                                            AutomationId = nameof(SitesPage) + "_SelectAllButton",
                                                            BackgroundColor = Color.Transparent,
                                                        }, Button.CommandProperty, "SelectAllCmd"), new Rectangle(0, 0, 1, 1)),
                                                        Place(new StackLayout
                                                        {
                                                            InputTransparent = true,
                                                            Children =
                                                            {
                                                                new StackLayout
                                                                {
                                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                    Orientation= StackOrientation.Horizontal,
                                                                    Children = {
                                                                        Bind(new Label{
                                                                            TextColor = (Color)Application.Current.Resources["PinkBtn"],
                                                                            HeightRequest = 28,
                                                                            WidthRequest = 28,
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }, Label.FormattedTextProperty, "SelectAllPic"),
                                                                        new Label{
                                                                            Text = Localized("SelectAll"),
                                                                            HeightRequest = 28,
                                                                            TextColor = (Color)Application.Current.Resources["TextBlue"],
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }, new Rectangle(0, 0, 1, 1)),
                                                    }
                                                },
                                                new AbsoluteLayout
                                                {
                                                    Padding = new Thickness(10,0,0,0),
                                                    BackgroundColor =Color.White,
                                                    Children =
                                                    {
                                                        Place(Bind(new Button
                                                        {
                                                            AutomationId = nameof(SitesPage) + "_CreateFolderButton",
                                                            BackgroundColor= Color.Transparent,
                                                        }, Button.CommandProperty, "CreateFolderCmd"), new Rectangle(0, 0, 1, 1)),
                                                        Place(new StackLayout
                                                        {
                                                            InputTransparent = true,
                                                            Children =
                                                            {
                                                                new StackLayout
                                                                {
                                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                    Orientation= StackOrientation.Horizontal,
                                                                    Children = {
                                                                        Bind(new Label{
                                                                            TextColor = (Color)Application.Current.Resources["PinkBtn"],
                                                                            HeightRequest = 28,
                                                                            WidthRequest = 28,
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }, Label.FormattedTextProperty, "CreateFolderPic"),
                                                                        new Label{
                                                                            Text = Localized("NewSite"),
                                                                            HeightRequest = 28,
                                                                            TextColor = (Color)Application.Current.Resources["TextBlue"],
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }, new Rectangle(0, 0, 1, 1)),
                                                    }
                                                },
                                            }
                                        }
                                    }
                               }, new Rectangle(0.95, 0.01, 0.6, 0.75))
                        }
                    }, new Rectangle(0, 0, 1, 1)), VisualElement.IsVisibleProperty, "IsMenu")
                }
            };
        }

        private static UserControls.FileExplorerButton CreateExplorerButton(string name, string iconCode, string commandPath, string enabledPath, double? fontSize = null)
        {
            var button = new UserControls.FileExplorerButton
            {
                AutomationId = nameof(SitesPage) + name,
                IconCode = iconCode,
            };
            // With no size given, the button keeps its default font size.
            if (fontSize.HasValue)
                button.SetValue(UserControls.FileExplorerButton.FontSizeProperty, fontSize.Value);
            button.SetBinding(UserControls.FileExplorerButton.CommandOnTapProperty, commandPath);
            button.SetBinding(UserControls.FileExplorerButton.IsEnabledProperty, enabledPath);
            return button;
        }

        private static T Bind<T>(T target, BindableProperty property, string path, IValueConverter converter = null, object converterParameter = null, BindingMode mode = BindingMode.Default)
            where T : BindableObject
        {
            target.SetBinding(property, new Binding(path, mode, converter, converterParameter));
            return target;
        }

        private static T Place<T>(T view, Rectangle bounds) where T : BindableObject
        {
            view.SetValue(AbsoluteLayout.LayoutBoundsProperty, bounds);
            // With all flags set, the bounds are proportions of the parent: (0,0,1,1) fills it,
            // and (0.95,0.01,0.6,0.75) puts the submenu near the top right.
            view.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);
            return view;
        }

        private static T InColumn<T>(T view, int column) where T : BindableObject
        {
            view.SetValue(Grid.ColumnProperty, column);
            return view;
        }

        private static string Localized(string key)
        {
            // The translate extension is called directly with no service provider, and its result
            // is cast to a string.
            return (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
