/*
 * Advances keyboard focus across four IPv4 entry boxes: once a box's text reaches the first box's
 * maximum length, or its Completed event fires, focus moves to the next box, stopping at the
 * fourth, which has no handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IPV4Page : ContentPage
    {
        public IPV4Page()
        {
            // Creates the entry boxes, so it must run before any handler is attached.
            InitializeComponent();

            IPV4One.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue.Length == IPV4One.MaxLength)
                {
                    IPV4Two.Focus();

                }
            };
            IPV4Two.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue.Length == IPV4One.MaxLength)
                {
                    IPV4Three.Focus();

                }
            };
            IPV4Three.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue.Length == IPV4One.MaxLength)
                {
                    IPV4Four.Focus();
                }
            };

            // Completed lets the user advance with the keyboard's return key before a box is full.
            IPV4One.Completed += (s, e) => IPV4Two.Focus();
            IPV4Two.Completed += (s, e) => IPV4Three.Focus();
            IPV4Three.Completed += (s, e) => IPV4Four.Focus();
        }
    }
}
