using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// The icon-font glyph whose hexadecimal code is the parameter, or else the value (e.g. "e907").
    /// </summary>
    public class PictoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => ((char)int.Parse((string)(parameter ?? value), NumberStyles.HexNumber)).ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
