using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// A wheel of values (ItemsSource) whose chosen row is SelectedIndex.
    /// </summary>
    public class PickerView : Picker
    {
    }
}
