/*
 * Exposes pairing connection state, with changes announced through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace ValviVio.Mobile.Core.Services
{
    public interface IPairingStatusService : INotifyPropertyChanged
    {
        bool IsConnected { get; }
    }
}
