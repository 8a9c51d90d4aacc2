/*
 * Turns BLE status messages into change notifications for IsConnected, whose value always comes
 * live from the BLE service rather than from stored state. The constructor subscribes through the
 * messaging service, so each BleStatusMessage on the "BleStatusChanged" channel raises
 * PropertyChanged; the message contents are not read.
 */
using System.ComponentModel;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;

namespace ValviVio.Mobile.Core.Services
{
    public class PairingStatusService : IPairingStatusService
    {
        private IBleService _bleService;
        private IMessagingService _messagingService;

        public event PropertyChangedEventHandler PropertyChanged;

        public PairingStatusService(IBleService bleService, IMessagingService messagingService)
        {
            _bleService = bleService;
            _messagingService = messagingService;

            _messagingService.Subscribe<BleStatusMessage>(this, "BleStatusChanged", PairingStatusChanged,
                null);
        }

        public bool IsConnected
        {
            get { return _bleService.IsConnected; }
        }

        /// <summary>
        /// The message object is ignored, so listeners must re-read IsConnected to learn the new
        /// state.
        /// </summary>
        private void PairingStatusChanged(BleStatusMessage obj)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
        }
    }
}
