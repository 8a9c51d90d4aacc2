// Stand-in for the Android build of Plugin.BluetoothLE: each device's NativeDevice is Android's
// BluetoothDevice for it. Bonding the gateway's (the PIN given) pairs it in the simulated gateway's
// state, so the phone lists it among its paired devices; removing the bond unpairs it.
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
