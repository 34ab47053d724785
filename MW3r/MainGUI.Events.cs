using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using ControlLib.ProgramInterfaces;
using MWLib;

namespace MW3r
{
	public partial class MainGUI : Form
	{
		#region Form

		private void MainGUI_Load(object sender, EventArgs e)
		{
			if (FormMain.Ffont != null)
				fontFamily = FormMain.Ffont.FontFamily.Name;
			ErrLogType = FormMain.ErrLogType;
			HWModeEnabled = FormMain.HWModeEnabled;
			WizardsEnabled = FormMain.WizardsEnabled;
			AdvEditorEnabled = FormMain.AdvEditorEnabled;
			ScrCodeToolStripMenuItem.Enabled = AdvEditorEnabled;

			List<DevItem> items = new List<DevItem>();
			foreach (XKDevice device in FormMain.XKdevices)
			{
				if (device.DevID >= 0)
					items.Add(new DevItem(device.DeviceName, device.PID, device.UID, device.DevID, device.DeviceModeDisplay));
			}
			xd = FormMain.selecteDevice;
			UpdateDevList(items);
		}

		private void MainGUI_Shown(object sender, EventArgs e)
		{
			tabControlDevice.SelectedIndex = (int)TabView.layout;
			if (xd != null)
				LoadDeviceGUI(xd, false);
			ImageMapsRefresh();
			this.Activate();
		}

		private void timerMain_Tick(object sender, EventArgs e)
		{
			toolStripStatusLabelKeyboardLanguage.Text = InputLanguage.CurrentInputLanguage.Culture.Name;
			if (xd == null) return;

			// keys pressed on the device are shown on the picture
			List<bool> pressed = xd.XKControl.XKbutton.Select(KeyShownPressed).ToList();
			if (!pressed.SequenceEqual(lastpressed))
			{
				lastpressed = pressed;
				ImageMapsRefresh();
			}
		}

		private void tabControlDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			LayoutViewToolStripMenuItem.Checked = ActiveView == TabView.layout;
			LabelsViewToolStripMenuItem.Checked = ActiveView == TabView.labels;
			MacroListViewToolStripMenuItem.Checked = ActiveView == TabView.macrolist;
			UnitDataToolStripMenuItem.Checked = ActiveView == TabView.unitdata;
			if (xd == null) return;
			switch (ActiveView)
			{
				case TabView.layout:
					if (resized)
					{
						LoadDeviceGUI(xd, false);
						resized = false;
					}
					break;
				case TabView.labels:
					panelLabelView.AutoScrollMinSize = IMFull.Image.Size;
					break;
				case TabView.macrolist:
					HandleButtonsForListView();
					break;
				case TabView.unitdata:
					UpdateUnitData();
					UpdateScriptInfo();
					break;
			}
			ImageMapsRefresh();
		}

		#endregion

		#region Device, layer and application

		private void comboBoxDevice_SelectedIndexChanging(object sender, CancelEventArgs e)
		{
			if (programming)
			{
				e.Cancel = true;
				return;
			}
			if (xd != null && xd.Type != (byte)HardwareType.Keypad && !CompareHWMacrosForDifferences(false))
			{
				e.Cancel = true;
				return;
			}
			DevItem di = comboBoxDevice.SelectedItem as DevItem;
			if (di != null && FormMain.DeviceLocked(MW.GetXKDevice(FormMain.XKdevices, di.Pid, di.UnitID, true)))
			{
				e.Cancel = true;
			}
		}

