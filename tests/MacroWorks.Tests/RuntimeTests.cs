using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using MW3r;
using MWLib;
using MWLib.XML;
using Xunit;

namespace MacroWorks.Tests
{
	/// <summary>
	/// FormMain started as Program.Main starts it, with one simulated XK-24 (PID 1029, Unit ID 3) in PIEHID_SIM
	/// and the settings and scripts in a temporary folder.
	/// </summary>
	public sealed class RuntimeFixture : IDisposable
	{
		public readonly string Root = Path.Combine(Path.GetTempPath(), "mwruntimetests", Guid.NewGuid().ToString("N"));
		public readonly FormMain Form;

		public string Sim => Path.Combine(Root, "sim");

		public RuntimeFixture()
		{
			Directory.CreateDirectory(Sim);
			File.WriteAllText(Path.Combine(Sim, "devices"), "1029 3 1\n");
			Environment.SetEnvironmentVariable("PIEHID_SIM", Sim);
			string appData = Path.Combine(Root, "MacroWorks 3");
			MW.LOCALAPPDATADIR = appData;
			MW.MyScriptsPath = Path.Combine(appData, MW.SCRIPTS_FOLDER);
			MW.PATH_LOCALAPPSETTING = Path.Combine(appData, MW.APPSETTINGS_PATH);
			MW.BackUpDirPath = Path.Combine(MW.MyScriptsPath, MW.BACKUP_FOLDER);
			MW.ERRORLOG = appData + "\\ErrorLog.txt";
			Environment.CurrentDirectory = MW.STARTDIR;
			Form = new FormMain(new Program());
			IntPtr handle = Form.Handle;
		}

		// the connected devices, one `PID UID Version` a line: a line added plugs a device, one removed unplugs it
		public void Plug(string devices) => File.WriteAllText(Path.Combine(Sim, "devices"), devices);

		// the window's messages (WM_DEVICECHANGE, the Plugins folder's watcher) handled until `done`, 30 s unless told
		public static bool Until(Func<bool> done, int seconds = 30)
		{
			for (int i = 0; i < seconds * 50 && !done(); i++, Thread.Sleep(20))
				Application.DoEvents();
			return done();
		}

		public void Dispose()
		{
			FormMain.CloseInterfaceAll();
			Form.Dispose();
			Environment.SetEnvironmentVariable("PIEHID_SIM", null);
			Directory.Delete(Root, true);
		}
	}

	[CollectionDefinition("Runtime", DisableParallelization = true)]
	public class RuntimeCollection : ICollectionFixture<RuntimeFixture>
	{
	}

	[Collection("Runtime")]
	public class RuntimeTests
	{
		readonly RuntimeFixture fx;

		public RuntimeTests(RuntimeFixture fixture)
		{
			fx = fixture;
		}

		XKDevice XK24 => FormMain.XKdevices.Single(d => d.DevID == 0);

