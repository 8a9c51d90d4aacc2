// Stand-in for Plugin.BluetoothLE's adapter, devices and GATT characteristics: a simulated radio
// whose peripherals are the gateway of SimulatedGateway.cs (one service, one characteristic taking
// request frames and notifying the replies) and, when the gateway file has one, its OTA bootloader
// (the four characteristics BootloaderService uses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.BluetoothLE
{
    public class SimulatedAdapter : IAdapter
    {
        private readonly Dictionary<string, SimulatedDevice> _devices = new Dictionary<string, SimulatedDevice>();
        private readonly Subject<bool> _stopScan = new Subject<bool>();

        public SimulatedGateway Gateway { get; } = new SimulatedGateway();

        public AdapterStatus Status => AdapterStatus.PoweredOn;

        public bool CanOpenSettings => true;

        public void OpenSettings() => Console.WriteLine("bluetooth settings open");

        /// <summary>
        /// Advertisements come in from a timer thread, 100 ms after the scan starts and then every
        /// second, until StopScan or the subscription ends. Each round reads the gateway file again.
        /// </summary>
        public IObservable<IScanResult> Scan(ScanConfig config = null)
        {
            return Observable.Timer(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(1)).TakeUntil(_stopScan)
                .SelectMany(_ => Advertised().Select(d => (IScanResult)new ScanResult(d)).ToList());
        }

        public void StopScan() => _stopScan.OnNext(true);

        public IObservable<IEnumerable<IDevice>> GetPairedDevices()
        {
            return Observable.Defer(() => Observable.Return(Advertised().Where(d => d.Name == (string)Gateway.State["name"] && (bool?)Gateway.State["paired"] == true).ToList<IDevice>()));
        }

        public IObservable<IEnumerable<IDevice>> GetConnectedDevices(Guid? serviceUuid = null)
        {
            return Observable.Defer(() => Observable.Return(_devices.Values.Where(d => d.Status == ConnectionStatus.Connected).ToList<IDevice>()));
        }

        public IObservable<AdapterStatus> WhenStatusChanged() => Observable.Return(Status);

        private IEnumerable<SimulatedDevice> Advertised()
        {
            Gateway.Load();
            var names = new[] { Gateway.InRange ? (string)Gateway.State["name"] : null, (string)Gateway.State["ota"]?["name"] };
            lock (_devices)
            {
                return names.Where(n => n != null).Select(n => _devices.TryGetValue(n, out var d) ? d : _devices[n] = new SimulatedDevice(Gateway, n, n == names[1])).ToList();
            }
        }

        private class ScanResult : IScanResult, IAdvertisementData
        {
            public ScanResult(IDevice device) => Device = device;
            public IDevice Device { get; }
            public IAdvertisementData AdvertisementData => this;
            public string LocalName => Device.Name;
        }
    }

    public partial class SimulatedDevice : IDevice
    {
        /// <summary>
        /// The gateway's GATT service and characteristic, as its firmware declares them (BleService
        /// looks for the same ones).
        /// </summary>
        public static readonly Guid GatewayService = new Guid("3f9a0001-5c2b-4e8e-9b6d-0a1b2c3d4e5f");
        public static readonly Guid GatewayCharacteristic = new Guid("3f9a0002-5c2b-4e8e-9b6d-0a1b2c3d4e5f");

        private readonly SimulatedGateway _gateway;
        private readonly bool _isOta;
        private readonly BehaviorSubject<ConnectionStatus> _status = new BehaviorSubject<ConnectionStatus>(ConnectionStatus.Disconnected);
        private readonly List<SimulatedCharacteristic> _characteristics = new List<SimulatedCharacteristic>();

        public SimulatedDevice(SimulatedGateway gateway, string name, bool isOta)
        {
            _gateway = gateway;
            _isOta = isOta;
            Name = name;
            Uuid = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name)));
            if (isOta)
            {
                var notify = new SimulatedCharacteristic(this, new Guid("2bdc5760-8508-11e3-baa7-0800200c9a66"), null, true);
                _characteristics.Add(new SimulatedCharacteristic(this, new Guid("122e8cc0-8508-11e3-baa7-0800200c9a66"), (c, v) => _gateway.OtaMemory()));
                _characteristics.Add(new SimulatedCharacteristic(this, new Guid("210f99f0-8508-11e3-baa7-0800200c9a66"), (c, v) => { _gateway.OtaStart(v); return null; }));
                _characteristics.Add(new SimulatedCharacteristic(this, new Guid("2691aa80-8508-11e3-baa7-0800200c9a66"), (c, v) => { notify.Notify(_gateway.OtaPacket(v)); return null; }));
                _characteristics.Add(notify);
            }
            else
            {
                _characteristics.Add(new SimulatedCharacteristic(this, GatewayCharacteristic, (c, v) => { _gateway.Answer(v).ForEach(c.Notify); return null; }));
            }
            SetNativeDevice();
        }

        /// <summary>
        /// The platform build gives the device the platform's own object (SimulatedDevices.Android.cs).
        /// </summary>
        partial void SetNativeDevice();

        public string Name { get; }
        public Guid Uuid { get; }
        public object NativeDevice { get; set; }
        public ConnectionStatus Status => _status.Value;

        public void Connect(ConnectionConfig config = null)
        {
            if (Reachable()) SetStatus(ConnectionStatus.Connected);
        }

        public void CancelConnection() => SetStatus(ConnectionStatus.Disconnected);

        public IObservable<ConnectionStatus> WhenStatusChanged() => _status;

        /// <summary>
        /// Reads the file's rssi; nothing comes back from a device out of reach (or without one).
        /// </summary>
        public IObservable<int> ReadRssi()
        {
            return Observable.Defer(() => Reachable() && Status == ConnectionStatus.Connected && _gateway.State["rssi"] != null
                ? Observable.Return((int)_gateway.State["rssi"]) : Observable.Empty<int>());
        }

        public IObservable<IGattCharacteristic> WhenAnyCharacteristicDiscovered() => _characteristics.ToObservable();

        public IObservable<IGattCharacteristic> GetKnownCharacteristics(Guid serviceUuid, params Guid[] characteristicUuids)
        {
            return _characteristics.Where(c => !_isOta && serviceUuid == GatewayService && characteristicUuids.Contains(c.Uuid)).ToObservable();
        }

        /// <summary>
        /// A request to a device the file no longer has in reach drops the link, as the radio does.
        /// </summary>
        internal void CheckConnected()
        {
            if (!Reachable() || Status != ConnectionStatus.Connected) throw new InvalidOperationException(Name + " is not connected");
        }

        private bool Reachable()
        {
            _gateway.Load();
            var reachable = _isOta ? (string)_gateway.State["ota"]?["name"] == Name : _gateway.InRange && (string)_gateway.State["name"] == Name;
            if (!reachable) SetStatus(ConnectionStatus.Disconnected);
            return reachable;
        }

        private void SetStatus(ConnectionStatus status)
        {
            if (Status != status) _status.OnNext(status);
        }
    }

    /// <summary>
    /// Reads and writes run on the thread pool, as radio operations complete later; replies are
    /// notified in order, and only while notifications are enabled.
    /// </summary>
    public class SimulatedCharacteristic : IGattCharacteristic
    {
        private readonly SimulatedDevice _device;
        private readonly Func<SimulatedCharacteristic, byte[], byte[]> _access;
        private readonly IGattDescriptor _descriptor;
        private readonly Subject<CharacteristicGattResult> _notifications = new Subject<CharacteristicGattResult>();
        private bool _notifying;

        public SimulatedCharacteristic(SimulatedDevice device, Guid uuid, Func<SimulatedCharacteristic, byte[], byte[]> access, bool hasDescriptor = false)
        {
            _device = device;
            Uuid = uuid;
            _access = access;
            _descriptor = hasDescriptor ? new Descriptor() : null;
        }

        public Guid Uuid { get; }

        public IObservable<CharacteristicGattResult> Read() => Access(null);

        public IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] value) => Access(value);

        public IObservable<bool> EnableNotifications(bool useIndicationsIfAvailable = false) => Observable.Return(_notifying = true);

        public IObservable<object> DisableNotifications() => Observable.Return<object>(_notifying = false);

        public IObservable<CharacteristicGattResult> WhenNotificationReceived() => _notifications;

        public IObservable<IGattDescriptor> DiscoverDescriptors() => _descriptor == null ? Observable.Empty<IGattDescriptor>() : Observable.Return(_descriptor);

        internal void Notify(byte[] data)
        {
            if (data != null && _notifying) _notifications.OnNext(new CharacteristicGattResult(this, data));
        }

        private IObservable<CharacteristicGattResult> Access(byte[] written)
        {
            return Observable.Start(() =>
            {
                _device.CheckConnected();
                return new CharacteristicGattResult(this, _access(this, written) ?? written);
            });
        }

        private class Descriptor : IGattDescriptor
        {
            public Guid Uuid { get; } = new Guid("00002902-0000-1000-8000-00805f9b34fb");
        }
    }
}