		private void comboBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			DevItem di = comboBoxDevice.SelectedItem as DevItem;
			if (di == null)
			{
				SelectDevice(null);
				return;
			}
			XKDevice xkd = MW.GetXKDevice(FormMain.XKdevices, di.Pid, di.UnitID, true);
			SetMouseCursor(this, Cursors.WaitCursor);
			SelectDevice(xkd);
			SetMouseCursor(this, Cursors.Default);
		}

		private void comboBoxLayer_SelectedIndexChanged(object sender, EventArgs e)
		{
			Layer layer = comboBoxLayer.SelectedItem as Layer;
			if (layer == null) return;
			scope_active = new Scope(layer, scope_active.app);
			SetGUIMode();
			if (programming)
				RefreshProgWndInfo(null);
			if (ActiveView == TabView.macrolist)
				HandleButtonsForListView();
			ImageMapsRefresh();
		}

		private void comboBoxApp_SelectedIndexChanging(object sender, CancelEventArgs e)
		{
			if (programming)
			{
				iProgram pi = GetCurrProgInterface();
				XKButton b = pi != null ? MW.GetXKButton(xd, pi.ButtonName) : null;
				if (b != null && !(MW.CompareMacros(pi.Mac_press, MW.GetMacroForScope(b, guimode, scope_active.app, scope_active.layer, MacroState.Pressed))
					&& MW.CompareMacros(pi.Mac_release, MW.GetMacroForScope(b, guimode, scope_active.app, scope_active.layer, MacroState.Released))))
				{
					string result = MyMessageBox.ShowBox("The macro of " + b.Name + " was changed. Save it before changing the application?", "Application", "", "&Save", "&Discard", "&Cancel");
					if (result == "4")
					{
						e.Cancel = true;
						return;
					}
					if (result == "2")
						SaveMacros(pi);
				}
			}
		}

		private void comboBoxApp_SelectedIndexChanged(object sender, EventArgs e)
		{
			App app = comboBoxApp.SelectedItem as App;
			if (app == null) return;
			scope_active = new Scope(scope_active.layer, app);
			if (programming)
				RefreshProgWndInfo(null);
			if (ActiveView == TabView.macrolist)
				HandleButtonsForListView();
			ImageMapsRefresh();
		}

		// offer the running applications (with a window) besides those of the script
		private void comboBoxApp_DropDown(object sender, EventArgs e)
		{
			App selected = comboBoxApp.SelectedItem as App;
			List<int> windowpids = MW3r.Tools.PIWindow.OpenWindows.Select(w => w.ProcessID).ToList();
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					if (windowpids.Contains(p.Id) && p.ProcessName != "")
						AppByProcessName(p.ProcessName);
				}
				catch (InvalidOperationException)
				{
				}
			}
			comboBoxApp.DataSource = null;
			comboBoxApp.DataSource = apps;
			comboBoxApp.DisplayMember = "DisplayName";
			comboBoxApp.ValueMember = "ProcessName";
			if (selected != null)
				comboBoxApp.SelectedIndex = apps.IndexOf(selected);
			int width = ComboBoxAppWidth;
			using (System.Drawing.Graphics g = comboBoxApp.CreateGraphics())
			{
				foreach (App a in apps)
				{
					width = Math.Max(width, (int)g.MeasureString(a.DisplayName, comboBoxApp.Font).Width + SystemInformation.VerticalScrollBarWidth);
				}
			}
			comboBoxApp.DropDownWidth = width;
		}

		private void comboBoxApp_DropDownClosed(object sender, EventArgs e)
		{
			comboBoxApp.Width = ComboBoxAppWidth;
			IM.Focus();
		}

		#endregion

		#region Macro list

		private void dgwList_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0 || dgwList.Rows[e.RowIndex].Tag == null) return;
			// the row's layer and application first (an empty row keeps those selected)
			DataGridViewRow row = dgwList.Rows[e.RowIndex];
			Layer layer = layers.FirstOrDefault(l => l.DisplayName == (string)row.Cells[2].Value);
			App app = apps.FirstOrDefault(a => a.DisplayName == (string)row.Cells[3].Value);
			if (layer != null) comboBoxLayer.SelectedItem = layer;
			if (app != null) comboBoxApp.SelectedItem = app;
			dgwList.CurrentCell = dgwList.Rows[e.RowIndex].Cells[Math.Max(0, e.ColumnIndex)];
			openedFromMacroList = true;
			OpenProgInterface((int)dgwList.Rows[e.RowIndex].Tag);
		}

		private void dgwList_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0 || dgwList.Rows[e.RowIndex].Tag == null) return;
			dgwList.CurrentCell = dgwList.Rows[e.RowIndex].Cells[0];
			openedFromMacroList = true;
			OpenProgInterface((int)dgwList.Rows[e.RowIndex].Tag);
		}

		// the key of the current row is the selected key
		private void dgwList_CurrentCellChanged(object sender, EventArgs e)
		{
			if (listviewfilling || xd == null || dgwList.CurrentCell == null) return;
			object tag = dgwList.Rows[dgwList.CurrentCell.RowIndex].Tag;
			if (tag == null) return;
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				b.Selected = b.CID == (int)tag;
			}
			ImageMapsRefresh();
		}

		#endregion

		#region Context menu of the keys

		private void contextMenuStripIM_Opening(object sender, CancelEventArgs e)
		{
			if (xd == null || programming)
			{
				e.Cancel = true;
				return;
			}
			List<XKButton> sel = MW.GetSelectedXKButtons(xd);
			if (sel.Count == 0)
			{
				e.Cancel = true;
				return;
			}
			bool anymacro = sel.Any(b => ImageMap.MacroExists(b.MacroSW) || ImageMap.MacroExists(b.MacroHW_scr));
			toolStripMenuItemCut.Enabled = sel.Count == 1 && anymacro;
			toolStripMenuItemCopy.Enabled = sel.Count == 1 && anymacro;
			toolStripMenuItemPaste.Enabled = (xkbCut != null || xkbCopy != null) && !sel.Any(b => b.Blocked);
			toolStripMenuItemRestrict.Enabled = sel.Any(b => !b.Restricted);
			toolStripMenuItemUnrestrict.Enabled = MW.isButtonsRestricted(sel, false);
			toolStripMenuItemDelete.Enabled = anymacro || sel.Any(b => panellabels != null && panellabels[0].labelexisits[xd.XKControl.XKbutton.IndexOf(b)]);
			toolStripMenuItemDelAll.Enabled = anymacro;
			toolStripMenuItemDelSW.Enabled = sel.Any(b => ImageMap.MacroExists(b.MacroSW));
			toolStripMenuItemDelHW.Enabled = sel.Any(b => ImageMap.MacroExists(b.MacroHW_scr));
			bool anylargekey = MW.isButtonsLargeKey(sel, true) || MW.isButtonsLargeKey(sel, false);
			toolStripMenuItemApplyLK.Enabled = (sel.Count == 2 || sel.Count == 4) && !anylargekey;
			toolStripMenuItemRemoveLK.Enabled = anylargekey;
			toolStripMenuItemBlocker.Enabled = sel.Any(b => !b.Blocked);
			toolStripMenuItemUnblocker.Enabled = MW.isButtonsBlocker(sel, false);
		}

		private void contextMenuStripIM_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			ImageMapsRefresh();
		}

		private void toolStripMenuItemCut_Click(object sender, EventArgs e)
		{
			List<XKButton> sel = MW.GetSelectedXKButtons(xd);
			if (sel.Count == 0) return;
			xkbCut = sel[0];
			xkbCopy = null;
		}

		private void toolStripMenuItemCopy_Click(object sender, EventArgs e)
		{
			List<XKButton> sel = MW.GetSelectedXKButtons(xd);
			if (sel.Count == 0) return;
			xkbCopy = sel[0];
			xkbCut = null;
		}

		// the macros of the cut or copied key go to the selected key(s), replacing theirs
		private void toolStripMenuItemPaste_Click(object sender, EventArgs e)
		{
			XKButton source = xkbCut != null ? xkbCut : xkbCopy;
			if (xd == null || source == null) return;
			List<XKButton> sel = MW.GetSelectedXKButtons(xd);
			foreach (XKButton target in sel)
			{
				if (target == source) continue;
				XKButton t = target;
				t.MacroSW = source.MacroSW == null ? new List<Macro>() : source.MacroSW.Select(m => ObjectCopier.Clone<Macro>(m)).ToList();
				t.MacroHW_scr = source.MacroHW_scr == null ? new List<Macro>() : source.MacroHW_scr.Select(m => ObjectCopier.Clone<Macro>(m)).ToList();
				ConstructScript(ref t);
			}
			if (xkbCut != null && !sel.Contains(xkbCut))
			{
				DeleteMacrosFromButtons(new List<XKButton>() { xkbCut }, "all");
				xkbCut = null;
			}
			UpdateSelectedDevice(null, true);
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		private void toolStripMenuItemRestrict_Click(object sender, EventArgs e)
		{
			RestrictKey(MW.GetSelectedXKButtons(xd));
		}

		private void toolStripMenuItemUnrestrict_Click(object sender, EventArgs e)
		{
			UnRestrictKey(MW.GetSelectedXKButtons(xd));
		}

		private void toolStripMenuItemDelete_Click(object sender, EventArgs e)
		{
			toolStripMenuItemDelAll_Click(sender, e);
		}

		private void toolStripMenuItemDelAll_Click(object sender, EventArgs e)
		{
			DeleteMacrosFromButtons(MW.GetSelectedXKButtons(xd), "all");
		}

		private void toolStripMenuItemDelSW_Click(object sender, EventArgs e)
		{
			DeleteMacrosFromButtons(MW.GetSelectedXKButtons(xd), "sw");
		}

		private void toolStripMenuItemDelHW_Click(object sender, EventArgs e)
		{
			DeleteMacrosFromButtons(MW.GetSelectedXKButtons(xd), "hw");
		}

		private void toolStripMenuItemDelLabels_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			foreach (XKButton b in MW.GetSelectedXKButtons(xd))
			{
				int index = xd.XKControl.XKbutton.IndexOf(b);
				ClearOutLegends(index);
				SetKeySizes2();
			}
			WriteLegendFile(LegendFileOfScript(xd.ScriptPath));
			ImageMapsRefresh();
		}

		// the selected keys (2 side by side or one above the other, or 4 in a square) become one large key
		private void toolStripMenuItemApplyLK_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			List<XKButton> sel = MW.GetSelectedXKButtons(xd);
			XKButton master = null;
			List<int> mates = null;
			foreach (XKButton b in sel)
			{
				List<int> candidate = FindLargeKeyMates(b.CID, sel.Count == 4 ? 3 : 1);
				if (candidate.Count != sel.Count || candidate.Any(cid => !sel.Any(s => s.CID == cid)))
					candidate = FindLargeKeyMates(b.CID, sel.Count == 4 ? 3 : 2);
				if (candidate.Count == sel.Count && candidate.All(cid => sel.Any(s => s.CID == cid)))
				{
					master = b;
					mates = candidate;
					break;
				}
			}
			if (master == null)
			{
				MyMessageBox.ShowBox("Select 2 neighbouring keys or 4 keys in a square to make a large key.", "Large Key", "", "", "", "&OK");
				return;
			}
			if (sel.Any(b => b != master && (ImageMap.MacroExists(b.MacroSW) || ImageMap.MacroExists(b.MacroHW_scr))))
			{
				MessageBox.Show("Please remove macro(s) from the keys joined to " + master.Name + " before applying a Large Key.", "Macro present on selected key(s)", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			int group = 1;
			while (xd.XKControl.XKbutton.Any(b => Regex.IsMatch(b.MultiKey ?? "", "-m" + group.ToString() + "m?-")))
				group++;

			List<string> lines = Util.SplitScrLines(xd.ScriptSource);
			foreach (int cid in mates)
			{
				int index = lines.FindIndex(0, new stringMatcher("Case " + cid.ToString()).Match);
				if (index < 0) continue;
				lines[index] = lines[index].TrimEnd() + " -m" + group.ToString() + (cid == master.CID ? "m-" : "-");
			}
			xd.ScriptSource = MW.ScriptLinesToString(lines);
			UpdateSelectedDevice(null, true);
			SetKeySizes2();
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		private void toolStripMenuItemRemoveLK_Click(object sender, EventArgs e)
		{
			if (xd == null) return;
			List<string> groups = new List<string>();
			foreach (XKButton b in MW.GetSelectedXKButtons(xd))
			{
				Match m = Regex.Match(b.MultiKey ?? "", "-(m[0-9]+)");
				if (m.Success && !groups.Contains(m.Groups[1].Value))
					groups.Add(m.Groups[1].Value);
			}
			foreach (XKButton b in xd.XKControl.XKbutton)
			{
				Match m = Regex.Match(b.MultiKey ?? "", "-(m[0-9]+)");
				if (m.Success && groups.Contains(m.Groups[1].Value))
				{
					b.MultiKey = "";
					ClearMultikeyFromScript(ref xd, b.CID);
					int index = xd.XKControl.XKbutton.IndexOf(b);
					if (panellabels != null && !panellabels[0].labelexisits[index])
						SetKeySize(xd.KeyCap == (int)KeyCapType.Nev ? "NevWear Single" : "Standard Single", index);
				}
			}
			largekeyremoved = 0;
			UpdateSelectedDevice(null, true);
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		private void toolStripMenuItemBlocker_Click(object sender, EventArgs e)
		{
			BlockKey(MW.GetSelectedXKButtons(xd));
		}

		private void toolStripMenuItemUnblocker_Click(object sender, EventArgs e)
		{
			UnBlockKey(MW.GetSelectedXKButtons(xd));
		}

		#endregion
	}
}
