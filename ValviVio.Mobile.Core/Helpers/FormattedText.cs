/*
 * Builds a two-span FormattedString: one character drawn in a custom font, followed by plain text
 * at its own size.
 */
using System;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Helpers
{
    public static class FormattedText
    {
        public static FormattedString ImageWithText(int sizeImage, char image, string customFont, int sizeText = 0, string text = "")
        {
            try
            {
                FormattedString formattedString = new FormattedString();
                string customfont = string.Empty;
                // The font family string depends on the platform: the bare name on iOS,
                // "name.ttf#name" on Android, and an asset path on UWP. Any other platform leaves
                // it empty.
                switch(Device.RuntimePlatform)
                {
                    case Device.iOS:
                        customfont = customFont;
                        break;
                    case Device.Android:
                        customfont = customFont + ".ttf#" + customFont;
                        break;
                    case Device.UWP:
                        customfont = "/Assets/Fonts/" + customFont + ".ttf#" + customFont;
                        break;
                }
                formattedString.Spans.Add(new Span() { FontSize = sizeImage, Text = image.ToString(), FontFamily = customfont });
                formattedString.Spans.Add(new Span() { FontSize = sizeText, Text = text });
                return formattedString;
            }
            catch
            {
                // string.Empty becomes a FormattedString through Xamarin.Forms' implicit
                // conversion from string.
                return string.Empty;
            }

        }
    }
}
