/*
 * Shows loading overlays and toasts through the shared Acr.UserDialogs instance. The parameterless
 * loading overload takes its text from the resource service's translation of the key "Loading".
 * The two toast helpers build a ToastConfig from the given text and colours, differ only in the
 * position they set, and then hand the config to ShowToast.
 */
using Acr.UserDialogs;
using ValviVio.Mobile.Services.Services;
using System.Drawing;

namespace ValviVio.Mobile.Core.Services
{
    public class IhmService: IIhmService
    {
        private readonly IResourceService _resourceService;

        public IhmService(IResourceService resourceService)
        {
            _resourceService = resourceService;
        }

        /// <summary>
        /// Hides the overlay opened by either ShowLoadingMessage overload.
        /// </summary>
        public void CloseLoadingMessage()
        {
            UserDialogs.Instance.HideLoading();
        }

        public void ShowLoadingMessage(string customMessage)
        {
            // default(MaskType) passes the enum's zero value as the mask type.
            UserDialogs.Instance.ShowLoading(customMessage, default(MaskType));
        }

        public void ShowLoadingMessage()
        {
            ShowLoadingMessage(_resourceService.GetTranslationFromKey("Loading"));
        }

        public void ShowToast(ToastConfig toastConfig)
        {
            UserDialogs.Instance.Toast(toastConfig);
        }

        public void ShowToastBottom(string text, Color backgroundColor, Color textColor)
        {
            var toastConfig = new ToastConfig(text);
            toastConfig.SetBackgroundColor(backgroundColor);
            toastConfig.SetMessageTextColor(textColor);
            toastConfig.Position = ToastPosition.Bottom;

            ShowToast(toastConfig);
        }

        public void ShowToastTop(string text, Color backgroundColor, Color textColor)
        {
            var toastConfig = new ToastConfig(text);
            toastConfig.SetBackgroundColor(backgroundColor);
            toastConfig.SetMessageTextColor(textColor);
            toastConfig.Position = ToastPosition.Top;

            ShowToast(toastConfig);
        }
    }
}
