// Stand-in for Mono.Android's Android.OS, Android.Bluetooth, Android.Views, Android.Graphics,
// Android.Runtime and Android.Webkit: the members the head calls. Pairing asks the app's
// pairing-request receiver for the PIN, as the system does.
using System;
using Android.App;
using Android.Content;

namespace Android.OS
{
    public interface IParcelable { }

    public class Bundle { }

    public class ParcelUuid : Java.Lang.Object, IParcelable { }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        // The external storage is the user's home folder; its public folders exist, as on a phone.
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), type)).FullName);
    }

    [Flags]
    public enum WakeLockFlags { ScreenBright = 0xa, OnAfterRelease = 0x20000000 }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public void Acquire() { }

            public void Release() { }
        }
    }
}

namespace Android.Bluetooth
{
    public enum Bond { None = 10, Bonding = 11, Bonded = 12 }

    public class BluetoothDevice : Java.Lang.Object, OS.IParcelable
    {
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        public BluetoothDevice(string address) { Address = address; }

        public string Address { get; }
        public Bond BondState { get; private set; }

        public bool CreateBond()
        {
            BondState = Bond.Bonding;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                Application.Context.SendBroadcast(new Intent(ActionPairingRequest).PutExtra(ExtraDevice, this)));
            return true;
        }

        public virtual bool SetPin(byte[] pin)
        {
            BondState = pin.Length > 0 ? Bond.Bonded : Bond.None;
            return true;
        }

        public virtual bool RemoveBond()
        {
            BondState = Bond.None;
            return true;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }

    public class Window
    {
        public void SetStatusBarColor(Graphics.Color color) { }

        public void ClearFlags(WindowManagerFlags flags) { }
    }
}

namespace Android.Views.InputMethods
{
    // Only imported by the head; the namespace has to exist.
    internal static class Namespace { }
}

namespace Android.Text
{
    internal static class Namespace { }
}

namespace Android.Text.Style
{
    internal static class Namespace { }
}

namespace Android.Widget
{
    internal static class Namespace { }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) { }
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        // An exception thrown on the main thread; unless a handler takes it, the app dies.
        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Android.Webkit
{
    public class WebView
    {
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public static void SetAcceptFileSchemeCookies(bool accept) { }

        public void SetAcceptCookie(bool accept) { }
    }
}
