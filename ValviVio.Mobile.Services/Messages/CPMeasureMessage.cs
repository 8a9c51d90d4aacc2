/*
 * Message body with a single public bool field, Value, not a property.
 */
namespace ValviVio.Mobile.Services.Messages
{
    public class CPMeasureMessage
    {
        public bool Value;
    }
}
