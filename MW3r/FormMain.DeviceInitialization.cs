using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Ini2;
using MWLib;
using PIEHid32Net;

namespace MW3r
{
	public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
	{
		private delegate void ClearDeviceNamesDelegate();

		private delegate void SetCursorCallback(Control c, Cursor type);

		private delegate void SetTextCallback(string text);

		public static FormMain _formMain;

		public static List<XKDevice> XKdevices = new List<XKDevice>();

		private static Dictionary<MWIcons, Icon> icons = new Dictionary<MWIcons, Icon>();

		// the plugins found in the Plugins folder, each run as a GenericScript with the script API, as the device scripts are
		private static PluginServices.AvailablePlugin[] Plugins
		{
			set
			{
				foreach (GenericScript genericScript in GenericScripts)
				{
					genericScript.ScriptInterface.ScriptUnload();
				}
				GenericScripts.Clear();
				foreach (PluginServices.AvailablePlugin plugin in value)
				{
					Interfaces.IScript script = (Interfaces.IScript)Assembly.LoadFrom(plugin.AssemblyPath).CreateInstance(plugin.ClassName);
					script.Initialize(_formMain);
					script.ScriptLoad();
					GenericScripts.Add(new GenericScript { ScriptInterface = script });
				}
			}
		}

		private static List<GenericScript> GenericScripts = new List<GenericScript>();

		public static Font Ffont;

		public static string ErrLogType = "1";

		public static bool HWModeEnabled;

		public static bool WizardsEnabled = true;

		public static bool AdvEditorEnabled = true;

		public static bool ProhibitedMode;

		public static bool InvisibleMode;

		public static bool IsGUIFocused;

		public static bool IsProgramming;

		private bool onarrival;

		private bool noarrival;

		private static int PIEHIDerror;

		private int uidcountout;

		private XKDevice LastConvertedDevice;

		private XKDevice NewConvertedDevice;

		private MainGUI frmgui;

		private Dictionary<string, string> cidmap = new Dictionary<string, string>();

		private static int locking = -1;

		private static int keycap;

		private static bool locked;

		private static int keymapstart;

		private static int layer2offset;

		private static int maxcols;

		private static int maxaddresstoread;

		private static int keymapstartmsb;

		private static int layer2offsetmsb;

		private static int firmwareVersion;

		private static string uidReadError = "";

		private bool flashingLED;

		private int openproginterface;

		private int openprogcid;

		private int savedevicewasconverted;

		private int firstDeviceMenuIndex;

		private List<string> lastdevices = new List<string>();

		private static int endMacroPosition;

		private static int currAddr;

		private static MainGUI.MACRO_TABLE[] MyMacroTable;

		#region Tray and form events

		private void toolStripMenuItem_Header_Click(object sender, EventArgs e)
		{
			if (InvisibleMode || ProhibitedMode)
			{
				return;
			}
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler(toolStripMenuItem_Header_Click), new object[] { sender, e });
				return;
			}
			StartMW3gNew();
		}

		// a locked device is not opened in the editor
		public static bool DeviceLocked(XKDevice xkd)
		{
			if (xkd == null || !xkd.Locked)
				return false;
			ControlLib.MyMessageBox.ShowBox("This device is locked, programming is not allowed.", "Device Locked", "", "", "", "&OK");
			return true;
		}

		// HandlePIEHidError toggles the text on a read error (307) of a device: handled here on the UI thread
		private void txtThreadSafe_TextChanged(object sender, EventArgs e)
		{
			int underscore = txtThreadSafe.Text.IndexOf("_");
			if (underscore > 0)
			{
				OnDeviceRemoved2(Convert.ToInt32(txtThreadSafe.Text.Substring(0, underscore)));
			}
		}

		// a second start of MacroWorks3r.exe rewrites launch.ini: show the editor
		private void fileSystemWatcher1_Changed(object sender, FileSystemEventArgs e)
		{
			toolStripMenuItem_Header_Click(this, e);
		}

		// XKeyHit asks for the programming window of a key pressed while the editor has the focus
		private void timerProgInterface_Tick(object sender, EventArgs e)
		{
			if (openproginterface == 1)
			{
				openproginterface = 0;
				if (frmgui != null && !frmgui.IsDisposed)
				{
					MainGUI.OpenProgInterface(openprogcid);
				}
			}
		}

		private bool CheckSysTrayForItem(string itemName)
		{
			foreach (ToolStripItem item in contextMenuStripSysTray.Items)
			{
				if (item.Name == itemName)
				{
					return true;
				}
			}
			return false;
		}

		// the device entries of the tray menu, also written to pipeR.ini (deleted at start and exit)
		private void WriteDevicesFromSysTray()
		{
			List<string> devices = GetDevicesFromSysTray();
			string path = Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + "\\pipeR.ini";
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			IniFile2 pipe = new IniFile2(path);
			pipe.IniWriteValue("Devices", "Count", devices.Count.ToString());
			for (int i = 0; i < devices.Count; i++)
			{
				pipe.IniWriteValue("Devices", "Device" + i.ToString(), devices[i]);
			}
		}

		public static List<string> GetDevicesFromSysTray()
		{
			List<string> devices = new List<string>();
			foreach (ToolStripItem item in _formMain.contextMenuStripSysTray.Items)
			{
				if (item.Name.StartsWith("XKDevice"))
				{
					devices.Add(item.Name);
				}
			}
			return devices;
		}

		// display name of each connected device -> its script
		public static SortedList<string, string> GetDevicesForAdvEditor()
		{
			SortedList<string, string> devices = new SortedList<string, string>();
			foreach (XKDevice xkd in XKdevices)
			{
				if (xkd.DevID >= 0 && !string.IsNullOrEmpty(xkd.ScriptPath))
				{
					string display = string.Format("{0}{1} | ID: {2}", xkd.DeviceName, xkd.DeviceModeDisplay, xkd.UID);
					if (!devices.ContainsKey(display))
					{
						devices.Add(display, xkd.ScriptPath);
					}
				}
			}
			return devices;
		}

		public static void CloseInterfaceAll()
		{
			for (int i = 0; i < PIEdevices.Length; i++)
			{
				PIEdevices[i].CloseInterface();
			}
		}

		#endregion

		#region Device initialisation

		/// <summary>
		/// Reads the Unit ID of a device that is not yet an XKDevice (descriptor query; also fills the firmware
		/// version, key map and lock values used for the new XKDevice). -1: no answer, -2: the device reports no Unit ID.
		/// </summary>
		private int ReadUID(string configPath, int DevID, Device device)
		{
			// a write error of another (unplugged) device must not count as this device's
			PIEHIDerror = 0;
			int uid = GetDeviceDescriptor(device, DevID, "UnitID");
			if (uid == 0xff)
			{
				uid = -2;
			}
			return uid;
		}

		/// <summary>
		/// Decides the Unit ID of a new device: the read one, unless another connected device of the same PID has it
		/// or it is 0 (then the user chooses in UIDArbitrator). Finds the device's existing script for that Unit ID.
		/// </summary>
		private void ArbitrateUID(Device device, int PID, int readUID, int DevID, string devicePath, ref string pathFromMyScripts, ref int unitID)
		{
			string devDirName = Path.GetFileName(devicePath);
			int validUID = readUID;
			if (readUID < 0)
			{
				unitID = -1;
				return;
			}
			if (!device.StaticUID)
			{
				bool conflict = XKdevices.Exists(x => x.DevID >= 0 && x.PID == PID && x.UID == readUID);
				if (conflict || readUID == 0)
				{
					SortedList<string, string> conflictingUIDs = null;
					validUID = -1;
					UserPrompt_UID(device, devDirName, ref conflictingUIDs, PID, readUID, DevID, ref validUID, readUID == 0);
				}
			}
			unitID = validUID;
			if (unitID >= 0)
			{
				string scriptPath = MyScriptPath(devicePath, PID, unitID);
				if (File.Exists(scriptPath))
				{
					pathFromMyScripts = scriptPath;
				}
			}
		}

		/// <summary>
		/// The script of a device with this PID and Unit ID in My Scripts: MyScripts\&lt;device folder&gt;\Script_PID_UID.mw3.
		/// </summary>
		internal static string MyScriptPath(string devicePath, int PID, int UID)
		{
			return Util.BuildFilePath(MW.MyScriptsPath, Path.GetFileName(devicePath), MW.SCRIPT_NAME + "_" + PID.ToString() + "_" + UID.ToString() + ".mw3");
		}

		/// <summary>
		/// The script template of a device: Script_PID_OEM_template.mw3 or Script_PID_template.mw3 in its folder
		/// (complete, templateFileExists = true), else the generic Devices\Script_template.mw3.
		/// </summary>
		private static string FindScriptTemplate(string devicePath, int PID, int OEM, ref bool templateFileExists)
		{
			string path = Path.Combine(devicePath, "Script_" + PID.ToString() + "_" + OEM.ToString() + "_template.mw3");
			if (File.Exists(path))
			{
				templateFileExists = true;
				return path;
			}
			path = Path.Combine(devicePath, "Script_" + PID.ToString() + "_template.mw3");
			if (File.Exists(path))
			{
				templateFileExists = true;
				return path;
			}
			path = Path.Combine(MW.DEVDIRPATH, "Script_template.mw3");
			if (File.Exists(path))
			{
				templateFileExists = false;
				return path;
			}
			return null;
		}

		private void GenerateScriptFromTemplate(Device device, int PID, int OEM, int UID, string devicePath, ref string scriptPath, ref string exStr)
		{
			bool templateFileExists = true;
			string templatePath = FindScriptTemplate(devicePath, PID, OEM, ref templateFileExists);
			if (templatePath == null)
			{
				exStr = "No script template for device with PID: " + PID.ToString();
				ControlLib.MyMessageBox.ShowBox("MacroWorks 3.1 is unable to find the script template for device with PID: " + PID.ToString() + ". Please re-install MacroWorks 3.1", "Missing script template", "", "", "", "&OK");
				return;
			}
			string newScriptPath = MyScriptPath(devicePath, PID, UID);
			try
			{
				string source;
				using (StreamReader raw = new StreamReader(templatePath, true))
				{
					source = MW.FillScripTemplate(raw, device, PID, UID, templateFileExists);
				}
				MW.ScriptFileWrite(newScriptPath, false, Encoding.Unicode, source, null, MW.ScriptBackup.None);
				scriptPath = newScriptPath;
			}
			catch (Exception ex)
			{
				exStr = ex.Message;
				MW.LogErrorText(ex, true);
			}
		}

		/// <summary>
		/// The device's legends file beside its script (Legends_Script_PID_UID.lgd), from the device's template when missing.
		/// </summary>
		private void GenerateLegendsFromTemplate(Device device, int PID, int UID, string devicePath, string templatePath)
		{
			if (UID < 0)
			{
				return;
			}
			string legendsPath = Util.BuildFilePath(MW.MyScriptsPath, Path.GetFileName(devicePath), "Legends_Script_" + PID.ToString() + "_" + UID.ToString() + ".lgd");
			if (!File.Exists(legendsPath))
			{
				if (!Directory.Exists(Path.GetDirectoryName(legendsPath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(legendsPath));
				}
				File.Copy(templatePath, legendsPath);
			}
		}

		/// <summary>
		/// The configuration file (ReportConfig.xml) under Devices/ that has a mode with this PID; the user chooses
		/// when several fit.
		/// </summary>
		public static string GetConfigPathFromDevFolder(int PID)
		{
			List<string> configs = new List<string>();
			if (Directory.Exists(MW.DEVDIRPATH))
			{
				foreach (string file in Directory.GetFiles(MW.DEVDIRPATH, "*.xml", SearchOption.AllDirectories))
				{
					XElement root;
					try
					{
						root = XElement.Load(file);
					}
					catch (System.Xml.XmlException ex)
					{
						MW.LogErrorText(ex, true);
						continue;
					}
					foreach (XElement mode in root.Elements("Modes").Elements("Mode"))
					{
						if (mode.Attribute("PID") != null && mode.Attribute("PID").Value == PID.ToString())
						{
							configs.Add(file);
							break;
						}
					}
				}
			}
			if (configs.Count == 1)
			{
				return configs[0];
			}
			if (configs.Count > 1)
			{
				configs.Sort();
				int index = new MultiDeviceSelecter().ShowMe(_formMain, PID, configs, 1);
				if (index >= 0)
				{
					return configs[index];
				}
			}
			return null;
		}

		/// <summary>
		/// A device whose script file is empty or unreadable gets its script again from the device's template.
		/// </summary>
		private void GetScriptTemplatePath(ref XKDevice xkd)
		{
			if (!string.IsNullOrEmpty(xkd.ScriptSource))
			{
				return;
			}
			bool templateFileExists = true;
			string templatePath = FindScriptTemplate(xkd.DeviceFolderPath, xkd.PID, PIEdevices[xkd.DevID].Version, ref templateFileExists);
			if (templatePath == null)
			{
				return;
			}
			using (StreamReader raw = new StreamReader(templatePath, true))
			{
				xkd.ScriptSource = MW.FillScripTemplate(raw, xkd, templateFileExists);
			}
			MW.ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, xkd.ScriptSource, null, MW.ScriptBackup.None);
		}

		/// <summary>
		/// The script's [MWTAG18] line names the device's configuration file (relative to Devices/).
		/// </summary>
		private void VerifyRCPathInScript(ref XKDevice xkd)
		{
			if (string.IsNullOrEmpty(xkd.ScriptSource) || string.IsNullOrEmpty(xkd.ConfigPath) || !xkd.ConfigPath.StartsWith(MW.DEVDIRPATH))
			{
				return;
			}
			string relPath = xkd.ConfigPath.Substring(MW.DEVDIRPATH.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string rcLine = "' Device Config: " + relPath + " " + MW.MWTAG18;
			List<string> lines = Util.SplitScrLines(xkd.ScriptSource);
			int index = lines.FindIndex(l => l.Contains(MW.MWTAG18));
			if (index >= 0)
			{
				Match match = Regex.Match(lines[index], ":[\\s]*(.*\\.xml)");
				if (match.Success && Path.Combine(MW.DEVDIRPATH, match.Groups[1].Value) == xkd.ConfigPath)
				{
					return;
				}
				lines[index] = rcLine;
			}
			else
			{
				int headerEnd = lines.FindIndex(l => l.StartsWith("'") && l.Contains(MW.MWTAG1_));
				lines.Insert(headerEnd >= 0 ? headerEnd : 0, rcLine);
			}
			xkd.ScriptSource = MW.ScriptLinesToString(lines);
			MW.UpdateDeviceScriptFile(ref xkd);
		}

		/// <summary>
		/// The script's MyDevice line [MWTAG8] holds the device's PID and Unit ID.
		/// </summary>
		private void VerifyMyDeviceInScript(ref XKDevice xkd)
		{
			if (string.IsNullOrEmpty(xkd.ScriptSource))
			{
				return;
			}
			List<string> lines = Util.SplitScrLines(xkd.ScriptSource);
			int index = lines.FindIndex(l => l.Contains(MW.MWTAG8));
			if (index < 0)
			{
				return;
			}
			Match match = Regex.Match(lines[index], "\\{\\s*(-?[0-9]+)\\s*,\\s*(-?[0-9]+)\\s*,\\s*(-?[0-9]+)\\s*\\}");
			if (match.Success && match.Groups[1].Value == xkd.PID.ToString() && match.Groups[3].Value == xkd.UID.ToString())
			{
				return;
			}
			lines[index] = "\tDim MyDevice As Integer() = {" + xkd.PID.ToString() + ", " + (-1).ToString() + ", " + xkd.UID.ToString() + "} 'Device Descriptor " + MW.MWTAG8;
			xkd.ScriptSource = MW.ScriptLinesToString(lines);
			MW.UpdateDeviceScriptFile(ref xkd);
		}

		#endregion

		#region Device memory (hardware macros)

		/// <summary>
		/// Reads the EEPROM image of an MW II device (191 on report 2, as WriteDeviceBuffer_mw2 does before it writes).
		/// </summary>
		public static byte[] ReadDeviceBuffer_mw2(int DevId)
		{
			XKDevice xkdev = MW.GetXKDevice(XKdevices, DevId);
			if (xkdev == null)
			{
				return null;
			}
			byte[] buffer = new byte[4180];
			SetPIEDataCallback(DevId, 0);
			int result = -1;
			SendReadEepromCommand(xkdev, ref result);
			ReadEepromReports(DevId, buffer, 1, 3, endMacroPosition);
			SetPIEDataCallback(DevId, 1);
			return buffer;
		}

		/// <summary>
		/// Reads the EEPROM image of a PI3 device (191 on its output report); keymapstart and layer2offset come from
		/// the descriptor.
		/// </summary>
		public static byte[] ReadDeviceBuffer_pi3(int DevId, ref int keymapstart, ref int layer2offset)
		{
			XKDevice xkdev = MW.GetXKDevice(XKdevices, DevId);
			if (xkdev == null)
			{
				return null;
			}
			GetDeviceDescriptor(xkdev, "UnitID");
			keymapstart = 256 * xkdev.KeyMapStartMSB + xkdev.KeyMapStart;
			layer2offset = xkdev.Layer2Offset;
			int size = xkdev.MaxAddressToRead + 1;
			byte[] buffer = new byte[size];
			SetPIEDataCallback(DevId, 0);
			WriteDeviceData(xkdev, new List<byte>() { 191, 0, 0, (byte)(size & 0xFF), (byte)((size >> 8) & 0xFF) });
			ReadEepromReports(DevId, buffer, 3, 191, size);
			SetPIEDataCallback(DevId, 1);
			return buffer;
		}

		/// <summary>
		/// Reads the EEPROM dump reports into buffer until end: a report whose byte before countByte is id holds
		/// [count, address lsb, address msb, data...] from countByte on (MW II: 1 and 3, PI3: 3 and 191).
		/// </summary>
		private static void ReadEepromReports(int DevId, byte[] buffer, int countByte, byte id, int end)
		{
			byte[] input = new byte[PIEdevices[DevId].ReadLength];
			int attempts = 0;
			int readResult = PIEdevices[DevId].BlockingReadData(ref input, 100);
			while (readResult == 0 || readResult == 304)
			{
				if (readResult == 304)
				{
					attempts += 99;
				}
				else if (input[countByte - 1] == id)
				{
					int count = input[countByte];
					int address = input[countByte + 1] + 256 * input[countByte + 2];
					for (int i = 0; i < count && address + i < buffer.Length && countByte + 3 + i < input.Length; i++)
					{
						buffer[address + i] = input[countByte + 3 + i];
					}
					if (address + count >= end)
					{
						break;
					}
				}
				attempts++;
				if (attempts > 1000)
				{
					break;
				}
				readResult = PIEdevices[DevId].BlockingReadData(ref input, 100);
			}
		}

		/// <summary>
		/// The size of one PI3 key map: the layer 2 offset when layer 2 lies past the highest scan code, else the scan codes 16-byte aligned.
		/// </summary>
		internal static int PI3KeyMapSize(int layer2offset, int maxScan)
		{
			return layer2offset > maxScan ? layer2offset : (maxScan + 1 + 15) & ~15;
		}

		/// <summary>
		/// Writes the hardware macros of a PI3 device: as WriteDeviceBuffer_mw2 packs them, one key map a layer and
		/// state with one byte a scan code (macro address / 16): the press maps of layer 1 (at keymapstart) and layer 2
		/// (at keymapstart + layer2offset), then the release maps, a map size apart; then the macros, 16-byte
		/// aligned, each a length byte and the macro bytes; 188 writes 4 bytes a report.
		/// </summary>
		public static void WriteDeviceBuffer_pi3(XKDevice xkdev)
		{
			if (xkdev == null)
			{
				return;
			}
			GetDeviceDescriptor(xkdev, "UnitID");
			int mapStart = 256 * xkdev.KeyMapStartMSB + xkdev.KeyMapStart;
			int layer2 = xkdev.Layer2Offset;
			int size = xkdev.MaxAddressToRead + 1;
			byte[] image = new byte[size];
			int maxScan = 0;
			foreach (XKButton button in xkdev.XKControl.XKbutton)
			{
				if (button.HWModeProgrammable && button.ScanCode > maxScan)
				{
					maxScan = button.ScanCode;
				}
			}
			int layers = layer2 > maxScan ? 2 : 1;
			int mapSize = PI3KeyMapSize(layer2, maxScan);
			int address = (mapStart + (2 * layers - 1) * mapSize + maxScan + 1 + 15) & ~15;
			bool full = false;
			foreach (XKButton button in xkdev.XKControl.XKbutton)
			{
				if (full || !button.HWModeProgrammable || button.MacroHW_scr == null)
				{
					continue;
				}
				for (int map = 0; map < 2 * layers; map++)
				{
					List<byte> macroBytes = new List<byte>();
					foreach (Macro macro in button.MacroHW_scr)
					{
						bool isLayer1 = macro.Layer == null || macro.Layer.DisplayName == "Layer_1";
						if (isLayer1 == (map % layers == 0) && (macro.MacroState == MacroState.Released) == (map >= layers) && !string.IsNullOrEmpty(macro.Hex))
						{
							foreach (string hex in macro.Hex.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
							{
								macroBytes.Add(Util.HexToBin(hex));
							}
						}
					}
					if (macroBytes.Count == 0)
					{
						continue;
					}
					if (macroBytes.Count > 255 || address + 1 + macroBytes.Count > size || (address >> 4) > 255)
					{
						full = true;
						break;
					}
					image[mapStart + map * mapSize + button.ScanCode] = (byte)(address >> 4);
					image[address] = (byte)macroBytes.Count;
					macroBytes.CopyTo(image, address + 1);
					address = (address + 1 + macroBytes.Count + 15) & ~15;
				}
			}
			for (int a = mapStart; a < address && a < size; a += 4)
			{
				List<byte> data = new List<byte>() { 188, (byte)(a & 0xFF), (byte)((a >> 8) & 0xFF) };
				for (int i = 0; i < 4; i++)
				{
					data.Add(a + i < size ? image[a + i] : (byte)0);
				}
				WriteDeviceData(xkdev, data);
			}
		}

		#endregion
	}
}
