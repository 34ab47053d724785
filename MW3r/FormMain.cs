using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ControlLib;
using Ini2;
using Interfaces;
using Microsoft.Win32;
using MW3r.Tools;
using MWLib;
using MWLib.XML;
using PIEHid32Net;

namespace MW3r
{
	public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, MW3
	{
		private bool x64;

		public bool traceListenerOn;

		public static System.Diagnostics.Process MW3gProc;

		public static bool programming;

		public static bool largeKeySetMode;

		public static ProgrammingMode progMode;

		public static System.Threading.Timer FlashLedTimer;

		public static XKDevice selecteDevice;

		public static PIEDevice[] PIEdevices;

		public bool cancelInitilization;

		public static int waitFlag;

		private System.Threading.Timer AppCheckTimer;

		private FileStream objTraceStream;

		private TextWriterTraceListener objTraceListener;

		public AppSettings appSettings;

		private static int[] PackedMacrosTemp;

		private static int[] PackedMacros;

		private bool noPI4Check;

		private IniFile2 iniLaunch;

		private bool mewriting;

		public const string APP_ID = "xkeys_mw31";

		private Control c;

		private bool running;

		public Program program;

		private IContainer components;

		public NotifyIcon sysTrayIcon;

		private ContextMenuStrip contextMenuStripSysTray;

		private ToolStripMenuItem toolStripMenuItem_Header;

		private ToolStripSeparator toolStripSeparator1;

		private ToolStripSeparator toolStripSeparator2;

		private ToolStripMenuItem toolStripMenuItem_About;

		private ToolStripSeparator toolStripSeparator3;

		private ToolStripMenuItem toolStripMenuItem_Version;

		private ToolStripSeparator toolStripSeparator12;

		private ToolStripMenuItem toolStripMenuItem_Exit;

		public FileSystemWatcher fsw_plugin;

		private TextBox txtThreadSafe;

		private FileSystemWatcher fileSystemWatcher1;

		private const int SW_SHOWNORMAL = 1;

		private const int SW_SHOWMAXIMIZED = 3;

		private const int SW_RESTORE = 9;

		private string globaltext;

		private System.Windows.Forms.Form thisForm;

		private usb usb = new usb();

		private List<byte> PCIDValues = new List<byte>();

		private string LastActiveWindowTitle = "";

		private int[] OSKeyboardRepeatData = new int[2];

		[DllImport("user32.dll")]
		private static extern bool IsIconic(nint hWnd);

		[DllImport("user32.dll")]
		private static extern int SetForegroundWindow(nint hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindow(nint hWnd, int nCmdShow);

		public FormMain(Program p)
		{
			_formMain = this;
			program = p;
			SetupTraceListener();
			InitializeComponent();
			if (File.Exists(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\pipeR.ini"))
			{
				File.Delete(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\pipeR.ini");
			}
			if (File.Exists(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\pipeG.ini"))
			{
				File.Delete(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\pipeG.ini");
			}
			if (File.Exists(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\scriptsource.txt"))
			{
				File.Delete(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\scriptsource.txt");
			}
			iniLaunch = new IniFile2(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\launch.ini");
			LoadUserAppSetting();
			RegisterForUSBEvents();
			SystemEvents.PowerModeChanged += PowerModeChanged;
			SystemEvents.SessionEnding += SessionEnding;
			fileSystemWatcher1.Path = Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING);
			fileSystemWatcher1.Filter = "launch.ini";
			LoadIcons();
			fsw_plugin.Path = Directory.CreateDirectory(Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER)).FullName;
			Plugins = PluginServices.FindPlugins(Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER));
			OSKeyboardRepeatData = GetOSKeyboardRepeatData();
			AppInfoDisplay();
			ErrorLog.LogFilePath = MW.ERRORLOG;
			RestructureMyScripts();
			GetPlatform();
			ScrConvert.ConvertMW30Scripts();
			EnumerateXKDevices();
			running = true;
			AppCheckTimer = new System.Threading.Timer(UpdateActiveApp, null, 0, 1000);
		}

		private void SetupTraceListener()
		{
			if (traceListenerOn && !string.IsNullOrEmpty(MW.LOCALAPPDATADIR) && Directory.Exists(MW.LOCALAPPDATADIR))
			{
				objTraceStream = new FileStream(MW.LOCALAPPDATADIR + "\\TraceLog.txt", FileMode.OpenOrCreate);
				objTraceListener = new TextWriterTraceListener(objTraceStream);
				Trace.Listeners.Add(objTraceListener);
			}
		}

		private void TerminateTraceListener()
		{
			if (objTraceStream != null)
			{
				objTraceStream.Close();
			}
		}

		private void Channel_Faulted(object sender, System.EventArgs e)
		{
		}

		private void LoadUserAppSetting()
		{
			string mode = "";
			string path = Path.Combine(MW.STARTDIR, "AppSettings\\app.xml");
			string settingsPath = "";
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
			{
				settingsPath = path;
			}
			else if (!string.IsNullOrEmpty(MW.PATH_LOCALAPPSETTING) && File.Exists(MW.PATH_LOCALAPPSETTING))
			{
				settingsPath = MW.PATH_LOCALAPPSETTING;
			}
			else
			{
				if (!Directory.Exists(Path.Combine(MW.LOCALAPPDATADIR, "AppSettings")))
				{
					Directory.CreateDirectory(Path.Combine(MW.LOCALAPPDATADIR, "AppSettings"));
				}
				settingsPath = MW.PATH_LOCALAPPSETTING;
				using (StreamReader streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("MW3r.AppSettingTemplate.xml"), Encoding.Unicode))
				{
					MW.ScriptFileWrite(MW.PATH_LOCALAPPSETTING, append: false, Encoding.Unicode, streamReader.ReadToEnd());
					streamReader.Close();
				}
				MW.LoadUserAppSetting(settingsPath, ref Ffont, ref mode, ref ErrLogType, ref HWModeEnabled, ref WizardsEnabled, ref AdvEditorEnabled);
			}
			if (!string.IsNullOrEmpty(settingsPath))
			{
				MW.LoadUserAppSetting(settingsPath, ref Ffont, ref mode, ref ErrLogType, ref HWModeEnabled, ref WizardsEnabled, ref AdvEditorEnabled);
				if (string.Compare(mode, "Prohibited", ignoreCase: true) == 0)
				{
					ProhibitedMode = true;
				}
				else if (string.Compare(mode, "Invisible", ignoreCase: true) == 0)
				{
					InvisibleMode = true;
					sysTrayIcon.Visible = false;
				}
			}
		}

		private void RegisterForUSBEvents()
		{
			usb.OnDeviceArrived += OnDeviceArrived;
			usb.OnDeviceRemoved += OnDeviceRemoved;
		}

		private int[] GetOSKeyboardRepeatData()
		{
			int[] repeatData = new int[2];
			int repeatInterval = (int)(1000.0 / (2.5 + MWLib.WinKeyboardSettings.GetSysKeyboardRepeatRate() * 0.887));
			int delay = (int)(250L * (MWLib.WinKeyboardSettings.GetSysKeyboardDelay() + 1L));
			repeatData[0] = delay;
			repeatData[1] = repeatInterval;
			return repeatData;
		}

		private void AppInfoDisplay()
		{
			toolStripMenuItem_Version.Text = "Version " + MW.APPVERSION;
			toolStripMenuItem_Header.Text = "MacroWorks 3.1";
			this.Text = "MacroWorks 3.1";
		}

		protected override void OnHandleCreated(System.EventArgs e)
		{
			base.OnHandleCreated(e);
			usb.RegisterHandle(this.Handle);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			usb.ParseMessages(ref m);
			base.WndProc(ref m);
		}

		public void OnDeviceArrived(object sender, System.EventArgs e)
		{
			PIEHIDerror = 0;
			uidcountout = 0;
			if (noarrival)
			{
				return;
			}
			onarrival = true;
			int selectedPID = -1;
			int selectedUID = -1;
			if (selecteDevice != null)
			{
				selectedPID = selecteDevice.PID;
				selectedUID = selecteDevice.UID;
			}
			string deviceName = MW.GetDeviceName((int)sender);
			if (!string.IsNullOrEmpty(deviceName))
			{
				NotifyDevicePlugged(deviceName, plugged: true);
				ClearDeviceNames();
				List<int[]> knownDevices = new List<int[]>();
				for (int i = 0; i < XKdevices.Count(); i++)
				{
					knownDevices.Add(new int[2]
					{
						XKdevices[i].PID,
						XKdevices[i].UID
					});
				}
				PIEDevice[] pieDevices = PIEdevices;
				for (int j = 0; j < pieDevices.Length; j++)
				{
					pieDevices[j].CloseInterface();
					Thread.Sleep(20);
				}
				for (int k = 0; k < XKdevices.Count(); k++)
				{
					XKdevices[k].DevID = -1;
				}
				EnumerateXKDevices();
				foreach (XKDevice device in XKdevices)
				{
					if (LastConvertedDevice != null && device.DeviceName == LastConvertedDevice.DeviceName && LastConvertedDevice.DeviceMode != device.DeviceMode)
					{
						LastConvertedDevice = new XKDevice();
						NewConvertedDevice = device;
						break;
					}
				}
				foreach (XKDevice device in XKdevices)
				{
					bool known = false;
					foreach (int[] item in knownDevices)
					{
						if (device.PID == item[0] && device.UID == item[1])
						{
							known = true;
						}
					}
					if (!known)
					{
						int[] change = new int[3]
						{
							device.PID,
							-1,
							device.UID
						};
						foreach (XKDevice other in XKdevices)
						{
							other.ScriptInterface?.DeviceChange(change, hotplug: true);
						}
						foreach (GenericScript genericScript in GenericScripts)
						{
							genericScript.ScriptInterface.DeviceChange(change, hotplug: true);
						}
					}
					if (device.PID == selectedPID && device.UID == selectedUID)
					{
						selecteDevice = MW.GetXKDevice(XKdevices, device.PID, device.UID, device.DevID);
					}
				}
				if (System.Linq.Enumerable.Count(XKdevices, (XKDevice n) => n.DevID >= 0) < 1)
				{
					TaskBarAddDevice(null);
					SetNotifyIcon(MWIcons.NoDevice);
				}
				else
				{
					SetNotifyIcon(MWIcons.DeviceLoaded);
				}
			}
			onarrival = false;
		}

		public void OnDeviceRemoved(object sender, System.EventArgs e)
		{
			int productID = (int)sender;
			if (!string.IsNullOrEmpty(MW.GetDeviceName(productID)))
			{
				for (int i = 0; i < XKdevices.Count(); i++)
				{
					if (XKdevices[i].PID != productID || !XKdevices[i].Online)
					{
						continue;
					}
					bool removed = true;
					for (int j = 0; j < XKdevices[i].MyEndpoints.Count; j++)
					{
						if (XKdevices[i].MyEndpoints[j].ID == "5")
						{
							removed = false;
						}
					}
					if (removed)
					{
						OnDeviceRemoved2(productID);
					}
				}
			}
		}

		public void OnDeviceRemoved2(int pid)
		{
			if (noarrival)
			{
				return;
			}
			PIEHIDerror = 0;
			uidcountout = 0;
			int productID = pid;
			string deviceName = MW.GetDeviceName(productID);
			if (!string.IsNullOrEmpty(deviceName))
			{
				NotifyDevicePlugged(deviceName, plugged: false);
				for (int i = XKdevices.Count() - 1; i >= 0; i--)
				{
					if (XKdevices[i].PID != productID || !XKdevices[i].Online || GetUnitID(XKdevices[i]) != -1)
					{
						continue;
					}
					int[] change = new int[3]
					{
						XKdevices[i].PID,
						-1,
						XKdevices[i].UID
					};
					XKDevice device = MW.GetXKDevice(XKdevices, change[0], change[2], connected: true);
					if (device != null)
					{
						if (device.ScriptInterface != null)
						{
							if (!device.ScriptInterface.ScriptUnload())
							{
								MW.UnlockScriptFile(ref device);
								XKdevices.Remove(device);
							}
						}
						else
						{
							MW.UnlockScriptFile(ref device);
							XKdevices.Remove(device);
						}
					}
					foreach (XKDevice other in XKdevices)
					{
						other.ScriptInterface?.DeviceChange(change, hotplug: false);
					}
					foreach (GenericScript genericScript in GenericScripts)
					{
						genericScript.ScriptInterface.DeviceChange(change, hotplug: false);
					}
				}
				ClearDeviceNames();
				PIEDevice[] pieDevices = PIEdevices;
				for (int j = 0; j < pieDevices.Length; j++)
				{
					pieDevices[j].CloseInterface();
					Thread.Sleep(20);
				}
				for (int k = 0; k < XKdevices.Count(); k++)
				{
					XKdevices[k].DevID = -1;
				}
				EnumerateXKDevices();
			}
		}

		private void NotifyDevicePlugged(string devname, bool plugged)
		{
			if (!plugged)
			{
				sysTrayIcon.ShowBalloonTip(800, "Device unplugged", devname, ToolTipIcon.Info);
			}
			else
			{
				sysTrayIcon.ShowBalloonTip(800, "New device plugged", devname, ToolTipIcon.Info);
			}
			SystemSounds.Beep.Play();
		}

		private void ClearDeviceNames()
		{
			if (this.InvokeRequired)
			{
				ClearDeviceNamesDelegate method = new ClearDeviceNamesDelegate(ClearDeviceNames);
				this.Invoke(method);
				return;
			}
			for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
			{
				if (contextMenuStripSysTray.Items[i].Name.StartsWith("XKDevice") || contextMenuStripSysTray.Items[i].Name == "No Device Connected")
				{
					contextMenuStripSysTray.Items.RemoveAt(i);
					i--;
				}
			}
			contextMenuStripSysTray.Refresh();
		}

		private void GetPlatform()
		{
			if (System.IntPtr.Size == 4)
			{
				x64 = false;
			}
			if (System.IntPtr.Size == 8)
			{
				x64 = true;
			}
		}

		private void UpdateActiveApp(object obj)
		{
			try
			{
				bool allMinimized = true;
				int processID = MW3r.Tools.PIWindow.ActiveWindow.ProcessID;
				string title = MW3r.Tools.PIWindow.ActiveWindow.Text;
				if (!string.IsNullOrEmpty(title) && title.Contains("- "))
				{
					title = title.Substring(title.IndexOf("- ") + 2);
				}
				foreach (MW3r.Tools.PIWindow openWindow in MW3r.Tools.PIWindow.OpenWindows)
				{
					if (openWindow.WindowState != FormWindowState.Minimized)
					{
						allMinimized = false;
						break;
					}
				}
				if (LastActiveWindowTitle != title && !string.IsNullOrEmpty(title) && processID > 0)
				{
					string processName = "";
					try
					{
						System.Diagnostics.Process processById = System.Diagnostics.Process.GetProcessById(processID);
						processName = processById.ProcessName;
						processById.Dispose();
					}
					catch
					{
					}
					if (!string.IsNullOrEmpty(processName))
					{
						LastActiveWindowTitle = title;
						foreach (XKDevice device in XKdevices)
						{
							device.ScriptInterface?.ActiveAppChange(title.ToLower(), processName);
						}
					}
				}
				else if (LastActiveWindowTitle != title && string.IsNullOrEmpty(title) && processID > 0 && allMinimized)
				{
					LastActiveWindowTitle = "Program Manager";
					foreach (XKDevice device in XKdevices)
					{
						device.ScriptInterface?.ActiveAppChange("Program Manager", "explorer");
					}
				}
				else
				{
					if (title == "MacroWorks 3.1 Launch")
					{
						toolStripMenuItem_Header_Click(this, null);
					}
				}
			}
			catch
			{
			}
		}

		private void LoadIcons()
		{
			icons.Add(MWIcons.DeviceLoaded, new System.Drawing.Icon("MW3.ico"));
			icons.Add(MWIcons.ScriptError, new System.Drawing.Icon("MW3 Error.ico"));
			icons.Add(MWIcons.DeviceLoading, new System.Drawing.Icon("MW3 Loading.ico"));
			icons.Add(MWIcons.NoDevice, new System.Drawing.Icon("MW3 NoDevice.ico"));
		}

		public void EnumerateXKDevices()
		{
			noarrival = true;
			for (int i = 0; i < System.Linq.Enumerable.Count(XKdevices); i++)
			{
				XKDevice device = XKdevices[i];
				MW.UnlockScriptFile(ref device);
			}
			PIEdevices = PIEDevice.EnumeratePIE();
			if (PIEdevices.Length < 1)
			{
				SetNotifyIcon(MWIcons.NoDevice);
			}
			else
			{
				SetNotifyIcon(MWIcons.DeviceLoading);
				for (int j = 0; j < PIEdevices.Length; j++)
				{
					if (PIEdevices[j].HidUsagePage == 12)
					{
						int hwMode = MW.GetHWModeDevType(PIEdevices[j].Pid);
						if (PIEdevices[j].ReadLength > 3)
						{
							PIEdevices[j].SetupInterface();
							if (hwMode == -1)
							{
								Thread.Sleep(1500);
							}
							PIEdevices[j].suppressDuplicateReports = true;
							InitializeDevice(PIEdevices[j].Pid, j, PIEdevices[j].Version);
						}
						else if (hwMode == (int)DevType.MK3 && PIEdevices[j].WriteLength > 0)
						{
							PIEdevices[j].SetupInterface();
							InitializeHWDevice(PIEdevices[j].Pid, j);
						}
					}
					else if (PIEdevices[j].WriteLength == 2 && MW.GetHWModeDevType(PIEdevices[j].Pid) == (int)DevType.Pro1)
					{
						InitializeHWDevice(PIEdevices[j].Pid, j);
					}
				}
			}
			noarrival = false;
			if (!onarrival)
			{
				if (System.Linq.Enumerable.Count(XKdevices, (XKDevice n) => n.DevID >= 0) < 1)
				{
					TaskBarAddDevice(null);
					SetNotifyIcon(MWIcons.NoDevice);
				}
				else
				{
					SetNotifyIcon(MWIcons.DeviceLoaded);
				}
			}
			LastActiveWindowTitle = null;
			UpdateActiveApp(null);
			if (frmgui != null)
			{
				List<DevItem> list = new List<DevItem>();
				foreach (XKDevice device in XKdevices)
				{
					if (device.DevID >= 0)
						list.Add(new DevItem(device.DeviceName, device.PID, device.UID, device.DevID, device.DeviceModeDisplay));
				}
				MainGUI.UpdateDevList(list);
			}
		}

		private void InitializeDevice(int PID, int DevID, int OEM)
		{
			cancelInitilization = false;
			Device device = null;
			string devicePath = null;
			string pathFromKnown = null;
			string exStr = null;
			string scriptPath = null;
			string configPath = null;
			bool configFound = false;
			int unitID = -1;
			if (Directory.Exists(MW.DEVDIRPATH))
			{
				string[] devFiles = Directory.GetFiles(MW.DEVDIRPATH, "*.mw3", SearchOption.AllDirectories);
				foreach (string file in devFiles)
				{
					if (Regex.Match(Path.GetFileName(file), "(?<![0-9])" + PID.ToString() + "_([0-9]+).mw3").Success)
					{
						pathFromKnown = file;
						break;
					}
				}
			}
			if (string.IsNullOrEmpty(pathFromKnown) && Directory.Exists(MW.MyScriptsPath))
			{
				string[] scriptFiles = Directory.GetFiles(MW.MyScriptsPath, "*.mw3", SearchOption.AllDirectories);
				foreach (string file in scriptFiles)
				{
					if (Regex.Match(Path.GetFileName(file), "(?<![0-9])" + PID.ToString() + "_([0-9]+).mw3").Success)
					{
						pathFromKnown = file;
						break;
					}
				}
			}
			configPath = GetConfigPathFromScript(pathFromKnown);
			while (!configFound)
			{
				if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
				{
					configFound = true;
					continue;
				}
				configPath = GetConfigPathFromDevFolder(PID);
				if (string.IsNullOrEmpty(configPath))
				{
					break;
				}
				configFound = true;
			}
			if (!string.IsNullOrEmpty(configPath))
			{
				devicePath = Path.GetDirectoryName(configPath);
				try
				{
					device = ObjectXMLSerializer<Device>.Load(configPath);
					using XmlTextReader xmlTextReader = new XmlTextReader(configPath);
					xmlTextReader.XmlResolver = null;
					bool inIndexLed = false;
					string commandValue = "";
					cidmap.Clear();
					while (xmlTextReader.Read())
					{
						if (xmlTextReader.Name == "Device")
						{
							string lockingValue = xmlTextReader.GetAttribute("Locking");
							if (lockingValue != null)
							{
								locking = Convert.ToInt32(lockingValue);
							}
							string keyCapValue = xmlTextReader.GetAttribute("KeyCap");
							if (keyCapValue != null)
							{
								keycap = Convert.ToInt32(keyCapValue);
							}
						}
						if (xmlTextReader.NodeType != XmlNodeType.Element)
						{
							continue;
						}
						if (inIndexLed)
						{
							if (xmlTextReader.Name == "CommandByte")
							{
								xmlTextReader.MoveToNextAttribute();
								if (xmlTextReader.Name == "Byte" && xmlTextReader.Value == "2")
								{
									xmlTextReader.MoveToNextAttribute();
									commandValue = xmlTextReader.Value;
								}
							}
							else if (xmlTextReader.Name == "ControlByte")
							{
								while (xmlTextReader.MoveToNextAttribute())
								{
									if (xmlTextReader.Name == "CID")
									{
										cidmap.Add(xmlTextReader.Value, commandValue);
										inIndexLed = false;
									}
								}
							}
						}
						if (xmlTextReader.Name.Contains("IndexLed"))
						{
							inIndexLed = true;
						}
					}
				}
				catch (System.Exception ex)
				{
					MW.LogErrorText(ex, true);
					ControlLib.MyMessageBox.ShowBox("ReportConfig.xml is corrupted for device with PID: " + PID.ToString() + System.Environment.NewLine + "Please re-install MacroWorks 3.1" + System.Environment.NewLine + configPath + System.Environment.NewLine + ex.Message, "Corrupt Config File", "", "", "", "&OK");
				}
				if (device != null)
				{
					int readUID = ReadUID(configPath, DevID, device);
					if (readUID == -1)
					{
						if (uidcountout < 3)
						{
							Thread.Sleep(1000);
							uidcountout++;
							EnumerateXKDevices();
						}
						else
						{
							SystemSounds.Beep.Play();
							System.Exception exp = new System.Exception("Unable to Read Unit ID :" + uidReadError);
							ErrorLog.ErrorRoutine("1", exp, true);
							if (ControlLib.MyMessageBox.ShowBox("Device with PID: " + PID.ToString() + " not responding.  Please unplug and replug device.", "Unable to Read Unit ID", "", "", "", "&OK") == "4")
							{
								noarrival = false;
								uidcountout = 0;
								EnumerateXKDevices();
							}
						}
					}
					else if (readUID == -2)
					{
						device = null;
						return;
					}
					string pathFromMyScripts = "";
					ArbitrateUID(device, PID, readUID, DevID, devicePath, ref pathFromMyScripts, ref unitID);
					if (cancelInitilization)
					{
						return;
					}
					if (unitID >= 0 && unitID == readUID)
					{
						if (!string.IsNullOrEmpty(pathFromMyScripts))
						{
							scriptPath = pathFromMyScripts;
						}
						else
						{
							GenerateScriptFromTemplate(device, PID, OEM, readUID, devicePath, ref scriptPath, ref exStr);
						}
					}
					else if (unitID >= 0 && unitID != readUID)
					{
						WriteDevUID(device, DevID, (byte)unitID);
						if (!string.IsNullOrEmpty(pathFromMyScripts))
						{
							scriptPath = pathFromMyScripts;
						}
						else
						{
							GenerateScriptFromTemplate(device, PID, OEM, unitID, devicePath, ref scriptPath, ref exStr);
						}
					}
					string path = devicePath + "\\Legends_Script_" + PID.ToString() + "_" + OEM.ToString() + "_template.lgd";
					if (File.Exists(path))
					{
						GenerateLegendsFromTemplate(device, PID, unitID, devicePath, path);
					}
					else
					{
						path = devicePath + "\\Legends_Script_" + PID.ToString() + "_template.lgd";
						if (File.Exists(path))
						{
							GenerateLegendsFromTemplate(device, PID, unitID, devicePath, path);
						}
					}
				}
			}
			if (!string.IsNullOrEmpty(scriptPath))
			{
				XKDevice newDevice = new XKDevice();
				for (int i = 0; i < PIEdevices[DevID].ReadLength; i++)
				{
					newDevice.LastInputReport.Add((byte)0);
				}
				newDevice.ConfigPath = configPath;
				newDevice.DeviceFolderPath = devicePath;
				newDevice.PID = PID;
				newDevice.UID = unitID;
				newDevice.FVersion = firmwareVersion;
				newDevice.DevID = DevID;
				newDevice.Online = true;
				newDevice.ScriptPath = scriptPath;
				newDevice.ScriptSource = MW.GetScriptSource(scriptPath);
				newDevice.Locking = locking;
				newDevice.Locked = locked;
				newDevice.KeyCap = keycap;
				newDevice.KeyMapStart = keymapstart;
				newDevice.Layer2Offset = layer2offset;
				newDevice.MaxCols = maxcols;
				newDevice.MaxAddressToRead = maxaddresstoread;
				newDevice.KeyMapStartMSB = keymapstartmsb;
				newDevice.Layer2OffsetMSB = layer2offsetmsb;
				GetScriptTemplatePath(ref newDevice);
				LoadDeviceElements_1(ref newDevice, device);
				if (newDevice.DeviceMode == DeviceMode.NORMAL || newDevice.DeviceMode == DeviceMode.MW2)
				{
					XKDevice existing = MW.GetXKDevice2(XKdevices, newDevice.PID, newDevice.UID, connected: true);
					if (existing != null)
					{
						newDevice = existing;
						newDevice.DevID = DevID;
						MW.UnlockScriptFile(ref existing);
						XKdevices.Remove(existing);
					}
					else if (string.IsNullOrEmpty(newDevice.DeviceImgPath))
					{
						LoadDeviceElements_2(ref newDevice, device);
					}
					XKdevices.Add(newDevice);
					InitializeProgSwitch(ref newDevice);
					VerifyRCPathInScript(ref newDevice);
					VerifyMyDeviceInScript(ref newDevice);
					MW.GetScriptRotation(ref newDevice);
					ScrConvert.ConvertMW30Script(ref newDevice);
					BuildDeviceScript(ref newDevice, true);
					InitializeMultiKeys(ref newDevice);
					InitializeRestrictedKeys(ref newDevice);
					InitializeKeyBlockers(ref newDevice);
					TaskBarAddDevice(newDevice);
					MW.LockScriptFile(ref newDevice);
				}
				else if (newDevice.DeviceMode == DeviceMode.HW)
				{
					XKdevices.Add(newDevice);
					TaskBarAddDevice(newDevice);
					MW.LockScriptFile(ref newDevice);
				}
				PIEdevices[DevID].SetErrorCallback(this);
				PIEHIDerror = 0;
				SetPIEDataCallback(DevID, 1);
			}
		}

		private void InitializeHWDevice(int PID, int DevID)
		{
			string folderPath = null;
			bool configFound = false;
			string configPathFromScript = GetConfigPathFromScript(null);
			Device device = null;
			while (!configFound)
			{
				if (!string.IsNullOrEmpty(configPathFromScript) && File.Exists(configPathFromScript))
				{
					configFound = true;
					continue;
				}
				configPathFromScript = GetConfigPathFromDevFolder(PID);
				if (!string.IsNullOrEmpty(configPathFromScript))
				{
					configFound = true;
					continue;
				}
				ControlLib.MyMessageBox.ShowBox("MacroWorks 3.1 is unable to find the config file for device with PID: " + PID.ToString() + ". Please contact Contoso technical support.", "Missing device folder", "", "", "", "&OK");
				break;
			}
			if (!string.IsNullOrEmpty(configPathFromScript))
			{
				folderPath = Path.GetDirectoryName(configPathFromScript);
				try
				{
					device = ObjectXMLSerializer<Device>.Load(configPathFromScript);
				}
				catch (System.Exception ex)
				{
					MW.LogErrorText(ex, true);
					ControlLib.MyMessageBox.ShowBox("ReportConfig.xml is corrupted for device with PID: " + PID.ToString() + System.Environment.NewLine + "Please re-install MacroWorks 3.1" + System.Environment.NewLine + configPathFromScript + System.Environment.NewLine + ex.Message, "Corrupt Config File", "", "", "", "&OK");
				}
			}
			XKDevice newDevice = new XKDevice();
			for (int i = 0; i < PIEdevices[DevID].ReadLength; i++)
			{
				newDevice.LastInputReport.Add((byte)0);
			}
			newDevice.ConfigPath = configPathFromScript;
			newDevice.DeviceFolderPath = folderPath;
			newDevice.PID = PID;
			newDevice.UID = -1;
			newDevice.DevID = DevID;
			newDevice.Online = true;
			LoadDeviceElements_1(ref newDevice, device);
			XKdevices.Add(newDevice);
			TaskBarAddDevice(newDevice);
		}
	}
}
