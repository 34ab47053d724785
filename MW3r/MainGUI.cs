/*
 * Shows one connected device at a time in the editor window and turns its script and its device
 * memory into per-key macros, layers, applications, pictures and a macro list. FormMain passes the
 * device list to UpdateDevList, which keeps the previous choice where it can. SelectDevice then
 * loads the device: LoadLayersAndApps rebuilds the layer and application lists, the two macro
 * loaders parse the script into them, and ReadDevice reads the macros stored in the device for
 * hardware-capable units. The static xd holds the device being edited and is shared by every
 * member. The layers and apps lists are also shared: the lookups add any name they don't find to
 * the lists LoadLayersAndApps has just rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using ControlLib.ProgramInterfaces;
using MWLib;
using PIEHid32Net;
using Button = System.Windows.Forms.Button;

namespace MW3r
{
	public partial class MainGUI : Form
	{
		/// <summary>
		/// Win32 call that returns a message number for a string, unique in the session; the same
		/// string gives the same number in every process.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int RegisterWindowMessage(string lpString);

		/// <summary>
		/// Device currently shown in the editor, or null when none; static so the static members
		/// (UpdateDevList, UpdateSelectedDevice) can reach it.
		/// </summary>
		public static XKDevice xd = null;
		/// <summary>
		/// Set together with xd in SelectDevice, including to null.
		/// </summary>
		XKDevice lastSelectedDevice = null;
		/// <summary>
		/// Cleared by TerminateApp together with FormMain.IsProgramming.
		/// </summary>
		static bool programming = false;
		static Point MacroWindLastLoc = new Point(0, 0);
		static Size MacroWindLastSize = new Size(0, 0);
		static DataGridViewCell macroListCell = null;
		/// <summary>
		/// Row of the macro list to select again after a refill; -1 for none, and a value beyond
		/// the current row count is ignored by HandleButtonsForListView.
		/// </summary>
		static int macroListRow = -1;
		static bool openedFromMacroList = false;
		/// <summary>
		/// True only while UpdateUnitData sets the two backlight checkboxes from the device.
		/// </summary>
		bool updatingUnitData = false;
		/// <summary>
		/// Disposed and set back to null by TerminateApp, which also clears deviceBlinking.
		/// </summary>
		static System.Threading.Timer FlashLedTimer = null;
		private Control c;
		public bool TooLong = false;
		bool passwordmacro = false;
		internal int keynum = 0;
		internal List<string> keynames = new List<string>();
		internal List<string> keywidths = new List<string>();
		internal List<string> keyheights = new List<string>();
		internal string lastkeyname = "";
		internal int cidforlegend = -1;
		internal bool truelargekey = false;
		bool lprogramming = false;
		/// <summary>
		/// Legend data per panel; index 0 is read for the keys of the current device, with arrays
		/// indexed by key position in XKbutton.
		/// </summary>
		internal PANEL_LABELS[] panellabels;
		internal PANEL_LABELS[] currentpanellabel;
		PANEL_LAYOUTS[] printpanellayouts;
		int printthiskey = 0;
		int precutsheets = 0;
		List<int> tootall = new List<int>();
		bool tootallflag = false;
		bool nofillprintpanel = false;
		internal Color lastselectedbackground = Color.Transparent;
		internal Color lastselectedborder = Color.Black;
		internal Color lastselectedfontcolor = Color.Black;
		internal int lastselectedpenwidth = 0;
		internal Font lastselectedfont = new Font("Arial", 8);
		int savergbRed = -1, savergbGreen = -1, savergbBlue = -1;
		/// <summary>
		/// One-shot request: the next ReadDevice writes the macros it read beside the script and
		/// then clears this flag.
		/// </summary>
		bool backuphwmacros = false;
		/// <summary>
		/// ReadDevice sets both of these back to -1 after every successful read.
		/// </summary>
		int blockersremoved = -1;
		int largekeyremoved = -1;
		/// <summary>
		/// Rebuilt by LoadLayersAndApps; LayerByName and AppByProcessName append any name they do
		/// not find, so the lists grow while the script and device are read.
		/// </summary>
		List<Layer> layers = new List<Layer>();
		List<App> apps = new List<App>();
		/// <summary>
		/// Emptied whenever a device is selected.
		/// </summary>
		List<bool> lastpressed = new List<bool>();
		/// <summary>
		/// True while HandleButtonsForListView clears and refills the grid.
		/// </summary>
		bool listviewfilling = false;

		// the runtime's device operations
		private static readonly MW3rPipe pipe = new MW3rPipe();

		/// <summary>
		/// Reads FormMain's array on every access, so it always reflects the latest enumeration.
		/// </summary>
		private static PIEDevice[] PIdevices
		{
			get { return FormMain.PIEdevices; }
		}

		/// <summary>
		/// Tab index taken as a TabView; SelectedIndex is -1 when no tab is selected, and Math.Max
		/// turns that into the first view.
		/// </summary>
		private TabView ActiveView
		{
			get { return (TabView)Math.Max(0, tabControlDevice.SelectedIndex); }
		}

		public MainGUI()
		{
			// fm is set before anything else so that UpdateDevList, which is static, can reach
			// this form as soon as it exists.
			fm = this;
			InitializeComponent();
			LegendMaker._lm = new LegendMaker();
			// bound empty, so that no device is selected before MainGUI_Load reads FormMain.selecteDevice
			DevList.Clear();
			comboBoxDevice.DataSource = DevList;
		}

		/// <summary>
		/// New list of connected devices from FormMain (after an enumeration).
		/// </summary>
		public static void UpdateDevList(List<DevItem> items)
		{
			// Called from other threads after an enumeration: the call is re-run on the form's
			// thread through Invoke. Until the handle exists, it runs on the caller's thread.
			if (fm != null && fm.IsHandleCreated && fm.InvokeRequired)
			{
				fm.Invoke(new Action<List<DevItem>>(UpdateDevList), items);
				return;
			}
			// The current device is captured before the list is cleared so the same unit can be
			// found again in the new list.
			XKDevice sel = xd;
			DevList.Clear();
			foreach (DevItem di in items)
			{
				DevList.Add(di);
			}
			if (fm == null || fm.IsDisposed)
				return;
			int index = -1;
			if (sel != null)
			{
				// A device is recognised by PID plus Unit ID. For example, if B was selected in
				// [A, B] and the new list is [B], index becomes 0.
				for (int i = 0; i < DevList.Count; i++)
				{
					if (DevList[i].Pid == sel.PID && DevList[i].UnitID == sel.UID)
					{
						index = i;
						break;
					}
				}
			}
			// Falls back to the first device; stays -1 only for an empty list.
			if (index == -1 && DevList.Count > 0)
				index = 0;
			// When the index is already equal, assigning it changes nothing, so with no devices at
			// all the editor is cleared directly by SelectDevice(null).
			if (fm.comboBoxDevice.SelectedIndex != index)
				fm.comboBoxDevice.SelectedIndex = index;
			else if (index == -1)
				fm.SelectDevice(null);
		}

		private void SetMouseCursor(Control c, Cursor cur)
		{
			// Cursor changes from another thread go through the SetCursorCallback delegate and the
			// form's Invoke.
			if (c.InvokeRequired)
			{
				SetCursorCallback d = SetMouseCursor;
				Invoke(d, new object[] { c, cur });
			}
			else
			{
				c.Cursor = cur;
			}
		}

		internal void ImageMapsRefresh()
		{
			// IM is the zoomed picture and IMFull the picture at its own size; both repaint from
			// the current key state.
			IM.PaintUpdate();
			IMFull.PaintUpdate();
		}

		private int WriteDeviceDatas(XKDevice xkd, List<byte> data)
		{
			return pipe.WriteDeviceDatas(xkd, data);
		}

		/// <summary>
		/// Hands the edited device back to the runtime: recompiles and saves the script when it changed, and rereads the key flags from the script.
		/// </summary>
		private static void UpdateSelectedDevice(XKButton xkb, bool scriptUpdated)
		{
			// Does nothing when no device is selected.
			if (xd != null)
				pipe.UpdateSelectedDevice(xd, scriptUpdated);
		}

		/// <summary>
		/// The editor ends (its window closes); the runtime goes on.
		/// </summary>
		private void TerminateApp()
		{
			// Order of shutdown: the program interface closes its form first, then the programming
			// and focus flags are cleared here and in FormMain, the blink timer stops, and the
			// device is marked as no longer shown.
			iProgram pinterface = GetCurrProgInterface();
			if (pinterface != null)
				pinterface.FormClose();
			programming = false;
			FormMain.IsProgramming = false;
			GUIFocused = false;
			FormMain.IsGUIFocused = false;
			if (FlashLedTimer != null)
			{
				deviceBlinking = false;
				FlashLedTimer.Dispose();
				FlashLedTimer = null;
			}
			if (FormMain.selecteDevice != null)
				FormMain.selecteDevice.GUIOpen = false;
		}

		private int Delete4thPID(int pid, int fversion)
		{
			// Returns the PID of the fourth mode for a device of PID P1, P2 or P3 with firmware
			// below 37 and more than three modes, otherwise -1. For example, P2 with firmware 36
			// and four modes gives xd.Modes[3].PID. It reads xd, not a device passed in.
			if ((pid == (int)DevPID.P1 || pid == (int)DevPID.P2 || pid == (int)DevPID.P3) && fversion < 37 && xd.Modes.Count > 3)
				return xd.Modes[3].PID;
			return -1;
		}

		#region Script information

		private void UpdateScriptInfo()
		{
			// Every label is first set back to its bare caption, so a missing tag or a null device
			// leaves only the caption.
			labelScrName.Text = "Script Name:";
			labelstartdate.Text = "Start Date:";
			labellastupdated.Text = "Last Update:";
			labelScrDesc.Text = "Script Description:";
			if (xd == null) return;
			labelScrName.Text = "Script Name: " + Path.GetFileName(xd.ScriptPath);
			// A tagged line gives the text in front of the tag, trimmed of spaces and apostrophes
			// (the script's comment mark). The label then shows that text alone, without its
			// caption. A line counts for the first tag it contains, and when a tag appears on
			// several lines the last one wins.
			foreach (string line in Util.SplitScrLines(xd.ScriptSource))
			{
				if (line.Contains(MW.MWTAG20))
					labelstartdate.Text = line.Substring(0, line.IndexOf(MW.MWTAG20)).Trim(new char[] { ' ', '\'' });
				else if (line.Contains(MW.MWTAG21))
					labellastupdated.Text = line.Substring(0, line.IndexOf(MW.MWTAG21)).Trim(new char[] { ' ', '\'' });
				else if (line.Contains(MW.MWTAG19))
					labelScrDesc.Text = line.Substring(0, line.IndexOf(MW.MWTAG19)).Trim(new char[] { ' ', '\'' });
			}
			toolStripStatusLabelMode.Text = GetScriptMode(xd);
			toolStripStatusLabel1.Text = xd.ScriptPath;
			// The grid is rebuilt only when the macro list tab is the one showing.
			if (ActiveView == TabView.macrolist)
				HandleButtonsForListView();
		}

		private void UpdateUnitData()
		{
			// With no device, the labels show bare captions; the endpoint and backlight controls
			// are left as they are.
			if (xd == null)
			{
				labelName.Text = "Name:";
				labelPID.Text = "PID:";
				labelUID.Text = "Unit ID:";
				labelFirmware.Text = "Firmware:";
				labelSiliconID.Text = "Silicon ID:";
				return;
			}
			labelName.Text = "Name: " + xd.DeviceName;
			labelPID.Text = "PID: " + xd.PID.ToString() + " (0x" + xd.PID.ToString("X4") + ")";
			labelUID.Text = "Unit ID: " + xd.UID.ToString();
			labelFirmware.Text = "Firmware: " + xd.FVersion.ToString();
			// Silicon ID is asked of the device only while it is connected (DevID >= 0); a
			// negative answer shows "-".
			int siliconid = xd.DevID >= 0 ? FormMain.GetDeviceDescriptor(xd, "SiliconID") : -1;
			labelSiliconID.Text = "Silicon ID: " + (siliconid >= 0 ? siliconid.ToString() : "-");

			Label[] eplabels = new Label[] { labelEndpoint1, labelEndpoint2, labelEndpoint3, labelEndpoint4, labelEndpoint5, labelEndpoint6 };
			int n = 0;
			// Endpoints come from the first mode whose PID equals the device's PID; at most six
			// fit, and the labels left over are blanked by the loop below.
			foreach (Mode m in xd.Modes)
			{
				if (m.PID != xd.PID) continue;
				foreach (Endpoint ep in m.Endpoints)
				{
					if (n < eplabels.Length)
						eplabels[n++].Text = ep.ID + ": " + ep.Name;
				}
				break;
			}
			for (; n < eplabels.Length; n++)
				eplabels[n].Text = "";
			labelEndPointDesc.Text = "Endpoints of PID " + xd.PID.ToString() + ":";

			// The backlight box is usable only when the device reports backlights; CID 10000
			// drives bank 1 and CID 10001 bank 2.
			groupBoxBacklight.Enabled = xd.XKControl.XKbacklight.Count > 0;
			updatingUnitData = true;
			foreach (XKBacklight bl in xd.XKControl.XKbacklight)
			{
				if (bl.CID == 10000) checkBoxBank1.Checked = bl.LS == LedState.On;
				if (bl.CID == 10001) checkBoxBank2.Checked = bl.LS == LedState.On;
			}
			updatingUnitData = false;
		}

		#endregion

		#region Device selection

		/// <summary>
		/// Shows the device in the editor: legends, macros from its script, layers, applications, mode, picture.
		/// </summary>
		private void SelectDevice(XKDevice xkd)
		{
			// The previous device is marked closed only when a different one is chosen, so
			// reselecting the same device keeps GUIOpen true.
			if (xd != null && xd != xkd)
				xd.GUIOpen = false;
			xd = xkd;
			lastSelectedDevice = xkd;
			FormMain.selecteDevice = xkd;
			// Null selection: pictures, list, labels and title are cleared, and nothing more is
			// loaded.
			if (xd == null)
			{
				IM.ClearGraphics();
				IMFull.ClearGraphics();
				IM.Image = null;
				IMFull.Image = null;
				dgwList.Rows.Clear();
				UpdateUnitData();
				UpdateScriptInfo();
				this.Text = MW.APPNAME;
				return;
			}
			xd.GUIOpen = true;
			this.Text = MW.APPNAME + " - " + xd.DeviceName + " | ID: " + xd.UID.ToString();

			// Legends are reset and read again before the device's multi keys, restricted keys and
			// blockers are initialised by FormMain, which may replace xd through ref.
			InitKeySizes();
			ClearOutLegends(-1);
			ReadLegendFile("");

			FormMain.InitializeMultiKeys(ref xd);
			FormMain.InitializeRestrictedKeys(ref xd);
			FormMain.InitializeKeyBlockers(ref xd);
			// Layers and applications must be rebuilt before the macro loaders, because those look
			// up and add layers and apps in these lists; running them earlier would lose what they
			// added.
			LoadLayersAndApps();
			LoadMacros_SW();
			LoadMacros_HW_Script();

			string mode = GetScriptMode(xd);
			swModeToolStripMenuItem.Checked = mode != "Hardware";
			hwResidentModeToolStripMenuItem.Checked = mode == "Hardware";
			hwResidentModeToolStripMenuItem.Enabled = HWModeEnabled && xd.Type != (byte)HardwareType.Keypad;
			SetGUIMode();
			bool showselect = GetShowSelectMode(xd);
			toolStripMenuItem2.Checked = showselect;
			toolStripMenuItem3.Checked = !showselect;
			RotatetoolStripMenuItem.Enabled = xd.Rotatable;

			// Picture paths under the application's own Images folder are removed before
			// LoadDeviceGUI(xd, true) loads the device picture again.
			xd.Images.RemoveAll(p => p.StartsWith(AppDomain.CurrentDomain.BaseDirectory + "Images"));
			LoadDeviceGUI(xd, true);
			// Relies on LoadDeviceGUI leaving an image in IMFull; the scroll area is sized to it.
			panelLabelView.AutoScrollMinSize = IMFull.Image.Size;
			lastpressed.Clear();
			UpdateUnitData();
			UpdateScriptInfo();
			HandleButtonsForListView();
			ImageMapsRefresh();

			// Keypads, and all devices while hardware mode is off, are not read; otherwise the
			// device memory is read without writing the script, and the result is compared with
			// the script's hardware macros.
			if (xd.Type != (byte)HardwareType.Keypad && HWModeEnabled)
			{
				ReadDevice(false, false, false, false);
				CompareHWMacrosForDifferences(true);
			}
		}

		/// <summary>
		/// guimode from the Mode menu and the selected layer.
		/// </summary>
		private void SetGUIMode()
		{
			// The default layer is either no layer or one whose display name equals the default
			// software layer's.
			bool deflayer = scope_active.layer == null || scope_active.layer.DisplayName == Scope.LayerDefault_SW.DisplayName;
			if (hwResidentModeToolStripMenuItem.Checked)
				guimode = deflayer ? GUIMode.hard_std : GUIMode.hard_layering;
			else
				guimode = deflayer ? GUIMode.soft_std : GUIMode.soft_layering;
			toolStripStatusLabelMode.Text = hwResidentModeToolStripMenuItem.Checked ? "Hardware" : "Software";
		}

		private void LoadLayersAndApps()
		{
			// Always starts with the default layer and Layer_2, and the default application; the
			// script adds the rest.
			layers = new List<Layer>();
			layers.Add(Scope.LayerDefault_SW);
			Layer layer2 = new Layer();
			layer2.DisplayName = "Layer_2";
			layer2.VarName = "Layer_2";
			layers.Add(layer2);

			apps = new List<App>();
			apps.Add(Scope.AppDefault_SW);

			// Each Layer Check or App Check line registers its layer or application through the
			// lookups, which add unknown names to these lists.
			foreach (string line in Util.SplitScrLines(xd.ScriptSource))
			{
				if (line.Contains(MW.MWTAG16))
					LayerOfCheckLine(line);
				if (line.Contains(MW.MWTAG15))
					AppOfCheckLine(line);
			}

			// DataSource is set to null first so the combo boxes bind to the new list objects,
			// then both start on their default entry, matching scope_active.
			comboBoxLayer.DataSource = null;
			comboBoxLayer.DataSource = layers;
			comboBoxLayer.SelectedIndex = 0;
			comboBoxApp.DataSource = null;
			comboBoxApp.DataSource = apps;
			comboBoxApp.SelectedIndex = 0;
			scope_active = new Scope(layers[0], apps[0]);
		}

		/// <summary>
		/// The layer whose VarName (byVarName) or DisplayName is name; a new layer with both names when there is none.
		/// </summary>
		private Layer LayerByName(string name, bool byVarName)
		{
			foreach (Layer l in layers)
			{
				// The first match wins when names repeat. A miss is not an error: the name is
				// added to layers as both display and variable name, so the call always returns a
				// layer.
				if ((byVarName ? l.VarName : l.DisplayName) == name)
					return l;
			}
			Layer layer = new Layer();
			layer.DisplayName = name;
			layer.VarName = name;
			layers.Add(layer);
			return layer;
		}

		/// <summary>
		/// The layer of a Layer Check line: "If|Else If &lt;VarName&gt; = 1 'Layer Check [MWTAG16]" gives that layer, "Else" the default one.
		/// </summary>
		private Layer LayerOfCheckLine(string line)
		{
			// A line without " = 1 " (the Else branch) belongs to the default layer.
			if (!line.Contains(" = 1 "))
				return Scope.LayerDefault_SW;
			// Takes the text after the first "If ", which also works for "Else If". For example,
			// "Else If Layer_3 = 1 'Layer Check" gives "Layer_3 = 1 'Layer Check", cut at " = 1"
			// to "Layer_3".
			string var = line.Substring(line.IndexOf("If ") + 3);
			return LayerByName(var.Substring(0, var.IndexOf(" = 1")).Trim(), true);
		}

		/// <summary>
		/// The application of an App Check line: "If|Else If AppName = \"&lt;process&gt;\" 'App Check [MWTAG15]" gives that application, "Else" the default one.
		/// </summary>
		private App AppOfCheckLine(string line)
		{
			if (!line.Contains("AppName = \""))
				return Scope.AppDefault_SW;
			// The first quoted string is the process name. For example, 'Else If AppName =
			// "notepad" …' gives notepad.
			return AppByProcessName(Regex.Match(line, "\"(?<InQuote>[^\"]*)\"").Groups[1].Value);
		}

		private App AppByProcessName(string processname)
		{
			foreach (App a in apps)
			{
				// The match is exact and case-sensitive. An unknown process is added with its
				// process name as display name.
				if (a.ProcessName == processname)
					return a;
			}
			App app = new App();
			app.ProcessName = processname;
			app.DisplayName = processname;
			apps.Add(app);
			return app;
		}

		#endregion

		#region Macros from the script

		/// <summary>
		/// Reads the software macros of every key from the script (Layer/App/State blocks with '&lt;desc&gt; ... '&lt;/desc&gt; elements).
		/// </summary>
		private void LoadMacros_SW()
		{
			if (xd == null) return;
			List<string> lines = Util.SplitScrLines(xd.ScriptSource);
			foreach (XKButton xkb in xd.XKControl.XKbutton)
			{
				// Each key's software macros are rebuilt from scratch; a key without a section in
				// the script keeps an empty list.
				xkb.MacroSW = new List<Macro>();
				int start = -1, end = -1;
				if (!MW.UpdateSectionIndexes(null, xd, lines, xkb.CID, ref start, ref end)) continue;

				// Layer, application and event carry over from line to line inside the key's
				// section, like the nesting of the If blocks in the script.
				Layer layer = Scope.LayerDefault_SW;
				App app = Scope.AppDefault_SW;
				bool instate = false;
				MacroState state = MacroState.Pressed;
				string desc = null;
				List<string> body = null;
				for (int i = start + 1; i <= end && i < lines.Count; i++)
				{
					string s = lines[i].Trim();
					// Lines of the commented hardware block inside the section are skipped.
					if (s.Contains("[HWTAG")) continue;
					// The closing forms (tag names ending in an underscore) are tested before the
					// opening ones, so a line matching both counts as closing and returns to the
					// default layer or application.
					if (s.Contains(MW.MWTAG16_))
					{
						layer = Scope.LayerDefault_SW;
						continue;
					}
					if (s.Contains(MW.MWTAG16))
					{
						layer = LayerOfCheckLine(s);
						continue;
					}
					if (s.Contains(MW.MWTAG15_))
					{
						app = Scope.AppDefault_SW;
						continue;
					}
					if (s.Contains(MW.MWTAG15))
					{
						app = AppOfCheckLine(s);
						continue;
					}
					if (s.Contains(MW.MWTAG10_11_))
					{
						instate = false;
						continue;
					}
					if (s.Contains(MW.MWTAG10))
					{
						instate = true;
						state = MacroState.Pressed;
						continue;
					}
					if (s.Contains(MW.MWTAG11))
					{
						instate = true;
						state = MacroState.Released;
						continue;
					}
					// Only lines inside a Pressed or Released block can belong to a macro element;
					// desc and body carry an element across several lines.
					if (instate)
						ElementFromScriptLine(s, xkb, GUIMode.Software, layer, app, state, ref desc, ref body);
				}
			}
		}

		/// <summary>
		/// Reads the hardware macros of every key from the script (the commented [HWTAGn] block of each key) and their hex.
		/// </summary>
		private void LoadMacros_HW_Script()
		{
			if (xd == null) return;
			List<string> lines = Util.SplitScrLines(xd.ScriptSource);
			foreach (XKButton xkb in xd.XKControl.XKbutton)
			{
				xkb.MacroHW_scr = new List<Macro>();
				int start = -1, end = -1;
				if (!MW.UpdateSectionIndexes(null, xd, lines, xkb.CID, ref start, ref end)) continue;

				Layer layer = null;
				bool instate = false;
				MacroState state = MacroState.Pressed;
				string desc = null;
				List<string> body = null;
				// The hardware block comes before the software blocks: parsing stops at the first
				// event, App Check or Layer Check tag.
				for (int i = start + 1; i <= end && i < lines.Count; i++)
				{
					string s = lines[i].Trim();
					if (s.Contains(MW.MWTAG10) || s.Contains(MW.MWTAG15) || s.Contains(MW.MWTAG16))
						break;
					if (s.Contains(MW.HWTAG1))
					{
						// A layer line names the layer by display name, taken from the text before
						// the tag with spaces, tabs and apostrophes trimmed.
						layer = LayerByName(s.Substring(0, s.IndexOf(MW.HWTAG1)).Trim(new char[] { ' ', '\t', '\'' }), false);
						instate = false;
						continue;
					}
					if (s.Contains(MW.HWTAG2) || s.Contains(MW.HWTAG3))
					{
						// Event lines start collecting only after a layer line has been seen;
						// before that they are ignored.
						instate = layer != null;
						state = s.Contains(MW.HWTAG2) ? MacroState.Pressed : MacroState.Released;
						continue;
					}
					if (instate)
						ElementFromScriptLine(s, xkb, GUIMode.Hardware, layer, Scope.AppDefault_SW, state, ref desc, ref body);
				}

				// Hex is rebuilt per macro. FormCoreMacro appends each element's core lines, and
				// BuildMacroHex converts only the lines from hexwrloc to the end. For example, a
				// first element adding 3 lines is read from 0 to 3, and a second adding 2 lines
				// from 3 to 5.
				foreach (Macro m in xkb.MacroHW_scr)
				{
					string hex = "";
					List<string> core = new List<string>();
					int hexwrloc = 0;
					foreach (MacroElement me in m.MacroElements)
					{
						FormCoreMacro(me, m.MacroState, ref core, false);
						BuildMacroHex(me, core, ref hex, hexwrloc, core.Count());
						hexwrloc = core.Count();
					}
					m.Hex = hex.Trim();
				}
			}
		}

		// one line of a macro block: '<desc> starts an element, its code lines follow, '</desc> adds it to the key's macro of that scope
		private void ElementFromScriptLine(string s, XKButton xkb, GUIMode gm, Layer layer, App app, MacroState state, ref string desc, ref List<string> body)
		{
			// The closing tag is tested first because "'</" also starts with "'<". A closing line
			// with no element open is ignored.
			if (s.StartsWith("'</") && body != null)
			{
				AddElementToScope(xkb, gm, layer, app, state, MacroElementFromScript(desc, body, gm == GUIMode.Hardware));
				body = null;
			}
			else if (s.StartsWith("'<") && s.EndsWith(">"))
			{
				// Strips the apostrophe, '<' and '>': "'<Keys[A]>" gives "Keys[A]".
				desc = s.Substring(2, s.Length - 3);
				body = new List<string>();
			}
			else if (body != null)
			{
				body.Add(s);
			}
		}

		// the element goes to the key's macro of that scope (gm: Software = MacroSW, Hardware = MacroHW_scr), a new one when missing
		private void AddElementToScope(XKButton xkb, GUIMode gm, Layer layer, App app, MacroState state, MacroElement me)
		{
			// Looks for the key's macro with exactly this application, layer and event. When there
			// is none, a new empty macro is added to the key's list for this mode, and elements
			// then keep the order of the script.
			Macro target = MW.GetMacroForScope(xkb, gm, app, layer, state);
			if (target == null)
			{
				target = new Macro();
				target.Layer = layer;
				target.App = app;
				target.MacroState = state;
				target.Hex = "";
				MW.GetMacroForScope(xkb, gm).Add(target);
			}
			target.MacroElements.Add(me);
		}

		/// <summary>
		/// One macro element from its script tag and code lines (as FormCoreMacro writes them).
		/// </summary>
		private MacroElement MacroElementFromScript(string desc, List<string> body, bool hw)
		{
			MacroElement me = new MacroElement();
			me.Description = desc;
			me.Text = desc;
			me.CustomMacro = new List<string>();
			// Only a one-line body is tested against the known forms; its leading apostrophes
			// (hardware lines are commented) are removed first.
			string code = body.Count == 1 ? body[0].TrimStart('\'') : "";
			// Text between the first '[' and a final ']': "Keys[Ctrl+C]" gives "Ctrl+C". Without
			// brackets, the whole description is used.
			string inner = (desc.IndexOf('[') > -1 && desc.EndsWith("]")) ? desc.Substring(desc.IndexOf('[') + 1, desc.Length - desc.IndexOf('[') - 2) : desc;

			if (desc.StartsWith("Keys[") && (code.StartsWith("MW3.sendScanCode(\"") || code.StartsWith("HW.sendScanCode(\"")))
			{
				me.isKeycaptureMacro = true;
				me.Text = inner;
				me.ScanCodes = new List<int[]>();
				// The quoted argument is a comma list of number:number pairs, each stored as a
				// two-int array; a pair without a colon, or with a non-number in it, makes the
				// index or Convert throw.
				string codes = code.Substring(code.IndexOf('"') + 1);
				codes = codes.Substring(0, codes.LastIndexOf('"'));
				foreach (string kp in codes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = kp.Split(':');
					me.ScanCodes.Add(new int[] { Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]) });
				}
				return me;
			}
			// Text and Shortcut forms are recognised only in software macros; in hardware they
			// stay function macros.
			if (!hw && desc.StartsWith("Text[") && code.StartsWith("MW3.sendUnicodeString(\"") && code.EndsWith("\")"))
			{
				me.isTextMacro = true;
				// 23 is the length of the call's opening, up to and including its quote, and 25
				// adds the closing quote and parenthesis. For example, MW3.sendUnicodeString("hi")
				// gives "hi".
				me.Text = code.Substring(23, code.Length - 25);
				return me;
			}
			if (!hw && desc.StartsWith("Shortcut[") && code.StartsWith("MW3.RunApp(") && code.EndsWith(")"))
			{
				me.isShortcutMacro = true;
				// The first argument is either a quoted string or text up to the comma; the second
				// is quoted. An empty second argument means a file shortcut, whose path loses its
				// quotes.
				Match m = Regex.Match(code, "^MW3\\.RunApp\\((?<first>\"[^\"]*\"|[^,]*),\"(?<second>[^\"]*)\"\\)$");
				if (m.Success && m.Groups["second"].Value == "")
				{
					me.ShortcutPath = m.Groups["first"].Value.Trim('"');
					me.Text = me.ShortcutPath;
					return me;
				}
				if (m.Success)
				{
					me.WebBrowser = m.Groups["first"].Value;
					me.URL = m.Groups["second"].Value;
					me.ShortcutPath = me.URL;
					me.Text = inner;
					return me;
				}
				// A RunApp call that the pattern does not match falls through and is kept as a
				// function macro.
				me.isShortcutMacro = false;
			}
			me.isFunctionMacro = true;
			foreach (string line in body)
			{
				// In hardware macros, every line not already commented gets a leading apostrophe,
				// so the code stays a comment in the script.
				me.CustomMacro.Add(hw && !line.StartsWith("'") ? "'" + line : line);
			}
			return me;
		}

		#endregion

		#region Hardware macros in the device

		/// <summary>
		/// Reads the hardware macros from the device memory into XKButton.MacroHW_dev.
		/// toScript: also writes them into the script as the keys' hardware macros; confirm: tells the user when done;
		/// blockers / largekeys: also take the device's key blockers / large keys into the script.
		/// When backuphwmacros is set, the macros read are first saved as text beside the script (ScriptPath + "bk").
		/// </summary>
		private void ReadDevice(bool toScript, bool confirm, bool blockers, bool largekeys)
		{
			// Nothing happens without a connected device or when the read fails. An empty result
			// still goes on and clears every key's device macros.
			if (xd == null || xd.DevID < 0) return;
			SortedList<int, List<string[]>> devmacros = ReadDeviceMacros();
			if (devmacros == null) return;

			StringBuilder backup = new StringBuilder();
			int group = 0;
			for (int k = 0; k < xd.XKControl.XKbutton.Count; k++)
			{
				XKButton xkb = xd.XKControl.XKbutton[k];
				xkb.MacroHW_dev = new List<Macro>();
				xkb.BlockedHW = false;
				// a key without macros in the device has its hardware macros in the script rebuilt empty
				if (!devmacros.ContainsKey(k)) devmacros.Add(k, new List<string[]>());
				// Collects the macros for the script only when toScript is set; they replace the
				// key's script macros after the loop.
				List<Macro> scrmacros = new List<Macro>();
				foreach (string[] entry in devmacros[k])
				{
					// Device layer names are matched by display name, and names not in the list
					// are added.
					Layer layer = LayerByName(entry[0], false);
					MacroState state = entry[1] == "1" ? MacroState.Released : MacroState.Pressed;
					bool blocker = false;
					List<byte> largekey = new List<byte>();
					// First decoding: display lines only, which also report whether the macro
					// blocks the key and which keys form a large key with it.
					List<string> lines = AddHWMacro_Pi3(entry[2], KeyState.None, false, ref blocker, ref largekey);
					Macro m = new Macro();
					m.Layer = layer;
					m.App = Scope.AppDefault_SW;
					m.MacroState = state;
					m.Hex = entry[2];
					foreach (string line in lines)
					{
						MacroElement me = new MacroElement();
						me.Description = line;
						me.Text = line;
						m.MacroElements.Add(me);
						backup.AppendLine(xkb.Name + "\t" + layer.DisplayName + "\t" + state.ToString() + "\t" + line);
					}
					xkb.MacroHW_dev.Add(m);
					if (blocker) xkb.BlockedHW = true;
					// Only the first large-key record of a key defines its group. The key gets
					// "-mNm-" and each mate "-mN-", numbered from 1 in the order met. Mates that
					// are out of range, or the key itself, are skipped. FillMultiKeys reads these
					// markers.
					if (largekey.Count > 0 && string.IsNullOrEmpty(xkb.MultiKeyHW))
					{
						group++;
						xkb.MultiKeyHW = "-m" + group.ToString() + "m-";
						foreach (byte mate in largekey)
						{
							if (mate < xd.XKControl.XKbutton.Count && mate != k)
								xd.XKControl.XKbutton[mate].MultiKeyHW = "-m" + group.ToString() + "-";
						}
					}

					if (toScript)
					{
						bool blocker2 = false;
						List<byte> largekey2 = new List<byte>();
						// Second decoding for the script: lines come in triples '<desc>', code,
						// '</desc>' (see AddtoMacros), and desc loses its first and last
						// character, the angle brackets.
						List<string> scrlines = AddHWMacro_Pi3(entry[2], KeyState.None, true, ref blocker2, ref largekey2);
						Macro ms = new Macro();
						ms.Layer = layer;
						ms.App = Scope.AppDefault_SW;
						ms.MacroState = state;
						ms.Hex = entry[2];
						for (int i = 0; i + 2 < scrlines.Count; i += 3)
						{
							string desc = scrlines[i].Substring(1, scrlines[i].Length - 2);
							ms.MacroElements.Add(MacroElementFromScript(desc, new List<string>() { scrlines[i + 1] }, true));
						}
						scrmacros.Add(ms);
					}
				}
				if (toScript)
				{
					xkb.MacroHW_scr = scrmacros;
					if (blockers) xkb.Blocked = xkb.BlockedHW;
					ConstructScript(ref xkb);
				}
			}

			if (toScript)
			{
				List<string> lines = Util.SplitScrLines(xd.ScriptSource);
				foreach (XKButton xkb in xd.XKControl.XKbutton)
				{
					// Each key's Case line carries its markers. Removes "-blocked-" when blockers
					// were taken from the device and the key is not blocked; replaces any " -mN-"
					// or " -mNm-" with the device's large-key marker.
					int index = lines.FindIndex(0, new stringMatcher("Case " + xkb.CID.ToString()).Match);
					if (index < 0) continue;
					if (blockers && !xkb.Blocked)
						lines[index] = lines[index].Replace(" -blocked-", "").Replace("-blocked-", "");
					if (largekeys)
					{
						lines[index] = Regex.Replace(lines[index], " ?-m[0-9]+m?-", "");
						if (!string.IsNullOrEmpty(xkb.MultiKeyHW))
							lines[index] = lines[index].TrimEnd() + " " + xkb.MultiKeyHW;
					}
				}
				xd.ScriptSource = MW.ScriptLinesToString(lines);
				// Hands the changed script back so it is recompiled and saved.
				UpdateSelectedDevice(null, true);
			}

			if (backuphwmacros)
			{
				// Backup lines are tab-separated key, layer, event and macro text, written as
				// UTF-16.
				File.WriteAllText(xd.ScriptPath + "bk", backup.ToString(), Encoding.Unicode);
				backuphwmacros = false;
			}
			blockersremoved = -1;
			largekeyremoved = -1;
			UpdateScriptInfo();
			ImageMapsRefresh();
			if (confirm)
				MyMessageBox.ShowBox("The hardware macros were read from the device.", "Read Device", "", "", "", "&OK");
		}

		/// <summary>
		/// The hardware macros in the device memory, by key index: { layer name, "0" press / "1" release, hex }.
		/// PI3 firmware (Type 2), as FormMain.WriteDeviceBuffer_pi3 writes it: in the key map of each layer and state at scan code
		/// the macro address / 16 (0 = none) of a record [length][bytes]. MW II firmware (Type 1): FormMain.WriteDeviceBuffer_mw2's packing.
		/// </summary>
		private SortedList<int, List<string[]>> ReadDeviceMacros()
		{
			// Returns null only when reading the device buffer fails; with no
			// hardware-programmable keys, an empty list is returned without reading.
			SortedList<int, List<string[]>> result = new SortedList<int, List<string[]>>();
			List<int> programmable = new List<int>();
			for (int k = 0; k < xd.XKControl.XKbutton.Count; k++)
			{
				if (xd.XKControl.XKbutton[k].HWModeProgrammable)
					programmable.Add(k);
			}
			if (programmable.Count == 0) return result;

			// PI3 firmware: a second layer exists only when its offset lies above the highest scan
			// code of the programmable keys.
			if (xd.Type == (byte)HardwareType.Keywall)
			{
				int keymapstart = 0, layer2offset = 0;
				byte[] buffer = FormMain.ReadDeviceBuffer_pi3(xd.DevID, ref keymapstart, ref layer2offset);
				if (buffer == null) return null;
				int maxScan = programmable.Max(k => xd.XKControl.XKbutton[k].ScanCode);
				int layers = layer2offset > maxScan ? 2 : 1;
				int mapSize = FormMain.PI3KeyMapSize(layer2offset, maxScan);
				foreach (int k in programmable)
				{
					for (int map = 0; map < 2 * layers; map++)
					{
						// Maps are taken as layer 1 press, layer 1 release, layer 2 press, layer 2
						// release. In the buffer they lie by event, then layer. For example, with
						// two layers, mapSize 128, keymapstart 0 and scan code 5, a layer 2
						// release reads byte (1*2+1)*128+5 = 389.
						int layer = map / 2, state = map % 2;	// in the order of the script: layer 1 press, release, layer 2 ...
						int pointer = keymapstart + (state * layers + layer) * mapSize + xd.XKControl.XKbutton[k].ScanCode;
						if (pointer >= buffer.Length || buffer[pointer] == 0) continue;
						// A map byte is the record address divided by 16: 0x12 points to 288. The
						// record starts with its length, and its bytes follow.
						int address = buffer[pointer] << 4;
						if (address >= buffer.Length) continue;
						int length = buffer[address];
						// A zero length or a record running past the end of the buffer is skipped.
						if (length == 0 || address + length >= buffer.Length) continue;
						AddDeviceMacro(result, k, layer, state, buffer, address + 1, length);
					}
				}
			}
			else if (xd.Type == (byte)HardwareType.NeverKeys)
			{
				byte[] buffer = FormMain.ReadDeviceBuffer_mw2(xd.DevID);
				if (buffer == null) return null;
				// MW II layer stride: the scan code of the last programmable key in list order,
				// rounded up to a multiple of 16. It is at least 80, and 96 is raised to 128. For
				// example, 70 gives 85 & 0xFF0 = 80, and 90 gives 96, so 128.
				int layerStride = (xd.XKControl.XKbutton[programmable[programmable.Count - 1]].ScanCode + 15) & 0xFF0;
				if (layerStride < 80) layerStride = 80;
				if (layerStride == 96) layerStride = 128;
				foreach (int k in programmable)
				{
					// Four maps per key: layer 1 press, layer 1 release, layer 2 press, layer 2
					// release, found by mwlayer / 2 and mwlayer % 2.
					for (int mwlayer = 0; mwlayer < 4; mwlayer++)
					{
						int pointer = xd.XKControl.XKbutton[k].ScanCode + mwlayer * layerStride;
						if (pointer >= buffer.Length || buffer[pointer] == 0) continue;
						int address = buffer[pointer] << 4;
						if (address >= buffer.Length) continue;
						int length = 0;
						// A first byte above 239 makes a fixed two-byte record. Otherwise the
						// record runs to a zero byte, and a byte of 236 also takes in the byte
						// after it, so that byte is never tested as the end.
						if (buffer[address] > 239)
						{
							length = 2;
						}
						else
						{
							while (address + length < buffer.Length && buffer[address + length] != 0)
							{
								if (buffer[address + length] == 236) length++;
								length++;
							}
						}
						// MW II records have no length byte, so the hex starts at address. The
						// length is clamped because skipping after 236 can step past the end of
						// the buffer.
						AddDeviceMacro(result, k, mwlayer / 2, mwlayer % 2, buffer, address, Math.Min(length, buffer.Length - address));
					}
				}
			}
			return result;
		}

		private void AddDeviceMacro(SortedList<int, List<string[]>> result, int key, int layer, int state, byte[] buffer, int address, int length)
		{
			// Each byte becomes hex through Util.BinToHex, separated by spaces and trimmed at the
			// end.
			StringBuilder hex = new StringBuilder();
			for (int i = 0; i < length; i++)
			{
				hex.Append(Util.BinToHex(buffer[address + i]));
				hex.Append(' ');
			}
			if (!result.ContainsKey(key))
				result.Add(key, new List<string[]>());
			// Layer 0 is named "Layer_1" and any other "Layer_2"; the event is "0" for press and
			// "1" for release, as ReadDevice reads it.
			result[key].Add(new string[] { layer == 0 ? "Layer_1" : "Layer_2", state.ToString(), hex.ToString().Trim() });
		}

		/// <summary>
		/// Flushes the key codes or function collected by AddHWMacro_Pi3 into its list: the display text, or for the
		/// script the tagged code ('&lt;desc&gt;, HW.xxx(...), '&lt;/desc&gt;), and starts a new item.
		/// </summary>
		private void AddtoMacros(ref StringBuilder text, ref StringBuilder keyCodes, ref string execString, bool forScript, ref List<string> macros)
		{
			// Nothing is added while no text has been collected; the fields are still reset below.
			if (text != null && text.Length > 0)
			{
				string desc = text.ToString();
				string code = execString;
				// Collected key codes turn the item into a Keys element: the trailing comma is
				// dropped and the codes become one HW.sendScanCode call.
				if (keyCodes != null && keyCodes.Length > 0)
				{
					desc = "Keys[" + desc + "]";
					code = "HW.sendScanCode(\"" + keyCodes.ToString().TrimEnd(',') + "\")";
				}
				if (forScript)
				{
					// For the script, an item without code is dropped; for display, only its
					// description is kept.
					if (!string.IsNullOrEmpty(code))
					{
						macros.Add("<" + desc + ">");
						macros.Add(code);
						macros.Add("</" + desc + ">");
					}
				}
				else
				{
					macros.Add(desc);
				}
			}
			// All three accumulators are set to null, so the caller's next item starts empty.
			text = null;
			keyCodes = null;
			execString = null;
		}

		#endregion

		#region Key drawing

		private void InitKeySizes()
		{
			// Three parallel lists, one entry per key size at the same index; widths and heights
			// are kept as text.
			keynames = new List<string>() { "Standard Single", "Standard Wide", "Standard Tall", "Standard Quad", "NevWear Single", "NevWear Wide", "NevWear Tall", "NevWear Quad" };
			keywidths = new List<string>() { "14", "33", "14", "33", "12.7", "31.75", "12.7", "31.75" };
			keyheights = new List<string>() { "13", "13", "32", "32", "12.7", "12.7", "31.75", "31.75" };
			lastkeyname = "";
		}

		/// <summary>
		/// Region of a control on IM (zoomed picture): image coordinates scaled by ratio and moved by the picture's offset.
		/// </summary>
		private void DrawShape(List<ushort> coords, ushort cid, double ratio, double startX, double startY)
		{
			// At least two x, y pairs are needed; anything shorter draws no region.
			if (coords == null || coords.Count < 4) return;
			IM.DeviceLayout.Add(new ButtonLayout() { CID = cid, PathData = ShapePath(coords, ratio, startX, startY) });
		}

		/// <summary>
		/// Region of a control on IMFull (picture at its own size).
		/// </summary>
		private void DrawShape2(List<ushort> coords, ushort cid)
		{
			if (coords == null || coords.Count < 4) return;
			IMFull.DeviceLayout.Add(new ButtonLayout() { CID = cid, PathData = ShapePath(coords, 1, 0, 0) });
		}

		// the image coordinates (x, y pairs) scaled by ratio and moved by startX, startY;
		// two points: left-top and right-bottom of a rectangle; more: a polygon
		private GraphicsPath ShapePath(List<ushort> coords, double ratio, double startX, double startY)
		{
			List<PointF> points = new List<PointF>();
			// Pairs are read as x, y; an odd last value is ignored. For example, [10,20,50,40]
			// with ratio 0.5 and offset (5,5) gives points (10,15) and (30,25).
			for (int i = 0; i + 1 < coords.Count; i += 2)
			{
				points.Add(new PointF((float)(startX + coords[i] * ratio), (float)(startY + coords[i + 1] * ratio)));
			}
			GraphicsPath path = new GraphicsPath();
			// With two points, Min and Max make the rectangle the same whatever corner order the
			// data uses; three or more points make a polygon.
			if (points.Count == 2)
			{
				path.AddRectangle(RectangleF.FromLTRB(Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Max(points[0].X, points[1].X), Math.Max(points[0].Y, points[1].Y)));
			}
			else
			{
				path.AddPolygon(points.ToArray());
			}
			return path;
		}

		private void IM_RegionPaint(int cid, ref string controlType, ref SortedDictionary<string, string> imageLib, ref List<Macro> macroSW,
			ref List<Macro> macroHW_scr, ref List<Macro> macroHW_dev, ref SortedList<int, bool> multikeys,
			ref SortedList<int, bool> multikeysHW, ref bool ProgWndOpen, ref bool Pressed, ref bool Virtualbutton,
			ref bool Selected, ref bool Restricted, ref bool Blocked, ref bool BlockedHW, ref string selectedLayer,
			ref string selectedApp, ref int rotate, ref Legend legendinfo)
		{
			// Fills the ref values ImageMap paints for region cid; an unknown cid or no device
			// leaves them as the caller set them.
			if (xd == null) return;
			int index = xd.XKControl.XKbutton.FindIndex(b => b.CID == cid);
			if (index < 0) return;
			XKButton xkb = xd.XKControl.XKbutton[index];

			controlType = "button";
			if (xkb.ImagePaths != null) imageLib = xkb.ImagePaths;
			if (xkb.MacroSW != null) macroSW = xkb.MacroSW;
			if (xkb.MacroHW_scr != null) macroHW_scr = xkb.MacroHW_scr;
			if (xkb.MacroHW_dev != null) macroHW_dev = xkb.MacroHW_dev;
			FillMultiKeys(xkb.MultiKey, multikeys, false);
			FillMultiKeys(xkb.MultiKeyHW, multikeysHW, true);
			ProgWndOpen = xkb.ProgWndOpen;
			Pressed = KeyShownPressed(xkb);
			Virtualbutton = xkb.Virtual;
			// On the labels tab, the selection shows only when the device's show-select mode is
			// on; on other tabs it always shows.
			Selected = xkb.Selected && (GetShowSelectMode(xd) || ActiveView != TabView.labels);
			Restricted = xkb.Restricted;
			Blocked = xkb.Blocked;
			BlockedHW = xkb.BlockedHW;
			selectedLayer = scope_active.layer.DisplayName;
			selectedApp = scope_active.app.ProcessName;
			rotate = xd.RotationDegree;
			// The legend is filled only when panel labels are loaded and the key index lies within
			// them.
			if (panellabels != null && index < panellabels[0].labelexisits.Length)
				legendinfo = LegendFromPanel(panellabels[0], index, xd.KeyCap);
		}

		// a key is shown pressed while the device reports it down
		private static bool KeyShownPressed(XKButton xkb)
		{
			return xkb.Pressed || xkb.BS == MWLib.ButtonState.Down;
		}

		// cid -> is master, for the keys of the -mN- group of a multi key
		private void FillMultiKeys(string multikey, SortedList<int, bool> keys, bool hw)
		{
			if (string.IsNullOrEmpty(multikey)) return;
			// Takes the group name, such as "m3" from "-m3m-" or "-m3-". Every key carrying
			// "-m3m-" is entered as master (true) and every key carrying "-m3-" as a member
			// (false). "-m31-" matches neither pattern. The list is added to, not cleared.
			Match m = Regex.Match(multikey, "-(m[0-9]+)");
			if (!m.Success) return;
			string group = m.Groups[1].Value;
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				string mk = hw ? b.MultiKeyHW : b.MultiKey;
				if (string.IsNullOrEmpty(mk)) continue;
				if (Regex.IsMatch(mk, "-" + group + "m-"))
					keys[b.CID] = true;
				else if (Regex.IsMatch(mk, "-" + group + "-"))
					keys[b.CID] = false;
			}
		}

		/// <summary>
		/// The legend of key i of a panel, as ImageMap draws and prints it.
		/// </summary>
		internal static Legend LegendFromPanel(PANEL_LABELS pl, int i, int keycap)
		{
			Legend l = new Legend();
			l.LabelExists = pl.labelexisits[i];
			l.ApplyImage = pl.applyimage[i];
			l.Square = pl.square[i];
			l.Stretch = pl.stretch[i];
			l.KeyName = pl.keyname[i];
			// Any keycap other than Nev is drawn as Standard.
			l.KeyCapType = keycap == (int)KeyCapType.Nev ? (int)KeyCapType.Nev : (int)KeyCapType.Standard;
			l.KeyWidth = pl.keywidth[i];
			l.KeyHeight = pl.keyheight[i];
			l.BorderColor = pl.bordercolor[i];
			l.BkgColor = pl.bkgcolor[i];
			l.PenWidth = pl.penwidth[i];
			l.Coverage = pl.coverage[i];
			l.NumLines = pl.numlines[i];
			// Three legend lines, each with its own text, font, colour and alignment.
			for (int j = 0; j < 3; j++)
			{
				l.Lines[j] = pl.lines[j, i];
				l.Fonts[j] = pl.fonts[j, i];
				l.TextColors[j] = pl.textcolors[j, i];
				l.Alignments[j] = pl.alignments[j, i];
			}
			l.RawImage = pl.rawimage[i];
			return l;
		}

		private void IMFull_RegionMouseMove(int cid, ref string tooltipbody)
		{
			if (xd == null) return;
			int index = xd.XKControl.XKbutton.FindIndex(b => b.CID == cid);
			if (index < 0) return;
			// The tooltip is "Name: line1 line2 line3 (key size)", with empty lines left out and
			// the colon part dropped when every line is empty.
			tooltipbody = xd.XKControl.XKbutton[index].Name;
			if (panellabels == null) return;
			if (panellabels[0].labelexisits[index])
			{
				string text = string.Join(" ", new string[] { panellabels[0].lines[0, index], panellabels[0].lines[1, index], panellabels[0].lines[2, index] }.Where(t => !string.IsNullOrEmpty(t)));
				if (text != "")
					tooltipbody += ": " + text;
			}
			tooltipbody += " (" + panellabels[0].keyname[index] + ")";
		}

		#endregion

		#region Large keys

		/// <summary>
		/// The keys that make a large key with cid at its top left (cid first): 1 wide (right neighbour), 2 tall (key below), 3 quad.
		/// </summary>
		internal List<int> FindLargeKeyMates(ushort cid, int kind)
		{
			// Result starts with cid itself, and an unknown cid returns just that. Kind 3 gives
			// cid, right, below and the key below the right one, in that order; a missing
			// neighbour is left out.
			List<int> mates = new List<int>() { cid };
			XKButton b = MW.GetXKButton(xd, cid);
			if (b == null) return mates;
			XKButton right = NeighbourKey(b, true);
			XKButton below = NeighbourKey(b, false);
			if ((kind == 1 || kind == 3) && right != null) mates.Add(right.CID);
			if ((kind == 2 || kind == 3) && below != null) mates.Add(below.CID);
			if (kind == 3 && right != null)
			{
				XKButton diag = NeighbourKey(right, false);
				if (diag != null) mates.Add(diag.CID);
			}
			return mates;
		}

		// nearest key to the right (same row) or below (same column), from the key coordinates
		private XKButton NeighbourKey(XKButton b, bool toright)
		{
			XKButton best = null;
			int bestdist = int.MaxValue;
			// Centres are integer averages of the left-top and right-bottom corners.
			int cx = (b.Coordinates[0] + b.Coordinates[2]) / 2;
			int cy = (b.Coordinates[1] + b.Coordinates[3]) / 2;
			foreach (XKButton o in xd.XKControl.XKbutton)
			{
				if (o == b || o.Coordinates == null || o.Coordinates.Count < 4) continue;
				int ox = (o.Coordinates[0] + o.Coordinates[2]) / 2;
				int oy = (o.Coordinates[1] + o.Coordinates[3]) / 2;
				int dist;
				if (toright)
				{
					// A candidate must have its centre past this key's centre and lie within half
					// this key's height (for the right) or width (for below); the closest centre
					// wins. For example, centres (20,20) and (52,22) with height 10 qualify, with
					// a distance of 32.
					if (ox <= cx || Math.Abs(oy - cy) > (b.Coordinates[3] - b.Coordinates[1]) / 2) continue;
					dist = ox - cx;
				}
				else
				{
					if (oy <= cy || Math.Abs(ox - cx) > (b.Coordinates[2] - b.Coordinates[0]) / 2) continue;
					dist = oy - cy;
				}
				if (dist < bestdist)
				{
					bestdist = dist;
					best = o;
				}
			}
			return best;
		}

		private void ClearMultikeyFromScript(ref XKDevice xkd, ushort cid)
		{
			List<string> lines = Util.SplitScrLines(xkd.ScriptSource);
			// Only the first line matching "Case <cid>" is changed, and every " -mN-" or " -mNm-"
			// marker is removed from it.
			int index = lines.FindIndex(0, new stringMatcher("Case " + cid.ToString()).Match);
			if (index < 0) return;
			lines[index] = Regex.Replace(lines[index], " ?-m[0-9]+m?-", "");
			xkd.ScriptSource = MW.ScriptLinesToString(lines);
		}

		#endregion

		#region Macro list

		private void HandleButtonsForListView()
		{
			if (xd == null) return;
			listviewfilling = true;
			dgwList.Rows.Clear();
			// Columns are created only once; later calls only clear and refill rows.
			if (dgwList.Columns.Count == 0)
			{
				dgwList.Columns.Add("Key", "Key");
				dgwList.Columns.Add("Mode", "Mode");
				dgwList.Columns.Add("Layer", "Layer");
				dgwList.Columns.Add("Application", "Application");
				dgwList.Columns.Add("Event", "Event");
				dgwList.Columns.Add("Macro", "Macro");
				dgwList.Columns["Macro"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				dgwList.Columns["Macro"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			}
			int selectedrow = -1;
			// One row per non-empty macro, software first and then hardware from the script. A key
			// with none still gets a blank row, so every key is listed. The row Tag holds the
			// key's CID.
			foreach (XKButton xkb in xd.XKControl.XKbutton)
			{
				int rows = 0;
				List<Macro>[] lists = new List<Macro>[] { xkb.MacroSW, xkb.MacroHW_scr };
				for (int t = 0; t < 2; t++)
				{
					if (lists[t] == null) continue;
					foreach (Macro m in lists[t])
					{
						if (m.MacroElements.Count == 0) continue;
						string text = string.Join(" ", m.MacroElements.Select(me => me.Description));
						int r = dgwList.Rows.Add(xkb.Name, t == 0 ? "Software" : "Hardware", m.Layer.DisplayName, m.App.DisplayName,
							m.MacroState == MacroState.Released ? "Release" : "Press", text);
						dgwList.Rows[r].Tag = (int)xkb.CID;
						// The first row of the first selected key becomes current, unless
						// macroListRow points to an existing row, which takes precedence.
						if (xkb.Selected && selectedrow == -1) selectedrow = r;
						rows++;
					}
				}
				if (rows == 0)
				{
					int r = dgwList.Rows.Add(xkb.Name, "", "", "", "", "");
					dgwList.Rows[r].Tag = (int)xkb.CID;
					if (xkb.Selected && selectedrow == -1) selectedrow = r;
				}
			}
			if (macroListRow > -1 && macroListRow < dgwList.Rows.Count)
				selectedrow = macroListRow;
			if (selectedrow > -1)
				dgwList.CurrentCell = dgwList.Rows[selectedrow].Cells[0];
			else
				dgwList.ClearSelection();
			listviewfilling = false;
		}

		#endregion
	}
}
