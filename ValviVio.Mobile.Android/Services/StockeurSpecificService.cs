/*
 * Lets the user pick a file through the system picker, or share a local file with another app. To
 * share, it maps the file extension to a MIME type, exposes the file through a FileProvider
 * content URI, and opens a share chooser.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using ValviVio.Mobile.Android.Services;
using ValviVio.Mobile.Core.Services;
using Java.Net;
using Xamarin.Forms;

namespace ValviVio.Mobile.Android.Services
{
    public class StockeurSpecificService : IStockeurSpecificService
    {
        public string[] ArchiveTypeForPicking => null;

        public void OpenFileFromSystemAsync(string path)
        {
            var ctx = (Activity)Xamarin.Forms.Forms.Context;
            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            // The picked file comes back to the current activity's result handler with request
            // code 0, not to this method.
            ctx.StartActivityForResult(intent, 0);
        }

        public Task SaveFileInCloud(string title, string message, string filePath)
        {
            // Takes the text after the last dot, lowercased: "Report.PDF" gives "pdf", so the type
            // is application/pdf; a path with no dot yields the whole path, so the type falls to
            // octet-stream.
            var path = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLower();
            string type = string.Empty;
            switch (path)
            {
                case "pdf":
                    type = "application/pdf";
                    break;
                case "png":
                    type = "image/png";
                    break;
                default:
                    type = "application/octet-stream";
                    break;
            }

            Java.IO.File newFile = new Java.IO.File(filePath, "/");
            // The authority must match a FileProvider declared in the app manifest, or
            // GetUriForFile throws.
            global::Android.Net.Uri apkURI = FileProvider.GetUriForFile(global::Android.App.Application.Context, "com.calberix.ValviVio.fileprovider", newFile);
            Intent intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraStream, apkURI);
            intent.SetType(type);
            // The grant flags let the receiving app open the content URI.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            Forms.Context.StartActivity(Intent.CreateChooser(intent, "share..."));

            // Returns a finished task as soon as the chooser is launched; it does not wait for the
            // share to happen.
            return Task.FromResult(true);
        }
    }
}
