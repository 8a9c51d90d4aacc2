/*
 * Builds the list-row cells for the favorites page in code rather than markup. Each template
 * class's LoadDataTemplate creates a new ViewCell holding a horizontal StackLayout with a checkbox
 * followed by labels bound to item properties. Label colors come from FindTemplateResource, which
 * looks through parentValues and then the application resources. parentValues, and root for
 * AdditionalTemplate, must be set before LoadDataTemplate is called. __InitComponentRuntime
 * applies the page's XAML through the Xamarin.Forms loader.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CheckBox = ValviVio.Mobile.Core.Views.UserControls.CheckBox;

namespace ValviVio.Mobile.Core.Views.FileExplorer {
    
    
    public partial class FavoritesPage : global::Xamarin.Forms.ContentPage {
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(FavoritesPage));
        }

        /// <summary>
        /// Returns the first match in array order, so an earlier entry shadows later ones. Entries
        /// that are not VisualElements, or have no Resources, are skipped. Example: if "TextBlue"
        /// is defined in parentValues[1] and in the application, the parentValues[1] value wins. A
        /// null array goes straight to the application lookup.
        /// </summary>
        private static object FindTemplateResource(object[] parentValues, string key) {
            if (parentValues != null) {
                foreach (object parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                        return value;
                    }
                }
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
                return appValue;
            }
            // Throwing here means the (Color) casts in the templates never unbox null. A missing
            // key fails when the cell is built, and a value that is not a Color fails at the cast.
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }

        private sealed class FavoriteFileTemplate {

            /// <summary>
            /// Resource search path for this template. It may be null, in which case only
            /// application resources are used.
            /// </summary>
            internal object[] parentValues;

            internal FavoritesPage root;

            public FavoriteFileTemplate() {
            }

            /// <summary>
            /// Row layout, left to right: checkbox, file name, create time, download icon. The
            /// bindings resolve against the cell's BindingContext, using the properties Name,
            /// CreateTime and DownloadPic.
            /// </summary>
            internal object LoadDataTemplate() {
                CheckBox checkBox = new CheckBox();
                Label nameLabel = new Label();
                Label createTimeLabel = new Label();
                Label downloadLabel = new Label();
                StackLayout layout = new StackLayout();
                ViewCell cell = new ViewCell();
                // Each cell gets its own name scope, so names registered in one row do not clash
                // with other rows.
                NameScope.SetNameScope(cell, new NameScope());

                layout.Orientation = StackOrientation.Horizontal;
                layout.Children.Add(checkBox);

                nameLabel.AutomationId = "FavoritesPage_FileNameLabel";
                // FillAndExpand lets the name label take the spare width, which pushes the
                // End-aligned labels to the right edge.
                nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                nameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                nameLabel.VerticalTextAlignment = TextAlignment.Center;
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.TextColor = (Color)FindTemplateResource(this.parentValues, "TextBlue");
                layout.Children.Add(nameLabel);

                createTimeLabel.AutomationId = "FavoritesPage_FileCreateTimeLabel";
                createTimeLabel.HorizontalOptions = LayoutOptions.End;
                createTimeLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                createTimeLabel.VerticalTextAlignment = TextAlignment.Center;
                createTimeLabel.SetBinding(Label.TextProperty, "CreateTime");
                createTimeLabel.TextColor = (Color)FindTemplateResource(this.parentValues, "TextMenu");
                // The 10-unit right margin keeps the time text apart from the download icon.
                createTimeLabel.Margin = new Thickness(0, 0, 10, 0);
                layout.Children.Add(createTimeLabel);

                downloadLabel.AutomationId = "FavoritesPage_FileDownloadLabel";
                downloadLabel.HorizontalOptions = LayoutOptions.End;
                downloadLabel.VerticalOptions = LayoutOptions.Center;
                downloadLabel.TextColor = (Color)FindTemplateResource(this.parentValues, "PinkBtn");
                downloadLabel.VerticalTextAlignment = TextAlignment.Center;
                // The icon label requests a fixed 30×30 box, so rows line up whatever the glyph
                // size.
                downloadLabel.HeightRequest = 30.0;
                downloadLabel.WidthRequest = 30.0;
                // Binds FormattedText rather than Text, so DownloadPic must supply a
                // FormattedString.
                downloadLabel.SetBinding(Label.FormattedTextProperty, "DownloadPic");
                layout.Children.Add(downloadLabel);

                cell.View = layout;
                return cell;
            }
        }

        private sealed class FavoriteSiteTemplate {

            internal object[] parentValues;

            internal FavoritesPage root;

            public FavoriteSiteTemplate() {
            }

            /// <summary>
            /// Follows the same construction as the file row: checkbox, then a SitePic icon label,
            /// then the expanding Name label.
            /// </summary>
            internal object LoadDataTemplate() {
                CheckBox checkBox = new CheckBox();
                Label pictureLabel = new Label();
                Label nameLabel = new Label();
                StackLayout layout = new StackLayout();
                ViewCell cell = new ViewCell();
                NameScope.SetNameScope(cell, new NameScope());

                layout.Orientation = StackOrientation.Horizontal;
                layout.Children.Add(checkBox);

                pictureLabel.SetBinding(Label.FormattedTextProperty, "SitePic");
                pictureLabel.BackgroundColor = Color.Transparent;
                pictureLabel.TextColor = (Color)FindTemplateResource(this.parentValues, "PinkBtn");
                pictureLabel.HorizontalTextAlignment = TextAlignment.Center;
                pictureLabel.VerticalTextAlignment = TextAlignment.Center;
                layout.Children.Add(pictureLabel);

                nameLabel.AutomationId = "FavoritesPage_SiteNameLabel";
                nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                nameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                nameLabel.VerticalTextAlignment = TextAlignment.Center;
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.TextColor = (Color)FindTemplateResource(this.parentValues, "TextBlue");
                layout.Children.Add(nameLabel);

                cell.View = layout;
                return cell;
            }
        }

        private sealed partial class AdditionalTemplate {

            internal object[] parentValues;

            /// <summary>
            /// Must be non-null before LoadDataTemplate runs, because the content is taken from
            /// this page.
            /// </summary>
            internal FavoritesPage root;

            public AdditionalTemplate() {
            }

            /// <summary>The shared folder row, as the page builds it.</summary>
            internal object LoadDataTemplate() {
                // A new content instance is created on every call, so each row gets its own view
                // tree.
                return root.CreateFavoriteItemTemplate().CreateContent();
            }
        }
    }
}
#pragma warning restore 1591
