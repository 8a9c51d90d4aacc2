/*
 * Exposes a key press event and a flag telling whether keyboard input is supported.
 */
using ValviVio.Mobile.Core.Services.Keyboard;
using System;

namespace ValviVio.Mobile.Core.Services
{
    public interface IKeyboardEvents
    {
        event EventHandler<KeyboardEventArgs> KeyPressed;
        bool KeyboardSupport { get; }
    }
}
