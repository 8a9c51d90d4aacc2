/*
 * Drives a Xamarin.Forms page where an IPv6 address is typed into eight entry fields, one per
 * group. Focus moves forward through the fields when a group is filled or the user confirms it.
 * When the hardware back button is pressed, the bound view model is told the page is returning
 * before the default back handling runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{  
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IPV6Page : ContentPage
    {
        
        public IPV6Page()
        {
            // The handlers below use the named entry fields, so the XAML must be loaded first or
            // those fields would be null.
            InitializeComponent ();
            
            // Every field's new text length is checked against the first field's MaxLength, and
            // reaching it moves focus to the next field. The eighth field gets no handler, so
            // typing stays there.
            IPV6One.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Two.Focus();
                }
            };
            IPV6Two.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Three.Focus();
                }
            };
            IPV6Three.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Four.Focus();
                }
            };
            IPV6Four.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Five.Focus();
                }
            };
            IPV6Five.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Six.Focus();
                }
            };
            IPV6Six.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Seven.Focus();
                }
            };
            IPV6Seven.TextChanged += (sender, e) => {
                if (e.NewTextValue.Length == IPV6One.MaxLength) {
                    IPV6Eigth.Focus();
                }
            };

            // The Completed (return key) handlers advance focus even when a group is shorter than
            // the maximum, so short groups can still be entered.
            IPV6One.Completed += (sender, e) => {
                IPV6Two.Focus();
            };
            IPV6Two.Completed += (sender, e) => {
                IPV6Three.Focus();
            };
            IPV6Three.Completed += (sender, e) => {
                IPV6Four.Focus();
            };
            IPV6Four.Completed += (sender, e) => {
                IPV6Five.Focus();
            };
            IPV6Five.Completed += (sender, e) => {
                IPV6Six.Focus();
            };
            IPV6Six.Completed += (sender, e) => {
                IPV6Seven.Focus();
            };
            IPV6Seven.Completed += (sender, e) => {
                IPV6Eigth.Focus();
            };
        }

        /// <summary>
        /// The as-cast yields null when BindingContext is not a ViewModelBase, and the call is then
        /// skipped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (this.BindingContext as ViewModelBase)?.OnResumeAfterNavigationGoBack(null);

            // Returning the base result keeps the platform's normal back navigation.
            return base.OnBackButtonPressed();
        }
    }
}
