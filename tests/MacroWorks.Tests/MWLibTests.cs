using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using MWLib;
using MWLib.XML;
using Xunit;

namespace MacroWorks.Tests
{
	public class MWLibTests : IDisposable
	{
		static readonly string Devices = Path.Combine(MW.STARTDIR, MW.DEVICEDIR);
		static readonly string XK24 = Path.Combine(Devices, "XK-24", "ReportConfig.xml");
		readonly string tmp = Path.Combine(Path.GetTempPath(), "mwlibtests", Guid.NewGuid().ToString("N"));

		public MWLibTests()
		{
			// backups and settings go to a temporary folder, not to the user's LocalAppData
			Directory.CreateDirectory(tmp);
			MW.LOCALAPPDATADIR = tmp;
		}

		public void Dispose()
		{
			// an error logged (MW.LogErrorText) is written into the folder from a thread of its own, maybe still now
			for (int i = 0; ; i++)
			{
				try
				{
					Directory.Delete(tmp, true);
					return;
				}
				catch (IOException) when (i < 50)
				{
					System.Threading.Thread.Sleep(100);
				}
			}
		}

		static Device LoadXK24()
		{
			return ObjectXMLSerializer<Device>.Load(XK24);
		}

		[Fact]
		public void UpdateScriptForError_AddsTheMissingInterfaceMemberAndRewritesTheScriptFile()
		{
			string sub = "\tPublic Sub ScriptLoad() Implements Interfaces.IScript.ScriptLoad\r\n\tEnd Sub\r\n";
			string src = MW.GetScriptSource(Path.Combine(Devices, "XK-24", "Script_1029_template.mw3"));
			Assert.Contains(sub, src);
			XKDevice xkd = new XKDevice() { ScriptSource = src.Replace(sub, ""), ScriptPath = Path.Combine(tmp, "XK-24", "Script_1029_0.mw3") };

			MW.UpdateScriptForError(ref xkd, new CompilerError(xkd.ScriptPath, 12, 15, "BC30149",
				"Class 'Script' must implement 'Sub ScriptLoad()' for interface 'Interfaces.IScript'."));

			List<string> lines = Util.SplitScrLines(MW.GetScriptSource(xkd.ScriptPath));
			int load = lines.FindIndex(new stringMatcher("Sub ScriptLoad()").Match);
			Assert.InRange(load, lines.FindIndex(new stringMatcher(MW.MWTAG12).Match), lines.FindIndex(new stringMatcher(MW.MWTAG4).Match) - 2);
			Assert.Equal("\tEnd Sub", lines[load + 1]);
			string updated = lines[lines.FindIndex(new stringMatcher(MW.MWTAG21).Match)];
			Assert.StartsWith("' Last Update: ", updated);
			Assert.NotEqual("' Last Update: [MWTAG21]", updated);
			Assert.Equal(Util.SplitScrLines(src.TrimEnd()).Count, lines.Count);
		}

		[Fact]
		public void BuildMacroHex_KeystrokesBecomeHidPressAndBreakCodes()
		{
			// LCtrl(29) c(46) down/up, Up arrow as extended scan code 0x148, then a key without HID usage (144)
			MacroElement keys = new MacroElement() { isKeycaptureMacro = true };
			foreach (int[] sc in new[] { new[] { 29, 1 }, new[] { 46, 1 }, new[] { 46, 0 }, new[] { 29, 0 }, new[] { 328, 1 }, new[] { 328, 0 }, new[] { 144, 1 } })
				keys.ScanCodes.Add(sc);
			string hex = "FD 05 ";
			MW.BuildMacroHex(keys, ref hex);
			Assert.Equal("FD 05 E0 06 FE 06 FE E0 52 FE 52 ", hex);
		}

