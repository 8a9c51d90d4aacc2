/*
 * Wraps a Bluetooth LE IDevice with a display name and a pairing-origin flag.
 */
using Plugin.BluetoothLE;

namespace ValviVio.Mobile.Services.Models.Ble
{
    public class BleDevice
    {
        public IDevice Device { get; set; }

        public string Name { get; set; }

        public bool IsFromAppaired { get; set; }
    }
}
