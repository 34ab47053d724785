using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MW3r;
using MWLib;
using Xunit;
using Button = System.Windows.Forms.Button;
using Timer = System.Windows.Forms.Timer;

namespace MacroWorks.Tests
{
	/// <summary>
	/// The editor as the user opens it: the device item of the tray menu of the runtime's FormMain (RuntimeFixture:
	/// the simulated XK-24 with Unit ID 3), closed after each test. Each test works on keys of its own.
	/// </summary>
	[Collection("Runtime")]
	public class MainGUIEditorTests : IDisposable
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		const string NoMacro = "If State 'Pressed [MWTAG10]\nElse 'Released [MWTAG11]\nEnd If 'Press-Release [/MWTAG10/MWTAG11]";

		readonly RuntimeFixture fx;
		MainGUI gui;
		// a dialog that no test answers would wait for a user for ever: after 3 s it is closed and the test fails
		readonly Timer watchdog = new Timer() { Interval = 3000 };
		string unanswered;
		Timer answer;
		bool makeBreak;

		public MainGUIEditorTests(RuntimeFixture fixture)
		{
			fx = fixture;
			// MainGUI loads AppDomain.BaseDirectory + "Images\\...": the exe's base directory ends with a separator,
			// the one of the domain that xunit makes for the tests does not
			AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", Private).GetValue(AppDomain.CurrentDomain);
			setup.ApplicationBase = setup.ApplicationBase.TrimEnd('/') + "/";
			Form seen = null;
			watchdog.Tick += delegate
			{
				Form box = Dialog();
				if (box != null && box == seen)
				{
					unanswered = box.Text;
					box.Close();
				}
				seen = box;
			};
			watchdog.Start();
			Open();
		}

		public void Dispose()
		{
			gui.Close();
			watchdog.Dispose();
			answer?.Dispose();
			Assert.Null(unanswered);
		}

