/*
 * Top-level view model for the master-detail shell that reacts to gateway connection events
 * app-wide. A disconnect stops battery polling and offers a retry dialog. A connect waits, sends
 * LaserOff and starts battery polling. The dialog's Close and a failed retry both lead to
 * ConnectionViewModel, and a reconnection restarts the battery timer and shows a toast. Going to
 * the background stops the battery timer, an almost-empty battery raises an alert, and navigation
 * into this view model is forwarded to the master page's view model.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.Battery;
using ValviVio.Mobile.Services.Services.SmartTool;
using NS.Common.Xamarin.Forms.ViewModels;
using Plugin.BluetoothLE;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.Services;

namespace ValviVio.Mobile.Core.ViewModels
{

    public class RootViewModel : ViewModelBase
    {
        #region Fields

        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IBleService _bleService;
        private readonly IBleMessagingService _bleMessagingService;
        private readonly IIhmService _ihmService;
        private readonly IMessagingService _messagingService;
        private readonly IBatteryService _batteryService;
        private readonly IResourceService _resourceService;

        #endregion

        #region Constructor

        public RootViewModel(IDialogService dialogService,
            INavigationService navigationService,
            IBleService bleService,
            IBleMessagingService bleMessagingService,
            IIhmService ihmService,
            IMessagingService messagingService,
            IBatteryService batteryService,
            ISmartToolService smartToolService,
            IResourceService resourceService)
        {
            _dialogService = dialogService;
            _navigationService = navigationService;
            _bleService = bleService;
            _bleMessagingService = bleMessagingService;
            _ihmService = ihmService;
            _messagingService = messagingService;
            _batteryService = batteryService;
            _resourceService = resourceService;

            // Several handlers take BleStatusMessage under different topics: "BleStatusChanged"
            // drives polling and the retry dialog, while "OnFailureMode" and
            // "OnDeviceReconnection" handle the outcome of a retry.
            _messagingService.Subscribe<BleStatusMessage>(this, "BleStatusChanged",
                async (message) => await OnGatewayConnectionStatusChangedAsync(message));

            _messagingService.Subscribe<BleStatusMessage>(this, "OnFailureMode", OnFailureMode);
            _messagingService.Subscribe<BleStatusMessage>(this, "OnDeviceReconnection", OnDeviceReconnection);
            _messagingService.Subscribe<AppOnBackgroundMessage>(this, "AppOnBackground", OnBackground);
            _messagingService.Subscribe<GatewayBatteryLevelUpdateMessage>(this, "GatewayBatteryLevelUpdate", OnGatewayBatteryLevelUpdated);

            // smartToolService is only captured by this fire-and-forget task and is not kept in a
            // field; the constructor returns without waiting, and any exception from the check is
            // caught and written to the console.
            Task.Run(async () =>
            {
                try
                {
                    await smartToolService.CheckXMLversion(false); //first check XML
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }); //run asynchronously 
        }
        #endregion

        /// <summary>
        /// Forwards navigation to the view model bound to the master page so it can rebuild its
        /// content; if the main page is not a MasterDetailPage or its master has no ViewModelBase
        /// binding, nothing happens.
        /// </summary>
        public override async Task OnNavigatedTo(object navigationData)
        {
            if (Application.Current.MainPage is MasterDetailPage mdp
                && mdp.Master.BindingContext is ViewModelBase root)
            {
                await root.OnNavigatedTo(navigationData);
            }
        }

        #region Private methods

        private async Task OnGatewayConnectionStatusChangedAsync(BleStatusMessage message)
        {
            // Wait in milliseconds (2 s) between a reported connection and the first LaserOff
            // write.
            const int deviceInitializationDelay = 2000;

            // Statuses other than Disconnected and Connected fall through both branches and do
            // nothing.
            if (message.ConnectionStatus == ConnectionStatus.Disconnected)
            {
                DisplayRetryDialog();

                // Timer may be null if polling never started, hence the null-conditional.
                _batteryService.Timer?.Stop();
                _batteryService.IsActive = false;
            }

            // FOR CONNECTION
            if (message.ConnectionStatus == ConnectionStatus.Connected)
            {
                _batteryService.IsActive = true;
                await Task.Delay(deviceInitializationDelay);
                // Any failure of the LaserOff write is swallowed, so StartBatteryService still
                // runs.
                try { await _bleMessagingService.SendLaserMessage(Laser.LaserOff, true); } catch (Exception) { }
                _batteryService.StartBatteryService();
            }
        }

        /// <summary>
        /// Ask the user to retry the connection method.
        /// </summary>
        private void DisplayRetryDialog()
        {

            // Marshalled to the main thread because the dialog, loading message and navigation are
            // UI work.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A true result (the Retry button) runs the reconnection behind a loading message;
                // false (Close) sends the user to ConnectionViewModel.
                if (await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("BluetoothConnectionErrorWarningTitle"),
                    _resourceService.GetTranslationFromKey("BluetoothConnectionErrorWarningMessage"),
                    AppResources.Retry, _resourceService.GetTranslationFromKey("Close")))
                {
                    _ihmService.ShowLoadingMessage();
                    await _bleService.TryReconnectDevice();
                    _ihmService.CloseLoadingMessage();
                }
                else
                    await _navigationService.NavigateToAsync<ConnectionViewModel>(true);
            });
        }

        private void OnFailureMode(BleStatusMessage message)
        {
            // A Connected status means the retry succeeded, so only other statuses show the
            // failure dialog.
            if (message.ConnectionStatus == ConnectionStatus.Connected) return;

            Device.BeginInvokeOnMainThread(async () =>
            {

                await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("BluetoothConnectionErrorWarningTitle"),
                    _resourceService.GetTranslationFromKey("RetryFailedMessage"),
                    _resourceService.GetTranslationFromKey("Ok"));

                // Navigation waits until the single-button dialog is dismissed.
                await _navigationService.NavigateToAsync<ConnectionViewModel>(true);

            });
        }

        private void OnDeviceReconnection(BleStatusMessage message)
        {
            if (message.ConnectionStatus != ConnectionStatus.Connected) return;
            // Restarts the polling timer that OnBackground or a disconnect stopped; Timer may be
            // null if polling never started.
            _batteryService.Timer?.Start();


            // Example: a device named GW1 gives "<<GW1>> " followed by the localized
            // ConnectedSmile text.
            string titleMessage = "<<" + message.DeviceName + ">> " + AppResources.ConnectedSmile;

            System.Drawing.Color backgroundColor = System.Drawing.Color.FromArgb(37, 199, 201);

            // White text on an RGB (37, 199, 201) background.
            System.Drawing.Color textColor = System.Drawing.Color.FromArgb(255, 255, 255);

            _ihmService.ShowToastTop(titleMessage, backgroundColor, textColor);

        }

        /// <summary>
        /// Act when the app is pasing on background mod or not.
        /// </summary>
        /// <param name="message">The message wich contains the state of the application</param>
        private void OnBackground(AppOnBackgroundMessage message)
        {
            if (message == null)
                return;

            //if the app is on background, don't check the battery level.
            if (message.IsOnBackground)
            {
                // Timer may not exist yet if no polling was ever started, hence the
                // null-conditional. Coming back to the foreground does not restart it here.
                _batteryService.Timer?.Stop();
            }
        }

        /// <summary>
        /// Show a message alert for the user if the battery level is almost empty.
        /// </summary>
        /// <param name="message">Message which contains the battery level.</param>
        private void OnGatewayBatteryLevelUpdated(GatewayBatteryLevelUpdateMessage message)
        {
            // Only AlmostEmpty raises an alert; Empty and other levels show nothing here.
            // MenuViewModel subscribes to the same topic to update its battery label.
            if (message.GatewayBatteryLevel == Battery.AlmostEmpty)
            {
                _dialogService.ShowBatterryMessage(_resourceService.GetTranslationFromKey("LowBattery"),
                    _resourceService.GetTranslationFromKey("GatewayBatteryAlmostEmpty"),
                    _resourceService.GetTranslationFromKey("Ok"));
            }

        }

        #endregion
    }
}
