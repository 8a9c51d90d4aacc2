using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.Converter
{
    /// <summary>
    /// The tint of a file explorer sub-menu icon: pink when its action is available, grey otherwise.
    /// </summary>
    public class ActivatedSubMenuFileExplorerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Application.Current.Resources["PinkBtn"] : Application.Current.Resources["TextMenu"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