		[Fact]
		public void HWMacroToHex_ScriptLinesBecomeTheHardwareCommands()
		{
			List<string> core = new List<string>()
			{
				"'<Save Buffer[\"Go\",\"a!\",1]>",
				"HW.SaveBuffer(\"Go\",\"a!\",1)",
				"'</Save Buffer[\"Go\",\"a!\",1]>",
				"HW.insertDelay(250)",
				"HW.SetGreenLED(2)",
				"HW.Repeat()",
			};
			string hex = "";
			MW.HWMacroToHex(core, null, ref hex, -1, -1, null);
			// FB repeat first; F1 buffer: a = 04, ! = Shift(E1) 1(1E) break(FE) Shift; F2 name "Go"; FD 25 x 10 ms; B3 06 02 green LED blinks
			Assert.Equal("FB FC 07 F1 05 04 E1 1E FE E1 FC 06 F2 04 01 01 47 6F FD 19 FC 03 B3 06 02 ", hex);
		}

		[Fact]
		public void FillScripTemplate_GenericSkeletonFilledForTheXK24IsItsDeviceTemplate()
		{
			Func<string, List<string>> read = name =>
			{
				using (StreamReader raw = new StreamReader(Path.Combine(Devices, name), true))
					return raw.ReadToEnd().Replace("\r\n", "\n").Split('\n').ToList();
			};
			Device device = LoadXK24();
			string filled;
			using (StreamReader raw = new StreamReader(Path.Combine(Devices, "Script_template.mw3"), true))
				filled = MW.FillScripTemplate(raw, device, 1029, 0, false);
			List<string> lines = Util.SplitScrLines(filled);
			List<string> expected = read(Path.Combine("XK-24", "Script_1029_template.mw3"));
			Func<List<string>, List<string>> body = l => l.Skip(l.FindIndex(new stringMatcher(MW.MWTAG1_).Match)).ToList();
			Assert.Equal(body(expected).Where(l => l != ""), body(lines).Where(l => l != ""));
			Assert.Equal(25, lines.Count(l => l.StartsWith("\t\tCase 10")));
			Assert.DoesNotContain(lines, l => l == "' Start Date: [MWTAG20]" || l == "' Last Update: [MWTAG21]");

			// a device's own template: only the device descriptor and the start date are filled
			XKDevice xkd = new XKDevice() { PID = 1028, UID = 7 };
			using (StreamReader raw = new StreamReader(Path.Combine(Devices, "XK-24", "Script_1029_template.mw3"), true))
				lines = Util.SplitScrLines(MW.FillScripTemplate(raw, xkd, true));
			Assert.Equal("\tDim MyDevice As Integer() = {1028, -1, 7} 'Device Descriptor [MWTAG8]", lines.Single(l => l.Contains(MW.MWTAG8)));
			Assert.Equal(expected.Where(l => !l.Contains(MW.MWTAG8) && !l.Contains(MW.MWTAG20) && l != ""),
				lines.Where(l => !l.Contains(MW.MWTAG8) && !l.Contains(MW.MWTAG20) && l != ""));
		}

