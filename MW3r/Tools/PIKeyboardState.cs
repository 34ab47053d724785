/*
 * Copies the whole keyboard state once, at construction, and answers later key queries from that
 * copy rather than from live input.
 */
using System.Windows.Forms;

namespace MW3r.Tools
{
	public class PIKeyboardState
	{
		private byte[] m_KeyboardState;

		[System.Runtime.InteropServices.DllImport("user32")]
		private static extern int GetKeyboardState (byte[] pbKeyState);

		public PIKeyboardState()
		{
			m_KeyboardState = new byte[256];
			GetKeyboardState(m_KeyboardState);
		}

		public bool IsKeyDown(Keys key)
		{
			// The mask drops the Keys modifier flags; bit 0x80 marks a held key.
			return ((m_KeyboardState[((int)key) & 0xFFFF] & 0x80) != 0);
		}

		public bool IsKeyUp(Keys key)
		{
			return ((m_KeyboardState[((int)key) & 0xFFFF] & 0x80) == 0);
		}

		public byte[] State { get { return m_KeyboardState; } }
	}
}
