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
        /// Copies the file into the library's root folder under its own name, then calls back.
        /// </summary>
        public static void DonwloadFile(global::Android.Net.Uri uri, ContentResolver contentResolver, Action downloaded)
        {
            using (var input = contentResolver.OpenInputStream(uri))
            using (var output = File.Create(Path.Combine(new RootFolderLocatorService().RootFolder, uri.LastPathSegment)))
                input.CopyTo(output);
            downloaded();
        }
    }
}
