/*
 * Event arguments carrying one integer key number to handlers.
 */
using System;

namespace ValviVio.Mobile.Core.Services.Keyboard
{
    public class KeyboardEventArgs : EventArgs  
    {
        public int KeyNum { get; set; }
    }
}
