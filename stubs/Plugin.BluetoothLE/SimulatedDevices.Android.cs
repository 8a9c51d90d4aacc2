// Stand-in for the Android build of Plugin.BluetoothLE: each device's NativeDevice is Android's
// BluetoothDevice for it. Bonding the gateway's with the gateway's own PIN pairs it in the simulated
// gateway's state, so the phone lists it among its paired devices; another PIN leaves it unbonded;
// removing the bond unpairs it.
using System.Text;
using Android.Bluetooth;

namespace Plugin.BluetoothLE
{
    public partial class SimulatedDevice
    {
        partial void SetNativeDevice() => NativeDevice = new Native(this);

        private sealed class Native : BluetoothDevice
        {
            private readonly SimulatedDevice _device;

            public Native(SimulatedDevice device) : base(device.Uuid.ToString()) { _device = device; }

            public override bool SetPin(byte[] pin)
            {
                base.SetPin(pin);
                lock (_device._gateway)
                    if (!_device._isOta && Encoding.UTF8.GetString(pin) != (string)_device._gateway.State["pin"]) base.RemoveBond();
                Pair(BondState == Bond.Bonded);
                return true;
            }

            public override bool RemoveBond()
            {
                base.RemoveBond();
                Pair(false);
                return true;
            }

            private void Pair(bool paired)
            {
                if (_device._isOta) return;
                lock (_device._gateway) _device._gateway.State["paired"] = paired;
            }
        }
    }
}
