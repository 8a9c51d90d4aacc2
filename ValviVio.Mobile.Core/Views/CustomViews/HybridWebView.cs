using System;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// Shows the web page at Uri; what the page posts back is handed to the action registered
    /// with RegisterAction, through InvokeAction.
    /// </summary>
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView));

        private Action<string> _action;

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public void RegisterAction(Action<string> callback) => _action = callback;

        public void InvokeAction(string data) => _action?.Invoke(data);
    }
}
