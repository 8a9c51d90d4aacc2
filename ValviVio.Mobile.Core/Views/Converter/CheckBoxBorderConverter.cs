using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// A check box's border (or an enabled action's text): pink when checked, grey otherwise.
    /// </summary>
    public class CheckBoxBorderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Application.Current.Resources["PinkBtn"] : Application.Current.Resources["TextMenu"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
