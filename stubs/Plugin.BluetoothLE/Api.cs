// Stand-in for the Plugin.BluetoothLE package (not served): the members the app calls, no more.
// SimulatedDevices.cs and SimulatedGateway.cs implement them over a simulated gateway.
using System;
using System.Collections.Generic;

namespace Plugin.BluetoothLE
{
    public enum AdapterStatus { Unknown, Resetting, Unsupported, Unauthorized, PoweredOff, PoweredOn }

    public enum ConnectionStatus { Disconnected, Disconnecting, Connected, Connecting }

    public enum BleScanType { Background, LowPowered, BatterySavings, Balanced, LowLatency }

    public class ScanConfig
    {
        public BleScanType ScanType { get; set; }
    }

    public class ConnectionConfig
    {
    }

    public class AndroidConfig
    {
        public bool RefreshServices { get; set; }
        public bool ShouldInvokeOnMainThread { get; set; }
        public bool UseNewScanner { get; set; }
        public TimeSpan PauseBetweenInvocations { get; set; }
    }

    public interface IAdvertisementData
    {
        string LocalName { get; }
    }

    public interface IScanResult
    {
        IDevice Device { get; }
        IAdvertisementData AdvertisementData { get; }
    }

    public class CharacteristicGattResult
    {
        public CharacteristicGattResult(IGattCharacteristic characteristic, byte[] data)
        {
            Characteristic = characteristic;
            Data = data;
        }

        public IGattCharacteristic Characteristic { get; }
        public byte[] Data { get; }
    }

    public interface IGattDescriptor
    {
        Guid Uuid { get; }
    }

    public interface IGattCharacteristic
    {
        Guid Uuid { get; }
        IObservable<CharacteristicGattResult> Read();
        IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] value);
        IObservable<bool> EnableNotifications(bool useIndicationsIfAvailable = false);
        IObservable<object> DisableNotifications();
        IObservable<CharacteristicGattResult> WhenNotificationReceived();
        IObservable<IGattDescriptor> DiscoverDescriptors();
    }

    public interface IDevice
    {
        string Name { get; }
        Guid Uuid { get; }
        ConnectionStatus Status { get; }
        /// <summary>
        /// The platform's own device object; the platform side sets it and casts it back.
        /// </summary>
        object NativeDevice { get; set; }
        void Connect(ConnectionConfig config = null);
        void CancelConnection();
        IObservable<ConnectionStatus> WhenStatusChanged();
        IObservable<int> ReadRssi();
        IObservable<IGattCharacteristic> WhenAnyCharacteristicDiscovered();
        IObservable<IGattCharacteristic> GetKnownCharacteristics(Guid serviceUuid, params Guid[] characteristicUuids);
    }

    public interface IAdapter
    {
        AdapterStatus Status { get; }
        bool CanOpenSettings { get; }
        void OpenSettings();
        IObservable<IScanResult> Scan(ScanConfig config = null);
        void StopScan();
        IObservable<IEnumerable<IDevice>> GetPairedDevices();
        IObservable<IEnumerable<IDevice>> GetConnectedDevices(Guid? serviceUuid = null);
        IObservable<AdapterStatus> WhenStatusChanged();
    }

    public static class Extensions
    {
        public static bool CanOpenSettings(this IAdapter adapter) => adapter.CanOpenSettings;

        public static bool IsConnected(this IDevice device) => device.Status == ConnectionStatus.Connected;
    }

    public static class CrossBleAdapter
    {
        /// <summary>
        /// The simulated radio by default; a test sets a new SimulatedAdapter to start afresh.
        /// </summary>
        public static IAdapter Current { get; set; } = new SimulatedAdapter();

        public static AndroidConfig AndroidConfiguration { get; } = new AndroidConfig();
    }
}