		[Fact]
		public void SectionLookups_FindTheKeysCaseLayerAppAndStateLines()
		{
			List<string> lines = new List<string>()
			{
				"\t\tSelect Case CID 'Button Check Start [MWTAG9]",
				"\t\tCase 1001 'Key 1",
				"\t\t\tIf Layer2 = 1 'Layer Check [MWTAG16]",
				"\t\t\t\tIf AppName = \"notepad\" 'App Check [MWTAG15]",
				"\t\t\t\t\t" + MW.IF_PRESS,
				"\t\t\t\t\t" + MW.IF_RELEASE,
				"\t\t\t\t\t" + MW.ENDIF_PRESS_RELEASE,
				"\t\t\t\t" + MW.ELSE_APP,
				"\t\t\t\t" + MW.ENDIF_APP,
				"\t\t\t" + MW.ELSE_LAYER,
				"\t\t\t" + MW.ENDIF_LAYER,
				"\t\tCase 1002 'Key 2",
				"\t\t\t" + MW.IF_PRESS,
				"\t\t\t" + MW.IF_RELEASE,
				"\t\t\t" + MW.ENDIF_PRESS_RELEASE,
				"\t\tEnd Select 'Button Check End [/MWTAG9]",
			};
			XKDevice xkd = new XKDevice();
			xkd.XKControl.XKbutton.Add(new XKButton() { CID = 1001 });
			int start = -1, end = -1;
			Assert.True(MW.UpdateSectionIndexes(null, xkd, lines, 1001, ref start, ref end));
			Assert.Equal(new[] { 1, 10 }, new[] { start, end });
			// the last key ends at End Select; without a device state the description's buttons are used
			Device device = new Device();
			device.input.generalData.buttons.Add(new MWLib.Button() { cid = 1002 });
			Assert.True(MW.UpdateSectionIndexes(device, null, lines, 1002, ref start, ref end));
			Assert.Equal(new[] { 11, 14 }, new[] { start, end });
			start = end = -1;
			Assert.False(MW.UpdateSectionIndexes(null, xkd, lines, 1002, ref start, ref end));

			Assert.Equal(2, MW.LayerExistsForCID(lines, 1, 10, new Layer() { DisplayName = "Layer_2", VarName = "Layer2" }));
			Assert.Equal(9, MW.LayerExistsForCID(lines, 1, 10, new Layer()));
			Assert.Equal(3, MW.AppExistsForCID(lines, 1, 10, new App() { ProcessName = "notepad" }));
			Assert.Equal(7, MW.AppExistsForCID(lines, 1, 10, new App()));
			Assert.Equal(-1, MW.AppExistsForCID(lines, 11, 14, new App() { ProcessName = "notepad" }));
			Assert.Equal(3, MW.AppExistsForLayer(lines, 2, 10, new App() { ProcessName = "notepad" }));
			Assert.Equal(5, MW.GetIndexForState(lines, 3, 10, MW.IF_RELEASE));
		}

		[Fact]
		public void GetMacroForScope_PicksTheListOfTheGuiModeAndTheMacroOfTheScope()
		{
			App notepad = new App() { ProcessName = "notepad", DisplayName = "Notepad" };
			Layer layer2 = new Layer() { DisplayName = "Layer_2", VarName = "Layer2" };
			Macro sw = new Macro(), swRelease = new Macro() { App = notepad, Layer = layer2, MacroState = MacroState.Released }, hw = new Macro();
			XKButton key = new XKButton() { MacroSW = new List<Macro>() { sw, swRelease }, MacroHW_scr = new List<Macro>() { hw } };

			Assert.Same(key.MacroSW, MW.GetMacroForScope(key, GUIMode.soft_std));
			Assert.Same(key.MacroSW, MW.GetMacroForScope(key, GUIMode.soft_layering));
			Assert.Same(key.MacroHW_scr, MW.GetMacroForScope(key, GUIMode.hard_std));
			Assert.Null(MW.GetMacroForScope(key, GUIMode.edit));

			Assert.Same(swRelease, MW.GetMacroForScope(key, GUIMode.soft_std, new App() { ProcessName = "notepad" }, new Layer() { DisplayName = "Layer_2" }, MacroState.Released));
			Assert.Null(MW.GetMacroForScope(key, GUIMode.soft_std, notepad, layer2, MacroState.Pressed));
			Assert.Same(hw, MW.GetMacroForScope(key, GUIMode.hard_layering, Scope.AppDefault_SW, Scope.LayerDefault_SW, MacroState.Pressed));

			Assert.Equal(1, MW.GetMacroIndexForScope(key, GUIMode.soft_std, notepad, layer2, MacroState.Release));
			Assert.Equal(0, MW.GetMacroIndexForScope(key, GUIMode.hard_std, new App(), new Layer(), MacroState.Press));
			Assert.Equal(-1, MW.GetMacroIndexForScope(key, GUIMode.Offline, new App(), new Layer(), MacroState.Pressed));
		}

