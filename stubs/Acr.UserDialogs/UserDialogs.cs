// Stand-in for Acr.UserDialogs (loading overlay and toasts): hands them to the screen through MessagingCenter.
using System.Drawing;
using MessagingCenter = Xamarin.Forms.MessagingCenter;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
    }

    public enum ToastPosition
    {
        Top,
        Bottom
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public ToastPosition Position { get; set; }

        public ToastConfig SetBackgroundColor(Color color) => this;

        public ToastConfig SetMessageTextColor(Color color) => this;
    }

    public class UserDialogs
    {
        /// <summary>
        /// Set by Init, which the platform calls with its activity before any dialog is shown.
        /// </summary>
        public static UserDialogs Instance { get; private set; }

        public static void Init(object activity) => Instance = new UserDialogs();

        public void ShowLoading(string title = null, MaskType? maskType = null) => MessagingCenter.Send<object, string>(this, "ShowLoading", title);

        public void HideLoading() => MessagingCenter.Send<object, string>(this, "HideLoading", null);

        public void Toast(ToastConfig config) => MessagingCenter.Send<object, string>(this, "Toast", config.Message);
    }
}
