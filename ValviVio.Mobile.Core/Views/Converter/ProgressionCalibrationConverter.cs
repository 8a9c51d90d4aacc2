using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// A segment of a wizard's progress bar: pink once the page at Position reaches the segment
    /// given as parameter (1-based), grey before.
    /// </summary>
    public class ProgressionCalibrationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (int)value >= int.Parse((string)parameter) ? Application.Current.Resources["PinkBtn"] : Application.Current.Resources["GreyList"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
