using System;
using System.Windows.Forms;

namespace MWLib
{
		/// <summary>
		/// The keyboard repeat settings of the system.
		/// </summary>
		public static class WinKeyboardSettings
		{
				// Windows' default settings, used where the system cannot be asked (no display).
				private const int DEFAULT_KEYBOARD_DELAY = 1;
				private const int DEFAULT_KEYBOARD_SPEED = 31;

				/// <summary>
				/// Keyboard repeat delay, 0 (about 250 ms) to 3 (about 1 s).
				/// </summary>
				public static int GetSysKeyboardDelay()
				{
						try { return SystemInformation.KeyboardDelay; }
						catch (Exception) { return DEFAULT_KEYBOARD_DELAY; }
				}

				/// <summary>
				/// Keyboard repeat speed, 0 (about 2.5 repetitions per second) to 31 (about 30 per second).
				/// </summary>
				public static int GetSysKeyboardRepeatRate()
				{
						try { return SystemInformation.KeyboardSpeed; }
						catch (Exception) { return DEFAULT_KEYBOARD_SPEED; }
				}
		}
}
