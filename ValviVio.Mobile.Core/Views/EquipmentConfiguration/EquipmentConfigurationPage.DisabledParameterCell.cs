/*
 * Builds a read-only list cell that shows a parameter's help icon, title and value in three
 * proportional columns, all bound to the cell's binding context. Styles and colors come from
 * FindTemplateResource, which checks the page's resources before the application's. Tapping the
 * help area or the title runs the context's InfoCmd, while the value column has no tap handler.
 */
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
	public partial class EquipmentConfigurationPage : ContentPage
	{
		private ViewCell CreateDisabledParameterCell()
		{
			ViewCell viewCell = new ViewCell
			{
				AutomationId = "EquipmentConfigurationPage_DisabledParamterCell"
			};

			Grid grid = new Grid
			{
				Style = (Style)FindTemplateResource("ParameterGridStyle"),
				Padding = new Thickness(10.0, 0.0, 10.0, 0.0)
			};
			// The star weights 0.3, 2 and 1 split the width by 0.3/3.3, 2/3.3 and 1/3.3, so 330
			// units of content width give columns of about 30, 200 and 100 units.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.0, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			StackLayout helpLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(helpLayout, 0);
			TapGestureRecognizer helpTap = new TapGestureRecognizer();
			helpTap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
			helpLayout.GestureRecognizers.Add(helpTap);

			Label helpLabel = new Label
			{
				AutomationId = "EquipmentConfigurationPage_ParameterHelp",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			helpLabel.SetBinding(Label.FormattedTextProperty, "HelpIcon");
			// When HaveDescription is false, only the label is hidden, and the tap recognizer
			// stays attached to the layout.
			helpLabel.SetBinding(VisualElement.IsVisibleProperty, "HaveDescription");
			helpLayout.Children.Add(helpLabel);
			grid.Children.Add(helpLayout);

			Label titleLabel = new Label
			{
				AutomationId = "EquipmentConfigurationPage_DisabledParameterTitleLabel"
			};
			Grid.SetColumn(titleLabel, 1);
			titleLabel.SetBinding(Label.TextProperty, "Title");
			titleLabel.Style = (Style)FindTemplateResource("ParameterTitleStyle");
			// Color is a struct, so a missing key makes this cast throw instead of yielding null;
			// the Style casts give null.
			titleLabel.TextColor = (Color)FindTemplateResource("TextMenu");
			TapGestureRecognizer titleTap = new TapGestureRecognizer();
			titleTap.SetBinding(TapGestureRecognizer.CommandProperty, "InfoCmd");
			titleLabel.GestureRecognizers.Add(titleTap);
			grid.Children.Add(titleLabel);

			Label valueLabel = new Label
			{
				AutomationId = "EquipmentConfigurationPage_DisabledParameterValueLabel"
			};
			Grid.SetColumn(valueLabel, 2);
			valueLabel.SetBinding(Label.FormattedTextProperty, "Value");
			valueLabel.Style = (Style)FindTemplateResource("ParameterValueStyle");
			valueLabel.TextColor = (Color)FindTemplateResource("TextMenu");
			grid.Children.Add(valueLabel);

			viewCell.View = grid;
			return viewCell;
		}

		private object FindTemplateResource(string key)
		{
			// Page-level resources take precedence when both dictionaries define the key.
			if (Resources != null && Resources.TryGetValue(key, out object value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
