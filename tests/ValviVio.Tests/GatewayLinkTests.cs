using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BluetoothLE;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.Storage;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// Frames sent by BleMessagingService through BleService to the simulated gateway, joined as
    /// the app's container joins them. The gateway file is process-wide (VALVIVIO_GATEWAY), so
    /// every test that sets it belongs to the "gateway" collection.
    /// </summary>
    [Collection("gateway")]
    public class GatewayLinkTests
    {
        [Fact]
        public async Task GatewayVersionAndBatteryLevel()
        {
            var (_, messaging, _) = await Connect("{'name':'Calberix-SIM','firmware':'1.4.0','battery':1}");

            Assert.Equal("1.4.0", ((VersionPayload)(await messaging.RequestVersionMessage()).Payload).VersionValue);
            Assert.Equal(Battery.AlmostEmpty, ((GatewayBatteryPayload)(await messaging.RequestGatewayBatteryLevel()).Payload).BatteryLevel);
        }

        [Fact]
        public async Task NitooParameterWrittenThenReadBack()
        {
            var (_, messaging, _) = await Connect("{'name':'Calberix-SIM','product':{'key':2,'nitoo':{'31/27':300}}}");
            var parameter = new Parameter { ReadCode = "0xB104", WriteCode = "0xF103", Index = "27" };

            Assert.Equal(300, await ReadUshort(messaging, parameter));
            await messaging.WriteNitooParameter(parameter.MakeWriteCommand(), (short)450);
            Assert.Equal(450, await ReadUshort(messaging, parameter));
        }

        [Fact]
        public async Task UnansweredRequestTimesOut()
        {
            var (_, messaging, _) = await Connect("{'name':'Calberix-SIM'}");

            await Assert.ThrowsAsync<TimeoutException>(() => messaging.RequestGatewayBatteryLevel());
        }

        [Fact]
        public async Task LostLinkIsReportedAndRetryReconnects()
        {
            var (ble, messaging, published) = await Connect("{'name':'Calberix-SIM','firmware':'1.4.0'}");
            var file = Environment.GetEnvironmentVariable("VALVIVIO_GATEWAY");

            File.WriteAllText(file, "{'name':'Calberix-SIM','firmware':'1.4.0','inRange':false}");
            await Assert.ThrowsAsync<TimeoutException>(() => messaging.RequestVersionMessage());
            Assert.False(ble.IsConnected);
            Assert.Equal(("BleStatusChanged", ConnectionStatus.Disconnected), published.Last());

            File.WriteAllText(file, "{'name':'Calberix-SIM','firmware':'1.4.0'}");
            await ble.TryReconnectDevice();
            Assert.Equal(("OnDeviceReconnection", ConnectionStatus.Connected), published.Last());
            Assert.Equal("1.4.0", ((VersionPayload)(await messaging.RequestVersionMessage()).Payload).VersionValue);
        }

        private static async Task<ushort> ReadUshort(BleMessagingService messaging, Parameter parameter)
        {
            Assert.True(((NitooPayload)(await messaging.RequestNitooParameter(parameter.MakeReadCommand())).Payload).TryReadUshort(out var value));
            return value;
        }

        /// <summary>
        /// Writes the gateway file, scans for the gateway and connects to it.
        /// </summary>
        private static async Task<(BleService, BleMessagingService, Published)> Connect(string gatewayFile)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, gatewayFile);
            Environment.SetEnvironmentVariable("VALVIVIO_GATEWAY", file);
            CrossBleAdapter.Current = new SimulatedAdapter();

            var adapter = new BluetoothLEAdapter();
            var storage = new StorageService(new Dictionary<string, object>());
            var published = new Published();
            var ble = new BleService(published, storage, adapter);
            // The dialog and resource services are kept by BleMessagingService but never called.
            var messaging = new BleMessagingService(ble, null, null, storage);
            Assert.True(await ble.Connect((await adapter.Scan(null, "Calberix")).Single()));
            return (ble, messaging, published);
        }

        /// <summary>
        /// Records the connection states published, with their key.
        /// </summary>
        private class Published : List<(string, ConnectionStatus)>, IMessagingService
        {
            public void Send<TSender>(TSender sender, string message) where TSender : class
            {
                if (sender is BleStatusMessage status) Add((message, status.ConnectionStatus));
            }

            public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class { }

            public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class { }
        }
    }
}
