/*
 * Builds the list cell for a switch-valued parameter on the equipment configuration page, and
 * looks up the styles and colors it uses. Each cell is a three-column grid: an info column with an
 * optional check box and a help icon, a tappable title, and a switch. All content comes from
 * bindings by property name, so the row's item should expose InfoCmd, IsMacro, CheckCmd,
 * IsSelected, CheckPic, HelpIcon, HaveDescription, Title and SwitchValue.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
	public partial class EquipmentConfigurationPage : ContentPage
	{
		private DataTemplate CreateSwitchParameterTemplate()
		{
			// The factory runs once per created cell, so each row gets its own controls, bound to
			// that row's BindingContext.
			return new DataTemplate(() =>
			{
				var parameterCell = new ViewCell
				{
					AutomationId = "EquipmentConfigurationPage_SwitchParameterCell"
				};

				var parameterGrid = new Grid
				{
					Style = (Style)GetResource("ParameterGridStyle"),
					Padding = new Thickness(10, 0, 0, 0)
				};
				// Star widths split the row 0.3:2:1, so of 3.3 parts the info column gets about
				// 9%, the title about 61% and the switch about 30%.
				parameterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
				parameterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				parameterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				var infoStack = new StackLayout
				{
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetColumn(infoStack, 0);
				var infoTap = new TapGestureRecognizer();
				// The title's tap gesture binds the same InfoCmd, so tapping either the info
				// column or the title runs one command.
				infoTap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
				infoStack.GestureRecognizers.Add(infoTap);

				var checkLayout = new AbsoluteLayout
				{
					HeightRequest = 30,
					WidthRequest = 30,
					VerticalOptions = LayoutOptions.End,
					HorizontalOptions = LayoutOptions.Start
				};
				// The whole check box is hidden unless IsMacro is true.
				checkLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMacro");

				var checkButton = new Button
				{
					BackgroundColor = Color.White,
					AutomationId = "FloorsPage_FileCheckBox",
					BorderColor = (Color)GetResource("PinkBtn"),
					BorderRadius = 5,
					BorderWidth = 1
				};
				// Proportional bounds of 0,0,1,1 make the button fill the 30x30 layout.
				AbsoluteLayout.SetLayoutBounds(checkButton, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(checkButton, AbsoluteLayoutFlags.All);
				checkButton.SetBinding(Button.CommandProperty, "CheckCmd");
				checkLayout.Children.Add(checkButton);

				// InputTransparent lets taps on the selected fill reach the button underneath, so
				// CheckCmd still fires while the item is selected.
				var selectedStack = new StackLayout
				{
					BackgroundColor = (Color)GetResource("PinkBtn"),
					InputTransparent = true
				};
				// The fill is 0.94 of 30, or 28.2, and position 0.4 places it at
				// 0.4*(30-28.2)=0.72, leaving a thin margin where the pink border shows.
				AbsoluteLayout.SetLayoutBounds(selectedStack, new Rectangle(0.4, 0.4, 0.94, 0.94));
				AbsoluteLayout.SetLayoutFlags(selectedStack, AbsoluteLayoutFlags.All);
				selectedStack.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

				var checkMarkStack = new StackLayout
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal
				};

				var checkMarkLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					BackgroundColor = Color.Transparent,
					TextColor = Color.White,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				checkMarkLabel.SetBinding(Label.FormattedTextProperty, "CheckPic");

				checkMarkStack.Children.Add(checkMarkLabel);
				selectedStack.Children.Add(checkMarkStack);
				// Added after the button, so it draws on top of it.
				checkLayout.Children.Add(selectedStack);
				infoStack.Children.Add(checkLayout);

				var helpLabel = new Label
				{
					AutomationId = "EquipmentConfigurationPage_ParameterHelp",
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				helpLabel.SetBinding(Label.FormattedTextProperty, "HelpIcon");
				helpLabel.SetBinding(VisualElement.IsVisibleProperty, "HaveDescription");
				infoStack.Children.Add(helpLabel);

				parameterGrid.Children.Add(infoStack);

				var titleLabel = new Label
				{
					AutomationId = "EquipmentConfigurationPage_ParameterSwitchTitleLabel"
				};
				Grid.SetColumn(titleLabel, 1);
				titleLabel.SetBinding(Label.TextProperty, "Title");
				titleLabel.Style = (Style)GetResource("ParameterTitleStyle");
				var titleTap = new TapGestureRecognizer();
				titleTap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
				titleLabel.GestureRecognizers.Add(titleTap);
				parameterGrid.Children.Add(titleLabel);

				var valueSwitch = new Switch
				{
					AutomationId = "EquipmentConfigurationPage_ParameterSwitchValueLabel",
					HorizontalOptions = LayoutOptions.End
				};
				Grid.SetColumn(valueSwitch, 2);
				valueSwitch.SetBinding(Switch.IsToggledProperty, "SwitchValue");
				parameterGrid.Children.Add(valueSwitch);

				parameterCell.View = parameterGrid;
				return parameterCell;
			});
		}

		private object GetResource(string key)
		{
			// Page resources take precedence. A key missing there falls through to the
			// application's dictionary, and a missing key there is not caught here.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
