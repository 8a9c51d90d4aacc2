using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Services.Ble.CustomBle;

namespace ValviVio.Mobile.Android.Services
{
    public class BleSpecificService : IBleSpecificService
    {
        // Scanning and the bootloader's upload go through IBleAdapter and IBootloaderService here.
        public Task Scan() => throw new NotSupportedException();

        public Task<bool> WriteMemoryAsync(List<byte[]> byteList) => throw new NotSupportedException();

        /// <summary>
        /// Forgets the phone's bond with each device (removeBond is hidden from the SDK, hence the
        /// reflection, as for createBond).
        /// </summary>
        public void UnpairDevices(List<BleDevice> devices)
        {
            foreach (var result in devices)
            {
                try
                {
                    var device = (global::Android.Bluetooth.BluetoothDevice)result.Device.NativeDevice;
                    device.Class.GetMethod("removeBond").Invoke(device);
                }
                catch (Java.Lang.Exception e)
                {
                    Console.WriteLine("Unpairing failed" + e);
                }
            }
        }
    }
}
