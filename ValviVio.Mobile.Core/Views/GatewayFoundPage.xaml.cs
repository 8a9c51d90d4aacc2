/*
 * Calls the binding context's OnResumeAfterNavigationGoBack on each appearance except the first.
 */
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GatewayFoundPage : ContentPage

	{
		bool _firstAppeared = true;

		public GatewayFoundPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			// The first appearance only clears the flag, so the view model is not treated as
			// resumed when the page is first shown.
			if (_firstAppeared)
			{
				_firstAppeared = false;
			}
			else
			{
				(BindingContext as ViewModelBase)?.OnResumeAfterNavigationGoBack(null);
			}

			base.OnAppearing();
		}
	}
}
