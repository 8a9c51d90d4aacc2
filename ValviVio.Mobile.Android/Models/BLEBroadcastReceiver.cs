using Android.App;
using Android.Content;
using Android.Bluetooth;

namespace ValviVio.Mobile.Android.Models
{
    /// <summary>
    /// Answers every Bluetooth pairing request by supplying a fixed numeric PIN, sent as UTF-8
    /// bytes, to the requesting device.
    /// </summary>
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { BluetoothDevice.ActionPairingRequest })]
    public class BLEBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            byte[] pin;
            var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
            pin = new Java.Lang.String("123456").GetBytes("UTF8");
            device.SetPin(pin);
        }
    }
}
