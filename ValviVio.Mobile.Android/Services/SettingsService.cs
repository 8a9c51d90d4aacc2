/*
 * Opens the system Bluetooth settings screen so the user can manage Bluetooth outside the app.
 */
using Android.App;
using Android.Content;
using ValviVio.Mobile.Core.Services;

namespace ValviVio.Mobile.Android.Services
{
    public class SettingsService : ISettingsService
    {
        public void OpenBleSettings()
        {
            // Open settings screen
            Intent intent = new Intent(global::Android.Provider.Settings.ActionBluetoothSettings);
            // NewTask is required because the activity is started from the application context
            // rather than from an Activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
