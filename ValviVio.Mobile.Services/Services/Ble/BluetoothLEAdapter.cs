/*
 * Wraps the cross-platform BLE adapter to find devices whose names contain one of the given keys,
 * connect to them and report adapter power changes. During a scan, AddDevice runs for each
 * advertisement and shares _detectedDevices, _token, _lastGuidConnected and _isFromFavorite with
 * Scan. AddDevice can end the scan window early, and Stop can cancel it from outside. After the
 * window closes, paired devices are merged in. Key matching is a substring test, so an empty keys
 * array matches nothing.
 */
using Plugin.BluetoothLE;
using ValviVio.Mobile.Services.Models.Ble;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public class BluetoothLEAdapter : IBleAdapter
    {
        private List<BleDevice> _detectedDevices;
        private Guid? _lastGuidConnected;
        private CancellationTokenSource _token;
        private bool _isFromFavorite = false;

        /// <summary>
        /// This is the length of the scan window passed to Task.Delay. It is 3000 unless code
        /// inside the assembly changes it.
        /// </summary>
        internal int Delay { get; set; } = 3000;

        #region BLE State     

        public bool CanOpenSettings()
        {
            var bleAdapter = CrossBleAdapter.Current;
            // Returns false instead of calling through when no adapter is available.
            return bleAdapter != null ? bleAdapter.CanOpenSettings() : false;
        }

        public void OpenSettings()
        {
            CrossBleAdapter.Current.OpenSettings();
        }

        #endregion

        #region Scan

        public async Task<List<BleDevice>> GetConnectedDevices(params string[] keys)
        {
            return (await CrossBleAdapter.Current.GetConnectedDevices().GetAwaiter())
              .Where(d => Array.Exists(keys, e => d.Name.Contains(e)))
              .Select(d => new BleDevice { Device = d, Name = d.Name, IsFromAppaired = false }).ToList();
        }

        public async Task<List<BleDevice>> Scan(Guid? lastGuid = null, params string[] keys)
        {
            // Resets the per-scan state so that results and the favorite flag from an earlier scan
            // do not carry over.
            _isFromFavorite = false;
            _lastGuidConnected = lastGuid;
            _detectedDevices = new List<BleDevice>();
            Console.WriteLine("Scan begin");
            try
            {
                IDisposable scanner = CrossBleAdapter.Current.Scan(new ScanConfig { ScanType = BleScanType.BatterySavings }).Subscribe(d =>
                {
                    AddDevice(d, keys);
                });

                _token = new CancellationTokenSource();
                // The await is on the ContinueWith task rather than on the delay, so a
                // cancellation from AddDevice or Stop does not throw, and the continuation runs
                // either way. The list is narrowed to the favorite device only when a favorite
                // GUID was given and that device ended the wait.
                await Task.Delay(Delay, _token.Token).ContinueWith(t =>
                {
                    if (lastGuid != null && t.IsCanceled && _isFromFavorite)
                    {
                        _detectedDevices.RemoveAll(d => !d.Device.Uuid.Equals(_lastGuidConnected.Value));
                    }
                });

                scanner.Dispose();
                Console.WriteLine("Scan success");

                // Paired devices are awaited here, so they are in the list before it is returned.
                var res = await CrossBleAdapter.Current.GetPairedDevices().GetAwaiter();
                // A paired device is added only if a key matches and no scanned device has the
                // same name. A device that is both advertised and paired therefore appears once,
                // flagged as scanned.
                foreach (var t in res)
                {
                    if (Array.Exists(keys, d => t.Name.Contains(d)) && !_detectedDevices.Exists(d => t.Name.Equals(d.Name)))
                    {
                        _detectedDevices.Add(new BleDevice { Device = t, Name = t.Name, IsFromAppaired = true });
                    }
                }

                Console.WriteLine("I finally found " + _detectedDevices?.ToString() + " appaired device");
            }
            catch (Exception) { }
            finally
            {
                // This runs even when the scan threw. The exception is dropped, and the caller
                // gets whatever had been collected.
                CrossBleAdapter.Current.StopScan();
            }

            return _detectedDevices;
        }

        public async Task<List<BleDevice>> GetPairedDevices(params string[] keys)
        {
            return (await CrossBleAdapter.Current.GetPairedDevices().GetAwaiter())
              .Where(t => Array.Exists(keys, d => t.Name.Contains(d)))
              .Select(d => new BleDevice { Device = d, Name = d.Name, IsFromAppaired = true }).ToList();
        }

        public void Stop()
        {
            _token?.Cancel();
        }
        #endregion

        #region Connection

        public IDisposable SubscribeStatusChanged(Action<bool> onBleStatusChanged)
        {
            return CrossBleAdapter.Current.WhenStatusChanged().Subscribe(status => OnBleStatusChanged(status, onBleStatusChanged));
        }

        public async Task<bool> Connect(BleDevice targetDevice)
        {
            targetDevice.Device.Connect(null);
            Console.WriteLine("connectWait");
            // Polls once per second. tryConnect runs from 0 to 4, so there are at most five waits
            // of 1000 before the final IsConnected result is returned.
            for (int tryConnect = 0; !targetDevice.Device.IsConnected() && tryConnect <= 4; tryConnect++)
            {
                await Task.Delay(1000);
            }

            Console.WriteLine("connectWait ended");

            return targetDevice.Device.IsConnected();
        }

        public bool IsPoweredOn()
        {
            return CrossBleAdapter.Current.Status == AdapterStatus.PoweredOn;
        }

        #endregion

        private void AddDevice(IScanResult device, params string[] keys)
        {
            try
            {
                Console.WriteLine("device " + device.AdvertisementData?.LocalName);
                // A result is added once per Uuid, and only if its local name is non-null and
                // contains a key. It must also arrive while the window is still open.
                if (!_detectedDevices.Exists(d => d.Device.Uuid.Equals(device.Device.Uuid))
                    && device.AdvertisementData.LocalName != null && !_token.IsCancellationRequested
                      && Array.Exists(keys, d => device.AdvertisementData.LocalName.Contains(d)))
                {
                    BleDevice B = new BleDevice
                    {
                        Device = device.Device,
                        Name = device.AdvertisementData.LocalName,
                        IsFromAppaired = false
                    };

                    _detectedDevices.Add(B);

                    // Records that the previously connected device ended the wait, which lets Scan
                    // filter the list down to that device.
                    if (IsFavoriteGatewayFound())
                    {
                        _isFromFavorite = true;
                        _token.Cancel();
                    }
                }

                // This is true for the device just added or for a later sighting of one already
                // listed. So the first matching device closes the window even when no favorite was
                // given.
                if (_detectedDevices.Count > 0 && _detectedDevices.Exists(d => d.Device.Uuid.Equals(device.Device.Uuid)))
                {
                    _token.Cancel();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception {0}", e.Message);
            }
        }

        private bool IsFavoriteGatewayFound()
        {
            return _lastGuidConnected != null
                && _detectedDevices.Exists(d => d.Device.Uuid.Equals(_lastGuidConnected.Value));
        }

        private void OnBleStatusChanged(AdapterStatus status, Action<bool> onBleStatusChanged)
        {
            // PoweredOn maps to true and the five listed states map to false. Any other status
            // leaves the callback uncalled.
            switch (status)
            {
                case AdapterStatus.PoweredOn:
                    onBleStatusChanged(true);
                    break;
                case AdapterStatus.Unknown:
                case AdapterStatus.Resetting:
                case AdapterStatus.Unauthorized:
                case AdapterStatus.Unsupported:
                case AdapterStatus.PoweredOff:
                    onBleStatusChanged(false);
                    break;
            }
        }
    }
}
