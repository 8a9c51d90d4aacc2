// Stand-in for the Android halves of FFImageLoading.Forms (CachedImageRenderer) and
// CarouselView.FormsPlugin (CarouselViewRenderer), and for NGraphics (imported by the head, unused).
// The screen draws CachedImage and CarouselViewControl as the Xamarin.Forms views they derive
// from, so the renderers have nothing to register.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}

namespace CarouselView.FormsPlugin.Android
{
    public static class CarouselViewRenderer
    {
        public static void Init() { }
    }
}

namespace NGraphics
{
    internal static class Namespace { }
}
