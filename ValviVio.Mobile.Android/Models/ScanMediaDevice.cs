/*
 * Holds the Bluetooth device, its service UUIDs and its name, found during a scan, as an
 * IScanResult.
 */
using Android.Bluetooth;
using Android.OS;
using ValviVio.Mobile.Services.Models.Ble.CustomBle;

namespace ValviVio.Mobile.Android.Models
{
    public class ScanMediaDevice : IScanResult
    {
        public BluetoothDevice Device { get; set; }
        public ParcelUuid[] Id { get; set; }
        public string Name { get; set; }
    }
}
