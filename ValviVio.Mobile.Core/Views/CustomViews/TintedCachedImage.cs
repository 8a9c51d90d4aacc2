using FFImageLoading.Forms;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// A cached image drawn in one colour, TintColor.
    /// </summary>
    public class TintedCachedImage : CachedImage
    {
        public Color TintColor { get; set; }
    }
}
