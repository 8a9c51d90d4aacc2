/*
 * Code-behind for a Xamarin.Forms page that loads its XAML-compiled layout when constructed.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BlueToothPairingPage : ContentPage
	{
		public BlueToothPairingPage ()
		{
			// Named XAML elements stay null until this call runs.
			InitializeComponent ();
		}
	}
}
