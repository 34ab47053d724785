using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace MW3r.Tools
{
	public class PIWindow
	{
		private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		private readonly IntPtr m_Handle;

		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetWindowTextLength(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

		[DllImport("user32.dll")]
		private static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool IsZoomed(IntPtr hWnd);

		private PIWindow(IntPtr handle)
		{
			m_Handle = handle;
		}

		public static PIWindow ActiveWindow
		{
			get { return new PIWindow(GetForegroundWindow()); }
		}

		public static IEnumerable<PIWindow> OpenWindows
		{
			get
			{
				List<PIWindow> windows = new List<PIWindow>();
				EnumWindowsProc add = delegate(IntPtr hWnd, IntPtr lParam)
				{
					if (IsWindowVisible(hWnd) && GetWindowTextLength(hWnd) > 0)
					{
						windows.Add(new PIWindow(hWnd));
					}
					return true;
				};
				EnumWindows(add, IntPtr.Zero);
				GC.KeepAlive(add);
				return windows;
			}
		}

		public int ProcessID
		{
			get
			{
				uint processID;
				GetWindowThreadProcessId(m_Handle, out processID);
				return (int)processID;
			}
		}

		public string Text
		{
			get
			{
				StringBuilder text = new StringBuilder(GetWindowTextLength(m_Handle) + 1);
				GetWindowText(m_Handle, text, text.Capacity);
				return text.ToString();
			}
		}

		public FormWindowState WindowState
		{
			get
			{
				if (IsIconic(m_Handle))
				{
					return FormWindowState.Minimized;
				}
				if (IsZoomed(m_Handle))
				{
					return FormWindowState.Maximized;
				}
				return FormWindowState.Normal;
			}
		}
	}
}
