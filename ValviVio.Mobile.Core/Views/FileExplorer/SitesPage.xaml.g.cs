using Xamarin.Forms;
using CheckBox = ValviVio.Mobile.Core.Views.UserControls.CheckBox;

namespace ValviVio.Mobile.Core.Views.FileExplorer {
    public partial class SitesPage : ContentPage {
        private DataTemplate CreateFileItemTemplate() {
            return new DataTemplate(() => {
                var layout = new StackLayout { Orientation = StackOrientation.Horizontal };
                layout.Children.Add(new CheckBox());

                var nameLabel = new Label {
                    AutomationId = "SitesPage_FileNameLabel",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = FindResourceColor("TextBlue")
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                layout.Children.Add(nameLabel);

                var createTimeLabel = new Label {
                    AutomationId = "SitesPage_FileCreateTimeLabel",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = FindResourceColor("TextMenu"),
                    Margin = new Thickness(0, 0, 10, 0)
                };
                createTimeLabel.SetBinding(Label.TextProperty, "CreateTime");
                layout.Children.Add(createTimeLabel);

                var downloadLabel = new Label {
                    AutomationId = "SitesPage_FileDownloadLabel",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = FindResourceColor("PinkBtn"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HeightRequest = 30d,
                    WidthRequest = 30d
                };
                downloadLabel.SetBinding(Label.FormattedTextProperty, "DownloadPic");
                layout.Children.Add(downloadLabel);

                return new ViewCell { View = layout };
            });
        }

        private DataTemplate CreateSiteItemTemplate() {
            return new DataTemplate(() => {
                var layout = new StackLayout { Orientation = StackOrientation.Horizontal };
                layout.Children.Add(new CheckBox());

                var siteIconLabel = new Label {
                    BackgroundColor = Color.Transparent,
                    TextColor = FindResourceColor("PinkBtn"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                siteIconLabel.SetBinding(Label.FormattedTextProperty, "SitePic");
                layout.Children.Add(siteIconLabel);

                var siteNameLabel = new Label {
                    AutomationId = "SitesPage_SiteNameLabel",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = FindResourceColor("TextBlue")
                };
                siteNameLabel.SetBinding(Label.TextProperty, "Name");
                layout.Children.Add(siteNameLabel);

                return new ViewCell { View = layout };
            });
        }

        private Color FindResourceColor(string key) {
            if (Resources.TryGetValue(key, out object value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
