/*
 * Declares UI feedback: a loading message, default or custom, removed by a separate call, plus
 * colored toasts at top or bottom.
 */
using System.Drawing;

namespace ValviVio.Mobile.Core.Services
{
    public interface IIhmService
    {
        void ShowLoadingMessage();
        void ShowLoadingMessage(string customMessage);
        void CloseLoadingMessage();
        void ShowToastBottom(string text, Color backgroundColor, Color textColor);
        void ShowToastTop(string text, Color backgroundColor, Color textColor);
    }
}
