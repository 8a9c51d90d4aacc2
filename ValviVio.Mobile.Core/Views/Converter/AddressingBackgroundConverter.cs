using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// The dot of an addressing row: green once the block is addressed, red otherwise.
    /// </summary>
    public class AddressingBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Application.Current.Resources["AddressingGreen"] : Application.Current.Resources["AddressingRed"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
