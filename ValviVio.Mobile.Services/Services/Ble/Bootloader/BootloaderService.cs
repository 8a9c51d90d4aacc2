/*
 * Uploads a firmware image to a BLE device in bootloader mode. Connect stores the device;
 * WriteMemoryAsync then finds four characteristics, reads the base address from the first, writes
 * a begin message to the second, writes one 16-byte block per packet to the third, and reads
 * acknowledgement notifications on the fourth. Those notifications can move the shared _seqNum
 * counter, which picks the next block and drives Progress. A five-second timer, restarted by each
 * notification, sets StopNotify when notifications stop, so the loop resends the init sequence and
 * restarts from block zero. Connect must run before WriteMemoryAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models;
using Plugin.BluetoothLE;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Services.FileExplorer;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.Ble.Bootloader
{
    public class BootloaderService : IBootloaderService, IBleService
    {
        public event EventHandler<byte[]> OnMessageReceived;
        public event EventHandler<byte[]> OnMessageSend;

        public bool IsConnected { get; private set; }

        public string Rssi { get; set; }
        /// <summary>
        /// Fraction of the image sent, from 0 to 1: _seqNum times 16 divided by _roundedImgSize,
        /// and forced to 1 when the upload ends.
        /// </summary>
        public double Progress { get; set; }
        /// <summary>
        /// Set by the watchdog timer when no notification arrives for five seconds; cleared after
        /// the init sequence is resent.
        /// </summary>
        public bool StopNotify { get; set; }
        public IGattCharacteristic GattCharacteristic1 { get; set; }
        public IGattCharacteristic GattCharacteristic2 { get; set; }
        public IGattCharacteristic GattCharacteristic3 { get; set; }
        public IGattCharacteristic GattCharacteristic4 { get; set; }
        public IGattDescriptor GattDescriptor4 { get; set; }
        /// <summary>
        /// Set by the timer once Progress is above 0.15; from then on a stall no longer triggers an
        /// init resend.
        /// </summary>
        public bool IsFinished { get; set; }
        private const string UuidChar1 = "122e8cc0-8508-11e3-baa7-0800200c9a66";
        private const string UuidChar2 = "210f99f0-8508-11e3-baa7-0800200c9a66";
        private const string UuidChar3 = "2691aa80-8508-11e3-baa7-0800200c9a66";
        private const string UuidChar4 = "2bdc5760-8508-11e3-baa7-0800200c9a66";

        private const int NORMAL_SPEED = 100;
        private const int HIGH_SPEED = 50;

        private ValviVio.Mobile.Services.Models.Ble.BleDevice _connectedDevice;

        /// <summary>
        /// Block size in bytes; each entry in the image list is taken to be one block of this size.
        /// </summary>
        private readonly int _characSize = 16;
        /// <summary>
        /// Acknowledgement window sent as the last byte of the begin message.
        /// </summary>
        private readonly byte OTA_ACK_EVERY = 8;
        private int _base_adress;
        private bool _needsACK;
        /// <summary>
        /// Index of the next block to send. SendInitSequence resets it to 0, each write adds one,
        /// and an acknowledgement can overwrite it.
        /// </summary>
        private short _seqNum;
        private short _prevSeqNum = -1;
        private System.Timers.Timer _aTimer;
        /// <summary>
        /// Count of notifications received since the last init sequence.
        /// </summary>
        private int _expected_Notification_Window;
        /// <summary>
        /// Block count times 16, for example 100 blocks give 1600; the upload loop ends when
        /// _seqNum times 16 reaches it.
        /// </summary>
        private int _roundedImgSize;
        private int _length;
        private List<byte[]> _byteList;
        private byte[] _beginMessage;

        #region Bootloader Public Functions

        public void DisconnectSilent() { this._connectedDevice.Device.CancelConnection(); }

        /// <summary>
        /// The bootloader takes its image through WriteMemoryAsync, not frames.
        /// </summary>
        public void Send(byte[] message) { throw new NotSupportedException(); }

        /// <summary>
        /// Reuses the device from the last Connect call, so Connect must have run once before this.
        /// </summary>
        public async Task TryReconnectDevice() { await Connect(this._connectedDevice); }

        /// <summary>
        /// Establish connection to a gateway
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public async Task<bool> Connect(BleDevice gateway)
        {
            // Connect is not awaited for a result; IsConnected becomes true after a fixed
            // two-second wait, without checking the device status.
            gateway.Device.Connect();
            this._connectedDevice = gateway;
            await Task.Delay(2000);
            this.IsConnected = true;
            return this.IsConnected;
        }

        /// <summary>
        /// Send the whole image to memory
        /// </summary>
        /// <param name="byteList"> A list of byte blocks that contains the full image</param>
        /// <param name="length"> total length of the image</param>
        /// <returns></returns>
        public async Task<bool> WriteMemoryAsync(List<byte[]> byteList, int length)
        {
            // On Android this shortens the pause between BLE operations to 50 ms for the upload;
            // both exit paths set it back to 100 ms.
            this.SetBleSpeed(HIGH_SPEED);
            this._length = length;
            this._byteList = byteList;
            this._roundedImgSize = byteList.Count * this._characSize;
            // The loop body is empty and the condition does the work: up to three discovery
            // attempts, each waiting about four seconds.
            for (var i = 0; i < 3 && !await CollectCharacteristic(); i++) { }

            if (this.GattCharacteristic4 != null)
            {
                await SendInitSequence();
                // Each notification adds one to the window count. When the count plus one is a
                // multiple of 8, the first two bytes are read as a little-endian sequence number.
                // If the third byte is 0xF0, _seqNum is moved to that number. For example, data
                // 10-00-F0 sets _seqNum to 16, so block 16 is sent next.
                this.GattCharacteristic4.WhenNotificationReceived().Subscribe(result =>
                {
                    this._expected_Notification_Window++;
                    if ((this._expected_Notification_Window + 1) % 8 == 0)
                    {
                        var data = result.Data;
                        var i = 0;
                        var seqNum = data[i] + (data[i + 1] << 8);
                        if (data[i + 2] == 0xF0)
                        {
                            Console.WriteLine("ack _seqNum =>" + seqNum);
                            this._seqNum = (short)seqNum;
                        }

                        Console.WriteLine("ack _seqNum =>" + seqNum);
                        this._prevSeqNum = this._seqNum;
                    }

                    // For example, _seqNum 50 with 100 blocks gives 800 / 1600 = 0.5. Restarting
                    // the timer keeps the watchdog from firing while notifications keep arriving.
                    this.Progress = (double)(this._seqNum * this._characSize) / this._roundedImgSize;
                    this._aTimer.Stop();
                    this._aTimer.Start();
                    Console.WriteLine("notif _expected_Notification_Window" + this._expected_Notification_Window);
                    Console.WriteLine("notif DAta" + String.Join("-", result.Data));
                    Console.WriteLine("seq " + this._seqNum);
                    Console.WriteLine("_seqNum * _characSize " + this._seqNum * this._characSize);
                    Console.WriteLine("_roundedImgSize " + this._roundedImgSize);
                });
                // Watchdog with a 5000 ms interval. With the default AutoReset it fires again
                // every five seconds until it is restarted.
                this._aTimer = new System.Timers.Timer();
                this._aTimer.Elapsed += OnTimedEvent;
                this._aTimer.Interval = 5000;
                this._aTimer.Enabled = true;
                this._aTimer.Start();
                // Each pass writes one block, or resends the init sequence after a stall, which
                // sets _seqNum back to 0.
                while (this._seqNum * this._characSize < this._roundedImgSize)
                {
                    if (this.StopNotify && !IsFinished)
                    {
                        await SendInitSequence();
                        this.StopNotify = false;
                    }
                    else
                    {
                        await SendImageSequence(this._seqNum);
                    }
                }

                // Teardown: stop notifications, give the device two seconds, mark completion, then
                // drop the link.
                await this.GattCharacteristic4.DisableNotifications();
                await Task.Delay(2000);
                this.Progress = 1;
                this._connectedDevice.Device.CancelConnection();
                SetBleSpeed(NORMAL_SPEED);
                return true;
            }

            // Reached when discovery never found the fourth characteristic.
            SetBleSpeed(NORMAL_SPEED);
            this._connectedDevice.Device.CancelConnection();
            return false;
        }

        private void SetBleSpeed(int v)
        {
            // Only Android gets this pacing setting; iOS is paced by the delay in
            // SendImageSequence.
            if (Device.RuntimePlatform.Equals("Android")) { CrossBleAdapter.AndroidConfiguration.PauseBetweenInvocations = TimeSpan.FromMilliseconds(v); }
        }

        /// <summary>
        /// Send the bootloader init sequence
        /// </summary>
        /// <returns></returns>
        private async Task SendInitSequence()
        {
            // Resetting both counters restarts the upload from block zero after every init.
            this._seqNum = 0;
            this._expected_Notification_Window = 0;

            // The base address must be read before the begin message is built from it.
            await this.ReadMemoryChar();
            await this.GattCharacteristic4.EnableNotifications(true);
            await Task.Delay(1000);

            // Init sequence
            var charBaseAdress = BitConverter.GetBytes(this._base_adress).Reverse();
            var chatLength = BitConverter.GetBytes(this._length).Reverse();
            this._beginMessage = charBaseAdress.Concat(chatLength).Concat(new byte[] {this.OTA_ACK_EVERY}).ToArray();
            Console.WriteLine("begin message " + String.Join("-", this._beginMessage));
            await this.GattCharacteristic2.WriteWithoutResponse(this._beginMessage.Reverse().ToArray());
        }

        private void OnTimedEvent(Object sender, System.Timers.ElapsedEventArgs e)
        {
            this.StopNotify = true;
            if (this.Progress > 0.15) { IsFinished = true; }
        }

        /// <summary>
        /// Send an image sequence
        /// </summary>
        /// <param name="seqNum"></param>
        /// <returns></returns>
        private async Task<bool> SendImageSequence(short seqNum)
        {
            // XOR of every byte after the checksum: the 16 data bytes, the flag byte and both
            // sequence bytes.
            var checksum = 0;
            // Two bytes in host order, little-endian on common hosts; the list index must fit in a
            // short.
            var packetSeqNum = BitConverter.GetBytes(seqNum);
            var data = this._byteList[seqNum];

            this._needsACK = (this._expected_Notification_Window + this.OTA_ACK_EVERY) % 1 == 0 || (seqNum + 1) * this._characSize == this._roundedImgSize;
            var isFirstPacketAfterAck = new byte[] {this._needsACK ? (byte) 0x01 : (byte) 0x00};
            foreach (var b in data.Concat(isFirstPacketAfterAck).Concat(packetSeqNum).ToArray())
            {
                checksum = checksum ^ (b & 0xFF);
            }

            Console.WriteLine("ack" + this._needsACK);
            Console.WriteLine("seqNum" + seqNum);
            var checkSumB = new byte[] {(byte) checksum};
            Console.WriteLine("checksum" + checksum);
            // Packet layout is checksum, block, flag, sequence number: 1 + 16 + 1 + 2 = 20 bytes.
            var payload = checkSumB.Concat(data).Concat(isFirstPacketAfterAck).Concat(packetSeqNum).ToArray();
            Console.WriteLine("payload " + String.Join("-", payload));
            await this.GattCharacteristic3.WriteWithoutResponse(payload);

            // Paces iOS writes at 50 ms, the same value that Android gets through its adapter
            // setting.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                await Task.Delay(HIGH_SPEED);
            }

            // Moves to the next block unless an acknowledgement moves the counter first.
            this._seqNum++;
            return true;
        }

        #endregion

        private void OnConnectionStatusChanged(ConnectionStatus connectionStatus) { }

        /// <summary>
        /// Collect Characterestics for the connected gateway
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CollectCharacteristic()
        {
            // Discovery only runs on a connected device; otherwise the attempt fails at once.
            if (this._connectedDevice?.Device.Status == ConnectionStatus.Connected)
            {
                // Characteristics are matched by UUID string and stored in the matching property;
                // each attempt adds a new subscription.
                this._connectedDevice?.Device.WhenAnyCharacteristicDiscovered()?.Subscribe(characteristic =>
                {
                    Console.WriteLine("uuid " + characteristic.Uuid);
                    switch (characteristic.Uuid.ToString())
                    {
                    case UuidChar1:
                        this.GattCharacteristic1 = characteristic;
                        Console.WriteLine("Char01");
                        break;

                    case UuidChar2:
                        this.GattCharacteristic2 = characteristic;
                        Console.WriteLine("Char02");
                        break;

                    case UuidChar3:
                        this.GattCharacteristic3 = characteristic;
                        Console.WriteLine("Char03");
                        break;

                    case UuidChar4:
                        this.GattCharacteristic4 = characteristic;
                        // Keeps the last descriptor discovered on the fourth characteristic;
                        // success requires at least one.
                        characteristic.DiscoverDescriptors().Subscribe(desc =>
                        {
                            this.GattDescriptor4 = desc;
                        });
                        Console.WriteLine("Char04");
                        break;
                    }
                });

                // Discovery results arrive asynchronously, so a fixed four-second wait comes
                // before the check that all five are present.
                await Task.Delay(4000);
                return this.GattCharacteristic1 != null && this.GattCharacteristic2 != null && this.GattCharacteristic3 != null && this.GattCharacteristic4 != null && this.GattDescriptor4 != null;
            }

            return false;
        }

        /// <summary>
        /// Read Memory Char
        /// </summary>
        /// <returns></returns>
        private async Task ReadMemoryChar()
        {
            var result = await this.GattCharacteristic1.Read();
            var value = result.Data;
            // The first four bytes form a big-endian base address; for example 00-01-00-00 gives
            // 0x10000, which is 65536.
            var baseAdress = (value[0] << 24) + (value[1] << 16) + (value[2] << 8) + value[3];
            var maxMemSize = (value[4] << 24) + (value[5] << 16) + (value[6] << 8) + value[7];
            this._base_adress = baseAdress;
        }
    }
}
