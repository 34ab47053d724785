using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ini2;
using MWLib;

namespace MW3r
{
	/// <summary>
	/// MacroWorks3r.exe: one instance runs FormMain, a hidden form whose face is the tray icon.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			bool firstInstance;
			using (Mutex mutex = new Mutex(true, FormMain.APP_ID, out firstInstance))
			{
				if (!firstInstance)
				{
					// the running instance watches launch.ini and opens its editor
					IniFile2 launch = new IniFile2(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\launch.ini");
					launch.IniWriteValue("Launch", "Time", DateTime.Now.Ticks.ToString());
					return;
				}
				// the tray icons and MacroWorks3r.exe (MW.APPVERSION) are read from the working folder
				Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				FormMain formMain = new FormMain(new Program());
				// FormMain is never shown: its window handle receives the device notifications
				IntPtr handle = formMain.Handle;
				Application.Run();
			}
		}
	}
}
