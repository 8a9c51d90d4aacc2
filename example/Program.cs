// The host's part: what Android does to launch the app, then the main thread's loop.
// Usage: dotnet run --project example -- [--gateway FILE] [--share FILE]
using System;
using System.IO;
using Android.App;
using Android.Content;
using ValviVio.Mobile.Android;
using Xamarin.Forms.Platform.Android;

namespace ValviVio.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var gateway = Option(args, "--gateway");
            if (gateway != null) Environment.SetEnvironmentVariable("VALVIVIO_GATEWAY", Path.GetFullPath(gateway));
            Launch(Option(args, "--share"));
            Screen.Run();
        }

        /// <summary>
        /// Gives the app its private folder (the personal folder, made at install), builds the launch
        /// Intent (a plain launch, or a share carrying the file, as the share sheet does), creates
        /// MainActivity and calls its OnCreate on this thread, which becomes the main thread.
        /// </summary>
        public static void Launch(string share)
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var intent = share == null ? new Intent(Intent.ActionMain)
                : new Intent(Intent.ActionSend).PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(share)));
            new Instrumentation().CallActivityOnCreate(new MainActivity { Intent = intent }, null);
        }

        private static string Option(string[] args, string name)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }
    }
}
