/*
 * Builds the favorites page in code: a bound item list with folder actions, plus rename, move,
 * file-name and menu overlays that view model flags show.
 */
namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    using ValviVio.Mobile.Core.Services;
    using ValviVio.Mobile.Core.Views.Behavior;
    using ValviVio.Mobile.Core.Views.Converter;
    using ValviVio.Mobile.Core.Views.UserControls;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class FavoritesPage : ContentPage
    {
		/// <summary>
		/// Page resources are filled first because FindResource checks them, then application
		/// resources, and throws on a missing key.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			Resources = resources;
			resources.Add("BorderConverter", new CheckBoxBorderConverter());
			resources.Add("BackgroundConverter", new CheckBoxBackgroundConverter());
			resources.Add("NegateConverter", new NegateBooleanConverter());
			resources.Add("FolderLabelConverter", new FolderTypeLabelSelectedConverter());
			resources.Add("FolderBoxConverter", new FolderTypeBoxSelectedConverter());
			resources.Add("tintConverter", new ActivatedSubMenuFileExplorerConverter());

			var fileTemplate = new DataTemplate();
			((IDataTemplate)fileTemplate).LoadTemplate = new FavoriteFileTemplate { parentValues = new object[] { fileTemplate, resources, this }, root = this }.LoadDataTemplate;
			resources.Add("FileExplorerFileTemplate", fileTemplate);

			var siteTemplate = new DataTemplate();
			((IDataTemplate)siteTemplate).LoadTemplate = new FavoriteSiteTemplate { parentValues = new object[] { siteTemplate, resources, this }, root = this }.LoadDataTemplate;
			resources.Add("SiteTemplate", siteTemplate);

			var sharedFolderTemplate = new DataTemplate();
			((IDataTemplate)sharedFolderTemplate).LoadTemplate = new AdditionalTemplate { parentValues = new object[] { sharedFolderTemplate, resources, this }, root = this }.LoadDataTemplate;
			resources.Add("SharedFolderTemplate", sharedFolderTemplate);

			var templateSelector = new FileExplorerItemTemplateSelector
			{
				FileExplorerFileTemplate = fileTemplate,
				SiteTemplate = siteTemplate,
				SharedFolderTemplate = sharedFolderTemplate
			};
			resources.Add("FileExplorerItemTemplateSelector", templateSelector);

			object FindResource(string key)
			{
				if (resources.TryGetValue(key, out var value))
					return value;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					return value;
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}

			string Translate(string key) => (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

			AbsoluteLayout CreateMenuEntry(string automationId, string commandPath, string picturePath, string textKey)
			{
				var entryButton = new Button { AutomationId = automationId, BackgroundColor = Color.Transparent };
				AbsoluteLayout.SetLayoutBounds(entryButton, new Rectangle(0d, 0d, 1d, 1d));
				AbsoluteLayout.SetLayoutFlags(entryButton, AbsoluteLayoutFlags.All);
				entryButton.SetBinding(Button.CommandProperty, commandPath);

				var pictureLabel = new Label
				{
					TextColor = (Color)FindResource("PinkBtn"),
					HeightRequest = 28d,
					WidthRequest = 28d,
					VerticalTextAlignment = TextAlignment.Center
				};
				pictureLabel.SetBinding(Label.FormattedTextProperty, picturePath);

				var textLabel = new Label
				{
					Text = Translate(textKey),
					TextColor = (Color)FindResource("TextBlue"),
					HeightRequest = 28d,
					VerticalTextAlignment = TextAlignment.Center
				};

				var contentLayout = new StackLayout
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = { pictureLabel, textLabel }
				};

				var overlayLayout = new StackLayout { InputTransparent = true, Children = { contentLayout } };
				AbsoluteLayout.SetLayoutBounds(overlayLayout, new Rectangle(0d, 0d, 1d, 1d));
				AbsoluteLayout.SetLayoutFlags(overlayLayout, AbsoluteLayoutFlags.All);

				return new AbsoluteLayout
				{
					Padding = new Thickness(10d, 0d, 0d, 0d),
					BackgroundColor = Color.White,
					Children = { entryButton, overlayLayout }
				};
			}

			SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
			this.SetBinding(Page.TitleProperty, "Title");

			var menuButton = new ToolbarItem { AutomationId = "FavoritesPage_MenuBtn" };
			menuButton.SetBinding(MenuItem.CommandProperty, "ShowMenuCmd");
			var menuIcon = new OnPlatform<FileImageSource>
			{
				iOS = "more.png",
				Android = "more.png",
				WinPhone = "Assets/more.png"
			};
			menuButton.SetValue(MenuItem.IconProperty, (FileImageSource)menuIcon);
			ToolbarItems.Add(menuButton);

			var appearingBehavior = new EventToCommandBehavior();
			appearingBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Appearing");
			appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "RefreshCmd");
			Behaviors.Add(appearingBehavior);

			var folderOptions = new AbsoluteLayout
			{
				Margin = new Thickness(0d, 5d, 0d, 0d),
				HeightRequest = (double)(OnPlatform<double>)FindResource("FolderFileOption"),
				VerticalOptions = LayoutOptions.Start
			};
			folderOptions.SetBinding(VisualElement.IsVisibleProperty, "IsMyFolder");

			var optionsGrid = new Grid { ColumnSpacing = 0d };
			AbsoluteLayout.SetLayoutBounds(optionsGrid, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(optionsGrid, AbsoluteLayoutFlags.All);

			var deleteButton = new FileExplorerButton();
			deleteButton.SetValue(FileExplorerButton.IconCodeProperty, "\uE92E");
			deleteButton.SetBinding(FileExplorerButton.CommandOnTapProperty, "DeleteFolderCmd");
			deleteButton.SetBinding(FileExplorerButton.IsEnabledProperty, "OneIsSelected");
			Grid.SetColumn(deleteButton, 0);
			optionsGrid.Children.Add(deleteButton);

			var duplicateButton = new FileExplorerButton();
			AbsoluteLayout.SetLayoutBounds(duplicateButton, new Rectangle(0d, 1d, 1d, 1.3));
			AbsoluteLayout.SetLayoutFlags(duplicateButton, AbsoluteLayoutFlags.All);
			duplicateButton.SetBinding(FileExplorerButton.IconCodeProperty, "DuplicateIconCode");
			duplicateButton.SetValue(FileExplorerButton.FontSizeProperty, 45d);
			duplicateButton.SetBinding(FileExplorerButton.CommandOnTapProperty, "DuplicateFolderCmd");
			duplicateButton.SetBinding(FileExplorerButton.IsEnabledProperty, "OneIsSelected");
			var duplicateLayout = new AbsoluteLayout { Children = { duplicateButton } };
			Grid.SetColumn(duplicateLayout, 1);
			optionsGrid.Children.Add(duplicateLayout);

			var renameButton = new FileExplorerButton();
			renameButton.SetValue(FileExplorerButton.IconCodeProperty, "\uE930");
			renameButton.SetBinding(FileExplorerButton.CommandOnTapProperty, "RenameFolderCmd");
			renameButton.SetBinding(FileExplorerButton.IsEnabledProperty, "OneIsSelected");
			Grid.SetColumn(renameButton, 2);
			optionsGrid.Children.Add(renameButton);

			var moveButton = new FileExplorerButton();
			AbsoluteLayout.SetLayoutBounds(moveButton, new Rectangle(0d, 1d, 1d, 1.3));
			AbsoluteLayout.SetLayoutFlags(moveButton, AbsoluteLayoutFlags.All);
			moveButton.SetValue(FileExplorerButton.IconCodeProperty, "\uE939");
			moveButton.SetValue(FileExplorerButton.FontSizeProperty, 45d);
			moveButton.SetBinding(FileExplorerButton.CommandOnTapProperty, "MoveFileCmd");
			moveButton.SetBinding(FileExplorerButton.IsEnabledProperty, "OneIsSelected");
			var moveLayout = new AbsoluteLayout { Children = { moveButton } };
			Grid.SetColumn(moveLayout, 3);
			optionsGrid.Children.Add(moveLayout);

			var shareButton = new FileExplorerButton();
			shareButton.SetValue(FileExplorerButton.IconCodeProperty, "\uE92B");
			shareButton.SetBinding(FileExplorerButton.CommandOnTapProperty, "ShareFileInCloudCommand");
			shareButton.SetBinding(FileExplorerButton.IsEnabledProperty, "OneIsSelected");
			Grid.SetColumn(shareButton, 4);
			optionsGrid.Children.Add(shareButton);

			folderOptions.Children.Add(optionsGrid);

			var itemsList = new ListView
			{
				SeparatorVisibility = SeparatorVisibility.None,
				AutomationId = "FavoritesPage_ItemsList",
				ItemTemplate = templateSelector,
				Margin = new Thickness(12d, 24d),
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			itemsList.SetBinding(ListView.ItemsSourceProperty, "Items");
			itemsList.SetBinding(ListView.SelectedItemProperty, "SelectedFileExplorerItemViewModel", BindingMode.TwoWay);

			var exitButton = new Button
			{
				AutomationId = "FavoritesPage_ExitButton",
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = Translate("Cancel"),
				Style = (Style)FindResource("BorderPinkButtonStyle"),
				Margin = new Thickness(10d)
			};
			exitButton.SetBinding(Button.CommandProperty, "ExitCommand");

			var submitButton = new Button
			{
				AutomationId = "FavoritesPage_SubmitButton",
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = Translate("SaveHere"),
				Style = (Style)FindResource("PinkButtonStyle"),
				Margin = new Thickness(10d)
			};
			submitButton.SetBinding(Button.CommandProperty, "SaveAsCommand");
			submitButton.SetBinding(VisualElement.IsVisibleProperty, "IsSaveAsMode");

			var mainLayout = new StackLayout { Children = { folderOptions, itemsList, exitButton, submitButton } };
			AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);

			var titleRenameLabel = new Label
			{
				AutomationId = "FavoritesPage_TitleRenameLabel",
				HorizontalOptions = LayoutOptions.Center
			};
			titleRenameLabel.SetBinding(Label.TextProperty, "NamePopin");

			var nameEntry = new Entry { Placeholder = Translate("NewFolder") };
			nameEntry.SetBinding(Entry.TextProperty, "NewSiteName");
			var entryLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Children = { nameEntry }
			};

			var setNameCancelButton = new Button
			{
				AutomationId = "FavoritesPage_SetNameCancelButton",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = (Style)FindResource("PopInCancelButton"),
				Text = Translate("Cancel")
			};
			setNameCancelButton.SetBinding(Button.CommandProperty, "CancelCmd");

			var setNameActionButton = new Button
			{
				AutomationId = "FavoritesPage_SetNameActionButton",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = (Style)FindResource("PopInActionButton"),
				Text = Translate("Save")
			};
			setNameActionButton.SetBinding(Button.CommandProperty, "SaveFolderCmd");

			var setNameActions = new StackLayout
			{
				Spacing = 5d,
				VerticalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal,
				Children = { setNameCancelButton, setNameActionButton }
			};

			var renameFrame = new Frame
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 300d,
				HeightRequest = 150d,
				Content = new StackLayout { Children = { titleRenameLabel, entryLayout, setNameActions } }
			};

			var renameLayout = new StackLayout
			{
				AutomationId = "FavoritesPage_RenameLayout",
				Orientation = StackOrientation.Vertical,
				Children = { renameFrame }
			};
			AbsoluteLayout.SetLayoutBounds(renameLayout, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(renameLayout, AbsoluteLayoutFlags.All);
			renameLayout.SetBinding(VisualElement.IsVisibleProperty, "IsPopin");

			var movePopin = new MovePopin();
			movePopin.SetBinding(BindableObject.BindingContextProperty, ".");
			var moveFileLayout = new StackLayout
			{
				AutomationId = "FavoritesPage_MoveFileLayout",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Vertical,
				Children = { movePopin }
			};
			AbsoluteLayout.SetLayoutBounds(moveFileLayout, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(moveFileLayout, AbsoluteLayoutFlags.All);
			moveFileLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMovePopin");

			var fileNamePopin = new FileNamePopin();
			fileNamePopin.SetBinding(BindableObject.BindingContextProperty, "FileNamePopinViewModel");
			var fileNameLayout = new StackLayout
			{
				AutomationId = "FavoritesPage_MoveFileLayout",
				Orientation = StackOrientation.Vertical,
				Children = { fileNamePopin }
			};
			AbsoluteLayout.SetLayoutBounds(fileNameLayout, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(fileNameLayout, AbsoluteLayoutFlags.All);
			fileNameLayout.SetBinding(VisualElement.IsVisibleProperty, "FileNamePopinViewModel.IsSavePopinVisible");

			var menuEntries = new StackLayout
			{
				Spacing = 1d,
				BackgroundColor = (Color)FindResource("TextBlue"),
				Children =
				{
					CreateMenuEntry("FavoritesPage_SortButton", "SortCmd", "SortPic", "Sort"),
					CreateMenuEntry("BuildingsPage_OpenFile", "LoadFileCmd", "LoadFilePic", "LoadFile"),
					CreateMenuEntry("FavoritesPage_SelectAllButton", "SelectAllCmd", "SelectAllPic", "SelectAll"),
					CreateMenuEntry("FavoritesPage_CreateFolderButton", "CreateFolderCmd", "CreateFolderPic", "NewFolder")
				}
			};

			var subMenuLayout = new StackLayout
			{
				AutomationId = "FavoritesPage_SubMenuLayout",
				Children = { menuEntries }
			};
			AbsoluteLayout.SetLayoutBounds(subMenuLayout, new Rectangle(0.95, 0.01, 0.6, 0.75));
			AbsoluteLayout.SetLayoutFlags(subMenuLayout, AbsoluteLayoutFlags.All);

			var menuLayout = new AbsoluteLayout { Children = { subMenuLayout } };
			AbsoluteLayout.SetLayoutBounds(menuLayout, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(menuLayout, AbsoluteLayoutFlags.All);
			menuLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMenu");
			var menuTap = new TapGestureRecognizer();
			menuTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowMenuCmd");
			menuLayout.GestureRecognizers.Add(menuTap);

			Content = new AbsoluteLayout
			{
				Children = { mainLayout, renameLayout, moveFileLayout, fileNameLayout, menuLayout }
			};
		}
    }
}
