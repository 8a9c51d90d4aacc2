using Android.App;
using Android.Content;
using Android.Bluetooth;

namespace ValviVio.Mobile.Android.Models
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { BluetoothDevice.ActionPairingRequest })]
    public class BLEBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// The gateway the app itself asked to bond (PlatformSpecificService.PairDevice); only its
        /// request gets the PIN.
        /// </summary>
        internal static string PairingAddress;

        public override void OnReceive(Context context, Intent intent)
        {
            byte[] pin;
            var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
            if (device?.Address != PairingAddress) return;
            pin = new Java.Lang.String("123456").GetBytes("UTF8");
            device.SetPin(pin);
        }
    }
}
