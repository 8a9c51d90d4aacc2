using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// A compared row's background: light blue when the two files differ, white otherwise.
    /// </summary>
    public class BooleanToCellColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Application.Current.Resources["LightBlueCellBackgroundColor"] : Application.Current.Resources["WhiteDefaultCellBackgroundColor"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
