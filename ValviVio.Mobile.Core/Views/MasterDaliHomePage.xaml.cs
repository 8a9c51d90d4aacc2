/*
 * A Xamarin.Forms page with no code-behind logic; its layout comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
		[XamlCompilation(XamlCompilationOptions.Compile)]
		public partial class MasterDaliHomePage : ContentPage
		{
				public MasterDaliHomePage()
				{
						InitializeComponent();
				}
		}
}
