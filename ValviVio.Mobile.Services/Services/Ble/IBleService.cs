/*
 * Declares the base BLE connection contract: connect to a BleDevice, reconnect, disconnect
 * silently, send raw bytes, and raise events that carry raw byte arrays for received and sent
 * messages.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Dali;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.Ble.Tools;
using Plugin.BluetoothLE;
using Xamarin.Forms;
using ValviVio.Mobile.Services.Services.Ble.CustomBle;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public interface IBleService
    {
        event EventHandler<byte[]> OnMessageReceived;
        event EventHandler<byte[]> OnMessageSend;

        bool IsConnected { get; }

        /// <summary>
        /// Rssi is exposed as a settable string rather than a number.
        /// </summary>
        string Rssi { get; set; }

        void DisconnectSilent();
        void Send(byte[] message);
        Task TryReconnectDevice();
        /// <summary>
        /// Reports its outcome for the given gateway device as a bool.
        /// </summary>
        Task<bool> Connect(BleDevice gateway);
    }
}
