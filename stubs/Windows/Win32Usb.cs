// Stands in for Win32Usb (hid.dll HidD_GetHidGuid, user32 RegisterDeviceNotification): WM_DEVICECHANGE for the devices in PIEHID_SIM/devices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace MW3r
{
	public static class Win32Usb
	{
		private const int WM_DEVICECHANGE = 0x219;
		private const int DBT_DEVICEARRIVAL = 0x8000;
		private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

		// DEV_BROADCAST_DEVICEINTERFACE as the receiver (class usb) reads it.
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct BroadcastDeviceInterface
		{
			public uint dbcc_size;
			public uint dbcc_devicetype;
			public uint dbcc_reserved;
			public Guid dbcc_classguid;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string dbcc_name;
		}

		private sealed class Registration
		{
			public IntPtr Window;
			public Guid DeviceClass;
		}

		private static readonly object sync = new object();
		private static readonly List<Registration> registrations = new List<Registration>();
		private static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Message).MakeByRefType() }, null);
		private static Thread poller;
		private static List<string> present;
		private static string pending;
		private static int notificationCount;

		// The device interface class GUID of HID devices.
		public static Guid HIDGuid
		{
			get
			{
				return new Guid("4d1e55b2-f16f-11cf-88cb-001111000030");
			}
		}

		public static IntPtr RegisterForUsbEvents(IntPtr hWnd, Guid classGuid)
		{
			lock (sync)
			{
				registrations.Add(new Registration { Window = hWnd, DeviceClass = classGuid });
				if (poller == null)
				{
					present = ReadDevices() ?? new List<string>();
					pending = string.Join(" ", present);
					// a thread of its own: the thread pool's timers wait when the pool is busy, and a short unplug would be missed
					poller = new Thread(() => { for (; ; Thread.Sleep(100)) Poll(); }) { IsBackground = true, Name = "Win32Usb" };
					poller.Start();
				}
				notificationCount++;
				return new IntPtr(notificationCount);
			}
		}

		// The connected devices as "pid#n" (n = earlier lines with the same PID), in PIEHID_SIM/devices order.
		private static List<string> ReadDevices()
		{
			List<string> devices = new List<string>();
			string folder = Environment.GetEnvironmentVariable("PIEHID_SIM");
			if (string.IsNullOrEmpty(folder) || !File.Exists(Path.Combine(folder, "devices")))
			{
				return devices;
			}
			string[] lines;
			try
			{
				lines = File.ReadAllLines(Path.Combine(folder, "devices"));
			}
			catch (IOException)
			{
				return null;
			}
			foreach (string raw in lines)
			{
				string line = raw.IndexOf('#') >= 0 ? raw.Substring(0, raw.IndexOf('#')) : raw;
				string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				int pid;
				bool hex = tokens.Length > 0 && tokens[0].StartsWith("0x", StringComparison.OrdinalIgnoreCase);
				if (tokens.Length < 3 || !(hex ? int.TryParse(tokens[0].Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out pid) : int.TryParse(tokens[0], out pid)))
				{
					continue;
				}
				int earlier = devices.Count(d => d.StartsWith(pid + "#"));
				devices.Add(pid + "#" + earlier);
			}
			return devices;
		}

		// A change counts when two looks in a row agree (the file may be being rewritten).
		private static void Poll()
		{
			if (!Monitor.TryEnter(sync))
			{
				return;
			}
			try
			{
				List<string> devices = ReadDevices();
				if (devices == null)
				{
					return;
				}
				string signature = string.Join(" ", devices);
				if (signature != pending)
				{
					pending = signature;
					return;
				}
				foreach (string removed in present.Where(d => !devices.Contains(d)))
				{
					Notify(DBT_DEVICEREMOVECOMPLETE, removed);
				}
				foreach (string arrived in devices.Where(d => !present.Contains(d)))
				{
					Notify(DBT_DEVICEARRIVAL, arrived);
				}
				present = devices;
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		// Posts WM_DEVICECHANGE to every window registered for HID devices, on the window's own thread.
		private static void Notify(int deviceEvent, string device)
		{
			string[] parts = device.Split('#');
			string name = string.Format(@"\\?\hid#vid_05f3&pid_{0:x4}#sim&{1}#{{{2}}}", int.Parse(parts[0]), parts[1], HIDGuid);
			foreach (Registration registration in registrations.ToArray())
			{
				if (registration.DeviceClass != HIDGuid)
				{
					continue;
				}
				Control window = Control.FromHandle(registration.Window);
				if (window == null || window.IsDisposed || !window.IsHandleCreated)
				{
					registrations.Remove(registration);
					continue;
				}
				IntPtr handle = registration.Window;
				try
				{
					window.BeginInvoke(new Action(() => Deliver(window, handle, deviceEvent, name)));
				}
				catch (InvalidOperationException)
				{
					registrations.Remove(registration);
				}
			}
		}

		private static void Deliver(Control window, IntPtr handle, int deviceEvent, string name)
		{
			BroadcastDeviceInterface broadcast = new BroadcastDeviceInterface();
			broadcast.dbcc_size = (uint)Marshal.SizeOf(typeof(BroadcastDeviceInterface));
			broadcast.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
			broadcast.dbcc_classguid = HIDGuid;
			broadcast.dbcc_name = name;
			IntPtr lParam = Marshal.AllocHGlobal((int)broadcast.dbcc_size);
			try
			{
				Marshal.StructureToPtr(broadcast, lParam, false);
				Message message = Message.Create(handle, WM_DEVICECHANGE, new IntPtr(deviceEvent), lParam);
				wndProc.Invoke(window, new object[] { message });
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
			finally
			{
				Marshal.FreeHGlobal(lParam);
			}
		}
	}
}
