// The host's part: what Android does to launch the app. It gives the app its private folder,
// builds the launch Intent (a plain launch, or a share carrying a file, as the share sheet does),
// creates MainActivity and calls OnCreate, then runs the main thread until the user quits.
// Usage: dotnet run --project example -- [--gateway FILE] [--share FILE]
using System;
using System.IO;
using Android.App;
using Android.Content;
using ValviVio.Mobile.Android;
using Xamarin.Forms.Platform.Android;

var gateway = Option("--gateway");
var share = Option("--share");
if (gateway != null) Environment.SetEnvironmentVariable("VALVIVIO_GATEWAY", Path.GetFullPath(gateway));
Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

var intent = share == null ? new Intent(Intent.ActionMain)
    : new Intent(Intent.ActionSend).PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(share)));
new Instrumentation().CallActivityOnCreate(new MainActivity { Intent = intent }, null);
Screen.Run();

string Option(string name)
{
    var i = Array.IndexOf(args, name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
}