		void Open()
		{
			fx.Form.sysTrayIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Name.StartsWith("XKDevice")).PerformClick();
			gui = MainGUI.fm;
		}

		XKButton Key(int cid) => MainGUI.xd.GetXKButton((ushort)cid);

		static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

		static ToolStripItem Item(ToolStripItemCollection items, string name) => items.Cast<ToolStripItem>()
			.Select(i => i.Name == name ? i : i is ToolStripDropDownItem d ? Item(d.DropDownItems, name) : null).FirstOrDefault(i => i != null);

		void Menu(string name) => Item(Find<MenuStrip>(gui, "menuStripTop").Items, name).PerformClick();

		// a right click on the key (the picture's RegionClick) opens the context menu, then a click on its item
		void ContextMenu(int cid, string name)
		{
			typeof(MainGUI).GetMethod("IM_RegionClick", Private).Invoke(gui, new object[] { cid, (byte)2 });
			ContextMenuStrip menu = (ContextMenuStrip)typeof(MainGUI).GetField("contextMenuStripIM", Private).GetValue(gui);
			Item(menu.Items, name).PerformClick();
			menu.Close();
		}

		// the key's programming window (as a double click opens it): keys recorded on its on-screen keyboard, Save
		void Save(int cid, params int[] scancodes)
		{
			MainGUI.OpenProgInterface(cid);
			Form pi = gui.OwnedForms.Single();
			TabControl tabs = Find<TabControl>(pi, "tabControlMacroType");
			tabs.SelectedTab = tabs.TabPages["tabPageKeystrokes"];	// a change of tab starts recording
			Find<CheckBox>(pi, "checkBoxMakeBreak").Checked = makeBreak;	// the last releases go into the release macro
			if (Find<Button>(pi, "btnRecord").Text == "Record")
				Find<Button>(pi, "btnRecord").PerformClick();
			Find<Button>(pi, "buttonOSK").PerformClick();
			foreach (int sc in scancodes)
				pi.OwnedForms[0].Controls.OfType<Button>().First(b => (int)b.Tag == sc).PerformClick();
			Find<Button>(pi, "buttonSave").PerformClick();
		}

		// Save with Layer_2 selected in the layer list, then Layer_1 selected again
		void SaveInLayer2(int cid, params int[] scancodes)
		{
			ComboBox layer = Find<ComboBox>(gui, "comboBoxLayer");
			layer.SelectedIndex = 1;
			Save(cid, scancodes);
			layer.SelectedIndex = 0;
		}

		string ScriptPath => MainGUI.xd.ScriptPath.Replace('\\', '/');

		// the key's Case block in the script file: trimmed lines, white space inside as one space
		string Block(int cid)
		{
			List<string> lines = Util.SplitScrLines(MW.GetScriptSource(ScriptPath));
			int start = lines.FindIndex(l => l.Contains("Case " + cid + " "));
			int end = lines.FindIndex(start + 1, l => l.Contains("Case "));
			return string.Join("\n", lines.GetRange(start, end - start).Select(l => Regex.Replace(l.Trim(), "\\s+", " ")));
		}

		static Form Dialog(string title = null) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && (title == null || f.Text == title));

		static void Click(Control box, string text) => box.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();

		// the next dialog or message box (the one of that title, over another dialog) is answered as the user would, once it shows
		void Answer(Action<Form> act, string title = null)
		{
			Timer t = answer = new Timer() { Interval = 50 };
			t.Tick += delegate
			{
				Form box = Dialog(title);
				if (box == null) return;
				t.Dispose();
				act(box);
			};
			t.Start();
		}

		// a file dialog: the path typed into its file name box, then its Open or Save button
		static Action<Form> FileName(string path, string button) => box =>
		{
			box.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			Click(box, button);
		};

		[Fact]
		public void Editor_SavedMacroIsWrittenIntoTheKeysBlockAndListed()
		{
			Save(1001, 30, 48);
			Assert.Equal("Case 1001 'Key 1\nIf State 'Pressed [MWTAG10]\n'<Keys[a↓a↑b↓b↑]>\nMW3.sendScanCode(\"30:1,30:0,48:1,48:0\")\n"
				+ "'</Keys[a↓a↑b↓b↑]>\nElse 'Released [MWTAG11]\nEnd If 'Press-Release [/MWTAG10/MWTAG11]", Block(1001));
			Menu("MacroListViewToolStripMenuItem");
			DataGridViewRow row = Find<DataGridView>(gui, "dgwList").Rows.Cast<DataGridViewRow>().Single(r => (int)r.Tag == 1001);
			Assert.Equal(new object[] { "Key 1", "Software", "Layer_1", "Press", "Keys[a↓a↑b↓b↑]" },
				new[] { 0, 1, 2, 4, 5 }.Select(c => row.Cells[c].Value));
		}

		[Fact]
		public void Editor_AKeyLeftPressedIsSavedOnlyWhenTheUserAgrees()
		{
			Answer(box => Click(box, "No"));	// "... a stuck key or keys (...) in this macro. Do you still want to save ...?"
			Save(1011, 42);
			Assert.Equal("Case 1011 'Key 11\n" + NoMacro, Block(1011));
		}

		[Fact]
		public void Editor_DeleteRemovesTheKeysMacros()
		{
			Save(1002, 30);
			ContextMenu(1002, "toolStripMenuItemDelete");
			Assert.Equal("Case 1002 'Key 2\n" + NoMacro, Block(1002));
			Assert.Empty(Key(1002).MacroSW);
		}

		[Fact]
		public void Editor_BlockerTagsAKeyWithoutMacros_UnblockerRemovesTheTag()
		{
			Save(1003, 30);
			Answer(box => Click(box, "OK"));	// "Please remove macro(s) from selected key(s) before applying Key Blockers."
			ContextMenu(1003, "toolStripMenuItemBlocker");
			Assert.StartsWith("Case 1003 'Key 3\nIf State", Block(1003));
			Assert.False(Key(1003).Blocked);

			ContextMenu(1004, "toolStripMenuItemBlocker");
			Assert.Equal("Case 1004 'Key 4 -blocked-\n" + NoMacro, Block(1004));
			Assert.True(Key(1004).Blocked);
			ContextMenu(1004, "toolStripMenuItemUnblocker");
			Assert.Equal("Case 1004 'Key 4\n" + NoMacro, Block(1004));
			Assert.False(Key(1004).Blocked);
		}

		[Fact]
		public void Editor_ApplyLargeKeyJoinsTwoNeighbouringKeys_RemoveLargeKeySplitsThemAgain()
		{
			foreach (XKButton b in MainGUI.xd.XKControl.XKbutton)
				b.Selected = b.CID == 1014 || b.CID == 1015;	// Key 14 and the key below it, as a Ctrl+click selects them
			ContextMenu(1014, "toolStripMenuItemApplyLK");
			Assert.Equal("Case 1014 'Key 14 -m1m-\n" + NoMacro, Block(1014));
			Assert.Equal("Case 1015 'Key 15 -m1-\n" + NoMacro, Block(1015));
			Assert.Equal("-m1-", Key(1015).MultiKey);

			ContextMenu(1015, "toolStripMenuItemRemoveLK");
			Assert.Equal("Case 1014 'Key 14\n" + NoMacro, Block(1014));
			Assert.Equal("Case 1015 'Key 15\n" + NoMacro, Block(1015));
			Assert.Equal("", Key(1015).MultiKey);

			// a large-key tag without its master key (a script edited by hand): a double click programs the key itself
			Key(1020).MultiKey = "-m9-";
			try
			{
				typeof(MainGUI).GetMethod("IM_RegionDoubleClick", Private).Invoke(gui, new object[] { 1020 });
				Form pi = gui.OwnedForms.Single();
				Assert.Equal("Key 20", ((ControlLib.ProgramInterfaces.iProgram)pi).ButtonName);
				Find<Button>(pi, "buttonCancel").PerformClick();
			}
			finally
			{
				Key(1020).MultiKey = "";
			}
		}

		[Fact]
		public void Editor_PasteCopiesTheMacrosOfACopiedKey_AndMovesThoseOfACutKey()
		{
			Save(1005, 30);
			string macro = Block(1005).Substring("Case 1005 'Key 5".Length);
			ContextMenu(1005, "toolStripMenuItemCopy");
			ContextMenu(1006, "toolStripMenuItemPaste");
			Assert.Equal("Case 1006 'Key 6" + macro, Block(1006));
			Assert.Equal("Case 1005 'Key 5" + macro, Block(1005));

			ContextMenu(1005, "toolStripMenuItemCut");
			ContextMenu(1008, "toolStripMenuItemPaste");
			Assert.Equal("Case 1008 'Key 8" + macro, Block(1008));
			Assert.Equal("Case 1005 'Key 5\n" + NoMacro, Block(1005));
		}

		[Fact]
		public void Editor_MacroOfAnotherLayerGoesIntoItsLayerCheck_AndBothAreReadWhenTheEditorOpensAgain()
		{
			SaveInLayer2(1009, 30);
			Save(1009, 48);
			Assert.Equal("Case 1009 'Key 9\nIf Layer_2 = 1 'Layer Check [MWTAG16]\nIf State 'Pressed [MWTAG10]\n'<Keys[a↓a↑]>\n"
				+ "MW3.sendScanCode(\"30:1,30:0\")\n'</Keys[a↓a↑]>\nElse 'Released [MWTAG11]\nEnd If 'Press-Release [/MWTAG10/MWTAG11]\n"
				+ "Else 'Layer Check [MWTAG16]\nIf State 'Pressed [MWTAG10]\n'<Keys[b↓b↑]>\nMW3.sendScanCode(\"48:1,48:0\")\n'</Keys[b↓b↑]>\n"
				+ "Else 'Released [MWTAG11]\nEnd If 'Press-Release [/MWTAG10/MWTAG11]\nEnd If 'End Layer Check [/MWTAG16]", Block(1009));

			gui.Close();
			Open();
			Assert.Equal(new[] { "Layer_2 Keys[a↓a↑]", "Layer_1 Keys[b↓b↑]" },
				Key(1009).MacroSW.Select(m => m.Layer.DisplayName + " " + m.MacroElements.Single().Description));
		}

		[Fact]
		public void Editor_MacroOfAllApplicationsGoesIntoTheElseOfItsLayersAppCheck()
		{
			ComboBox layer = Find<ComboBox>(gui, "comboBoxLayer"), app = Find<ComboBox>(gui, "comboBoxApp");
			// the list offers the applications with a window: this one's among them
			typeof(MainGUI).GetMethod("comboBoxApp_DropDown", Private).Invoke(gui, new object[] { app, EventArgs.Empty });
			try
			{
				layer.SelectedIndex = 1;
				app.SelectedIndex = 1;
				Save(1023, 30);
				app.SelectedIndex = 0;
				Save(1023, 48);
				string block = Block(1023);
				Assert.InRange(block.IndexOf("Keys[b↓b↑]"), block.IndexOf("Else 'App Check [MWTAG15]"), block.IndexOf("End If 'End App Check"));
				Assert.InRange(block.IndexOf("Keys[a↓a↑]"), block.IndexOf("If AppName = "), block.IndexOf("Else 'App Check [MWTAG15]"));
			}
			finally
			{
				app.SelectedIndex = 0;
				layer.SelectedIndex = 0;
			}
		}

		[Fact]
		public void Editor_AShortcutDroppedOnAKeyJoinsThePressMacroOfTheActiveLayer()
		{
			SaveInLayer2(1022, 30);
			// a file dropped on the key (ImageMap's RegionDragDrop)
			typeof(MainGUI).GetMethod("IM_RegionDragDrop", Private).Invoke(gui, new object[] { 1022, -1, false, "/usr/bin/xterm" });
			Assert.Equal(new[] { "Layer_2 Keys[a↓a↑]", "Layer_1 Shortcut[/usr/bin/xterm]" },
				Key(1022).MacroSW.Select(m => m.Layer.DisplayName + " " + string.Join(" ", m.MacroElements.Select(e => e.Description))));
			Assert.Contains("MW3.RunApp(\"/usr/bin/xterm\",\"\")", Block(1022));
		}

		[Fact]
		public void Editor_HardwareModeSavesHardwareBlocks_WriteToDevicePutsThemAtTheKeysPointer_ReadDeviceGivesThemBack()
		{
			Menu("hwResidentModeToolStripMenuItem");
			Assert.Contains("' Default Mode: Hardware", MW.GetScriptSource(ScriptPath));
			Save(1010, 30, 48);
			Assert.Equal("Case 1010 'Key 10\n'Layer_1 [HWTAG1]\n'Pressed [HWTAG2]\n'<Keys[a↓a↑b↓b↑]>\n'HW.sendScanCode(\"30:1,30:0,48:1,48:0\")\n"
				+ "'</Keys[a↓a↑b↓b↑]>\n" + NoMacro, Block(1010));
			makeBreak = true;
			Save(1012, 30, 48);

			Menu("WriteTotoolStripMenuItem");
			// the device memory from the EEPROM writes (188: [2..3] address, [4..7] data): one pointer byte a scan code
			// (address / 16), the macro there as its length and bytes (HID usage, FE = release)
			byte[] memory = new byte[4096];
			foreach (string line in File.ReadAllLines(Path.Combine(fx.Sim, "output")).Where(l => l.StartsWith("0 00 BC ")))
			{
				byte[] report = line.Substring(2).Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
				Array.Copy(report, 4, memory, report[2] + 256 * report[3], 4);
			}
			int address = memory[Key(1010).ScanCode] * 16;
			Assert.Equal(new byte[] { 6, 0x04, 0xFE, 0x04, 0x05, 0xFE, 0x05 }, memory.Skip(address).Take(7));
			// a hardware macro saved after the write is not in the device: Read Device takes it out of the script
			Save(1019, 30);
			// Key 10's macro overwritten in the device with a byte that is no key: it comes back whole as a raw macro
			FormMain.WriteDeviceData(MainGUI.xd, new List<byte> { 188, (byte)address, (byte)(address >> 8), 3, 0x04, 0xA5, 0x05 });

			// the key's press and release macros come back from the device as they were written
			Assert.Equal(new[] { "Pressed 04 FE 04 05", "Released FE 05" }, Key(1012).MacroHW_scr.Select(m => m.MacroState + " " + m.Hex));
			Answer(box =>
			{
				Answer(done => Click(done, "&OK"));	// "The hardware macros were read from the device."
				Click(box, "&Read Device");	// "Hardware macros in the script will be overwritten with those in the device. ..."
			});
			Menu("ReadDevicetoolStripMenuItem");
			Assert.Equal(new[] { "Pressed 04 FE 04 05", "Released FE 05" }, Key(1012).MacroHW_scr.Select(m => m.MacroState + " " + m.Hex));
			Assert.Equal(new[] { "Pressed 04 FE 04 05", "Released FE 05" }, Key(1012).MacroHW_dev.Select(m => m.MacroState + " " + m.Hex));
			Assert.Empty(Key(1019).MacroHW_scr);
			Assert.Equal("RawHWMacro(\"04 A5 05\")", Key(1010).MacroHW_scr.Single().MacroElements.Single().Description);
			Assert.Equal("Case 1019 'Key 19\n" + NoMacro, Block(1019));

			Menu("swModeToolStripMenuItem");
			Assert.Contains("' Default Mode: Software", MW.GetScriptSource(ScriptPath));
		}

		// a second XK-24, Unit ID 4, plugged, and the editor opened on it from its item in the tray menu
		void OpenOnASecondDevice()
		{
			gui.Close();
			fx.Plug("1029 3 1\n1029 4 1\n");
			ToolStripItem second = null;
			Assert.True(RuntimeFixture.Until(() => (second = fx.Form.sysTrayIcon.ContextMenuStrip.Items.Cast<ToolStripItem>()
				.FirstOrDefault(i => i.Name.StartsWith("XKDevice") && i.Text.EndsWith("ID: 4"))) != null));
			second.PerformClick();
			gui = MainGUI.fm;
		}

		[Fact]
		public void Editor_OpensOnTheDevicePickedInTheTray_RefusesALockedOne_AndFollowsAnUnplug()
		{
			XKDevice first = MainGUI.xd;
			try
			{
				OpenOnASecondDevice();
				Assert.Equal(4, MainGUI.xd.UID);

				ComboBox devices = Find<ComboBox>(gui, "comboBoxDevice");
				first.Locked = true;
				Answer(box => Click(box, "&OK"));	// "This device is locked, programming is not allowed."
				devices.SelectedIndex = devices.Items.Cast<DevItem>().ToList().FindIndex(d => d.UnitID == 3);
				Assert.Equal(4, MainGUI.xd.UID);

				first.Locked = false;
				fx.Plug("1029 3 1\n");
				Assert.True(RuntimeFixture.Until(() => devices.Items.Count == 1));
				Assert.Equal(3, MainGUI.xd.UID);
			}
			finally
			{
				first.Locked = false;
				fx.Plug("1029 3 1\n");
				RuntimeFixture.Until(() => !FormMain.XKdevices.Any(d => d.UID == 4));
			}
		}

		[Fact]
		public void Editor_UnitIDChangerWritesTheNewIDAndRestartsTheDevice()
		{
			string devices = Path.Combine(fx.Sim, "devices");
			try
			{
				OpenOnASecondDevice();
				Answer(box =>
				{
					box.Controls.OfType<ComboBox>().Single().SelectedItem = "5";
					Click(box, "&OK");
				});
				Menu("unitIDChangerToolStripMenuItem");
				List<string> output = File.ReadAllLines(Path.Combine(fx.Sim, "output")).ToList();
				int setUID = output.FindIndex(l => l.StartsWith("1 00 BD 05 "));
				Assert.InRange(setUID, 0, output.FindLastIndex(l => l.StartsWith("1 00 EE ")) - 1);
				// the restarted device comes back with its new Unit ID
				Assert.True(RuntimeFixture.Until(() => File.ReadAllText(devices) == "1029 3 1\n1029 5 1\n"));
			}
			finally
			{
				fx.Plug("1029 3 1\n");
				RuntimeFixture.Until(() => !FormMain.XKdevices.Any(d => d.UID != 3 && d.DevID >= 0));
			}
		}

		[Fact]
		public void Editor_SaveAsThenOpenGivesTheKeysMacroBack()
		{
			Save(1017, 30);
			string original = ScriptPath, copy = original.Replace(".mw3", "_copy.mw3");
			try
			{
				Answer(FileName(copy, "Save"));
				Menu("saveAsToolStripMenuItem");
				Answer(FileName(original, "Open"));
				Menu("openToolStripMenuItem");
				ContextMenu(1017, "toolStripMenuItemDelete");
				Assert.Empty(Key(1017).MacroSW);

				Answer(FileName(copy, "Open"));
				Menu("openToolStripMenuItem");
				Assert.Equal("Keys[a↓a↑]", Key(1017).MacroSW.Single().MacroElements.Single().Description);
			}
			finally
			{
				Answer(FileName(original, "Open"));
				Menu("openToolStripMenuItem");
			}
		}

		[Fact]
		public void Editor_MacroListExportedAsCsv()
		{
			Save(1013, 30);
			string csv = Path.Combine(fx.Root, "macros.csv");
			Answer(FileName(csv, "Save"));
			Menu("exportMacroListcsvToolStripMenuItem");
			Assert.Contains("Key 13,Software,Layer_1,All Applications,Press,Keys[a↓a↑]", File.ReadAllLines(csv));
		}

		[Fact]
		public void Editor_CheckForUpdatesReadsTheVersionFileAtTheSettingsAddress()
		{
			string shown = null;
			using (VersionServer.Server server = new VersionServer.Server(18000 + new Random().Next(1000),
				"<MacroWorks><Name>MacroWorks 3.1</Name><Version>3.1.99.0</Version><Download></Download></MacroWorks>"))
			{
				Environment.SetEnvironmentVariable("MW3_VERSION_URL", server.Url);
				try
				{
					Answer(box =>
					{
						shown = box.Controls.OfType<Label>().First().Text;
						Click(box, "&Close");
					});
					Menu("CheckUpdateStripMenuItem");
					Assert.True(RuntimeFixture.Until(() => shown != null));
				}
				finally
				{
					Environment.SetEnvironmentVariable("MW3_VERSION_URL", null);
				}
			}
			Assert.StartsWith("MacroWorks 3.1 3.1.99.0 is available (installed: " + MW.APPVERSION + ")", shown);
		}

		[Fact]
		public void Editor_LegendsExported_ClearedAndImportedBack()
		{
			string legends = Path.Combine(Path.GetDirectoryName(ScriptPath), "Legends_Script_1029_3.lgd");
			string exported = Path.Combine(fx.Root, "exported.lgd");
			Answer(FileName(exported, "Save"));
			Menu("exportLegendsToolStripMenuItem");
			Assert.Contains("0_Text1Text=1" + Environment.NewLine, File.ReadAllText(exported));

			Answer(box => Click(box, "&OK"));
			// a large-key tag without its master key (a script edited by hand) gives no key size
			Key(1020).MultiKey = "-m9-";
			try
			{
				Menu("clearAllLegendsToolStripMenuItem");
			}
			finally
			{
				Key(1020).MultiKey = "";
			}
			Assert.Equal("", File.ReadAllText(legends));

			Answer(FileName(exported, "Open"));
			Menu("importLegendsToolStripMenuItem");
			Assert.Equal(File.ReadAllText(exported), File.ReadAllText(legends));
		}

		[Fact]
		public void Editor_LegendImageThatIsNoPictureIsRefusedAndTheLegendKept()
		{
			string notes = Path.Combine(fx.Root, "notes.txt");
			File.WriteAllText(notes, "no picture");
			// Mono's file dialog opens on the desktop folder
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			string refused = null, image = null;
			Answer(legend =>
			{
				Answer(open =>
				{
					Answer(box =>
					{
						refused = box.Text;
						Click(box, "OK");
					}, "Legend Image");
					FileName(notes, "Open")(open);
				}, "Open");
				Find<Button>(legend, "buttonImage").PerformClick();
				image = Find<TextBox>(legend, "textBoxImage").Text;
				Click(legend, "&Cancel");
			});
			// a double click on the key in the Labels picture opens its legend
			typeof(MainGUI).GetMethod("IMFull_RegionDoubleClick", Private).Invoke(gui, new object[] { 1021 });
			Assert.Equal("Legend Image", refused);
			Assert.Equal("", image);
			MainGUI.PANEL_LABELS legend = ((MainGUI.PANEL_LABELS[])typeof(MainGUI).GetField("currentpanellabel", Private).GetValue(gui))[0];
			Assert.Equal("", legend.imagepath[0] ?? "");
		}

		[Fact]
		public void Editor_ScriptCodeCompileListsTheErrorLine_AGoodScriptIsShownInTheEditorAndSaved()
		{
			List<string> lines = Util.SplitScrLines(MainGUI.xd.ScriptSource);
			int key16 = lines.FindIndex(l => l.Contains("Case 1016 "));
			lines.InsertRange(key16 + 2, new[] { "'<Keys[a]>", "MW3.sendScanCode(\"30:1,30:0\")", "'</Keys[a]>" });
			string good = MW.ScriptLinesToString(lines);
			lines.Insert(key16 + 2, "MW3.NoSuchCall()");
			string[] errors = null;
			string before = File.ReadAllText(ScriptPath), afterError = null;
			Answer(box =>
			{
				TextBox code = box.Controls.OfType<TextBox>().Single();
				code.Text = MW.ScriptLinesToString(lines);
				Click(box, "&Compile");
				errors = box.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
				afterError = File.ReadAllText(ScriptPath);
				code.Text = good;
				Click(box, "&Compile");	// closes the window
			});
			Menu("ScrCodeToolStripMenuItem");
			Assert.StartsWith("Line " + (key16 + 3) + ": ", Assert.Single(errors));
			Assert.Contains("NoSuchCall", errors[0]);
			Assert.Equal(before, afterError);
			Assert.Equal("Keys[a]", Key(1016).MacroSW.Single().MacroElements.Single().Description);
			Assert.Equal("Case 1016 'Key 16\nIf State 'Pressed [MWTAG10]\n'<Keys[a]>\nMW3.sendScanCode(\"30:1,30:0\")\n'</Keys[a]>\n"
				+ "Else 'Released [MWTAG11]\nEnd If 'Press-Release [/MWTAG10/MWTAG11]", Block(1016));
		}

		[Fact]
		public void Editor_ShowSelectionOffAndOnWriteTheirTagIntoTheScript()
		{
			Menu("toolStripMenuItem3");
			Assert.Contains("' Show Select Mode: False", MW.GetScriptSource(ScriptPath));
			Menu("toolStripMenuItem2");
			Assert.Contains("' Show Select Mode: True", MW.GetScriptSource(ScriptPath));
		}

		[Fact]
		public void Editor_AScriptWithoutDescriptionShowsNone_EditAddsTheLineToTheHeader()
		{
			MainGUI.xd.ScriptSource = MW.ScriptLinesToString(Util.SplitScrLines(MainGUI.xd.ScriptSource).Where(l => !l.Contains("[MWTAG19]")).ToList());
			Menu("UnitDataToolStripMenuItem");
			Assert.Equal("Script Description:", Find<Label>(gui, "labelScrDesc").Text);
			Answer(box =>
			{
				box.Controls.OfType<TextBox>().Single().Text = "Mine";
				Click(box, "&OK");
			});
			Find<Button>(gui, "buttonScrInfoEdit").PerformClick();
			List<string> lines = Util.SplitScrLines(MW.GetScriptSource(ScriptPath));
			Assert.Equal("' Script Description: Mine [MWTAG19]", lines[lines.FindIndex(l => l.Contains("[/MWTAG1]")) - 3]);
		}

		[Fact]
		public void Editor_MacroListDoubleClickOpensTheKeyInTheLayerOfTheRow()
		{
			SaveInLayer2(1018, 30);
			Menu("MacroListViewToolStripMenuItem");
			DataGridView list = Find<DataGridView>(gui, "dgwList");
			int row = list.Rows.Cast<DataGridViewRow>().Single(r => (int)r.Tag == 1018).Index;
			typeof(MainGUI).GetMethod("dgwList_CellMouseDoubleClick", Private).Invoke(gui, new object[] { list,
				new DataGridViewCellMouseEventArgs(0, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)) });
			Form pi = gui.OwnedForms.Single();
			Assert.Equal("Layer_2", Find<ComboBox>(gui, "comboBoxLayer").Text);
			Assert.Equal("a↓a↑", Find<DataGridView>(pi, "gridPress").Rows[0].Cells[1].Value);
			Find<Button>(pi, "buttonCancel").PerformClick();
		}

		[Fact]
		public void Editor_PrintingWithoutAPrinterTellsTheUserAndGoesOn()
		{
			string message = null;
			Answer(print =>
			{
				Answer(box =>
				{
					message = box.Controls.OfType<Label>().First().Text;
					Click(box, "&OK");
				});
				Click(print, "OK");
			});
			Menu("wideprintToolStripMenuItem");
			Assert.StartsWith("The legends could not be printed.", message);
		}
	}
}
