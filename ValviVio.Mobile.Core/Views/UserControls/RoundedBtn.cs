using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.UserControls
{
    /// <summary>
    /// A round button, Size wide, with a pink ring around its text.
    /// </summary>
    public class RoundedBtn : Button
    {
        public RoundedBtn()
        {
            Style = (Style)Application.Current.Resources["ArrowRoundedBtn"];
        }

        public double Size
        {
            get => WidthRequest;
            set
            {
                WidthRequest = HeightRequest = value;
                CornerRadius = (int)(value / 2);
            }
        }
    }
}
