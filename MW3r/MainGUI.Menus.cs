using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ControlLib;
using MWLib;

namespace MW3r
{
	public partial class MainGUI : Form
	{
		static List<List<Tuple<bool, Macro>>> layerclipboard = null;

		#region File menu: the device script

		private const string ScriptFilter = "MacroWorks 3 Scripts (*.mw3)|*.mw3|All files (*.*)|*.*";

		// a new script: every macro, blocker, restriction and large key of the device is removed
		private void newToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			string result = MyMessageBox.ShowBox("All macros, key blockers, restricted keys and large keys of " + xd.DeviceName + " will be removed.\n\nThe current script is backed up to " + xd.ScriptPath + "bk", "New Script", "", "", "&OK", "&Cancel");
			if (result != "3") return;
			File.Copy(xd.ScriptPath, xd.ScriptPath + "bk", true);
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				b.MacroSW = new List<Macro>();
				b.MacroHW_scr = new List<Macro>();
				RemoveMacroFromButton(b, "all");
			}
			List<string> lines = Util.SplitScrLines(xd.ScriptSource);
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				int index = lines.FindIndex(0, new stringMatcher("Case " + b.CID.ToString()).Match);
				if (index < 0) continue;
				lines[index] = Regex.Replace(lines[index], " ?-m[0-9]+m?-| ?-blocked-| ?-restricted-", "");
			}
			xd.ScriptSource = MW.ScriptLinesToString(lines);
			UpdateSelectedDevice(null, true);
			ReloadScript();
		}

		// the device uses another script file
		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			string path = AskScriptFile("Open Script");
			if (path == null) return;
			xd.ScriptPath = path;
			xd.ScriptSource = ScriptForDevice(MW.GetScriptSource(path));
			UpdateSelectedDevice(null, true);
			ReloadScript();
		}

		// the macros of another script file replace those of the device's script (same file name)
		private void ImporttoolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			string path = AskScriptFile("Import Script");
			if (path == null) return;
			string result = MyMessageBox.ShowBox("The script of " + xd.DeviceName + " will be replaced by " + Path.GetFileName(path) + ".\n\nThe current script is backed up to " + xd.ScriptPath + "bk", "Import Script", "", "", "&OK", "&Cancel");
			if (result != "3") return;
			File.Copy(xd.ScriptPath, xd.ScriptPath + "bk", true);
			xd.ScriptSource = ScriptForDevice(MW.GetScriptSource(path));
			UpdateSelectedDevice(null, true);
			ReloadScript();
		}

		private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			MW.UpdateDeviceScriptFile(ref xd);
			WriteLegendFile(LegendFileOfScript(xd.ScriptPath));
			UpdateScriptInfo();
		}

		private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			saveFileDialog1.InitialDirectory = Path.GetDirectoryName(xd.ScriptPath);
			saveFileDialog1.FileName = Path.GetFileName(xd.ScriptPath);
			if (saveFileDialog1.ShowDialog(this) != DialogResult.OK) return;
			xd.ScriptPath = saveFileDialog1.FileName;
			MW.UpdateDeviceScriptFile(ref xd);
			WriteLegendFile(LegendFileOfScript(xd.ScriptPath));
			UpdateScriptInfo();
		}

		// the current script becomes the device's script in My Scripts (used at the next start too)
		private void AssignScrtoolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			string target = FormMain.MyScriptPath(xd.DeviceFolderPath, xd.PID, xd.UID);
			if (target == xd.ScriptPath)
			{
				MyMessageBox.ShowBox(Path.GetFileName(target) + " is already the script of " + xd.DeviceName + ".", "Assign Script", "", "", "", "&OK");
				return;
			}
			string result = MyMessageBox.ShowBox(Path.GetFileName(xd.ScriptPath) + " will be saved as the script of " + xd.DeviceName + " (Unit ID " + xd.UID.ToString() + "):\n" + target, "Assign Script", "", "", "&OK", "&Cancel");
			if (result != "3") return;
			if (File.Exists(target))
				File.Copy(target, target + "bk", true);
			xd.ScriptPath = target;
			MW.UpdateDeviceScriptFile(ref xd);
			WriteLegendFile(LegendFileOfScript(xd.ScriptPath));
			UpdateScriptInfo();
		}

		private string AskScriptFile(string title)
		{
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.Title = title;
				ofd.Filter = ScriptFilter;
				ofd.InitialDirectory = Path.GetDirectoryName(xd.ScriptPath);
				if (ofd.ShowDialog(this) != DialogResult.OK) return null;
				return ofd.FileName;
			}
		}

		// a script written for another device gets this device's descriptor line [MWTAG8]
		private string ScriptForDevice(string source)
		{
			List<string> lines = Util.SplitScrLines(source);
			int index = lines.FindIndex(0, new stringMatcher(MW.MWTAG8).Match);
			if (index >= 0)
				lines[index] = "\tDim MyDevice As Integer() = {" + xd.PID + ", " + (-1) + ", " + xd.UID + "} 'Device Descriptor " + MW.MWTAG8;
			return MW.ScriptLinesToString(lines);
		}

		private void ReloadScript()
		{
			ClearOutLegends(-1);
			ReadLegendFile("");
			LoadLayersAndApps();
			LoadMacros_SW();
			LoadMacros_HW_Script();
			SetGUIMode();
			UpdateScriptInfo();
			HandleButtonsForListView();
			ImageMapsRefresh();
		}

		private void ReadDevicetoolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			if (xd.Type == (byte)HardwareType.Keypad)
			{
				MyMessageBox.ShowBox(xd.DeviceName + " has no hardware macros.", "Read Device", "", "", "", "&OK");
				return;
			}
			string result = MyMessageBox.ShowBox("Hardware macros in the script will be overwritten with those in the device.\n\nCurrent script will be backed up to " + xd.ScriptPath + "bk", "Confirm", "", "", "&Read Device", "&Cancel");
			if (result != "3") return;
			File.Copy(xd.ScriptPath, xd.ScriptPath + "bk", true);
			SetMouseCursor(this, Cursors.WaitCursor);
			ReadDevice(true, true, true, true);
			LoadMacros_HW_Script();
			SetMouseCursor(this, Cursors.Default);
			ImageMapsRefresh();
		}

		// the hardware macros of the script go into the device memory
		private void WriteTotoolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			if (xd.Type == (byte)HardwareType.Keypad)
			{
				MyMessageBox.ShowBox(xd.DeviceName + " has no hardware macros.", "Write to Device", "", "", "", "&OK");
				return;
			}
			SetMouseCursor(this, Cursors.WaitCursor);
			pipe.WriteDeviceBuffer(xd, xd.Type == (byte)HardwareType.Keywall ? DeviceFirmware.pi3 : DeviceFirmware.mw2);
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				b.MacroHW_dev = b.MacroHW_scr == null ? new List<Macro>() : b.MacroHW_scr.Select(m => ObjectCopier.Clone<Macro>(m)).ToList();
				b.BlockedHW = b.Blocked;
				b.MultiKeyHW = b.MultiKey;
			}
			blockersremoved = -1;
			largekeyremoved = -1;
			UpdateSelectedDevice(null, false);
			SetMouseCursor(this, Cursors.Default);
			ImageMapsRefresh();
		}

		private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string result = MyMessageBox.ShowBox("Software macros require MacroWorks 3.1 to be running.  Are you sure you want to exit?",
				"Confirm Exit", "", "", "E&xit", "&Cancel");
			if (result == null || !result.Equals("3")) return;
			this.Close();
			if (!this.Visible)
				FormMain.TerminateApp();
		}

		#endregion

		#region File menu: legends

		private void toolStripMenuItemPrintPreview_Click(object sender, EventArgs e)
		{
			PrintLegends(0, true);
		}

		private void toolStripMenuItemPrintLegends_Click(object sender, EventArgs e)
		{
			PrintLegends(0, false);
		}

		private void singleprintWithPreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(1, true);
		}

		private void singleprintToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(1, false);
		}

		private void wideprintWithPreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(2, true);
		}

		private void tallprintWithPreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(3, true);
		}

		private void quadprintWithPreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(4, true);
		}

		private void wideprintToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(2, false);
		}

		private void tallprintToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(3, false);
		}

		private void quadprintToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PrintLegends(4, false);
		}

		/// <summary>
		/// Prints the legends: precut 0 = cut along the grid, 1 single, 2 wide, 3 tall, 4 quad precut sheets.
		/// </summary>
		private void PrintLegends(int precut, bool preview)
		{
			if (xd == null || panellabels == null) return;
			precutsheets = precut;
			printthiskey = 0;
			nofillprintpanel = false;
			tootall.Clear();
			tootallflag = false;
			printpanellayouts[0].landscape = false;

			PrintDocument pd = new PrintDocument();
			pd.DocumentName = "Legends " + xd.DeviceName;
			pd.BeginPrint += new PrintEventHandler(pdBeginPrint);
			pd.EndPrint += new PrintEventHandler(pdEndPrint);
			pd.PrintPage += new PrintPageEventHandler(Doc_PrintPage);
			if (preview)
			{
				printPreviewDialog1.Document = pd;
				printPreviewDialog1.ShowDialog(this);
			}
			else
			{
				printDialog1.Document = pd;
				if (printDialog1.ShowDialog(this) != DialogResult.OK) return;
				try
				{
					pd.Print();
				}
				catch (Exception ex)
				{
					MyMessageBox.ShowBox("The legends could not be printed.\n" + ex.Message, "Print Legends", "", "", "", "&OK");
				}
			}
		}

		// layout of the keys of one size on a precut sheet: keysperrow labels of w x h inches a row
		private void FillPrecutLayout(int MAXKEYS)
		{
			double kw = precutsheets == 3 ? 14 : 33;
			double kh = precutsheets == 2 ? 13 : 32;
			if (xd.KeyCap == (int)KeyCapType.Nev)
			{
				kw = precutsheets == 3 ? 12.7 : 31.75;
				kh = precutsheets == 2 ? 12.7 : 31.75;
			}
			float w = (float)(kw * 0.0393700787);
			float h = (float)(kh * 0.0393700787);
			float gap = 0.1F;
			int keysperrow = FindMaxCols(w + gap);
			int n = 0;
			for (int i = 0; i < MAXKEYS; i++)
			{
				printpanellayouts[0].width[i] = -1;
				printpanellayouts[0].height[i] = -1;
				printpanellayouts[0].left[i] = -1;
				printpanellayouts[0].top[i] = -1;
				if (panellabels[0].labelexisits[i] && panellabels[0].keywidth[i] == kw && panellabels[0].keyheight[i] == kh)
				{
					printpanellayouts[0].width[i] = w;
					printpanellayouts[0].height[i] = h;
					printpanellayouts[0].left[i] = (n % keysperrow) * (w + gap);
					printpanellayouts[0].top[i] = (n / keysperrow) * (h + gap);
					n++;
				}
			}
		}

		private void importLegendsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.Title = "Import Legends";
				ofd.Filter = "Legend files (*.lgd)|*.lgd|All files (*.*)|*.*";
				ofd.InitialDirectory = Path.GetDirectoryName(xd.ScriptPath);
				if (ofd.ShowDialog(this) != DialogResult.OK) return;
				ClearOutLegends(-1);
				ReadLegendFile(ofd.FileName);
			}
			WriteLegendFile(LegendFileOfScript(xd.ScriptPath));
			ImageMapsRefresh();
		}

		private void exportLegendsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Title = "Export Legends";
				sfd.Filter = "Legend files (*.lgd)|*.lgd|All files (*.*)|*.*";
				sfd.InitialDirectory = Path.GetDirectoryName(xd.ScriptPath);
				sfd.FileName = Path.GetFileName(GetLegendFilename());
				if (sfd.ShowDialog(this) != DialogResult.OK) return;
				WriteLegendFile(sfd.FileName);
			}
		}

		private void clearAllLegendsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			string result = MyMessageBox.ShowBox("Clear the legends of all keys of " + xd.DeviceName + "?", "Clear All Legends", "", "", "&OK", "&Cancel");
			if (result != "3") return;
			ClearOutLegends(-1);
			SetKeySizes2();
			WriteLegendFile(LegendFileOfScript(xd.ScriptPath));
			ImageMapsRefresh();
		}

		/// <summary>
		/// The legends file of a script: Legends_&lt;script name&gt;.lgd beside it (the file ReadLegendFile("") reads).
		/// </summary>
		internal static string LegendFileOfScript(string scriptPath)
		{
			return Path.GetDirectoryName(scriptPath) + "\\Legends_" + Path.GetFileNameWithoutExtension(scriptPath) + ".lgd";
		}

		/// <summary>
		/// Writes the legends of the keys that have one, in the format ReadLegendFile reads ("&lt;key&gt;_&lt;Name&gt;=&lt;value&gt;").
		/// </summary>
		internal void WriteLegendFile(string filename)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < panellabels[0].labelexisits.Length; i++)
			{
				if (!panellabels[0].labelexisits[i]) continue;
				string k = i.ToString() + "_";
				sb.AppendLine(k + "ButtonName=" + panellabels[0].buttonname[i]);
				for (int j = 0; j < 3; j++)
				{
					sb.AppendLine(k + "Text" + (j + 1) + "Text=" + panellabels[0].lines[j, i]);
					sb.AppendLine(k + "Text" + (j + 1) + "Color=" + RGBFromColor(panellabels[0].textcolors[j, i]));
					sb.AppendLine(k + "Text" + (j + 1) + "Align=" + ((int)panellabels[0].alignments[j, i]).ToString());
					Font f = panellabels[0].fonts[j, i];
					sb.AppendLine(k + "Text" + (j + 1) + "Font=" + f.Name + "," + f.Size.ToString(CultureInfo.InvariantCulture) + "," + ((int)f.Style).ToString());
				}
				sb.AppendLine(k + "NumLines=" + panellabels[0].numlines[i].ToString());
				sb.AppendLine(k + "BorderColor=" + RGBFromColor(panellabels[0].bordercolor[i]));
				sb.AppendLine(k + "BkgColor=" + RGBFromColor(panellabels[0].bkgcolor[i]));
				int pw = panellabels[0].penwidth[i];
				sb.AppendLine(k + "BorderWidth=" + (pw == 12 ? 2 : pw == 25 ? 4 : pw == 50 ? 8 : pw).ToString());
				sb.AppendLine(k + "ImagePath=" + panellabels[0].imagepath[i]);
				sb.AppendLine(k + "Square=" + panellabels[0].square[i].ToString());
				sb.AppendLine(k + "Stretch=" + panellabels[0].stretch[i].ToString());
				sb.AppendLine(k + "KeyWidth=" + panellabels[0].keywidth[i].ToString(CultureInfo.InvariantCulture));
				sb.AppendLine(k + "KeyHeight=" + panellabels[0].keyheight[i].ToString(CultureInfo.InvariantCulture));
				sb.AppendLine(k + "KeyName=" + panellabels[0].keyname[i]);
				sb.AppendLine(k + "Coverage=" + panellabels[0].coverage[i].ToString());
				sb.AppendLine(k + "ApplyImage=" + panellabels[0].applyimage[i].ToString());
			}
			File.WriteAllText(filename, sb.ToString());
		}

		string RGBFromColor(Color color)
		{
			if (color.A == 0)
				return "";
			return color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString();
		}

		#endregion

		#region Mode menu

		private void swModeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			swModeToolStripMenuItem.Checked = true;
			hwResidentModeToolStripMenuItem.Checked = false;
			UpdateScriptMode("Software");
			SetGUIMode();
			ImageMapsRefresh();
		}

		private void hwResidentModeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			if (!HWModeEnabled || xd.Type == (byte)HardwareType.Keypad)
			{
				MyMessageBox.ShowBox("Hardware mode is not available for " + xd.DeviceName + ".", "Hardware Resident Mode", "", "", "", "&OK");
				return;
			}
			swModeToolStripMenuItem.Checked = false;
			hwResidentModeToolStripMenuItem.Checked = true;
			UpdateScriptMode("Hardware");
			SetGUIMode();
			ImageMapsRefresh();
		}

		#endregion

		#region Tools menu

		private void getDeviceFoldersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string folder = (xd != null && Directory.Exists(xd.DeviceFolderPath)) ? xd.DeviceFolderPath : MW.DEVDIRPATH;
			StartProcess(folder);
		}

		private void absoluteMouseUtilityToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (File.Exists(MW.STARTDIR + "\\AbsoluteMouseUtility.exe"))
			{
				Process p = new Process();
				p.StartInfo.FileName = MW.STARTDIR + "\\AbsoluteMouseUtility.exe";
				p.StartInfo.CreateNoWindow = true;
				p.StartInfo.UseShellExecute = false;
				p.Start();
			}
		}

		private void xkeysBacklightUtilityToolStripMenuItem_Click(object sender, EventArgs e)
		{
			buttonSaveBacklighting_Click(sender, e);
		}

		// the macro list as comma separated values
		private void exportMacroListcsvToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			HandleButtonsForListView();
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Title = "Export Macro List";
				sfd.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
				sfd.InitialDirectory = Path.GetDirectoryName(xd.ScriptPath);
				sfd.FileName = Path.GetFileNameWithoutExtension(xd.ScriptPath) + ".csv";
				if (sfd.ShowDialog(this) != DialogResult.OK) return;
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Join(",", dgwList.Columns.Cast<DataGridViewColumn>().Select(col => CsvField(col.HeaderText))));
				foreach (DataGridViewRow row in dgwList.Rows)
				{
					sb.AppendLine(string.Join(",", row.Cells.Cast<DataGridViewCell>().Select(cell => CsvField(Convert.ToString(cell.Value)))));
				}
				File.WriteAllText(sfd.FileName, sb.ToString(), Encoding.UTF8);
			}
		}

		private static string CsvField(string s)
		{
			if (s.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) == -1)
				return s;
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}

		// the hardware macros in the device, as text
		private void hWMacrosToFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || xd.Type == (byte)HardwareType.Keypad) return;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Title = "Hardware Macros to File";
				sfd.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
				sfd.InitialDirectory = Path.GetDirectoryName(xd.ScriptPath);
				sfd.FileName = "HWMacros_" + xd.PID.ToString() + "_" + xd.UID.ToString() + ".txt";
				if (sfd.ShowDialog(this) != DialogResult.OK) return;
				SetMouseCursor(this, Cursors.WaitCursor);
				ReadDevice(false, false, false, false);
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(xd.DeviceName + " PID " + xd.PID.ToString() + " Unit ID " + xd.UID.ToString());
				foreach (XKButton b in xd.XKControl.XKbutton)
				{
					if (b.MacroHW_dev == null) continue;
					foreach (Macro m in b.MacroHW_dev)
					{
						sb.AppendLine(b.Name + "\t" + m.Layer.DisplayName + "\t" + (m.MacroState == MacroState.Released ? "Release" : "Press") + "\t" + m.Hex);
						foreach (MacroElement me in m.MacroElements)
						{
							sb.AppendLine("\t" + me.Description);
						}
					}
				}
				File.WriteAllText(sfd.FileName, sb.ToString(), Encoding.UTF8);
				SetMouseCursor(this, Cursors.Default);
			}
		}

		private void disableSetLEDToolStripMenuItem_Click(object sender, EventArgs e)
		{
			bool disable = !disableSetLEDToolStripMenuItem.Checked;
			// one report holds both options: bit 0 set LED, bit 1 layer indication
			if (WriteOutputOption(OutputReport.LEDOption, (byte)((disable ? 1 : 0) | (disableLayerIndicationToolStripMenuItem.Checked ? 2 : 0))))
				disableSetLEDToolStripMenuItem.Checked = disable;
		}

		private void disableLayerIndicationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			bool disable = !disableLayerIndicationToolStripMenuItem.Checked;
			if (WriteOutputOption(OutputReport.LEDOption, (byte)((disable ? 2 : 0) | (disableSetLEDToolStripMenuItem.Checked ? 1 : 0))))
				disableLayerIndicationToolStripMenuItem.Checked = disable;
		}

		private void trackballSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			List<string> choices = new List<string>() { "Enable", "Disable" };
			string choice = choices[0];
			// without the report no choice is asked: WriteOutputOption answers "not available"
			if (!xd.OutputType.OutputReport.ContainsKey(OutputReport.TrackballOnOff.ToString())
				|| MyMessageBox.ShowBox("Trackball of " + xd.DeviceName + ":", "Trackball Settings", "", "", "&OK", "&Cancel", choices, ref choice) == "3")
				WriteOutputOption(OutputReport.TrackballOnOff, (byte)(choice == "Enable" ? 1 : 0));
		}

		/// <summary>
		/// Sends the output report r of the device description as FormMain.LookupOutputReport builds it with val.
		/// </summary>
		private bool WriteOutputOption(OutputReport r, byte val)
		{
			if (xd == null) return false;
			if (!xd.OutputType.OutputReport.ContainsKey(r.ToString()))
			{
				MyMessageBox.ShowBox("This setting is not available for " + xd.DeviceName + ".", xd.DeviceName, "", "", "", "&OK");
				return false;
			}
			List<byte> data = Enumerable.Repeat((byte)0, PIdevices[xd.DevID].WriteLength - 1).ToList();
			foreach (KeyValuePair<byte, byte> entry in FormMain.LookupOutputReport(xd, val, r))
			{
				if (entry.Key > 0 && entry.Key <= data.Count) data[entry.Key - 1] = entry.Value;
			}
			return WriteDeviceDatas(xd, data) == 0;
		}

		private void installMIDIDriverToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (File.Exists(MW.STARTDIR + "\\MIDIDriverSetup.exe"))
			{
				Process p = new Process();
				p.StartInfo.FileName = MW.STARTDIR + "\\MIDIDriverSetup.exe";
				p.StartInfo.UseShellExecute = false;
				p.Start();
			}
			else
			{
				MyMessageBox.ShowBox("The MIDI driver setup (MIDIDriverSetup.exe) is not installed with MacroWorks 3.1.", "Install MIDI Driver", "", "", "", "&OK");
			}
		}

		// Unit ID 0 and no hardware macros in the device
		private void resetToFactoryDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			string result = MyMessageBox.ShowBox("The device will get Unit ID 0 and its hardware macros will be erased.  This action will reinitialize MW3.1.", "Reset to Factory Defaults", "", "", "&OK", "&Cancel");
			if (result != "3") return;
			XKDevice device = MW.GetXKDevice(FormMain.XKdevices, xd.PID, xd.UID, xd.DevID);
			if (device != null && xd.Type != (byte)HardwareType.Keypad)
			{
				List<List<Macro>> saved = device.XKControl.XKbutton.Select(b => b.MacroHW_scr).ToList();
				foreach (XKButton b in device.XKControl.XKbutton)
					b.MacroHW_scr = new List<Macro>();
				pipe.WriteDeviceBuffer(device, xd.Type == (byte)HardwareType.Keywall ? DeviceFirmware.pi3 : DeviceFirmware.mw2);
				for (int i = 0; i < saved.Count; i++)
					device.XKControl.XKbutton[i].MacroHW_scr = saved[i];
			}
			List<byte> bData = new List<byte>() { 0xBD, 0x00 };
			WriteDeviceDatas(xd, bData);
			if (xd.Type == (byte)HardwareType.Keywall)
			{
				WriteDeviceDatas(xd, new List<byte>() { 0xEE });
			}
			xd = null;
			this.CloseToolStripMenuItem_Click(this, null);
		}

		// the macros of all keys for the selected layer
		private void copyEntireLayerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			layerclipboard = new List<List<Tuple<bool, Macro>>>();
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				List<Tuple<bool, Macro>> ms = new List<Tuple<bool, Macro>>();
				foreach (Macro m in b.MacroSW ?? new List<Macro>())
				{
					if (m.Layer.DisplayName == scope_active.layer.DisplayName)
						ms.Add(new Tuple<bool, Macro>(false, ObjectCopier.Clone<Macro>(m)));
				}
				foreach (Macro m in b.MacroHW_scr ?? new List<Macro>())
				{
					if (m.Layer.DisplayName == scope_active.layer.DisplayName)
						ms.Add(new Tuple<bool, Macro>(true, ObjectCopier.Clone<Macro>(m)));
				}
				layerclipboard.Add(ms);
			}
			pasteEntireLayerToolStripMenuItem.Enabled = true;
		}

		// the copied layer replaces the macros of the selected layer
		private void pasteEntireLayerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || layerclipboard == null || layerclipboard.Count != xd.XKControl.XKbutton.Count || programming) return;
			for (int i = 0; i < xd.XKControl.XKbutton.Count; i++)
			{
				XKButton b = xd.XKControl.XKbutton[i];
				bool hadmacros = b.MacroSW.Any(m => m.Layer.DisplayName == scope_active.layer.DisplayName) || b.MacroHW_scr.Any(m => m.Layer.DisplayName == scope_active.layer.DisplayName);
				if (!hadmacros && layerclipboard[i].Count == 0) continue;
				b.MacroSW.RemoveAll(m => m.Layer.DisplayName == scope_active.layer.DisplayName);
				b.MacroHW_scr.RemoveAll(m => m.Layer.DisplayName == scope_active.layer.DisplayName);
				foreach (Tuple<bool, Macro> m in layerclipboard[i])
				{
					Macro copy = ObjectCopier.Clone<Macro>(m.Item2);
					copy.Layer = scope_active.layer;
					if (m.Item1)
						b.MacroHW_scr.Add(copy);
					else
						b.MacroSW.Add(copy);
				}
				ConstructScript(ref b);
			}
			UpdateSelectedDevice(null, true);
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		// the device gets the mode (PID) whose name contains KVM
		private void changeToKVMToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null || programming) return;
			List<int> havePIDs = xd.Modes.OrderBy(m => m.Display.Contains("KVM")).ThenBy(m => m.PID).Select(m => m.PID).ToList();
			Mode kvm = xd.Modes.FirstOrDefault(m => m.Display.Contains("KVM"));
			if (kvm == null || xd.Type != (byte)HardwareType.Keywall)
			{
				MyMessageBox.ShowBox(xd.DeviceName + " has no KVM mode.", "Change to KVM", "", "", "", "&OK");
				return;
			}
			string result = MyMessageBox.ShowBox("This action will reinitialize MW3.1.  The device will change to " + kvm.Display + " (PID " + kvm.PID.ToString() + ").", "Change to KVM", "", "", "&OK", "&Cancel");
			if (result != "3") return;
			List<byte> bData = new List<byte>() { (byte)MW.HWDataID.conv, (byte)havePIDs.IndexOf(kvm.PID) };
			xd.DeviceWasConverted = 0;
			WriteDeviceDatas(xd, bData);
			xd = null;
			this.CloseToolStripMenuItem_Click(this, null);
		}

		private void buttonuidchange_Click(object sender, EventArgs e)
		{
			unitIDChangerToolStripMenuItem_Click(this, null);
		}

		private void StartProcess(string path)
		{
			try
			{
				Process.Start(path);
			}
			catch (Exception ex)
			{
				MyMessageBox.ShowBox("Could not open " + path + "\n" + ex.Message, MW.APPNAME, "", "", "", "&OK");
			}
		}

		#endregion

		#region View and Help menus

		// the script code of the device in a text window; Compile lists its errors or loads it into the editor
		private void ScrCodeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			using (Form f = new Form())
			{
				TextBox tb = new TextBox();
				tb.Multiline = true;
				tb.ScrollBars = ScrollBars.Both;
				tb.WordWrap = false;
				tb.Dock = DockStyle.Fill;
				tb.Font = new Font(FontFamily.GenericMonospace, 9);
				tb.Text = xd.ScriptSource;
				tb.Select(0, 0);	// the caret at the start, not the whole script selected
				ListBox errors = new ListBox();
				errors.Dock = DockStyle.Bottom;
				System.Windows.Forms.Button compile = new System.Windows.Forms.Button();
				compile.Text = "&Compile";
				compile.Dock = DockStyle.Bottom;
				compile.Click += delegate
				{
					errors.Items.Clear();
					List<string[]> result = FormMain.BuildDeviceScript(ref xd, MW.ScriptLinesToString(Util.SplitScrLines(tb.Text)));
					if (result == null)
					{
						UpdateSelectedDevice(null, true);
						ReloadScript();
						f.Close();
						return;
					}
					foreach (string[] error in result)
						errors.Items.Add("Line " + error[1] + ": " + error[0]);
				};
				f.Text = "Script Code - " + Path.GetFileName(xd.ScriptPath);
				f.Size = new Size(800, 600);
				f.StartPosition = FormStartPosition.CenterParent;
				f.Controls.Add(tb);
				f.Controls.Add(errors);
				f.Controls.Add(compile);
				f.ShowDialog(this);
			}
		}

		private void HelpMeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			StartProcess(MW.STARTDIR + "\\" + MW.HelpPath);
		}

		private void advancedHelpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			StartProcess(MW.STARTDIR + "\\" + MW.AdvHelpPath);
		}

		private void aboutMacroworks3ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MW.ShowAbout(this);
		}

		/// <summary>
		/// Where the version file is read: the environment variable MW3_VERSION_URL, else MW.VersionXMLURL.
		/// </summary>
		public static string VersionFileURL()
		{
			string url = Environment.GetEnvironmentVariable("MW3_VERSION_URL");
			return string.IsNullOrEmpty(url) ? MW.VersionXMLURL : url;
		}

		/// <summary>
		/// The newest version named in a version file (&lt;Version&gt;, &lt;Name&gt;, &lt;Download&gt;), or null when it is not newer than current.
		/// </summary>
		public static string[] NewerVersion(string versionxml, string current)
		{
			XElement root = XElement.Parse(versionxml);
			string version = (string)root.Element("Version");
			if (string.IsNullOrEmpty(version)) return null;
			if (new Version(version) <= new Version(current)) return null;
			return new string[] { version, (string)root.Element("Name") ?? MW.APPNAME, (string)root.Element("Download") ?? "" };
		}

		private void CheckUpdateStripMenuItem_Click(object sender, EventArgs e)
		{
			string url = VersionFileURL();
			SetMouseCursor(this, Cursors.WaitCursor);
			toolStripStatusLabel1.Text = "Checking " + url;
			Thread t = new Thread(() =>
			{
				string found = null, name = null, download = null;
				string error = null;
				try
				{
					using (WebClient wc = new WebClient())
					{
						string[] newer = NewerVersion(wc.DownloadString(url), MW.APPVERSION);
						if (newer != null)
						{
							found = newer[0];
							name = newer[1];
							download = newer[2];
						}
					}
				}
				catch (Exception ex)
				{
					error = ex.Message;
				}
				this.BeginInvoke(new DelegateAfterChecking((v, n) =>
				{
					SetMouseCursor(this, Cursors.Default);
					toolStripStatusLabel1.Text = xd != null ? xd.ScriptPath : "";
					if (error != null)
						MyMessageBox.ShowBox("The version information could not be read from " + url + "\n" + error, "Check for Updates", "", "", "", "&OK");
					else if (v == null)
						MyMessageBox.ShowBox("MacroWorks 3.1 " + MW.APPVERSION + " is the latest version.", "Check for Updates", "", "", "", "&OK");
					else if (MyMessageBox.ShowBox(n + " " + v + " is available (installed: " + MW.APPVERSION + ").\n" + download, "Check for Updates", "", "", "&Download", "&Close") == "3" && download != "")
						StartProcess(download);
					return v != null;
				}), found, name);
			});
			t.IsBackground = true;
			t.Start();
		}

		#endregion
	}
}
