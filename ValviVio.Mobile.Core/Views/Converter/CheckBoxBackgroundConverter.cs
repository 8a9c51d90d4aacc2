using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// A check box's fill: pink when checked, none otherwise.
    /// </summary>
    public class CheckBoxBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Application.Current.Resources["PinkBtn"] : Color.Transparent;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
