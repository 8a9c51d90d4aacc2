/*
 * Android entry activity that starts the shared Xamarin.Forms application and connects it to
 * platform features. OnCreate sets up dialogs, layouts, the status bar, permissions, Forms and its
 * renderer plugins, then loads the app with an Android DependencyLocator. View models change the
 * screen orientation by sending MessagingCenter messages to this activity. When the app is opened
 * through a share action, the shared stream is copied through FileDownloadService, and a
 * FileDownloadedMessage then tells the shared code.
 */
using System;

using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using ValviVio.Mobile.Android.Models;
using ValviVio.Mobile.Android.Services;
using ValviVio.Mobile.Core;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using ValviVio.Mobile.Services.Messages;
using FFImageLoading.Forms.Platform;
using NGraphics;
using Plugin.BluetoothLE;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ValviVio.Mobile.Android
{
    /// <summary>
    /// Declaring keyboard and orientation in ConfigurationChanges keeps Android from recreating the
    /// activity on those changes; the intent filter lists the app as a share target for any MIME
    /// type.
    /// </summary>
    [Activity(Name = "com.calberix.ValviVio.MainActivity", Icon = "@drawable/icon", Theme = "@style/MyTheme.Base", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { global::Android.Content.Intent.ActionSend }, Categories = new[] { global::Android.Content.Intent.CategoryDefault }, DataMimeType = "*/*", DataHost = "*")]
    public class MainActivity : FormsAppCompatActivity
    {
        // Passed to RequestPermissions, and also the code that OnActivityResult checks for.
        private const int RequestPermissionId = 0;
        private const int RequestFileId = 1;
        private BLEBroadcastReceiver _receiver;
        // All four are requested in one prompt, but GetPermissionAsync checks only coarse location
        // and external write before deciding to ask.
        private readonly string[] _permissions =
        {
            Manifest.Permission.AccessCoarseLocation,
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage
        };

        protected override void OnCreate(Bundle savedInstanceState)
        {
			Acr.UserDialogs.UserDialogs.Init(this);
            _receiver = new BLEBroadcastReceiver();


            // These must be set before base.OnCreate so the Forms activity inflates the custom tab
            // bar and toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            this.Window.SetStatusBarColor(new global::Android.Graphics.Color(21, 49, 76));
            base.OnCreate(savedInstanceState);
            // RequestPermissions shows the prompt without blocking, so startup goes on before the
            // user answers.
            GetPermissionAsync();

            // Unhandled Java-side exceptions are sent to HandleAndroidException.
            global::Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += HandleAndroidException;
            global::Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
            global::Android.Webkit.CookieManager.SetAcceptFileSchemeCookies(true);
            global::Android.Webkit.CookieManager.Instance.SetAcceptCookie(true);

            this.Window.ClearFlags(WindowManagerFlags.Fullscreen);

            // Forms.Init must run before the renderer plugins are initialised and before
            // LoadApplication.
            Forms.Init(this, savedInstanceState);

            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            CachedImageRenderer.Init(true);
            base.LoadApplication(new ValviVioApplication(new Services.DependencyLocator()));

            // MessagingCenter matches both the sender type and the message name, so each view
            // model needs its own subscription; EquipmentConfigurationViewModel can only request
            // portrait.
            MessagingCenter.Subscribe<EquipmentCompareViewModel>(this, "LandScape", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            });

            MessagingCenter.Subscribe<EquipmentCompareViewModel>(this, "Portrait", (sender) =>
           {
               RequestedOrientation = ScreenOrientation.Portrait;
           });


            MessagingCenter.Subscribe<IPV6ViewModel>(this, "LandScape", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            });

            MessagingCenter.Subscribe<IPV6ViewModel>(this, "Portrait", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            });

            MessagingCenter.Subscribe<EquipmentConfigurationViewModel>(this, "Portrait", (sender) =>
           {
               RequestedOrientation = ScreenOrientation.Portrait;
           });

            // The shared content URI comes from EXTRA_STREAM; the "as" cast gives null if the
            // extra is not a Uri.
            if (Intent.Action == global::Android.Content.Intent.ActionSend)
            {
                FileDownloadService.DonwloadFile(this.Intent.GetParcelableExtra(global::Android.Content.Intent.ExtraStream) as global::Android.Net.Uri, ContentResolver, delegate {
                    TellValviVioThatTheFileIsDownloaded();
                });

            }

            // BLE plugin options: refresh services, invoke callbacks on the main thread, and use
            // the newer scanner.
            Plugin.BluetoothLE.CrossBleAdapter.AndroidConfiguration.RefreshServices = true;
            Plugin.BluetoothLE.CrossBleAdapter.AndroidConfiguration.ShouldInvokeOnMainThread = true;
            Plugin.BluetoothLE.CrossBleAdapter.AndroidConfiguration.UseNewScanner = true;


        }
        // A result with the RequestPermissionId code has its data URI handed to
        // FileDownloadService; any exception, including one from a null data intent, is swallowed.
        protected override void OnActivityResult(int requestCode, Result resultCode, global::Android.Content.Intent data)
        {
            if (requestCode == RequestPermissionId)
            {
                try
                {
                    FileDownloadService.DonwloadFile(data.Data, ContentResolver, delegate {
                        TellValviVioThatTheFileIsDownloaded();
                    });
                }
                catch(Exception)
                {

                }
            }
        }
        void HandleAndroidException(object sender, global::Android.Runtime.RaiseThrowableEventArgs e) { LogException(e.Exception); }
        // Recurses down the inner exception chain, with depth counting levels below the outermost
        // exception.
        void LogException(Exception ex, int depth = 0)
        {

            if (ex.InnerException != null) LogException(ex.InnerException, depth + 1);
        }

        // The prompt is skipped only when both checked permissions are granted; if the check
        // throws, a console line is written instead.
        private void GetPermissionAsync()
        {
            try
            {
                if (CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) == Permission.Granted &&
                    CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {
                    return;
                }
                RequestPermissions(_permissions, RequestPermissionId);
            }
            catch
            {
                System.Console.WriteLine("Permission not check");
            }
        }

        // Subscribers must listen for the message name "FileInStockeurDownloaded" with
        // FileDownloadedMessage as the sender type.
        void TellValviVioThatTheFileIsDownloaded ()
        {

            MessagingCenter.Send(new FileDownloadedMessage()
            {
                FileDownload = true
            }, "FileInStockeurDownloaded");
        }
    }
}
