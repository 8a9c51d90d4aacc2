using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// The configuration page's parameter row. It adds nothing the page uses to ViewCell: the rows
    /// take their taps from their own gesture recognizers.
    /// </summary>
    public class LongPressViewCell : ViewCell
    {
    }
}
