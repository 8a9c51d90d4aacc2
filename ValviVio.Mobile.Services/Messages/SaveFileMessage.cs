/*
 * Message body holding a string result plus the saved file's path and name.
 */
namespace ValviVio.Mobile.Services.Messages
{
    public class SaveFileMessage
    {
        public string Result { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }
    }
}
