// The app's resource ids, as the Android build generates them from Resources/ (the layouts
// MainActivity hands to Xamarin.Forms for its tab bar and toolbar).
namespace ValviVio.Mobile.Android
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f0b0000;
            public const int Toolbar = 0x7f0b0001;
        }
    }
}