		// the output reports in PIEHID_SIM/output, waiting up to 30 s for one of the device that starts with `bytes`
		List<string> Output(string bytes, int device = 0)
		{
			List<string> lines = null;
			RuntimeFixture.Until(() =>
			{
				using (FileStream fs = new FileStream(Path.Combine(fx.Sim, "output"), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
					lines = new StreamReader(fs).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
				return lines.Any(l => l.StartsWith(device + " " + bytes + " "));
			});
			return lines;
		}

		[Fact]
		public void Runtime_EnumerationBuildsTheXKDeviceFromItsDescription()
		{
			XKDevice xkd = XK24;
			Assert.Equal(new object[] { 1029, 3, "XK-24", true }, new object[] { xkd.PID, xkd.UID, xkd.DeviceName, xkd.Online });
			Device device = ObjectXMLSerializer<Device>.Load(Path.Combine(MW.DEVDIRPATH, "XK-24", "ReportConfig.xml"));
			Assert.Equal(device.input.generalData.buttons.Select(b => b.Name + " " + b.cid + " " + b.Byte + "." + b.Bit),
				xkd.XKControl.XKbutton.Select(b => b.Name + " " + b.CID + " " + b.Byte + "." + b.Bit));
			Assert.Equal(Path.Combine(MW.MyScriptsPath, "XK-24", "Script_1029_3.mw3"), xkd.ScriptPath.Replace('\\', '/'));
			Assert.Contains("Dim MyDevice As Integer() = {1029, -1, 3}", MW.GetScriptSource(xkd.ScriptPath));
			// descriptor values asked for together come back once each: Unit ID 3, firmware version 1
			Assert.Equal(new[] { 3, 1 }, FormMain.GetDeviceDescriptor(xkd, new List<string> { "UnitID", "Version" }));
		}

		[Fact]
		public void Runtime_TheGeneratedScriptRunsItsXKEventOnAKeyReport()
		{
			XKDevice xkd = XK24;
			Assert.NotNull(xkd.ScriptInterface);
			// the editor's reload of the script with a macro in Key 7's press and release branches
			List<string> lines = Util.SplitScrLines(xkd.ScriptSource);
			int key7 = lines.FindIndex(l => l.Contains("Case 1007 "));
			lines.Insert(key7 + 2, "\t\t\t\tMW3.ToggleBacklight(MyDevice)");
			lines.Insert(key7 + 4, "\t\t\t\tMW3.WriteDeviceData(MyDevice, New Byte() {&HBB, 1, 2})");
			Assert.Null(FormMain.BuildDeviceScript(ref xkd, MW.ScriptLinesToString(lines)));

			// Key 7 = byte 4 bit 0 of a report with Unit ID 3 in byte 1
			File.AppendAllText(Path.Combine(fx.Sim, "input"), "0 00 03 00 00 01\n");
			Assert.Single(Output("00 B8"), l => l.StartsWith("0 00 B8 "));
			File.AppendAllText(Path.Combine(fx.Sim, "input"), "0 00 03 00 00 00\n");
			Assert.Contains(Output("00 BB 01 02"), l => l.StartsWith("0 00 BB 01 02 "));
		}

		[Fact]
		public void Runtime_HotPlugReachesTheDeviceList_ThePluginsDeviceChange_AndTheScriptsTheActiveApplication()
		{
			XKDevice xkd = XK24;
			string script = xkd.ScriptSource;
			// a plugin made of the device script: it reports each device change to the device with Unit ID 3
			string plugin = Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER, "Watcher.dll");
			VisualBasicCompilation compilation = VisualBasicCompilation.Create("Watcher",
				new[] { VisualBasicSyntaxTree.ParseText(script.Replace("hotplug As Boolean) Implements Interfaces.IScript.DeviceChange",
					"hotplug As Boolean) Implements Interfaces.IScript.DeviceChange\r\nMW3.WriteDeviceData(MyDevice, New Byte() {&HBB, CByte(DevInfo(2)), CByte(If(hotplug, 1, 0))})")) },
				new[] { typeof(object), typeof(Uri), typeof(Interfaces.IScript) }.Select(t => MetadataReference.CreateFromFile(t.Assembly.Location)),
				new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary).WithEmbedVbCoreRuntime(true));
			// the device script, as the editor keeps it, reports the length of the foreground application's title it is told of
			xkd.ScriptSource = script.Replace("AppName = ActiveAppName", "AppName = ActiveAppName : MW3.WriteDeviceData(MyDevice, New Byte() {&HBB, &HFF, CByte(ActiveAppTitle.Length)})");
			using (Form app = new Form() { Text = "MyApp", StartPosition = FormStartPosition.Manual, Bounds = Screen.PrimaryScreen.Bounds })
			{
				try
				{
					Assert.True(compilation.Emit(plugin).Success);
					app.Show();
					fx.Plug("1029 3 1\n1029 4 1\n");
					Assert.Contains(Output("00 BB 04 01"), l => l.StartsWith("0 00 BB 04 01 "));
					Assert.Contains(FormMain.XKdevices, d => d.UID == 4 && d.DevID == 1);
					Assert.Contains(Output("00 BB FF 05"), l => l.StartsWith("0 00 BB FF 05 "));
					fx.Plug("1029 3 1\n");
					Assert.Contains(Output("00 BB 04 00"), l => l.StartsWith("0 00 BB 04 00 "));
					Assert.DoesNotContain(FormMain.XKdevices, d => d.UID == 4 && d.DevID >= 0);
				}
				finally
				{
					fx.Plug("1029 3 1\n");
					File.Delete(plugin);
					FormMain.BuildDeviceScript(ref xkd, script);
				}
			}
		}

		[Fact]
		public void Runtime_AUnitIDConflictIsArbitrated_TheConflictingIDIsRefused_AGoodOneWritten()
		{
			List<string> answered = new List<string>();
			using (System.Windows.Forms.Timer user = new System.Windows.Forms.Timer() { Interval = 50 })
			{
				// in UIDArbitrator the user types the conflicting Unit ID 3, then 4
				user.Tick += delegate
				{
					Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
					if (box == null || answered.Count == 3) return;
					if (box is UIDArbitrator)
						box.Controls.Find("textBoxUID", true)[0].Text = answered.Count == 0 ? "3" : "4";
					answered.Add(box.Text);
					// clicked after the tick: a dialog shown by the click gets ticks of its own
					box.BeginInvoke(new Action(((IButtonControl)(box is UIDArbitrator ? box.Controls.Find("buttonOK", true)[0] : box.Controls.OfType<System.Windows.Forms.Button>().First())).PerformClick));
				};
				user.Start();
				try
				{
					fx.Plug("1029 3 1\n1029 3 1\n");
					Assert.True(RuntimeFixture.Until(() => answered.Count == 3));
					Assert.Equal(new[] { "Unit ID Conflict", "Conflicting Unit ID Selected", "Unit ID Conflict" }, answered);
					Assert.Contains(Output("00 BD 04", 1), l => l.StartsWith("1 00 BD 04 "));
					// the device now reports Unit ID 4
					Assert.True(RuntimeFixture.Until(() => File.ReadAllText(Path.Combine(fx.Sim, "devices")) == "1029 3 1\n1029 4 1\n"));
				}
				finally
				{
					fx.Plug("1029 3 1\n");
					RuntimeFixture.Until(() => !FormMain.XKdevices.Any(d => d.UID == 4 && d.DevID >= 0));
				}
			}
		}

		[Fact]
		public void Runtime_SetLEDWritesTheIndexedLEDReportAndSetLEDBitsTheBitsOfAllLitLEDs()
		{
			int[] myDevice = { 1029, -1, 3 };
			((Interfaces.MW3)fx.Form).SetLED(myDevice, 3001, 1);
			Assert.StartsWith("0 00 B3 06 01 00 ", Output("00 B3").Last());
			// green stays lit: red on gives bits 6 and 7, green off then bit 7 alone
			FormMain.SetLEDBits(XK24, 3002, 1);
			Assert.StartsWith("0 00 BA C0 00 ", Output("00 BA").Last());
			FormMain.SetLEDBits(XK24, 3001, 0);
			Assert.StartsWith("0 00 BA 80 00 ", Output("00 BA").Last());
		}
	}
}
