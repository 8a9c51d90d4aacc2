/*
 * Message body holding one flag that reports whether a file download happened.
 */
namespace ValviVio.Mobile.Services.Messages
{
    public class FileDownloadedMessage
    {
        public bool FileDownload { get; set; }
    }
}
