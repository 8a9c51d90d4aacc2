using System;
using System.IO;
using Android.Content;

namespace ValviVio.Mobile.Android.Services
{
    /// <summary>
    /// Takes in a file another app hands over (share or file picker).
    /// </summary>
    public static class FileDownloadService
    {
        /// <summary>
        /// Copies the file into the phone's download folder under its own name, then calls back.
        /// The library takes a .zclu in from there through its file picker ("Load a file"), at the
        /// level of the folder it is opened in; the app's private folder is out of the picker's reach.
        /// </summary>
        public static void DonwloadFile(global::Android.Net.Uri uri, ContentResolver contentResolver, Action downloaded)
        {
            using (var input = contentResolver.OpenInputStream(uri))
            using (var output = File.Create(Path.Combine(new PlatformSpecificService().DownloadFilesPath, uri.LastPathSegment)))
                input.CopyTo(output);
            downloaded();
        }
    }
}
