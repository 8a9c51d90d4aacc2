using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// Shows the digit wheel whose 0-based index is the parameter only while the value, the count
    /// of integer digits, reaches it.
    /// </summary>
    public class IntegerDigitVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (int)value > int.Parse((string)parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
