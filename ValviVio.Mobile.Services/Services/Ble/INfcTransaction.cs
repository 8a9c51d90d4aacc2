using System;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble
{
    /// <summary>
    /// An NFC session with the gateway: the password is presented once, and disposing it closes
    /// the session.
    /// </summary>
    public interface INfcTransaction : IDisposable
    {
        bool PasswordHasBeenPresented { get; set; }

        Task PresentPassword();
    }
}
