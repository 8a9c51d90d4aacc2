using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// A list laid out at its full height inside a page that scrolls as a whole.
    /// </summary>
    public class NoScrollableListView : ListView
    {
    }
}
