/*
 * Android implementation of the shared platform services: app version, downloads path, closing the
 * app, keeping the screen bright and starting Bluetooth bonding. The wake-lock field links
 * LockScreenActive to the later UnlockScreenActive call. PairDevice stores the target address in a
 * static field that the pairing broadcast receiver checks before it answers with a PIN.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Models.Ble;
using Xamarin.Forms;

namespace ValviVio.Mobile.Android.Services
{
    public class PlatformSpecificService : IPlatformSpecificService
    {
        PowerManager.WakeLock _wl;

        public string Version
        {
            get
            {
                Context context = global::Android.App.Application.Context;
                // VersionName may be null, so an empty string is returned instead.
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName ?? "";
            }
        }
        public string DownloadFilesPath => global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;

        public void CloseApplication()
        {
            Activity activity = (Activity)Xamarin.Forms.Forms.Context;
            // Finishes this activity and every activity below it in the task that shares its
            // affinity.
            activity.FinishAffinity();
        }

        public string PlatformSpecificHello()
        {
            return "Hello from Android";
        }

        public string AssetDirectory()
        {
            return "file:///android_asset";
        }


        public void LockScreenActive()
        {
            Activity context = (Activity)Xamarin.Forms.Forms.Context;
            var powerManager = (PowerManager)context.GetSystemService(Context.PowerService);
            // ScreenBright keeps the screen on at full brightness, and OnAfterRelease leaves it
            // lit briefly after release.
            _wl = powerManager.NewWakeLock(WakeLockFlags.ScreenBright | WakeLockFlags.OnAfterRelease, context.Class.Name);
            _wl.Acquire();
        }

        public void UnlockScreenActive()
        {
            // Does nothing if LockScreenActive was never called.
            if (_wl != null)
                _wl.Release();
        }

        public Task PairDevice(BleDevice result)
        {
            try
            {
                var device = (global::Android.Bluetooth.BluetoothDevice)result.Device.NativeDevice;

                var pin = new Java.Lang.String("123456").GetBytes("UTF8");
                // Set before bonding starts so the receiver accepts the pairing request that
                // follows.
                Models.BLEBroadcastReceiver.PairingAddress = device.Address;
                // Bonding continues asynchronously, so a true result only means it was started.
                device.Class.GetMethod("createBond").Invoke(device);
            }
            catch (Java.Lang.Exception e)
            {
                Console.WriteLine("Pairing failed" + e?.ToString());
                // Java failures are reported as a false result rather than thrown.
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

    }
}