		[Fact]
		public void LoadUserAppSetting_FirstRunReadsTheTemplateThenSavedValuesAndRepairsEmptyOnes()
		{
			// first run as FormMain: the template is written to the user's settings file, then read
			string path = Path.Combine(tmp, MW.APPSETTINGS_FOLDER, "app.xml");
			MW.ScriptFileWrite(path, false, Encoding.Unicode, File.ReadAllText(Path.Combine(MW.STARTDIR, "AppSettingTemplate.xml")));
			Font font = null;
			string mode = null, errLog = null;
			bool hw = false, wizards = false, adv = false;
			MW.LoadUserAppSetting(path, ref font, ref mode, ref errLog, ref hw, ref wizards, ref adv);
			Assert.Equal(new object[] { 8.25f, "Normal", "1", true, true, true }, new object[] { font.Size, mode, errLog, hw, wizards, adv });

			ObjectXMLSerializer<AppSettings>.Save(new AppSettings() { Mode = "Invisible", EnableHWMode = "0", EnableAdvancedEditor = "0" }, path);
			Font before = font;
			MW.LoadUserAppSetting(path, ref font, ref mode, ref errLog, ref hw, ref wizards, ref adv);
			Assert.Same(before, font);
			Assert.Equal(new object[] { "Invisible", "1", false, true, false }, new object[] { mode, errLog, hw, wizards, adv });
			AppSettings saved = ObjectXMLSerializer<AppSettings>.Load(path);
			Assert.Equal(new[] { "+", "1" }, new[] { saved.Font, saved.ErrorLog });

			ObjectXMLSerializer<AppSettings>.Save(new AppSettings() { Font = "Arial", ErrorLog = "7" }, path);
			MW.LoadUserAppSetting(path, ref font, ref mode, ref errLog, ref hw, ref wizards, ref adv);
			Assert.Equal(new object[] { "", "1", true, true }, new object[] { mode, errLog, hw, adv });

			// a settings file that is no settings leaves the settings as they were
			File.WriteAllText(path, "<AppSettings><Font>Ari");
			mode = "Invisible";
			MW.LoadUserAppSetting(path, ref font, ref mode, ref errLog, ref hw, ref wizards, ref adv);
			Assert.Equal(new object[] { "Invisible", "1", true, true }, new object[] { mode, errLog, hw, adv });
		}

		[Fact]
		public void GetInputReportType_ClassifiesReportsByTheirDataTypeBytes()
		{
			Device device = LoadXK24();
			Func<byte, byte, InputReport> report = (type, keys) =>
			{
				byte[] data = new byte[33];
				data[2] = type;
				data[3] = keys;
				return MW.GetInputReportType(device, data);
			};
			Assert.Equal(InputReport.KEY_BUTTON_REPORT, report(0, 1));
			Assert.Equal(InputReport.DeviceState, report(3, 0));
			Assert.Equal(InputReport.Descriptors, report(214, 0));
			Assert.Equal(InputReport.DumpEeprom, report(191, 0));
			Assert.Equal(InputReport.None, report(5, 0));

			// a comparison rule, and a report that needs all its bytes
			SortedList<string, SortedList<byte, string>> rules = new SortedList<string, SortedList<byte, string>>()
			{
				{ "Acknowledgement", new SortedList<byte, string>() { { 1, ">= 200" } } },
				{ "Dongle", new SortedList<byte, string>() { { 1, "68" }, { 2, "111" } } },
			};
			Assert.Equal(InputReport.Acknowledgement, MW.GetInputReportType(rules, new byte[] { 0, 214, 0 }));
			Assert.Equal(InputReport.Dongle, MW.GetInputReportType(rules, new byte[] { 0, 68, 111 }));
			Assert.Equal(InputReport.None, MW.GetInputReportType(rules, new byte[] { 0, 68, 110 }));
		}
	}
}
