using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MWLib;
using PIEHid32Net;

namespace MW3r
{
	/// <summary>
	/// The script API (Interfaces.MW3): keys and text through SendInput, programs, timing, and the device output
	/// helpers for the device the script names with its MyDevice array {PID, -1, UID}.
	/// </summary>
	public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
	{
		#region user32 SendInput

		[StructLayout(LayoutKind.Sequential)]
		private struct KEYBDINPUT
		{
			public ushort wVk;
			public ushort wScan;
			public uint dwFlags;
			public uint time;
			public IntPtr dwExtraInfo;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct MOUSEINPUT
		{
			public int dx;
			public int dy;
			public uint mouseData;
			public uint dwFlags;
			public uint time;
			public IntPtr dwExtraInfo;
		}

		[StructLayout(LayoutKind.Explicit)]
		private struct InputUnion
		{
			[FieldOffset(0)] public MOUSEINPUT mi;
			[FieldOffset(0)] public KEYBDINPUT ki;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct INPUT
		{
			public uint type;
			public InputUnion U;
		}

		private const uint INPUT_KEYBOARD = 1;
		private const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
		private const uint KEYEVENTF_KEYUP = 0x0002;
		private const uint KEYEVENTF_UNICODE = 0x0004;
		private const uint KEYEVENTF_SCANCODE = 0x0008;
		private const ushort SCANCODE_ENTER = 0x1C;
		private const ushort SCANCODE_TAB = 0x0F;

		[DllImport("user32.dll", SetLastError = true)]
		private static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

		private static INPUT KeyInput(ushort scan, uint flags)
		{
			INPUT input = new INPUT();
			input.type = INPUT_KEYBOARD;
			input.U.ki.wVk = 0;
			input.U.ki.wScan = scan;
			input.U.ki.dwFlags = flags;
			return input;
		}

		private static void SendInputs(List<INPUT> inputs)
		{
			if (inputs.Count > 0)
			{
				SendInput((uint)inputs.Count, inputs.ToArray(), Marshal.SizeOf(typeof(INPUT)));
			}
		}

		#endregion

		/// <summary>
		/// The connected device of a script's MyDevice {PID, -1, UID}, or null.
		/// </summary>
		private static XKDevice GetScriptDevice(int[] DevInfo)
		{
			XKDevice xkd = MW.GetXKDevice(XKdevices, DevInfo[0], DevInfo[2], true);
			if (xkd == null || xkd.DevID < 0 || xkd.DevID >= PIEdevices.Length)
			{
				return null;
			}
			return xkd;
		}

		/// <summary>
		/// Sends output to the connected device of a script's MyDevice; nothing when it is not connected.
		/// </summary>
		private static void OnScriptDevice(int[] DevInfo, Action<XKDevice> output)
		{
			XKDevice xkd = GetScriptDevice(DevInfo);
			if (xkd != null)
			{
				output(xkd);
			}
		}

		#region Keys, programs, timing

		// "sc:updown,...": sc as in MW.scantochar (128+ extended, 256+ extended navigation keys), 1 press, 0 release
		void Interfaces.MW3.sendScanCode(string scanCodes)
		{
			List<INPUT> inputs = new List<INPUT>();
			foreach (string pair in scanCodes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split(':');
				int sc = Convert.ToInt32(parts[0].Trim());
				int updown = parts.Length > 1 ? Convert.ToInt32(parts[1].Trim()) : 1;
				while (sc > 255)
				{
					sc -= 128;
				}
				uint flags = KEYEVENTF_SCANCODE;
				if ((sc & 0x80) != 0)
				{
					flags |= KEYEVENTF_EXTENDEDKEY;
				}
				if (updown == 0)
				{
					flags |= KEYEVENTF_KEYUP;
				}
				inputs.Add(KeyInput((ushort)(sc & 0x7F), flags));
			}
			SendInputs(inputs);
		}

		void Interfaces.MW3.sendUnicodeString(string text)
		{
			List<INPUT> inputs = new List<INPUT>();
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (ch == '\r' || ch == '\n' || ch == '\t')
				{
					if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					ushort scan = ch == '\t' ? SCANCODE_TAB : SCANCODE_ENTER;
					inputs.Add(KeyInput(scan, KEYEVENTF_SCANCODE));
					inputs.Add(KeyInput(scan, KEYEVENTF_SCANCODE | KEYEVENTF_KEYUP));
				}
				else
				{
					inputs.Add(KeyInput(ch, KEYEVENTF_UNICODE));
					inputs.Add(KeyInput(ch, KEYEVENTF_UNICODE | KEYEVENTF_KEYUP));
				}
			}
			SendInputs(inputs);
		}

		void Interfaces.MW3.RunApp(string path, string arguments)
		{
			Process.Start(path, arguments);
		}

		void Interfaces.MW3.insertDelay(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		// while the button stays pressed (or the analog keeps its value) the event is raised again (ProcessTimerEvent)
		void Interfaces.MW3.Repeat(int[] DevInfo, int CID)
		{
			int[] value = null;
			XKAnalog analog = MW.GetXKAnalog(XKdevices, DevInfo[0], DevInfo[2], true, (ushort)CID);
			if (analog != null)
			{
				value = analog.Value;
			}
			string timerKey = DevInfo[0] + "/" + DevInfo[1] + "/" + DevInfo[2] + "/" + CID;
			TimerPool.AddTimer(timerKey, ProcessTimerEvent, new Typer(DevInfo, CID, value), OSKeyboardRepeatData[0], OSKeyboardRepeatData[1]);
		}

		// the event reaches the script of DevInfo after Delay ms (PieMessageTimer)
		void Interfaces.MW3.PostMessage(int[] DevInfo, int CID, object State, int MessageData, int Delay)
		{
			PieMsg pieMsg = new PieMsg(DevInfo, CID, MessageData, State);
			string timerKey = DevInfo[0] + "/" + DevInfo[1] + "/" + DevInfo[2] + "/" + CID + "/" + MessageData;
			TimerPool.AddTimer(timerKey, PieMessageTimer, pieMsg, Delay, Timeout.Infinite);
		}

		#endregion

		#region Device output

		void Interfaces.MW3.SetLED(int[] DevInfo, int CID, byte State)
		{
			OnScriptDevice(DevInfo, xkd => SetLED(xkd, CID, State));
		}

		void Interfaces.MW3.SetGreenLED(int[] DevInfo, byte State)
		{
			OnScriptDevice(DevInfo, xkd => SetGreenLED(xkd, State));
		}

		void Interfaces.MW3.SetRedLED(int[] DevInfo, byte State)
		{
			OnScriptDevice(DevInfo, xkd => SetRedLED(xkd, State));
		}

		void Interfaces.MW3.SetBacklightRow(int[] DevInfo, byte Color, byte AllOn)
		{
			OnScriptDevice(DevInfo, xkd => SetBacklightRow(xkd, Color, AllOn));
		}

		void Interfaces.MW3.SetBacklightIntensity(int[] DevInfo, int Bank1, int Bank2)
		{
			OnScriptDevice(DevInfo, xkd => SetBacklightIntensity(xkd, Bank1, Bank2));
		}

		void Interfaces.MW3.IncrementalIntensity(int[] DevInfo, int Bank, int IncDec, int Wrap)
		{
			OnScriptDevice(DevInfo, xkd => IncrementalIntensity(xkd, Bank, IncDec, Wrap));
		}

		void Interfaces.MW3.ToggleBacklight(int[] DevInfo)
		{
			OnScriptDevice(DevInfo, xkd => ToggleBacklight(xkd));
		}

		void Interfaces.MW3.WriteLCD(int[] DevInfo, string Text, int Line, int Backlight)
		{
			OnScriptDevice(DevInfo, xkd => WriteLCD(xkd, Text, Line, Backlight));
		}

		void Interfaces.MW3.ClearLCD(int[] DevInfo, int Line, int Backlight)
		{
			OnScriptDevice(DevInfo, xkd => ClearLCD(xkd, Line, Backlight));
		}

		void Interfaces.MW3.ShowPreSavedMessage(int[] DevInfo, byte Page)
		{
			OnScriptDevice(DevInfo, xkd => ShowPreSavedMessage(xkd, Page));
		}

		void Interfaces.MW3.BlinkDisplay(int[] DevInfo)
		{
			OnScriptDevice(DevInfo, xkd => BlinkDisplay(xkd));
		}

		void Interfaces.MW3.ControlBeep(int[] DevInfo, string Beep)
		{
			OnScriptDevice(DevInfo, xkd => ControlBeep(xkd, Beep));
		}

		void Interfaces.MW3.sendRS232(int[] DevInfo, string Message, int Type)
		{
			OnScriptDevice(DevInfo, xkd => sendRS232(xkd, Message, Type));
		}

		void Interfaces.MW3.EnableDisableReader(int[] DevInfo, byte Status)
		{
			OnScriptDevice(DevInfo, xkd => EnableDisableReader(xkd, Status));
		}

		void Interfaces.MW3.ResetDevice(int[] DevInfo)
		{
			OnScriptDevice(DevInfo, xkd => ResetDevice(xkd));
		}

		void Interfaces.MW3.SendReflectorKB(int[] DevInfo, string[] HIDCodes, byte Modifier)
		{
			int devID = GetDevIDbyUID(DevInfo[0], DevInfo[2], true);
			if (devID >= 0)
			{
				SendReflectorKBReport(DevInfo[0], devID, new List<string>(HIDCodes), Modifier);
			}
		}

		void Interfaces.MW3.SendJoystick(int[] DevInfo, sbyte X, sbyte Y, sbyte Zr, sbyte Z, sbyte Slider, byte[] Buttons, byte Hat)
		{
			XKDevice xkd = GetScriptDevice(DevInfo);
			if (xkd != null)
			{
				byte[] report = new byte[PIEdevices[xkd.DevID].WriteLength];
				foreach (KeyValuePair<byte, byte> b in LookupOutputReport(xkd.PID, X, Y, Zr, Z, Slider, new List<byte>(Buttons), Hat, OutputReport.VirtualHID))
				{
					report[b.Key] = b.Value;
				}
				int result = 404;
				while (result == 404)
				{
					result = PIEdevices[xkd.DevID].WriteData(report);
				}
			}
		}

		int Interfaces.MW3.GetDeviceDescriptor(int[] DevInfo, string Name)
		{
			return GetDeviceDescriptor(GetScriptDevice(DevInfo), Name);
		}

		byte[] Interfaces.MW3.GetDevState(int[] DevInfo)
		{
			return ReadDevState(GetScriptDevice(DevInfo));
		}

		int Interfaces.MW3.WriteDeviceData(int[] DevInfo, byte[] Data)
		{
			return WriteDeviceData(GetScriptDevice(DevInfo), new List<byte>(Data));
		}

		#endregion
	}
}
