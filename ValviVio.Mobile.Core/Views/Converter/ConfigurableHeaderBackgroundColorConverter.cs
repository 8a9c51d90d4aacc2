using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// The background of the configuration header: red once parameters are changed, grey-blue otherwise.
    /// </summary>
    public class ConfigurableHeaderBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Application.Current.Resources["ParameterChangedColor"] : Application.Current.Resources["HeaderConfiguration"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
