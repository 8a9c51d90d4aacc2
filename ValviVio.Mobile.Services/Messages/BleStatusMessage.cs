/*
 * Message body pairing a device name with its Bluetooth LE connection status.
 */
using Plugin.BluetoothLE;

namespace ValviVio.Mobile.Services.Messages
{
    public class BleStatusMessage
    {
        public string DeviceName { get; set; }

        public ConnectionStatus ConnectionStatus { get; set; }
    }
}
