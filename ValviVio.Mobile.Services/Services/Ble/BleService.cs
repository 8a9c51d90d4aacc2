using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Plugin.BluetoothLE;
using ValviVio.Mobile.Services.Constants;
using ValviVio.Mobile.Services.Enums.Ble;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Services.Storage;

namespace ValviVio.Mobile.Services.Services.Ble
{
    /// <summary>
    /// The link to the gateway: its one GATT service holds one characteristic that takes each
    /// request frame as a write and sends each reply frame as a notification. Connection changes
    /// go out as BleStatusMessage on "BleStatusChanged"; a link that drops without DisconnectSilent
    /// goes out as Disconnected, which brings up the retry dialog.
    /// </summary>
    public class BleService : IBleService
    {
        public const string ServiceUuid = "3f9a0001-5c2b-4e8e-9b6d-0a1b2c3d4e5f";
        public const string CharacteristicUuid = "3f9a0002-5c2b-4e8e-9b6d-0a1b2c3d4e5f";

        /// <summary>
        /// How often the signal strength is read while connected.
        /// </summary>
        private static readonly TimeSpan RssiPeriod = TimeSpan.FromSeconds(5);

        private readonly IMessagingService _messagingService;
        private readonly IStorageService _storageService;
        private readonly IBleAdapter _bleAdapter;

        private BleDevice _gateway;
        private IGattCharacteristic _characteristic;
        private IDisposable _link;
        private ProximityLevel? _proximity;

        public BleService(IMessagingService messagingService, IStorageService storageService, IBleAdapter bleAdapter)
        {
            _messagingService = messagingService;
            _storageService = storageService;
            _bleAdapter = bleAdapter;
        }

        public event EventHandler<byte[]> OnMessageReceived;
        public event EventHandler<byte[]> OnMessageSend;

        public bool IsConnected { get; private set; }

        public string Rssi { get; set; }

        /// <summary>
        /// Connects, finds the gateway characteristic and listens to it. The gateway connected to
        /// becomes the favourite one: its name and Uuid are stored and its name is published.
        /// </summary>
        public async Task<bool> Connect(BleDevice gateway)
        {
            DisconnectSilent();
            _gateway = gateway;
            if (!await _bleAdapter.Connect(gateway)) return false;

            var device = gateway.Device;
            _characteristic = await device.GetKnownCharacteristics(Guid.Parse(ServiceUuid), Guid.Parse(CharacteristicUuid)).FirstOrDefaultAsync();
            if (_characteristic == null)
            {
                device.CancelConnection();
                return false;
            }
            await _characteristic.EnableNotifications();
            _link = new CompositeDisposable(
                _characteristic.WhenNotificationReceived().Subscribe(result => Received(result.Data)),
                device.WhenStatusChanged().Where(status => status == ConnectionStatus.Disconnected).Subscribe(_ => LinkLost()),
                Observable.Interval(RssiPeriod).SelectMany(_ => device.ReadRssi()).Subscribe(ReadProximity));
            IsConnected = true;

            _storageService.AddOrUpdateProperty(StorageKey.UUID, device.Uuid.ToString());
            _storageService.AddOrUpdateProperty(StorageKey.GatewayName, gateway.Name);
            _messagingService.Send(new GatewayNameUpdateMessage { GatewayName = gateway.Name }, MessagingKey.GatewayNameUpdated);
            PublishStatus(MessagingKey.BleStatusChanged);
            return true;
        }

        /// <summary>
        /// A write that fails is a frame the gateway never got; the sender's time-out tells.
        /// </summary>
        public void Send(byte[] message)
        {
            OnMessageSend?.Invoke(this, message);
            _characteristic?.WriteWithoutResponse(message).Subscribe(_ => { }, _ => { });
        }

        /// <summary>
        /// Closes the link without publishing anything; the gateway is kept for TryReconnectDevice.
        /// </summary>
        public void DisconnectSilent()
        {
            _link?.Dispose();
            _link = null;
            IsConnected = false;
            _gateway?.Device.CancelConnection();
        }

        /// <summary>
        /// Connects again to the last gateway; "OnDeviceReconnection" tells of success,
        /// "OnFailureMode" of failure.
        /// </summary>
        public async Task TryReconnectDevice()
        {
            var reconnected = _gateway != null && await Connect(_gateway);
            PublishStatus(reconnected ? MessagingKey.OnDeviceReconnection : MessagingKey.OnFailureMode);
        }

        private void LinkLost()
        {
            _link?.Dispose();
            _link = null;
            IsConnected = false;
            PublishStatus(MessagingKey.BleStatusChanged);
        }

        private void PublishStatus(string messagingKey)
        {
            _messagingService.Send(new BleStatusMessage
            {
                DeviceName = _gateway?.Name,
                ConnectionStatus = IsConnected ? ConnectionStatus.Connected : ConnectionStatus.Disconnected
            }, messagingKey);
        }

        /// <summary>
        /// Every reply goes to OnMessageReceived; an IR power frame also publishes the gateway's
        /// level. Frames that don't parse are left to BleMessagingService, which ignores them.
        /// </summary>
        private void Received(byte[] frame)
        {
            OnMessageReceived?.Invoke(this, frame);
            try
            {
                if (MessageFactory.Create(frame.Skip(1).ToArray()).Payload is IRPowerPayload irPower)
                    _messagingService.Send(new GatewayIRLevelUpdateMessage { GatewayIRLevel = irPower.Power }, MessagingKey.IRLevel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Levels by 10 dBm steps from -60 dBm; a new level is published on "ProximityChanged".
        /// </summary>
        private void ReadProximity(int rssi)
        {
            Rssi = rssi.ToString();
            var proximity = rssi >= -60 ? ProximityLevel.Nearest : rssi >= -70 ? ProximityLevel.Near : rssi >= -80 ? ProximityLevel.Far : ProximityLevel.Farest;
            if (proximity == _proximity) return;
            _proximity = proximity;
            _messagingService.Send(new ProximityMessage { Proximity = proximity, ProximityValue = rssi }, MessagingKey.ProximityChanged);
        }
    }
}
