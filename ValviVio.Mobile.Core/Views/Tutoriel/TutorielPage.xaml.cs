/*
 * Code-behind for a content page that loads its compiled XAML layout and leaves hardware back
 * presses to default navigation.
 */
using ValviVio.Mobile.Services;
using NS.Common.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.Tutoriel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorielPage : ContentPage
    {
        public TutorielPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returning false marks the back press as unhandled, so default back navigation still
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

    }
}
