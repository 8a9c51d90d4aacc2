/*
 * Message body holding one flag that says whether the app is backgrounded.
 */
namespace ValviVio.Mobile.Services.Messages
{
    public class AppOnBackgroundMessage
    {
        public bool IsOnBackground { get; set; }
    }
}
