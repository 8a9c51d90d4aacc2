using System;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Services.Keyboard;

namespace ValviVio.Mobile.Android.Services
{
    /// <summary>
    /// A phone has no hardware keypad: the soft keyboard types into the entries, so no key press is
    /// reported.
    /// </summary>
    public class KeyboardEvents : IKeyboardEvents
    {
        public event EventHandler<KeyboardEventArgs> KeyPressed;

        public bool KeyboardSupport => false;
    }
}
