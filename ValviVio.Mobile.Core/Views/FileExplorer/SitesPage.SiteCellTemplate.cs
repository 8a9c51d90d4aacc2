/*
 * Builds a list cell that shows a site's picture text and name side by side, with their colors
 * looked up by resource key. LoadDataTemplate creates the views and calls FindStaticResource for
 * each color. That lookup checks the new views first, then parentValues, then the current
 * application, so parentValues must be set before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    public partial class SitesPage : ContentPage
    {
        private sealed partial class SiteCellTemplate
        {
            /// <summary>
            /// Ancestors searched in array order after the cell's own views. A null array makes
            /// every lookup throw, because Concat rejects a null sequence.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var sitePicLabel = new Label();
                var nameLabel = new Label();
                var layout = new StackLayout();
                var cell = new ViewCell();

                layout.Orientation = StackOrientation.Horizontal;

                sitePicLabel.SetBinding(Label.FormattedTextProperty, new Binding("SitePic"));
                sitePicLabel.BackgroundColor = Color.Transparent;
                // Passing the label and layout first lets a resource they define win over one held
                // by parentValues.
                sitePicLabel.TextColor = (Color)FindStaticResource("PinkBtn", sitePicLabel, layout, cell);
                sitePicLabel.HorizontalTextAlignment = TextAlignment.Center;
                sitePicLabel.VerticalTextAlignment = TextAlignment.Center;
                layout.Children.Add(sitePicLabel);

                nameLabel.AutomationId = "SitesPage_SharedNameLabel";
                nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                nameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                nameLabel.VerticalTextAlignment = TextAlignment.Center;
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.TextColor = (Color)FindStaticResource("TextBlue", nameLabel, layout, cell);
                layout.Children.Add(nameLabel);

                cell.View = layout;
                return cell;
            }

            /// <summary>
            /// Returns the first match found. For example, if both the layout and a parent page
            /// define TextBlue, the layout's value wins. The ViewCell is neither a VisualElement
            /// nor an Application, so it is skipped.
            /// </summary>
            private object FindStaticResource(string key, params object[] elements)
            {
                foreach (var parent in elements.Concat(parentValues))
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                    if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                        return applicationValue;
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var currentValue))
                    return currentValue;

                // Reached when no source holds the key, including when Application.Current is
                // null.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
