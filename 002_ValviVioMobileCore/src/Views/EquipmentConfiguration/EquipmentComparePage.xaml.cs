using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentComparePage : ContentPage
    {
        public EquipmentComparePage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// A null or non-ViewModelBase BindingContext gets no notification.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as NS.Common.Xamarin.Forms.ViewModels.ViewModelBase)?.OnResumeAfterNavigationGoBack(null);
            // Notify first so the view model refreshes before the default back navigation runs.
            return base.OnBackButtonPressed();
        }

    }
}
