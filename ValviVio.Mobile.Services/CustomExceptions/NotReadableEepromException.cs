/*
 * Exception type carrying only a message, raised for unreadable EEPROM content.
 */
using System;

namespace ValviVio.Mobile.Services.CustomExceptions
{
    public class NotReadableEepromException : Exception
    {
        public NotReadableEepromException(string message) : base(message)
        {
        }
    }
}
