/*
 * Declares the Bluetooth LE operations the services rely on: reading and watching the radio's
 * power state, opening system settings, scanning, listing connected or paired devices, and
 * connecting to a device.
 */
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Models.Ble.CustomBle;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public interface IBleAdapter
    {
        bool IsPoweredOn();
        bool CanOpenSettings();
        void OpenSettings();
        /// <summary>
        /// The callback receives a bool status, and the subscription is returned as an IDisposable
        /// handle.
        /// </summary>
        IDisposable SubscribeStatusChanged(Action<bool> onBleStatusChanged);
        Task<List<BleDevice>> GetConnectedDevices(params string[] keys);
        /// <summary>
        /// lastGuid names a previously used device, and restrictedNames filter the results by name.
        /// </summary>
        Task<List<BleDevice>> Scan(Guid? lastGuid = null,params string[] restrictedNames);
        void Stop();
        /// <summary>
        /// Completes with a bool rather than the device.
        /// </summary>
        Task<bool> Connect(BleDevice targetDevice);
        Task<List<BleDevice>> GetPairedDevices(params string[] keys);
    }
}
