// Stand-in for EminentSoftware.KeyboardHook.globalKeyboardHook: raises KeyDown/KeyUp for the keys typed in this process's windows.
using System;
using System.Windows.Forms;

namespace EminentSoftware.KeyboardHook
{
    /// <summary>
    /// Keyboard hook: while it is hooked, every key pressed or released in a window of this process is
    /// reported through KeyDown/KeyUp (as a low-level hook reports it: left/right modifiers kept apart)
    /// before the window receives it; a handler that sets Handled swallows the key.
    /// </summary>
    public class globalKeyboardHook : IMessageFilter
    {
        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_SYSKEYDOWN = 0x104;
        const int WM_SYSKEYUP = 0x105;
        // Linux input key codes of the right-hand modifiers; Mono puts the X key code (key code + 8) into the key messages
        const int KEY_RIGHTSHIFT = 54;
        const int KEY_RIGHTCTRL = 97;
        const int KEY_RIGHTALT = 100;

        bool hooked;

        /// <summary>Occurs when a key is pressed.</summary>
        public event KeyEventHandler KeyDown;

        /// <summary>Occurs when a key is released.</summary>
        public event KeyEventHandler KeyUp;

        /// <summary>Installs the hook.</summary>
        public globalKeyboardHook()
        {
            Application.AddMessageFilter(this);
            hooked = true;
        }

        /// <summary>Removes the hook.</summary>
        public void unhook()
        {
            if (hooked)
            {
                Application.RemoveMessageFilter(this);
                hooked = false;
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (!hooked)
                return false;

            bool down = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN;
            bool up = m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP;
            if (!down && !up)
                return false;

            long lparam = m.LParam.ToInt64();
            Keys key = (Keys)(m.WParam.ToInt64() & 0xFFFF);
            int keycode = (int)((lparam >> 16) & 0xFF) - 8;

            // a low-level hook reports which of the two modifier keys it was
            if (key == Keys.ShiftKey)
                key = keycode == KEY_RIGHTSHIFT ? Keys.RShiftKey : Keys.LShiftKey;
            else if (key == Keys.ControlKey)
                key = keycode == KEY_RIGHTCTRL ? Keys.RControlKey : Keys.LControlKey;
            else if (key == Keys.Menu)
                key = keycode == KEY_RIGHTALT ? Keys.RMenu : Keys.LMenu;

            KeyEventArgs kea = new KeyEventArgs(key);
            if (down && KeyDown != null)
                KeyDown(this, kea);
            else if (up && KeyUp != null)
                KeyUp(this, kea);
            return kea.Handled;
        }
    }
}
