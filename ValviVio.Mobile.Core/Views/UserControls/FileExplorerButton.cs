using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.UserControls
{
    /// <summary>
    /// An icon button of the file explorer's tool bar: IconCode is the icon-font glyph shown,
    /// CommandOnTap runs when it is tapped.
    /// </summary>
    public class FileExplorerButton : Button
    {
        public static readonly BindableProperty IconCodeProperty = BindableProperty.Create(nameof(IconCode), typeof(string),
            typeof(FileExplorerButton), propertyChanged: (b, o, n) => ((Button)b).Text = (string)n);

        public static readonly BindableProperty CommandOnTapProperty = BindableProperty.Create(nameof(CommandOnTap), typeof(ICommand),
            typeof(FileExplorerButton), propertyChanged: (b, o, n) => ((Button)b).Command = (ICommand)n);

        public FileExplorerButton()
        {
            Style = (Style)Application.Current.Resources["MenuImageButton"];
        }

        public string IconCode
        {
            get => (string)GetValue(IconCodeProperty);
            set => SetValue(IconCodeProperty, value);
        }

        public ICommand CommandOnTap
        {
            get => (ICommand)GetValue(CommandOnTapProperty);
            set => SetValue(CommandOnTapProperty, value);
        }
    }
}
