/*
 * Gathers process-wide helpers for a macro-programming tool: shared paths and script tag strings,
 * scan-code and HID-usage lookup tables, and routines that read device XML, edit script source,
 * find devices and buttons, and turn macros into hex strings for a device's hardware mode. The
 * static constructor derives the remaining paths and fills the lookup tables before any member is
 * used. Script editing works on lists of lines: bracketed tags such as "[MWTAG9]" mark sections,
 * search helpers return line indexes, and extract and insert helpers use those indexes to move
 * blocks, after which the lines are joined back into one CRLF-separated string. Output and input
 * report tables are copied out of the parsed device configuration keyed by type name, and incoming
 * report bytes are matched against the input table to name the report. Macro conversion looks each
 * scan code up in scantohid and parses "HW." calls out of script lines, appending space-separated
 * hex tokens to a string the caller owns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.CodeDom.Compiler;
using System.Net;
using System.Drawing;
using System.Threading;
using MWLib.XML;

namespace MWLib
{
		/// <summary>
		/// Every member is static, so the path fields and lookup tables below exist once per
		/// process and are shared by all callers; the static constructor runs once before first
		/// access, after the field initializers.
		/// </summary>
		public static class MW
		{
				public const char UpArrow = '\u2191';
				public const char DownArrow = '\u2193';
				/// <summary>
				/// Selects what ScriptFileWrite saves beside the script: Converted writes the
				/// original text as a .old file, Updated writes a copy of the new text as a .bkp
				/// file, and None writes no backup.
				/// </summary>
				public enum ScriptBackup { Converted, Updated, None };
				// command bytes written to the device to convert it back: conv = change PID/endpoints, hwbet = MW II hardware mode
				public enum HWDataID : byte { conv = 0xCC, hwbet = 0xBE };
				public const string SCRPLT_PARAM_NAME = "lbl_";
				public const string SCRPLT_VALUE = "lbl_data_";
				public const string SCRPLT_TXTINPUT = "txt_data_";
				public const string SCRPLT_PARAM_UNIT = "lbl_unit_";
				public const string APPNAME = "MacroWorks 3.1";
				public const string COMPANYNAME = "Example Vendor";
				/// <summary>
				/// Relative path joined with both LOCALAPPDATADIR and STARTDIR further down, so the
				/// per-user settings file and the installed settings file share one layout.
				/// </summary>
				public const string APPSETTINGS_PATH = "AppSettings\\app.xml";
				public const string APPSETTINGS_FOLDER = "AppSettings";
				public const string DEVICEDIR = "Devices";
				public const string BACKUP_FOLDER = "Backup";
				public const string IMAGESDIR = "Images";
				public const string MACROS_FOLDER = "Macros";
				public const string MYMACROS_FOLDER = "MyMacros";
				public const string SCRIPTS_FOLDER = "MyScripts";
				public const string SCRIPT_NAME = "Script";
				public const string RUN_FOLDER = "Run";
				public const string PLUGIN_FOLDER = "Plugins";
				public const string INTERFACELIBPATH = "Interfaces.dll";
				public const string TXT_NODEVICE = "No Device Connected";
				public const string VersionXMLURL = "http://www.vendor.example/software/mw3Version.xml";
				public const string HelpPath = "Help\\help.html";
				public const string AdvHelpPath = "Help\\Advanced Programming.html";
				public const uint PACKED_MACROS_MAX_LEN = 4060;
				/// <summary>
				/// These full script lines are inserted by FillScripTemplate after AddTabTo(3);
				/// everything after the apostrophe is a script comment whose bracketed tag is what
				/// later searches look for, so the tag text must stay exactly as it is.
				/// </summary>
				public const string IF_PRESS = "If State 'Pressed          [MWTAG10]";
				public const string IF_RELEASE = "Else 'Released             [MWTAG11]";
				public const string ENDIF_PRESS_RELEASE = "End If 'Press-Release      [/MWTAG10/MWTAG11]";
				public const string ELSE_APP = "Else 'App Check          [MWTAG15]";
				public const string ENDIF_APP = "End If 'End App Check    [/MWTAG15]";
				public const string ELSE_LAYER = "Else 'Layer Check          [MWTAG16]";
				/// <summary>
				/// LayerInsertIndex searches for the literal tail "'End Layer Check [/MWTAG16]" of
				/// this line, so its wording and spacing must keep matching that search.
				/// </summary>
				public const string ENDIF_LAYER = "End If 'End Layer Check [/MWTAG16]";
				public const string HWTAG1 = "[HWTAG1]";
				public const string HWTAG2 = "[HWTAG2]";
				public const string HWTAG3 = "[HWTAG3]";
				/// <summary>
				/// Opening tags and their slash-prefixed closing partners bracket sections of a
				/// script, and the helpers below find sections by these strings, as in the Contains
				/// tests of GetScriptRotation. Because each tag keeps its brackets, "[MWTAG1]" is
				/// not found inside "[MWTAG10]", and an opening tag is not found inside its own
				/// closing tag.
				/// </summary>
				public const string MWTAG1 = "[MWTAG1]";
				public const string MWTAG1_ = "[/MWTAG1]";
				public const string MWTAG2 = "[MWTAG2]";
				public const string MWTAG2_ = "[/MWTAG2]";
				public const string MWTAG3 = "[MWTAG3]";
				public const string MWTAG3_ = "[/MWTAG3]";
				public const string MWTAG4 = "[MWTAG4]";
				public const string MWTAG4_ = "[/MWTAG4]";
				public const string MWTAG5 = "[MWTAG5]";
				public const string MWTAG5_ = "[/MWTAG5]";
				public const string MWTAG6 = "[MWTAG6]";
				public const string MWTAG6_ = "[/MWTAG6]";
				public const string MWTAG7 = "[MWTAG7]";
				public const string MWTAG7_ = "[/MWTAG7]";
				public const string MWTAG8 = "[MWTAG8]";
				public const string MWTAG9 = "[MWTAG9]";
				public const string MWTAG9_ = "[/MWTAG9]";
				public const string MWTAG10 = "[MWTAG10]";
				public const string MWTAG11 = "[MWTAG11]";
				public const string MWTAG10_11_ = "[/MWTAG10/MWTAG11]";
				public const string MWTAG12 = "[MWTAG12]";
				public const string MWTAG12_ = "[/MWTAG12]";
				public const string MWTAG13 = "[MWTAG13]";
				public const string MWTAG13_ = "[/MWTAG13]";
				public const string MWTAG14 = "[MWTAG14]";
				public const string MWTAG14_ = "[/MWTAG14]";
				public const string MWTAG15 = "[MWTAG15]";
				public const string MWTAG15_ = "[/MWTAG15]";
				public const string MWTAG16 = "[MWTAG16]";
				public const string MWTAG16_ = "[/MWTAG16]";
				public const string MWTAG17 = "[MWTAG17]";
				public const string MWTAG17_ = "[/MWTAG17]";
				public const string MWTAG18 = "[MWTAG18]";
				public const string MWTAG19 = "[MWTAG19]";
				public const string MWTAG20 = "[MWTAG20]";
				public const string MWTAG21 = "[MWTAG21]";
				/// <summary>
				/// Lookup tables filled by FillScanHidMap: scantohid is indexed by scan code,
				/// hidtoscan by HID usage, and scantochar gives a display name for a scan code;
				/// indexes never assigned stay 0 or the empty string. Scan codes above 255 appear
				/// as hidtoscan values and in a few scantohid and scantochar entries.
				/// </summary>
				public static int[] scantohid = new int[512];
				public static int[] hidtoscan = new int[512];
				public static string[] scantochar = new string[512];
				/// <summary>
				/// Folder holding this library's assembly; the Devices, Images and global settings
				/// paths are all built from it.
				/// </summary>
				public static string STARTDIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				/// <summary>
				/// Per-user data root: the local application data folder, then a subfolder named by
				/// COMPANYNAME, then a fixed product subfolder; the script folder, error log and
				/// local settings path are placed under it.
				/// </summary>
				public static string LOCALAPPDATADIR = Path.Combine(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), COMPANYNAME), "MacroWorks 3");
				public static string MyScriptsPath = Path.Combine(LOCALAPPDATADIR, SCRIPTS_FOLDER);
				public static string ERRORLOG;
				public static string DEVDIRPATH;
				public static string APPVERSION;
				public static string PATH_LOCALAPPSETTING = Path.Combine(LOCALAPPDATADIR, APPSETTINGS_PATH);
				public static string PATH_GLOBALAPPSETTING = Path.Combine(STARTDIR, APPSETTINGS_PATH);
				public static string BackUpDirPath;
				/// <summary>
				/// Visible symbols shown in place of a CRLF and a tab by FormatEscapeChars and
				/// turned back by ReplaceEscapeCharsRev; the string copies below are what those
				/// Replace calls use.
				/// </summary>
				public static char ReturnSymb = '¶';
				public static char TabSymb = '→';
				/// <summary>
				/// Typographic double quotes that FormatEscapeChars turns into straight ones before
				/// doubling them.
				/// </summary>
				public static char QutationMarkLeftDouble = '“';
				public static char QutationMarkRightDouble = '”';
				public static string ReturnStr = ReturnSymb.ToString();
				public static string TabStr = TabSymb.ToString();
				public static bool junk = false;
				public static string junk1 = "";
				public static string ERR_WHOLEKEYMACRO_EXISTS =
						"There is a 'whole-key' macro already programmed for this button. You cannot program another macro." +
						"  You need to remove the whole-key macro to proceed.";
				public static string WARN_WHOLEKEYMACRO_DELETE =
						"You have selected to delete a 'whole-key' macro. Proceed?";

				/// <summary>
				/// Field initializers run first in declaration order, so STARTDIR, LOCALAPPDATADIR
				/// and MyScriptsPath already hold their values when this body builds the paths that
				/// depend on them.
				/// </summary>
				static MW()
				{
						ERRORLOG = LOCALAPPDATADIR + "\\ErrorLog.txt";
						DEVDIRPATH = Path.Combine(STARTDIR, DEVICEDIR);
						BackUpDirPath = Path.Combine(MyScriptsPath, BACKUP_FOLDER);
						// AssemblyName.GetAssemblyName resolves the relative file name against the
						// current working directory; if that file is missing or is not an
						// assembly, the catch falls back to the version of the assembly running
						// this code.
						try { MW.APPVERSION = AssemblyName.GetAssemblyName("MacroWorks3r.exe").Version.ToString(); }
						catch { MW.APPVERSION = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
						// Must run before any macro conversion, since BuildMacroHex,
						// BuildMacroHexMWII and HWMacroToHex read scantohid.
						FillScanHidMap();
				}

				/// <summary>
				/// Copies the command and control byte lists of each output command read below out
				/// of the parsed device configuration into OutputReports. Each entry is keyed by
				/// the runtime type name of the configuration object, not by the property name, so
				/// lookups such as the "SetBacklightRGB" key in HWMacroToHex depend on those type
				/// names, and two properties of one type would share a single entry with the later
				/// block winning. Existing keys are overwritten, so calling again refreshes the
				/// table in place.
				/// </summary>
				public static void GetOutputReportsFromConfig(Device device, ref SortedList<string, OutputBytes> OutputReports)
				{
						string normKey = "";
						List<OutputCommandBytes> cBytes = new List<OutputCommandBytes>();
						List<OutputControlBytes> puBytes = new List<OutputControlBytes>();
						OutputBytes o = new OutputBytes(new List<OutputCommandBytes>(), new List<OutputControlBytes>());

						// Every block follows the same steps: take the key, build fresh lists so
						// no entry shares a list with another, copy each CommandByte and
						// ControlByte into its output form in configuration order, and store the
						// pair.
						normKey = device.output.SetLed.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetLed.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetLed.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						// SortedList.Add throws on a key already present, so an existing key is
						// replaced through the indexer instead.
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.IndexLed1.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.IndexLed1.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.IndexLed1.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.IndexLed2.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.IndexLed2.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.IndexLed2.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.IndexLed3.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.IndexLed3.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.IndexLed3.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.IndexLed4.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.IndexLed4.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.IndexLed4.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetFreq.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetFreq.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetFreq.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetUID.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetUID.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetUID.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetTimeStamp.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetTimeStamp.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetTimeStamp.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetMode.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetMode.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetMode.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SendDescriptor.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SendDescriptor.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SendDescriptor.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.GetDeviceState.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.GetDeviceState.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.GetDeviceState.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetBacklight.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetBacklight.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetBacklight.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetBacklightP3.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetBacklightP3.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetBacklightP3.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						// The control bytes stored under this key are what HWMacroToHex scans for
						// a matching Cid when it converts SetSingleRGBBacklightLED.
						normKey = device.output.SetBacklightRGB.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetBacklightRGB.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetBacklightRGB.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetBacklightIntensity.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetBacklightIntensity.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetBacklightIntensity.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.IncrementalIntensity.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.IncrementalIntensity.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.IncrementalIntensity.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.ToggleBacklight.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.ToggleBacklight.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.ToggleBacklight.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.EnableScrLk.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.EnableScrLk.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.EnableScrLk.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.BacklightRows.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.BacklightRows.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.BacklightRows.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SaveBLState.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SaveBLState.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SaveBLState.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.ClearLCD.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.ClearLCD.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.ClearLCD.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.ShowPreSavedMessage.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.ShowPreSavedMessage.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.ShowPreSavedMessage.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.WriteLCD.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.WriteLCD.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.WriteLCD.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.EnableDisableReader.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.EnableDisableReader.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.EnableDisableReader.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.ControlBeep.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.ControlBeep.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.ControlBeep.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.BlinkDisplay.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.BlinkDisplay.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.BlinkDisplay.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.InitializeDevice.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.InitializeDevice.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.InitializeDevice.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SendKB.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SendKB.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SendKB.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SendJoy.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SendJoy.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SendJoy.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SuppressParse.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SuppressParse.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SuppressParse.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetReportRate.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetReportRate.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetReportRate.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;

						normKey = device.output.SetDigOutput.GetType().Name;
						cBytes = new List<OutputCommandBytes>();
						puBytes = new List<OutputControlBytes>();
						foreach (CommandByte cb in device.output.SetDigOutput.CommandBytes)
						{
								cBytes.Add(new OutputCommandBytes(cb.Byte, cb.Value, cb.Name));
						}
						foreach (ControlByte pub in device.output.SetDigOutput.ControlBytes)
						{
								puBytes.Add(new OutputControlBytes(pub.Byte, pub.Bit, pub.Value, pub.Name, pub.Cid));
						}
						o = new OutputBytes(cBytes, puBytes);
						if (!OutputReports.ContainsKey(normKey)) OutputReports.Add(normKey, o);
						else OutputReports[normKey] = o;
				}

				/// <summary>
				/// Builds, for each of the five input report kinds read below, a map from byte
				/// position in the report to the condition text that byte must meet, keyed by the
				/// configuration object's type name. A report with no datatypebytes gets no entry
				/// and leaves any earlier entry for that key untouched.
				/// </summary>
				public static void GetInputReportsFromConfig(Device device, ref SortedList<string, SortedList<byte, string>> InputReports)
				{
						SortedList<byte, string> dBytes = new SortedList<byte, string>();

						foreach (DataTypeByte dbyte in device.input.generalData.datatypebytes)
						{
								string hashInput = device.input.generalData.GetType().Name;
								// SortedList.Add throws ArgumentException if two datatypebytes of
								// one report name the same byte position.
								dBytes.Add(dbyte.Byte, dbyte.Value);
								// The same dBytes object is stored on the first pass and again on
								// later passes, so after the loop the entry holds every byte of
								// the report; a fresh list is made before the next report so two
								// reports never share one.
								if (!InputReports.ContainsKey(hashInput)) InputReports.Add(hashInput, dBytes);
								else InputReports[hashInput] = dBytes;
						}
						dBytes = new SortedList<byte, string>();
						foreach (DataTypeByte dbyte in device.input.deviceState.datatypebytes)
						{
								string hashInput = device.input.deviceState.GetType().Name;
								dBytes.Add(dbyte.Byte, dbyte.Value);
								if (!InputReports.ContainsKey(hashInput)) InputReports.Add(hashInput, dBytes);
								else InputReports[hashInput] = dBytes;
						}
						dBytes = new SortedList<byte, string>();
						foreach (DataTypeByte dbyte in device.input.descriptor.datatypebytes)
						{
								string hashInput = device.input.descriptor.GetType().Name;
								dBytes.Add(dbyte.Byte, dbyte.Value);
								if (!InputReports.ContainsKey(hashInput)) InputReports.Add(hashInput, dBytes);
								else InputReports[hashInput] = dBytes;
						}
						dBytes = new SortedList<byte, string>();
						foreach (DataTypeByte dbyte in device.input.dumpEeprom.datatypebytes)
						{
								string hashInput = device.input.dumpEeprom.GetType().Name;
								dBytes.Add(dbyte.Byte, dbyte.Value);
								if (!InputReports.ContainsKey(hashInput)) InputReports.Add(hashInput, dBytes);
								else InputReports[hashInput] = dBytes;
						}
						dBytes = new SortedList<byte, string>();
						foreach (DataTypeByte dbyte in device.input.acknowledgement.datatypebytes)
						{
								string hashInput = device.input.acknowledgement.GetType().Name;
								dBytes.Add(dbyte.Byte, dbyte.Value);
								if (!InputReports.ContainsKey(hashInput)) InputReports.Add(hashInput, dBytes);
								else InputReports[hashInput] = dBytes;
						}
						dBytes = new SortedList<byte, string>();
				}

				/// <summary>
				/// Appends one DescriptorInfo per configured descriptor entry to the caller's list
				/// without clearing it first, so calling twice with the same list lists each entry
				/// twice.
				/// </summary>
				public static void GetDescriptorDataFromConfig(Device device, ref List<DescriptorInfo> Descriptors)
				{
						foreach (DescriptorData d in device.input.descriptor.DescriptorByte)
						{
								DescriptorInfo dInfo = new DescriptorInfo();
								dInfo.Bit = d.Bit;
								dInfo.Byte = d.Byte;
								dInfo.Name = d.Name;
								Descriptors.Add(dInfo);
						}
				}

				/// <summary>
				/// Names the input report held in data by testing it against every configured
				/// report in sorted key order and returning the first whose byte conditions all
				/// hold, or InputReport.None when none does. This overload rebuilds the condition
				/// table from the configuration on each call.
				/// </summary>
				public static InputReport GetInputReportType(Device device, byte[] data)
				{
						InputReport reportType = InputReport.None;
						SortedList<string, SortedList<byte, string>> InputReports = new SortedList<string, SortedList<byte, string>>();
						GetInputReportsFromConfig(device, ref InputReports);
						List<string> report = new List<string>();
						foreach (KeyValuePair<string, SortedList<byte, string>> kvp in InputReports)
						{
								foreach (KeyValuePair<byte, string> kvp2 in kvp.Value)
								{
										// A condition holding a comparison operator followed by a
										// space, such as ">= 10", is evaluated as text: with
										// data[3] = 12 the string "12 >= 10" goes to
										// Util.EvaluateString. The operator needs its trailing
										// space, since "<5" is not caught here and falls to the
										// exact-value branch, where Convert.ToByte throws
										// FormatException.
										if (kvp2.Value.Contains("< ") || kvp2.Value.Contains("> ") || kvp2.Value.Contains("<= ") || kvp2.Value.Contains(">= "))
										{
												// data is indexed by the configured byte position,
												// so data shorter than the highest position throws
												// IndexOutOfRangeException.
												if (!Util.EvaluateString(data[kvp2.Key].ToString() + " " + kvp2.Value))
												{
														// A failed condition records "None" and stops
														// checking this report.
														report.Add("None");
														break;
												}
												else
												{
														report.Add(kvp.Key);
												}
										}
										else if (kvp2.Value.Contains("|"))
										{
												// A value "a|b" accepts either of two byte values;
												// only the first two alternatives are read. A miss
												// records "None" but, unlike the other branches,
												// does not break, so later bytes are still checked
												// even though the report can no longer match.
												string[] vals = kvp2.Value.Split('|');
												byte val1 = Convert.ToByte(vals[0]);
												byte val2 = Convert.ToByte(vals[1]);
												if (data[kvp2.Key] == val1 || data[kvp2.Key] == val2)
												{
														report.Add(kvp.Key);
												}
												else
												{
														report.Add("None");

												}
										}
										else
										{
												// Plain value: the byte must equal it exactly, e.g.
												// "2" matches only when the byte at that position is
												// 2.
												if (data[kvp2.Key] != Convert.ToByte(kvp2.Value))
												{
														report.Add("None");
														break;
												}
												else
												{
														report.Add(kvp.Key);
												}
										}
								}

								// The report matches only when at least one condition was checked,
								// no "None" was recorded and every recorded name is the same; e.g.
								// conditions {0: "2", 3: ">= 10"} against data[0] = 2 and data[3]
								// = 12 record the report name twice and match, if
								// Util.EvaluateString accepts the comparison.
								bool truth = true;
								string reportName = "";
								if (report.Count() < 1) truth = false;
								foreach (string s in report)
								{
										if (s == "None")
										{
												truth = false;
												break;
										}

										if (reportName == "") reportName = s;
										else if (s != reportName)
										{
												truth = false;
												break;
										}
								}
								if (truth)
								{
										// Enum.Parse ignores case but throws ArgumentException
										// when the configuration type name is not an InputReport
										// member.
										reportType = (InputReport)Enum.Parse(typeof(InputReport), reportName, true);
										break;
								}
								else
								{
										// Each report starts with an empty list so a failed
										// report's entries cannot spoil the next one.
										report = new List<string>();
								}
						}
						return reportType;
				}

				/// <summary>
				/// Same matching as the overload above, against a table built once by
				/// GetInputReportsFromConfig, which spares rereading the configuration for every
				/// incoming report.
				/// </summary>
				public static InputReport GetInputReportType(SortedList<string, SortedList<byte, string>> InputReports, byte[] data)
				{
						List<string> report = new List<string>();
						InputReport reportType = InputReport.None;
						foreach (KeyValuePair<string, SortedList<byte, string>> kvp in InputReports)
						{
								foreach (KeyValuePair<byte, string> kvp2 in kvp.Value)
								{
										if (kvp2.Value.Contains("< ") || kvp2.Value.Contains("> ") || kvp2.Value.Contains("<= ") || kvp2.Value.Contains(">= "))
										{
												if (!Util.EvaluateString(data[kvp2.Key].ToString() + " " + kvp2.Value))
												{
														report.Add("None");
														break;
												}
												else
												{
														report.Add(kvp.Key);
												}
										}
										else if (kvp2.Value.Contains("|"))
										{
												string[] vals = kvp2.Value.Split('|');
												byte val1 = Convert.ToByte(vals[0]);
												byte val2 = Convert.ToByte(vals[1]);
												if (data[kvp2.Key] == val1 || data[kvp2.Key] == val2)
												{
														report.Add(kvp.Key);
												}
												else
												{
														report.Add("None");

												}
										}
										else
										{
												if (data[kvp2.Key] != Convert.ToByte(kvp2.Value))
												{
														report.Add("None");
														break;
												}
												else
												{
														report.Add(kvp.Key);
												}
										}
								}

								bool truth = true;
								string reportName = "";
								if (report.Count() < 1) truth = false;
								foreach (string s in report)
								{
										if (s == "None")
										{
												truth = false;
												break;
										}

										if (reportName == "") reportName = s;
										else if (s != reportName)
										{
												truth = false;
												break;
										}
								}
								if (truth)
								{
										reportType = (InputReport)Enum.Parse(typeof(InputReport), reportName, true);
										break;
								}
								else
								{
										report = new List<string>();
								}
						}
						return reportType;
				}

				/// <summary>
				/// Writes newScr to path, creating the script's folder first, and then writes the
				/// backup chosen by createBackup. The backup folder is built by Util.BuildFilePath
				/// from LOCALAPPDATADIR, BACKUP_FOLDER and the name of the script's folder, and it
				/// is created even when createBackup is None.
				/// </summary>
				public static void ScriptFileWrite(string path, bool append, Encoding encoding, string newScr, string origScr = null, ScriptBackup createBackup = ScriptBackup.None)
				{
						// Backup files reuse the script's name without its extension, so a script
						// X.txt backs up as X.old or X.bkp.
						string filename = Path.GetFileNameWithoutExtension(path);
						if (!Directory.Exists(Directory.GetParent(path).ToString()))
						{
								Directory.CreateDirectory(Directory.GetParent(path).ToString());
						}

						string backup = Util.BuildFilePath(LOCALAPPDATADIR, BACKUP_FOLDER, Directory.GetParent(path).Name);
						if (!Directory.Exists(backup))
						{
								Directory.CreateDirectory(backup);
						}
						// append false overwrites the file; true adds newScr at its end. The
						// script is written before any backup, so a failing backup leaves the new
						// script already saved.
						using (StreamWriter writer = new StreamWriter(path, append, encoding))
						{
								writer.Write(newScr);
								writer.Close();
						}

						if (createBackup != ScriptBackup.None)
						{
								// Converted keeps the text from before conversion; with origScr
								// null or empty nothing is written.
								if (createBackup == ScriptBackup.Converted && !String.IsNullOrEmpty(origScr))
								{
										SaveScriptAsOld(Path.Combine(backup, filename + ".old"), origScr, append, encoding);
								}
								else if (createBackup == ScriptBackup.Updated)
								{
										// Updated saves a copy of the new text with the same
										// append flag, so with append true the .bkp grows on every
										// save.
										using (StreamWriter writer = new StreamWriter(Path.Combine(backup, filename + ".bkp"), append, encoding))
										{
												writer.Write(newScr);
												writer.Close();
										}
								}
						}
				}

				public static void SaveScriptAsOld(string path, string source, bool append, Encoding encoding)
				{
						using (StreamWriter writer = new StreamWriter(path, append, encoding))
						{
								writer.Write(source);
								writer.Close();
						}
				}

				/// <summary>
				/// Returns the value of the first parameter whose ParamIndex equals index, or null
				/// when none does.
				/// </summary>
				public static string GetFuncParamValFromIndex(ScripletFunc sfc, int index)
				{
						foreach (FuncParam sp in sfc.FuncParams)
						{
								if (sp.ParamIndex == index)
								{
										return sp.ParamVal;
								}
						}
						return null;
				}

				/// <summary>
				/// Refreshes the last-update comment line tagged MWTAG21 with the current local
				/// time in the current culture's format, replacing the whole line. The source is
				/// rebuilt through ScriptLinesToString even when no tag line exists, which trims
				/// leading and trailing whitespace from the whole script.
				/// </summary>
				private static void UpdateScriptTimeStamp(ref XKDevice xkd)
				{
						if (xkd == null) return;
						DateTime timeLast = DateTime.Now;
						List<string> lines = Util.SplitScrLines(xkd.ScriptSource);
						int index = lines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG21)).Match));
						if (index >= 0)
						{
								lines[index] = "' Last Update: " + timeLast.ToString() + ' ' + MWTAG21;
						}
						xkd.ScriptSource = MW.ScriptLinesToString(lines);
				}
				/// <summary>
				/// Saves the device's script: refresh the timestamp, close the device's open file
				/// stream, overwrite the file as UTF-16 with no backup, then call LockScriptFile.
				/// Writing with Encoding.Unicode at the start of a file puts a two-byte byte order
				/// mark there, which GetScriptSource skips when reading back.
				/// </summary>
				public static void UpdateDeviceScriptFile(ref XKDevice xkd)
				{
						UpdateScriptTimeStamp(ref xkd);
						UnlockScriptFile(ref xkd);
						ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, xkd.ScriptSource, null, ScriptBackup.None);
						LockScriptFile(ref xkd);
				}

				/// <summary>
				/// Returns without acting, so the stream closed by UnlockScriptFile stays closed
				/// after UpdateDeviceScriptFile.
				/// </summary>
				public static void LockScriptFile(ref XKDevice xkd)
				{
						return;
				}

				/// <summary>
				/// Closes the device's file stream if one is set; the field keeps the closed stream
				/// rather than being cleared.
				/// </summary>
				public static void UnlockScriptFile(ref XKDevice xkd)
				{
						if (xkd.FileStream != null)
								xkd.FileStream.Close();
				}

				/// <summary>
				/// Turns a script template into a device script: reads every line from raw,
				/// rewrites the MWTAG8 line as the MyDevice declaration {PID, -1, UID}, stamps the
				/// MWTAG20 start date, and, when TemplateFileExists is false, generates Select Case
				/// blocks for every button, analog and string control of the device. The template
				/// must contain an MWTAG8 line; otherwise FindIndex returns -1 and RemoveAt(-1)
				/// throws ArgumentOutOfRangeException.
				/// </summary>
				public static string FillScripTemplate(StreamReader raw, XKDevice xkd, bool TemplateFileExists)
				{
						List<string> tLines = new List<string>();
						List<string> PRLines = new List<string>();
						List<string> dataLines = new List<string>();
						List<string> strDataLines = new List<string>();
						string line = "";

						// Reads to the end of the stream; raw is not closed here, so the caller
						// still owns it.
						while (line != null)
						{
								line = raw.ReadLine();
								if (line != null) tLines.Add(line);
						}
						// Three lines placed under each button's Case: the pressed branch, the
						// released Else and the End If, so each button block is four lines
						// including its Case.
						PRLines.Add(MW.IF_PRESS.AddTabTo(3));
						PRLines.Add(MW.IF_RELEASE.AddTabTo(3));
						PRLines.Add(MW.ENDIF_PRESS_RELEASE.AddTabTo(3));
						// A single element holding a line break; with the CRLF that
						// ScriptLinesToString adds after it, each analog or string Case is
						// followed by two empty lines.
						dataLines.Add("" + Environment.NewLine);
						strDataLines.Add("" + Environment.NewLine);
						int myDeviceIndex = tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG8)).Match));
						tLines.RemoveAt(myDeviceIndex);
						tLines.Insert(myDeviceIndex, "\tDim MyDevice As Integer() = {" + xkd.PID + ", " + (-1) + ", " + xkd.UID + "} 'Device Descriptor " + MW.MWTAG8);
						DateTime timeLast = DateTime.Now;
						// The start date is written only when the template already has an MWTAG20
						// line; unlike the configuration overload, this one adds none when it is
						// missing.
						int index = tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG20)).Match));
						if (index >= 0)
						{
								tLines.RemoveAt(index);
								tLines.Insert(index, "' Start Date: " + timeLast.ToString() + ' ' + MWTAG20);
						}

						// With TemplateFileExists true the sections are left as read, so only the
						// device line and the start date change.
						if (!TemplateFileExists)
						{
								// Select Case goes two lines below the digital event's start tag
								// and End Select one line above its end tag. With the four-line
								// layout that UpdateScriptForError writes (start tag, Sub, End
								// Sub, end tag) at indexes 10 to 13, Select Case lands at 12 and
								// End Select at 13, so both sit inside the Sub, just above End
								// Sub.
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG4)).Match)) + 2, "\t\tSelect Case CID 'Button Check Start [MWTAG9]");
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG4_)).Match)) - 1, "\t\tEnd Select 'Button Check End [/MWTAG9]");
								// Case blocks go just below the Select Case line; the End Select
								// line holds "[/MWTAG9]", which does not contain "[MWTAG9]", so
								// this finds the start.
								int i = tLines.FindIndex(new Predicate<string>((new stringMatcher(MWTAG9)).Match)) + 1;

								// Buttons are written in list order: each pass inserts a Case line
								// and the three PRLines, then moves i past those four lines, e.g.
								// CIDs 1000 and 1001 give Case 1000, If, Else, End If, Case 1001,
								// and so on.
								for (int j = 0; j < xkd.XKControl.XKbutton.Count(); j++)
								{
										tLines.Insert(i, "\t\tCase " + xkd.XKControl.XKbutton[j].CID.ToString() + " '" + xkd.XKControl.XKbutton[j].Name);
										tLines.InsertRange(i + 1, PRLines);
										i += 4;
								}

								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG7)).Match)) + 2, "\t\tSelect Case CID 'Analog Check Start [MWTAG13]");
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG7_)).Match)) - 1, "\t\tEnd Select 'Analog Check End [/MWTAG13]");
								int k = tLines.FindIndex(new Predicate<string>((new stringMatcher(MWTAG13)).Match)) + 1;
								// m remembers the last CID written, so consecutive analog entries
								// sharing a CID produce one Case; because it starts at 0, entries
								// with CID 0 produce none, and a CID that comes back after a
								// different one gets a second Case.
								int m = 0;

								for (int j = 0; j < xkd.XKControl.XKanalog.Count(); j++)
								{
										if (m != xkd.XKControl.XKanalog[j].CID)
										{
												m = xkd.XKControl.XKanalog[j].CID;
												tLines.Insert(k, "\t\tCase " + xkd.XKControl.XKanalog[j].CID.ToString() + " '" + xkd.XKControl.XKanalog[j].Name);
												tLines.InsertRange(k + 1, dataLines);
												// Skip the Case line and its one blank element.
												k += 2;
										}
								}

								// String-data controls get the same treatment between MWTAG6 and
								// MWTAG6_, inside a Select Case tagged MWTAG14.
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG6)).Match)) + 2, "\t\tSelect Case CID 'String Data Check Start [MWTAG14]");
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG6_)).Match)) - 1, "\t\tEnd Select 'String Data Check End [/MWTAG14]");
								int n = tLines.FindIndex(new Predicate<string>((new stringMatcher(MWTAG14)).Match)) + 1;
								int o = 0;

								for (int j = 0; j < xkd.XKControl.XKString.Count(); j++)
								{
										if (o != xkd.XKControl.XKString[j].CID)
										{
												o = xkd.XKControl.XKString[j].CID;
												tLines.Insert(n, "\t\tCase " + xkd.XKControl.XKString[j].CID.ToString() + " '" + xkd.XKControl.XKString[j].Name);
												tLines.InsertRange(n + 1, strDataLines);
												n += 2;
										}
								}
						}
						return MW.ScriptLinesToString(tLines);
				}

				/// <summary>
				/// Same template filling as the overload above, but taking controls from the parsed
				/// device configuration and PID and UID as arguments. It tolerates a missing MWTAG8
				/// line, and it adds the start-date and last-update lines at the end of the header
				/// when the template lacks them.
				/// </summary>
				public static string FillScripTemplate(StreamReader raw, Device device, int PiD, int UID, bool TemplateFileExists)
				{
						// Button, analog and string lists come from the configuration's
						// generalData, so the generated Case blocks follow configuration order.
						List<Button> buttons = device.input.generalData.buttons;
						List<Analog> analogs = device.input.generalData.analogs;
						List<StringDataByte> strDatas = device.input.generalData.stringDataBytes;
						List<string> tLines = new List<string>();
						List<string> PRLines = new List<string>();
						List<string> dataLines = new List<string>();
						List<string> strDataLines = new List<string>();
						string line = "";
						while (line != null)
						{
								line = raw.ReadLine();
								if (line != null) tLines.Add(line);
						}
						PRLines.Add(MW.IF_PRESS.AddTabTo(3));
						PRLines.Add(MW.IF_RELEASE.AddTabTo(3));
						PRLines.Add(MW.ENDIF_PRESS_RELEASE.AddTabTo(3));
						dataLines.Add("" + Environment.NewLine);
						strDataLines.Add("" + Environment.NewLine);
						int myDeviceIndex = tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG8)).Match));
						if (myDeviceIndex >= 0)
						{
								tLines.RemoveAt(myDeviceIndex);
								tLines.Insert(myDeviceIndex, "\tDim MyDevice As Integer() = {" + PiD + ", " + -1 + ", " + UID + "} 'Device Descriptor " + MWTAG8);
						}
						// Index of the header's closing MWTAG1_ line, taken once before either
						// date line is added.
						int headerEndIndex = tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MW.MWTAG1_)).Match));

						DateTime timeLast = DateTime.Now;
						int startDateIndex = tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG20)).Match));
						if(startDateIndex>=0)
						{
						tLines.RemoveAt(startDateIndex);
						tLines.Insert(startDateIndex, "' Start Date: " + timeLast.ToString() + ' ' + MWTAG20);
						}
						else if(startDateIndex == -1 && headerEndIndex>-1)
						   tLines.Insert(headerEndIndex, "' Start Date: " + timeLast.ToString() + ' ' + MWTAG20);

						// headerEndIndex is not updated after an insertion, so when both date
						// lines are missing they go in at the same index and the last-update line
						// ends up above the start date: with the header end at 5, the start date
						// goes to 5 and the end tag to 6, then the last update goes to 5, pushing
						// the start date to 6 and the end tag to 7.
						int lastUpdateIndex = tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG21)).Match));
						if(lastUpdateIndex>=0)
						{
						tLines.RemoveAt(lastUpdateIndex);
						tLines.Insert(lastUpdateIndex, "' Last Update: " + timeLast.ToString() + ' ' + MWTAG21);
						}
						else if(lastUpdateIndex ==-1 && headerEndIndex>-1)
						   tLines.Insert(headerEndIndex, "' Last Update: " + timeLast.ToString() + ' ' + MWTAG21);

						if (!TemplateFileExists)
						{
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG4)).Match)) + 2, "\t\tSelect Case CID 'Button Check Start [MWTAG9]");
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG4_)).Match)) - 1, "\t\tEnd Select 'Button Check End [/MWTAG9]");
								int i = tLines.FindIndex(new Predicate<string>((new stringMatcher(MWTAG9)).Match)) + 1;

								for (int j = 0; j < buttons.Count(); j++)
								{
										tLines.Insert(i, "\t\tCase " + buttons[j].cid.ToString() + " '" + buttons[j].Name);
										tLines.InsertRange(i + 1, PRLines);
										i += 4;
								}

								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG7)).Match)) + 2, "\t\tSelect Case CID 'Analog Check Start [MWTAG13]");
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG7_)).Match)) - 1, "\t\tEnd Select 'Analog Check End [/MWTAG13]");
								int k = tLines.FindIndex(new Predicate<string>((new stringMatcher(MWTAG13)).Match)) + 1;
								int m = 0;

								for (int j = 0; j < analogs.Count(); j++)
								{
										if (m != analogs[j].CID)
										{
												m = analogs[j].CID;
												tLines.Insert(k, "\t\tCase " + analogs[j].CID.ToString() + " '" + analogs[j].Name);
												tLines.InsertRange(k + 1, dataLines);
												k += 2;
										}
								}

								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG6)).Match)) + 2, "\t\tSelect Case CID 'String Data Check Start [MWTAG14]");
								tLines.Insert(tLines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG6_)).Match)) - 1, "\t\tEnd Select 'String Data Check End [/MWTAG14]");
								int n = tLines.FindIndex(new Predicate<string>((new stringMatcher(MWTAG14)).Match)) + 1;
								int o = 0;

								for (int j = 0; j < strDatas.Count(); j++)
								{
										if (o != strDatas[j].CID)
										{
												o = strDatas[j].CID;
												tLines.Insert(n, "\t\tCase " + strDatas[j].CID.ToString() + " '" + strDatas[j].Name);
												tLines.InsertRange(n + 1, strDataLines);
												n += 2;
										}
								}
						}
						return MW.ScriptLinesToString(tLines);
				}

				/// <summary>
				/// Looks for fileName in the device folder's Images directory first and in the
				/// application's Images directory second, returning the first full path that
				/// exists, or null when neither has the file.
				/// </summary>
				public static string ValidateImagePath(string devFolderPath, string fileName)
				{
						string returnPath = null;
						string globalImgPath = Path.Combine(STARTDIR, IMAGESDIR);
						string localImgPath = Path.Combine(devFolderPath, IMAGESDIR);

						if (Directory.Exists(localImgPath) &&
								 File.Exists(Path.Combine(localImgPath, fileName)))
						{
								returnPath = Path.Combine(localImgPath, fileName);
						}
						if (returnPath == null &&
								 Directory.Exists(globalImgPath) &&
								 File.Exists(Path.Combine(globalImgPath, fileName)))
						{
								returnPath = Path.Combine(globalImgPath, fileName);
						}
						return returnPath;
				}

				/// <summary>
				/// Same lookup as ValidateImagePath, with the file name as the first argument.
				/// </summary>
				public static string ValidateImagePath2(string fileName, string devFolderPath)
				{
						string returnPath = null;
						string globalImgPath = Path.Combine(STARTDIR, IMAGESDIR);
						string localImgPath = Path.Combine(devFolderPath, IMAGESDIR);

						if (Directory.Exists(localImgPath) &&
								 File.Exists(Path.Combine(localImgPath, fileName)))
						{
								returnPath = Path.Combine(localImgPath, fileName);
						}
						if (returnPath == null &&
								 Directory.Exists(globalImgPath) &&
								 File.Exists(Path.Combine(globalImgPath, fileName)))
						{
								returnPath = Path.Combine(globalImgPath, fileName);
						}
						return returnPath;
				}

				/// <summary>
				/// Reads the script file whole and decodes it as UTF-16 little-endian after
				/// dropping the first two bytes, the byte order mark written by
				/// UpdateDeviceScriptFile. A missing file returns null silently; a read or decode
				/// failure, including a file shorter than two bytes, shows a message box and also
				/// returns null.
				/// </summary>
				public static string GetScriptSource(string Path_DevScript)
				{
						string source = null;
						if (File.Exists(Path_DevScript))
						{
								using (FileStream fs = File.OpenRead(Path_DevScript))
								{
										try
										{
												byte[] buffer = new byte[Convert.ToInt32(fs.Length)];
												fs.Read(buffer, 0, Convert.ToInt32(fs.Length));

												byte[] buffer2 = new byte[buffer.Length - 2];
												Array.Copy(buffer, 2, buffer2, 0, buffer.Length - 2);

												source = Encoding.Unicode.GetString(buffer2);
										}
										catch (Exception ex)
										{
												// MessageBox.Show takes the text first and the
												// caption second, so the exception message appears
												// as the window title.
												string msg = "Error in GetScriptSource()";
												System.Windows.Forms.MessageBox.Show(msg, ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
										}
								}
						}

						return source;
				}

				/// <summary>
				/// Reads two settings out of the script source: MidiMacro becomes true when any
				/// line mentions the MIDI marker text, and RotationDegree comes from an "Image
				/// Rotation:" comment inside the header bounded by the MWTAG1 and MWTAG1_ comment
				/// lines.
				/// </summary>
				public static void GetScriptRotation(ref XKDevice xkd)
				{
						// Lines are split on CRLF only, so a script with bare LF line endings is
						// seen as one line.
						List<string> lines = new List<string>(System.Text.RegularExpressions.Regex.Split(xkd.ScriptSource, "\r\n"));
						xkd.MidiMacro = false;
						int si = -1, ei = -1;
						// The last match for each tag is kept, so with repeated header tags the
						// last pair bounds the search.
						for (int i = 0; i < lines.Count(); i++)
						{
								if (lines[i].StartsWith("'") && lines[i].Contains(MW.MWTAG1))
										si = i;
								if (lines[i].StartsWith("'") && lines[i].Contains(MW.MWTAG1_))
										ei = i;
								if (lines[i].Contains("MW3.MIDI"))
										xkd.MidiMacro = true;
						}
						// get image rotation
						if (si >= 0 && ei >= 0)
						{
								// Both tags must be found on lines starting with an apostrophe;
								// otherwise RotationDegree keeps its old value.
								for (int i = si; i <= ei; i++)
								{
										if (lines[i].StartsWith("'") && lines[i].Contains("Image Rotation:"))
										{
												// 15 is the length of "Image Rotation:", so the
												// substring starts right after the colon: "' Image
												// Rotation: 90" yields " 90", trimmed to "90" and
												// stored as 90. A value Util.IsNumeric rejects
												// leaves RotationDegree unchanged.
												int temp = lines[i].IndexOf("Image Rotation:") + 15;
												string deg = "";

												deg = lines[i].Substring(temp);
												deg = Util.TrimLeadingWhiteSpaces(deg);
												deg = Util.TrimTrailingWhiteSpaces(deg);
												if (Util.IsNumeric(deg))
														xkd.RotationDegree = Convert.ToInt16(deg);
										}
								}
						}
				}

				/// <summary>
				/// Repairs a compile error of the form "Class 'Script' must implement ..." by
				/// inserting an empty stub for the interface member named in the error text, then
				/// saves the script through UpdateDeviceScriptFile. Other error texts change
				/// nothing.
				/// </summary>
				public static void UpdateScriptForError(ref XKDevice xkd, CompilerError err)
				{
						if (xkd == null) return;
						bool errorCorrected = false;
						string source = xkd.ScriptSource;
						List<string> lines = Util.SplitScrLines(source);
						List<string> selscrp = new List<string>();
						int devIndex = -1;
						int endDevIndex = -1;
						int classLastIndex = -1;
						if (err.ErrorText.Contains("Class 'Script' must implement"))
						{
								// The script must contain an MWTAG12 line; with devIndex -1,
								// FindIndex(-1, ...) throws ArgumentOutOfRangeException. Both
								// later searches start from the device section.
								devIndex = lines.FindIndex(0, new Predicate<string>((new stringMatcher(MWTAG12)).Match));
								endDevIndex = lines.FindIndex(devIndex, new Predicate<string>((new stringMatcher(MWTAG12_)).Match));
								// First digital event start tag after the device section; stubs
								// for the non-event members go directly above it.
								classLastIndex = lines.FindIndex(devIndex, new Predicate<string>((new stringMatcher(MWTAG4)).Match));
								// Event stubs are written with their own start and end tags, in
								// the four-line layout that FillScripTemplate's index arithmetic
								// expects, and are inserted in front of the line just before the
								// section's closing tag.
								if (err.ErrorText.Contains("XKAnalogEvent"))
								{
										selscrp.Add("'=↓=↓=↓= Analog Data Received Event Start =↓=↓=↓=↓=↓=↓=↓=↓ " + MWTAG7);
										selscrp.Add("\tPublic Sub XKAnalogEvent(CID As Integer, Value As Int(), Repeat As Integer, TimeStamp as Long, data As Integer) Implements Interfaces.IScript.XKAnalogEvent");
										selscrp.Add("\tEnd Sub");
										selscrp.Add("'=↑=↑=↑= Analog Data Received Event End ↑=↑=↑=↑=↑=↑=↑=↑=↑= " + MWTAG7_);
										lines.InsertRange(endDevIndex - 1, selscrp);
										errorCorrected = true;
								}
								// The analog check above is a separate if, while the checks from
								// here on form one else-if chain, so besides the analog event at
								// most one member is stubbed per call.
								if (err.ErrorText.Contains("XKEvent"))
								{
										selscrp.Add("'=↓=↓=↓= Digital State Change Event Start =↓=↓=↓=↓=↓=↓=↓=↓ " + MWTAG4);
										selscrp.Add("\tPublic Sub XKEvent(CID As Integer, State As Boolean, Repeat As Integer, TimeStamp as Long, MessageData As Integer) Implements Interfaces.IScript.XKEvent");
										selscrp.Add("\tEnd Sub");
										selscrp.Add("'=↑=↑=↑= Digital State Change Event End ↑=↑=↑=↑=↑=↑=↑=↑=↑= " + MWTAG4_);
										lines.InsertRange(endDevIndex - 1, selscrp);
										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("XKStringEvent"))
								{
										selscrp.Add("'=↓=↓=↓=String Data Received Event Start =↓=↓=↓=↓=↓=↓=↓=↓= " + MWTAG6);
										selscrp.Add("\tPublic Sub XKStringEvent(CID As Integer, s As String, Repeat As Integer, TimeStamp as Long, data As Integer) Implements Interfaces.IScript.XKStringEvent");
										selscrp.Add("\tEnd Sub");
										selscrp.Add("'=↑=↑=↑= String Data Received Event End ↑=↑=↑=↑=↑=↑=↑=↑=↑= " + MWTAG6_);
										lines.InsertRange(endDevIndex - 1, selscrp);
										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("SysPowerChange"))
								{
										selscrp.Add("\tPublic Sub SysPowerChange(PowerState As Byte) Implements Interfaces.IScript.SysPowerChange");
										selscrp.Add("\tEnd Sub");
										// Non-event members get a bare Sub or Function stub with
										// no tags.
										lines.InsertRange(classLastIndex, selscrp);

										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("ScriptLoad"))
								{
										selscrp.Add("\tPublic Sub ScriptLoad() Implements Interfaces.IScript.ScriptLoad");
										selscrp.Add("\tEnd Sub");
										lines.InsertRange(classLastIndex, selscrp);
										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("ScriptUnload"))
								{
										selscrp.Add("\tPublic Function ScriptUnload() As Boolean Implements Interfaces.IScript.ScriptUnload");
										selscrp.Add("\tEnd Function");
										lines.InsertRange(classLastIndex, selscrp);
										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("ActiveAppChange"))
								{
										selscrp.Add("\tPublic Sub ActiveAppChange(ActiveAppTitle As String, ActiveAppName As String) Implements Interfaces.IScript.ActiveAppChange");
										selscrp.Add("\tEnd Sub");
										lines.InsertRange(classLastIndex, selscrp);
										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("DeviceChange"))
								{
										selscrp.Add("\tPublic Sub DeviceChange(DevInfo As Integer(), plugged As Boolean) Implements Interfaces.IScript.DeviceChange");
										selscrp.Add("\tEnd Sub");
										lines.InsertRange(classLastIndex, selscrp);
										errorCorrected = true;
								}
								else if (err.ErrorText.Contains("Initializing"))
								{
										selscrp.Add("\tPublic Sub Initializing() Implements Interfaces.IScript.Initializing");
										selscrp.Add("\tEnd Sub");
										lines.InsertRange(classLastIndex, selscrp);
										errorCorrected = true;
								}
						}
						// The ref overload keeps leading whitespace; UpdateDeviceScriptFile then
						// stamps the update time and writes the file.
						if (errorCorrected)
						{
								string newSource = "";
								MW.ScriptLinesToString(lines, ref newSource);
								xkd.ScriptSource = newSource;
								UpdateDeviceScriptFile(ref xkd);
						}
				}

				/// <summary>
				/// Converts strings seperated by '\n' to string
				/// </summary>
				/// <param name="ScriptLines"></param>
				/// <returns></returns>
				public static void ScriptLinesToString(List<string> ScriptLines, ref string source)
				{
						// Joins the lines with CRLF and strips only trailing CR and LF characters,
						// so indentation and trailing spaces survive: ["a", "", "b", ""] becomes
						// "a", CRLF, CRLF, "b".
						StringBuilder SB = new StringBuilder();
						foreach (string s in ScriptLines) SB.Append(s).Append("\r\n");
						source = SB.ToString();
						source = source.TrimEnd(new char[] { '\r', '\n' });
				}

				/// <summary>
				/// Same join, but Trim removes all leading and trailing whitespace, including the
				/// first line's indentation: a tab followed by "Dim x", then an empty line, becomes
				/// just "Dim x".
				/// </summary>
				public static string ScriptLinesToString(List<string> ScriptLines)
				{
						StringBuilder SB = new StringBuilder();
						foreach (string s in ScriptLines) SB.Append(s).Append("\r\n");
						return SB.ToString().Trim();
				}

				/// <summary>
				/// Returns the image file named by the device's XML: in every top-level .xml file
				/// of devFolderPath, each XKImages/XKImage element with name "device" contributes
				/// the value of its last attribute, whatever that attribute is called. The last
				/// such element across all files wins; null when the folder is missing or nothing
				/// matches. XElement.Load throws on a malformed file, and no catch here handles it.
				/// </summary>
				public static string LookupDeviceImage(string devFolderPath)
				{
						string imageName = null;

						if (Directory.Exists(devFolderPath))
						{
								string[] xmlFilePaths = Directory.GetFiles(devFolderPath, "*.xml", SearchOption.TopDirectoryOnly);

								foreach (string xmlFilePath in xmlFilePaths)
								{
										XElement doc = XElement.Load(xmlFilePath);
										IEnumerable<XElement> elements =
												from el in doc.Elements("XKImages").Elements("XKImage")
												where (string)el.Attribute("name") == "device"
												select el;
										foreach (XElement el in elements)
										{
												imageName = el.LastAttribute.Value;
										}
								}
						}
						return imageName;
				}

				/// <summary>
				/// Reports whether a request to url gets a response, bypassing any proxy.
				/// HttpWebRequest raises WebException for HTTP error statuses as well as for
				/// network failures, so both give false.
				/// </summary>
				public static bool checkURL(string url)
				{
						HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
						request.Proxy = null;
						try { request.GetResponse(); return true; }
						catch { return false; }
				}

				/// <summary>
				/// Looks up the device type of a hardware mode with the given Product ID.
				/// </summary>
				/// <param name="PID">Product ID</param>
				/// <returns>Returns the device type 2 or 1 from the device configuration, otherwise -1</returns>
				public static int GetHWModeDevType(int PID)
				{
						// Scans each device folder's top-level XML files for a Mode element whose
						// PID attribute equals PID written in decimal and whose Name contains
						// "Hardware", then maps the file's root Type attribute. PID is compared as
						// text, so "1089" matches PID 1089 but "01089" does not. A matching mode
						// in a file with another Type keeps the search going, and a Mode lacking a
						// PID or Name attribute makes .Value throw NullReferenceException.
						if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR)))
						{
								string[] folderpaths = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);
								foreach (string folder in folderpaths)
								{
										string[] xmlpaths = Directory.GetFiles(folder, "*.xml", SearchOption.TopDirectoryOnly);
										foreach (string xml in xmlpaths)
										{
												// GetFiles returns full paths, and Path.Combine
												// returns its second argument when that is rooted,
												// so this loads xml as given.
												XElement doc = XElement.Load(Path.Combine(folder, xml));
												IEnumerable<XElement> elements =
														from c in doc.Elements("Modes").Elements("Mode")
														select c;
												foreach (XElement c in elements)
												{
														if (c.Attribute("PID").Value == PID.ToString() &&
																c.Attribute("Name").Value.Contains("Hardware"))
														{
																if (doc.Attribute("Type").Value == "2")
																{
																		return (int)DevType.MK3;
																}
																else if (doc.Attribute("Type").Value == "1")
																{
																		return (int)DevType.Pro1; // mw II
																}

														}
												}

										}
								}

						}
						return -1;
				}

				/// <summary>
				/// Checks if the data contains valid dongle key codes, that is
				/// 68 111 110 103 108 101 32 75 101 121 = “Dongle Key” in ASCII.
				/// </summary>
				/// <param name="data"></param>
				/// <returns></returns>
				public static bool IsDongleCheckData(byte[] data)
				{
						// data[0] is not examined; data needs at least 11 bytes, or indexing
						// throws IndexOutOfRangeException.
						if (data[1] == 68 && data[2] == 111 && data[3] == 110 && data[4] == 103 && data[5] == 108 && data[6] == 101 &&
								 data[7] == 32 && data[8] == 75 && data[9] == 101 && data[10] == 121)
						{
								return true;
						}
						return false;
				}

				/// <summary>
				/// Looks up the device name for given Product ID
				/// </summary>
				/// <param name="PID"></param>
				/// <returns></returns> Returns the device name, if found, otherwise null.
				public static string GetDeviceName(int PID)
				{
						// break leaves only the Mode loop, so the search goes on through the
						// remaining files and folders and the last file with a matching PID
						// supplies the root Name attribute. Unlike GetHWModeDevType, any mode name
						// counts.
						string deviceName = null;
						if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR)))
						{
								string[] folderpaths = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);
								foreach (string folder in folderpaths)
								{
										string[] xmlpaths = Directory.GetFiles(folder, "*.xml", SearchOption.TopDirectoryOnly);
										foreach (string xml in xmlpaths)
										{
												XElement doc = XElement.Load(Path.Combine(folder, xml));
												IEnumerable<XElement> elements =
														from c in doc.Elements("Modes").Elements("Mode")
														select c;
												foreach (XElement c in elements)
												{
														if (c.Attribute("PID").Value == PID.ToString())
														{
																deviceName = doc.Attribute("Name").Value;
																break;
														}
												}

										}
								}
						}
						return deviceName;
				}

				/// <summary>
				/// Checks whether two (x)keys devices match in PID, UID, devID. This does not check for Product UID or Device UID
				/// </summary>
				/// <param name="xkd1">A valid device</param>
				/// <param name="xkd2">A valid device</param>
				/// <returns></returns> True if match, false otherwise.
				public static bool isDeviceMatch(XKDevice xkd1, XKDevice xkd2)
				{
						// DevID takes part, so a connected device and its offline entry with DevID
						// -1 do not match.
						if (xkd1 == null || xkd2 == null) return false;
						if (xkd1.PID == xkd2.PID && xkd1.UID == xkd2.UID && xkd1.DevID == xkd2.DevID)
								return true;
						return false;
				}

				public static bool isDeviceMatch(int pid1, int uid1, int devid1, XKDevice xkd2)
				{
						if (xkd2 == null) return false;
						if (pid1 == xkd2.PID && uid1 == xkd2.UID && devid1 == xkd2.DevID)
								return true;
						return false;
				}

				/// <summary>
				/// Scans from st_index to end_index inclusive and returns the first line containing
				/// state, or -1; end_index must be less than the list's count.
				/// </summary>
				public static int GetIndexForState(List<string> scriptLines, int st_index, int end_index, string state)
				{
						int stateIndex = -1;
						for (int i = st_index; i <= end_index; i++)
						{
								if (scriptLines[i].Contains(state))
								{
										stateIndex = i;
										break;
								}
						}
						return stateIndex;
				}

				/// <summary>
				/// Scans from cidStart up to but not including cidEnd and returns the last
				/// layer-check line that also contains the layer's VarName, or -1.
				/// </summary>
				public static int LayerExistsForCID(List<string> scriptLines, int cidStart, int cidEnd, Layer layer)
				{
						int layerIndex = -1;
						for (int i = cidStart; i < cidEnd; i++)
						{
								if (scriptLines[i].Contains(MWTAG16) &&
										 scriptLines[i].Contains(layer.VarName))
										layerIndex = i;
						}
						return layerIndex;
				}

				public static int getAppElse(List<string> scriptLines)
				{
						// Last line in the whole script carrying the app-check tag; closing lines
						// hold "[/MWTAG15]", which does not contain "[MWTAG15]", so they are not
						// counted.
						return scriptLines.FindLastIndex(new Predicate<string>((new stringMatcher(MWTAG15)).Match));
				}

				public static int getLayerElse(List<string> scriptLines)
				{
						// Same search as getAppElse, for the layer-check tag.
						return scriptLines.FindLastIndex(new Predicate<string>((new stringMatcher(MWTAG16)).Match));
				}

				public static List<string> GetExistingMacroBlock_App_noLayer(List<string> scriptLines, int cid_start, int cid_end)
				{
						List<string> macroGroup = new List<string>();

						for (int i = cid_start + 1; i <= cid_end; i++)
						{
								macroGroup.Add(scriptLines[i]);
						}
						scriptLines.RemoveRange(cid_start + 1, cid_end - cid_start);
						return macroGroup;
				}

				/// <summary>
				/// Chooses where an app-check branch goes inside a button's lines. If the range
				/// holds an app-check End If, it walks back from the last one to the nearest plain
				/// app-check Else (not Else If) and returns the line above it with appBlockExists
				/// true: Else at 20 and End If at 22 give appIndex 19. With no End If it returns
				/// cid_start + 1 and false.
				/// </summary>
				public static void AppInsertIndex_noLayer(List<string> scriptLines, int cid_start, int cid_end, ref int appIndex, ref bool appBlockExists)
				{
						//find insert index
						string nearestElse = ""; int nextEndAppIndex = -1;
						for (int i = cid_start; i <= cid_end; i++)
						{
								if (scriptLines[i].Contains(MWTAG15_)) nextEndAppIndex = i;
						}
						if (nextEndAppIndex > -1)
						{
								for (int j = nextEndAppIndex; j >= cid_start; j--)
								{
										if (scriptLines[j].Contains(MWTAG15) && scriptLines[j].Contains("Else") && !scriptLines[j].Contains("Else If"))
										{
												nearestElse = "Else If_" + (j - 1).ToString();
												break;
										}
								}
						}
						else
								nearestElse = "If_" + (cid_start + 1).ToString();

						// The chosen kind and index travel as text such as "Else If_19" and are
						// split at the underscore. An End If with no plain Else before it leaves
						// nearestElse empty, so Convert.ToInt16("") throws FormatException, and an
						// index above 32767 overflows Int16.
						appIndex = Convert.ToInt16(nearestElse.Substring(nearestElse.IndexOf('_') + 1));
						string found = nearestElse.Substring(0, nearestElse.IndexOf('_'));
						if (found == "Else If") appBlockExists = true;
						else if (found == "If") appBlockExists = false;
				}

				/// <summary>
				/// Scans from cidStart up to but not including cidEnd for app-check lines and
				/// returns the last whose first double-quoted text equals app.ProcessName exactly,
				/// with case counting, so "Notepad" does not match a process name "notepad".
				/// </summary>
				public static int AppExistsForCID(List<string> scriptLines, int cidStart, int cidEnd, App app)
				{
						int appIndex = -1;
						for (int i = cidStart; i < cidEnd; i++)
						{
								if (scriptLines[i].Contains(MWTAG15))
								{
										string active = System.Text.RegularExpressions.Regex.Match(scriptLines[i], "\"(?<InQuote>[^\"]*)\"").Groups[1].Value;
										if (active == app.ProcessName) //that is app exists based on process name
												appIndex = i;
								}
						}
						return appIndex;
				}

				/// <summary>
				/// Same cut as GetExistingMacroBlock_App_noLayer: the lines after cid_start through
				/// cid_end are returned and removed.
				/// </summary>
				public static List<string> GetExistingMacroBlock_Lyr(List<string> scriptLines, int cid_start, int cid_end)
				{
						List<string> macroGroup = new List<string>();
						for (int i = cid_start+1; i <= cid_end; i++)
						{
								macroGroup.Add(scriptLines[i]);
						}
					scriptLines.RemoveRange(cid_start + 1, cid_end - cid_start);
						return macroGroup;
				}

				/// <summary>
				/// Layer counterpart of AppInsertIndex_noLayer with the same text encoding of the
				/// result; the closing line is recognised by its full comment text, which must stay
				/// equal to the tail of ENDIF_LAYER.
				/// </summary>
				public static void LayerInsertIndex(List<string> scriptLines, int cid_start, int cid_end, ref int LyrIndex, ref bool LyrBlockExists)
				{
						//find insert index
						string nearestElse = ""; int nextEndLyrIndex = -1;
						for (int i = cid_start; i <= cid_end; i++)
						{
								if (scriptLines[i].Contains("'End Layer Check [/MWTAG16]")) nextEndLyrIndex = i;
						}
						if (nextEndLyrIndex > -1)
						{
								for (int j = nextEndLyrIndex; j >= cid_start; j--)
								{
										if (scriptLines[j].Contains(MWTAG16) && scriptLines[j].Contains("Else") && !scriptLines[j].Contains("Else If"))
										{
												nearestElse = "Else If_" + (j - 1).ToString();
												break;
										}
								}
						}
						else
								nearestElse = "If_" + (cid_start + 1).ToString();

						LyrIndex = Convert.ToInt16(nearestElse.Substring(nearestElse.IndexOf('_') + 1));
						string found = nearestElse.Substring(0, nearestElse.IndexOf('_'));
						if (found == "Else If") LyrBlockExists = true;
						else if (found == "If") LyrBlockExists = false;
				}

				public static List<string> GetExistingMacroBlock_App_inLayer(List<string> scriptLines, int layer_start, int cid_end)
				{
						List<string> macroGroup = new List<string>();
						int nextEndLyrIndex = -1;
						for (int i = layer_start + 1; i < cid_end; i++)
						{
								if (scriptLines[i].Contains(MWTAG16) || scriptLines[i].Contains(MWTAG16_))
								{
										nextEndLyrIndex = i;
										break;
								}
						}
						for (int i = layer_start + 1; i < nextEndLyrIndex; i++)
						{
								macroGroup.Add(scriptLines[i]);
						}
						scriptLines.RemoveRange(layer_start + 1, nextEndLyrIndex - layer_start - 1);
						return macroGroup;
				}

				/// <summary>
				/// App insert index within one layer branch: it bounds the branch at the next layer
				/// tag after layer_start, then applies the End If and plain Else rule of
				/// AppInsertIndex_noLayer inside it. When no bound is found it stays -1, no End If
				/// is seen, and the result is layer_start + 1 with appBlockExists false.
				/// </summary>
				public static void AppInsertIndex_inLayer(List<string> scriptLines, int layer_start, int cid_end, ref int appIndex, ref bool appBlockExists)
				{
						//find insert index
						string nearestElse = ""; int nextEndLyrIndex = -1; int nextEndAppIndex = -1;
						for (int i = layer_start + 1; i <= cid_end; i++)
						{
								if (scriptLines[i].Contains(MWTAG16) || scriptLines[i].Contains(MWTAG16_))
								{
										nextEndLyrIndex = i;
										break;
								}
						}
						for (int i = layer_start; i <= nextEndLyrIndex; i++)
						{
								if (scriptLines[i].Contains(MWTAG15_)) nextEndAppIndex = i;
						}
						if (nextEndAppIndex > -1)
						{
								for (int j = nextEndAppIndex; j >= layer_start; j--)
								{
										if (scriptLines[j].Contains(MWTAG15) && scriptLines[j].Contains("Else") && !scriptLines[j].Contains("Else If"))
										{
												nearestElse = "Else If_" + (j - 1).ToString();
												break;
										}
								}
						}
						else
								nearestElse = "If_" + (layer_start + 1).ToString();

						appIndex = Convert.ToInt16(nearestElse.Substring(nearestElse.IndexOf('_') + 1));
						string found = nearestElse.Substring(0, nearestElse.IndexOf('_'));
						if (found == "Else If") appBlockExists = true;
						else if (found == "If") appBlockExists = false;
				}

				/// <summary>
				/// Same search as AppExistsForCID, limited to the branch between layerStart and the
				/// next layer tag; with no such tag before layerEnd nothing is searched and -1 is
				/// returned.
				/// </summary>
				public static int AppExistsForLayer(List<string> scriptLines, int layerStart, int layerEnd, App app)
				{
						int appIndex = -1;
						int nextEndLyrIndex = -1;
						for (int i = layerStart + 1; i < layerEnd; i++)
						{
								if (scriptLines[i].Contains(MWTAG16) || scriptLines[i].Contains(MWTAG16_))
								{
										nextEndLyrIndex = i;
										break;
								}
						}
						for (int i = layerStart + 1; i < nextEndLyrIndex; i++)
						{
								if (scriptLines[i].Contains(MWTAG15))
								{
										string active = System.Text.RegularExpressions.Regex.Match(scriptLines[i], "\"(?<InQuote>[^\"]*)\"").Groups[1].Value;
										if (active == app.ProcessName) //that is app exists based on process name
												appIndex = i;
								}
						}
						return appIndex;
				}

				/// <summary>
				/// Locates the script lines of button CID: cid_start is the button's Case line and
				/// cid_end the line before the next Case of a four-digit CID starting with 1, or,
				/// for the last such button, the line before the closing "[/MWTAG9]" tag. Buttons
				/// come from xkd when it is given, otherwise from the configuration. The ref values
				/// are written only when the button is found, so callers pass -1 in to detect a
				/// missing button through the false result.
				/// </summary>
				public static bool UpdateSectionIndexes(Device dev, XKDevice xkd, List<string> ScriptLines, int CID, ref int cid_start, ref int cid_end)
				{
						if (xkd != null)
						{
								XKButton xkbt = null;
								foreach (XKButton b in xkd.XKControl.XKbutton)
								{
										// No break here, so with duplicate CIDs the last button in
										// the list wins.
										if (b.CID == CID) xkbt = b;
								}
								if (xkbt != null)
								{
										cid_start = ScriptLines.FindIndex(
												0,
												new Predicate<string>(
														(new regexMatcher("Case " + xkbt.CID.ToString())).Match
														)
										);
										if (cid_start > -1)
										{
												// E.g. Case 1003 at 40 and Case 1004 at 47 give
												// cid_end 46; if Case 1003 is the last, End Select
												// at 52 gives 51.
												cid_end = ScriptLines.FindIndex(
														cid_start + 1,
														new Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1;
												if (cid_end <= -1)
												{
														cid_end = ScriptLines.FindIndex(
																cid_start,
																new Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1;
												}
										}
								}
						}
						else
						{
								List<Button> buttons = dev.input.generalData.buttons;
								Button butt = null;
								foreach (Button b in buttons)
								{
										if (b.cid == CID) butt = b;
								}
								int count = buttons.Count();
								if (butt != null)
								{
										cid_start = ScriptLines.FindIndex(
												0,
												new Predicate<string>(
														(new regexMatcher("Case " + butt.cid.ToString())).Match)
										);
										if (cid_start > -1)
										{
												cid_end = ScriptLines.FindIndex(
														cid_start + 1,
														new Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1;
												if (cid_end <= -1)
												{
														cid_end = ScriptLines.FindIndex(
																cid_start,
																new Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1;
												}
										}
								}
						}
						if (cid_start <= -1 || cid_end <= -1) // indexes out of range
								return false;
						return true;
				}
				//This is needed for connected devices, some devices are connected to same computer, they may have device ids
				//same but product ids different, therefore get xkd canot be based on device id alone
				public static XKDevice GetXKDevice(List<XKDevice> XKdevices, int DevPID, int DevUID, bool connected)
				{
						// connected selects devices with a real DevID of 0 or more; otherwise only
						// an offline entry with DevID -1 qualifies. The first match in list order
						// is returned, and null for a null or empty list.
						XKDevice xkd = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkd;
						if (connected)
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID >= 0)
										{
												xkd = t;
												break;
										}

								}
						}
						else
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID == -1)
										{
												xkd = t;
												break;
										}
								}
						}
						return xkd;
				}

				/// <summary>
				/// Extension form requiring PID, UID and DevID all to match, callable as
				/// list.GetXKDevice(pid, uid, devId).
				/// </summary>
				public static XKDevice GetXKDevice(this List<XKDevice> XKdevices, int DevPID, int DevUID, int DevID)
				{
						XKDevice xkd = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkd;
						foreach (XKDevice t in XKdevices)
						{
								if (t.PID == DevPID && t.UID == DevUID && t.DevID == DevID)
								{
										xkd = t;
										break;
								}
						}
						return xkd;
				}

				/// <summary>
				/// Matches on DevID alone and returns the first hit; passing -1 returns the first
				/// offline device whatever its PID.
				/// </summary>
				public static XKDevice GetXKDevice(List<XKDevice> XKdevices, int DevID)
				{
						XKDevice xkd = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkd;
						foreach (XKDevice t in XKdevices)
						{
								if (t.DevID == DevID)
								{
										xkd = t;
										break;
								}
						}
						return xkd;
				}

				public static XKButton GetXKButton(XKDevice xkd, ushort ButtonCID)
				{
						XKButton xkbt = null;
						if (xkd == null) return xkbt;
						foreach (XKButton b in xkd.XKControl.XKbutton)
						{
								if (b.CID == ButtonCID)
								{
										xkbt = b;
										break;
								}
						}
						return xkbt;
				}

				/// <summary>
				/// Matches buttons by ScanCode instead of CID; the first hit wins, null when xkd is
				/// null or none matches.
				/// </summary>
				public static XKButton GetXKButtonBySC(XKDevice xkd, int scan)
				{
						XKButton xkbt = null;
						if (xkd == null) return xkbt;
						foreach (XKButton b in xkd.XKControl.XKbutton)
						{
								if (b.ScanCode == scan)
								{
										xkbt = b;
										break;
								}
						}

						return xkbt;
				}

				public static int MinButtonCID(List<XKButton> XKbuttons)
				{
						// Starts at int.MaxValue, which is also the result for an empty list.
						int minCID = int.MaxValue;
						foreach (XKButton xkb in XKbuttons)
						{
								if (xkb.CID < minCID)
										minCID = xkb.CID;
						}
						return minCID;
				}
				/// <summary>
				/// Every device matching the triple is searched in turn until one holds a button
				/// with that CID.
				/// </summary>
				public static XKButton GetXKButton(List<XKDevice> XKdevices, int DevPID, int DevUID, int DevID, ushort ButtonCID)
				{
						XKButton xkbt = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkbt;
						foreach (XKDevice t in XKdevices)
						{
								if (t.PID == DevPID && t.UID == DevUID && t.DevID == DevID)
								{
										foreach (XKButton b in t.XKControl.XKbutton)
										{
												if (b.CID == ButtonCID)
												{
														xkbt = b;
														return xkbt;
												}
										}
								}
						}

						return xkbt;
				}

				/// <summary>
				/// Device filter as in GetXKDevice with connected; the first matching device that
				/// has the button supplies it.
				/// </summary>
				public static XKButton GetXKButton(List<XKDevice> XKdevices, int DevPID, int DevUID, bool connected, ushort ButtonCID)
				{
						XKButton xkbt = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkbt;

						if (connected)
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID >= 0)
										{
												foreach (XKButton b in t.XKControl.XKbutton)
												{
														if (b.CID == ButtonCID)
														{
																xkbt = b;
																return xkbt;
														}
												}
										}
								}
						}
						else
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID == -1)
										{
												foreach (XKButton b in t.XKControl.XKbutton)
												{
														if (b.CID == ButtonCID)
														{
																xkbt = b;
																return xkbt;
														}
												}
										}
								}
						}
						return xkbt;
				}

				public static XKButton GetXKButton(XKDevice xkd, string ButtonName)
				{
						XKButton xkbt = null;
						if (xkd == null) return xkbt;
						foreach (XKButton b in xkd.XKControl.XKbutton)
						{
								if (b.Name == ButtonName)
								{
										xkbt = b;
										break;
								}
						}
						return xkbt;
				}

				public static XKButton GetOpenedXKButton(XKDevice xkd)
				{
						// First button whose programming window is flagged open, or null.
						XKButton xkbt = null;
						if (xkd != null)
						{
								foreach (XKButton b in xkd.XKControl.XKbutton)
								{
										if (b.ProgWndOpen)
										{
												xkbt = b;
												break;
										}
								}
						}
						return xkbt;
				}

				public static List<XKButton> GetSelectedXKButtons(XKDevice xkd)
				{
						// All buttons flagged Selected, in list order; an empty list, never null,
						// when xkd is null.
						List<XKButton> xkbts = new List<XKButton>();
						if (xkd != null)
						{
								foreach (XKButton b in xkd.XKControl.XKbutton)
								{
										if (b.Selected)
										{
												xkbts.Add(b);
										}
								}
						}
						return xkbts;
				}

				public static XKButton GetXKButton(List<XKDevice> XKdevices, int DevPID, int DevUID, bool connected, string ButtonName)
				{
						// Button lookup by exact, case-sensitive name with the same connected
						// filter as the CID lookup.
						XKButton xkbt = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkbt;

						if (connected)
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID >= 0)
										{
												foreach (XKButton b in t.XKControl.XKbutton)
												{
														if (b.Name == ButtonName)
														{
																xkbt = b;
																return xkbt;
														}
												}
										}
								}
						}
						else
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID == -1)
										{
												foreach (XKButton b in t.XKControl.XKbutton)
												{
														if (b.Name == ButtonName)
														{
																xkbt = b;
																return xkbt;
														}
												}
										}
								}
						}
						return xkbt;
				}

				public static XKAnalog GetXKAnalog(List<XKDevice> XKdevices, int DevPID, int DevUID, bool connected, ushort AnalogCID)
				{
						// Analog lookup with the same connected filter as the button lookups.
						XKAnalog xkan = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkan;

						if (connected)
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID >= 0)
										{
												foreach (XKAnalog b in t.XKControl.XKanalog)
												{
														if (b.CID == AnalogCID)
														{
																xkan = b;
																return xkan;
														}
												}
										}
								}
						}
						else
						{
								foreach (XKDevice t in XKdevices)
								{
										if (t.PID == DevPID && t.UID == DevUID && t.DevID == -1)
										{
												foreach (XKAnalog b in t.XKControl.XKanalog)
												{
														if (b.CID == AnalogCID)
														{
																xkan = b;
																return xkan;
														}
												}
										}
								}
						}
						return xkan;
				}

				public static XKAnalog GetXKAnalog(XKDevice xkd, ushort AnalogCID)
				{
						XKAnalog xkbt = null;
						if (xkd == null) return xkbt;
						foreach (XKAnalog b in xkd.XKControl.XKanalog)
						{
								if (b.CID == AnalogCID)
								{
										xkbt = b;
										break;
								}
						}
						return xkbt;
				}

				public static XKString GetXKString(XKDevice xkd, ushort StringCID)
				{
						XKString xkbt = null;
						if (xkd == null) return xkbt;
						foreach (XKString b in xkd.XKControl.XKString)
						{
								if (b.CID == StringCID)
								{
										xkbt = b;
										break;
								}
						}
						return xkbt;
				}

				public static XKDevice GetXKDevice2(List<XKDevice> XKdevices, int DevPID, int DevUID, bool connected)
				{
						// Matches on the Online flag instead of the DevID sign that GetXKDevice
						// uses.
						XKDevice xkd = null;
						if (XKdevices == null || XKdevices.Count() == 0) return xkd;

						foreach (XKDevice t in XKdevices)
						{
								if (t.PID == DevPID && t.UID == DevUID && t.Online == connected)
								{
										xkd = t;
										break;
								}
						}
						return xkd;
				}

				public static void LoadUserAppSetting(string path, ref Font font, ref string progMode, ref string errLogMode, ref bool HWModeEnabled,
							ref bool WizardsEnabled, ref bool AdvEditorEnabled)
				{
						// Reads the user settings file into the ref parameters. If the path is
						// empty or missing, or deserializing fails, every ref parameter keeps the
						// value passed in. Empty Font and ErrorLog values are repaired in the file
						// itself and saved back.
						AppSettings settings = null;
						if (!String.IsNullOrEmpty(path) && File.Exists(path))
						{
								try { settings = ObjectXMLSerializer<AppSettings>.Load(path); }
								catch (Exception ex) { LogErrorText(ex, true); return; }	// the settings passed in stay
								string fontname = settings.Font;
								if (String.IsNullOrEmpty(fontname))
								{
										settings.Font = "+"; // a space will do, but + is more visible
										ObjectXMLSerializer<AppSettings>.Save(settings, path);
										// With an empty font name the font parameter is left as it
										// was passed in.
										fontname = "Arial";
								}
								else
								{
										font = new Font(fontname, 8.25f);
								}
								progMode = settings.Mode;

								// ErrorLog "0" or "1" is used as stored; empty becomes "1" and is
								// saved; any other value is treated as "1" without saving.
								if (String.IsNullOrEmpty(settings.ErrorLog))
								{
										settings.ErrorLog = "1";
										ObjectXMLSerializer<AppSettings>.Save(settings, path);
										errLogMode = "1";
								}
								else if (settings.ErrorLog != "0" && settings.ErrorLog != "1")
										errLogMode = "1";
								else
										errLogMode = settings.ErrorLog;

								// Only the exact text "0" turns a feature off; any other value,
								// including "false", turns it on.
								if (settings.EnableHWMode.Equals("0"))
								{
										HWModeEnabled = false;
								}
								else
								{
										HWModeEnabled = true;
								}
								if (settings.EnableWizards.Equals("0"))
								{
										WizardsEnabled = false;
								}
								else
								{
										WizardsEnabled = true;
								}
								if (settings.EnableAdvancedEditor.Equals("0"))
								{
										AdvEditorEnabled = false;
								}
								else
								{
										AdvEditorEnabled = true;
								}
						}
				}


				public static bool CompareMacros(List<Macro> m1, List<Macro> m2)
				{
						// Two macro lists are equal when both are null, or when they have the same
						// count and each macro, by position, has the same number of elements with
						// equal Text in the same order; app, layer and state are not compared.
						bool truth = true;
						if (m1 == null && m2 == null) return true;
						if (m1.Count() != m2.Count())
								truth = false;
						else
						{
								for (int i = 0; i < m1.Count(); i++)
								{
										if (m1[i].MacroElements.Count() != m2[i].MacroElements.Count())
										{
												truth = false;
												break;
										}
										else
										{
												for (int j = 0; j < m1[i].MacroElements.Count(); j++)
												{
														if (m1[i].MacroElements[j].Text != m2[i].MacroElements[j].Text)
														{
																truth = false;
																break;
														}
												}
										}
								}
						}
						return truth;
				}

				public static bool CompareMacros(Macro m1, Macro m2)
				{
						// Compares elements at equal positions: both null is equal, one null is
						// not, and differing element counts are not. A shortcut element, judged by
						// m1's flag, must also have the same WebBrowser, while every other element
						// compares Text only, so two one-element macros with Text "a" are equal.
						bool truth = true;
						if (m1 == null && m2 == null) return true;
						if ((m1 == null && m2 != null) ||
								(m2 == null && m1 != null))
								return false;

						if (m1.MacroElements.Count() != m2.MacroElements.Count())
								return false;

						for (int i = 0; i < m1.MacroElements.Count(); i++)
						{
								for (int j = 0; j < m1.MacroElements.Count(); j++)
								{
										if (m1.MacroElements[j].isShortcutMacro)
										{
												if (m1.MacroElements[j].Text == m2.MacroElements[j].Text &&
														m1.MacroElements[j].WebBrowser == m2.MacroElements[j].WebBrowser)
														continue;
												truth = false;
												break;
										}
										else
										{
												if (m1.MacroElements[j].Text != m2.MacroElements[j].Text)
												{
														truth = false;
														break;
												}
										}
								}
						}
						return truth;
				}

				public static List<Macro> GetMacroForScope(XKButton xkbt, GUIMode gm)
				{
						// Simple and SoftwareOnly modes use the software macro list, Hardware and
						// HardwareOnly the hardware script list; any other mode returns null.
						if (gm == GUIMode.Simple || gm == GUIMode.SoftwareOnly)
								return xkbt.MacroSW;
						else if (gm == GUIMode.Hardware || gm == GUIMode.HardwareOnly)
								return xkbt.MacroHW_scr;
						return null;
				}

				public static Macro GetMacroForScope(XKButton xkbt, GUIMode gm, App app, Layer layer, MacroState state)
				{
						// First macro in the mode's list with the same app process name, layer
						// display name and state, using case-sensitive string equality; null when
						// none matches or the list is null.
						if (gm == GUIMode.Simple || gm == GUIMode.SoftwareOnly)
						{
								if (xkbt.MacroSW != null)
								{
										foreach (Macro m in xkbt.MacroSW)
										{
												if (app.ProcessName.Equals(m.App.ProcessName) && layer.DisplayName.Equals(m.Layer.DisplayName) &&
														state.Equals(m.MacroState))
												{
														return m;
												}
										}
								}
						}
						else if (gm == GUIMode.Hardware || gm == GUIMode.HardwareOnly)
						{
								if (xkbt.MacroHW_scr != null)
								{
										foreach (Macro m in xkbt.MacroHW_scr)
										{
												if (app.ProcessName.Equals(m.App.ProcessName) && layer.DisplayName.Equals(m.Layer.DisplayName) &&
														state.Equals(m.MacroState))
												{
														return m;
												}
										}
								}
						}
						return null;
				}

				public static int GetMacroIndexForScope(XKButton xkbt, GUIMode gm, App app, Layer layer, MacroState state)
				{
						// Index form of the lookup above, returning -1 when nothing matches.
						if (gm == GUIMode.Simple || gm == GUIMode.SoftwareOnly)
						{
								for (int i = 0; i < xkbt.MacroSW.Count(); i++)
								{
										if (app.ProcessName.Equals(xkbt.MacroSW[i].App.ProcessName) &&
												layer.DisplayName.Equals(xkbt.MacroSW[i].Layer.DisplayName) &&
												state.Equals(xkbt.MacroSW[i].MacroState))
										{
												return i;
										}
								}
						}
						if (gm == GUIMode.Hardware || gm == GUIMode.HardwareOnly)
						{
								for (int i = 0; i < xkbt.MacroHW_scr.Count(); i++)
								{
										if (app.ProcessName.Equals(xkbt.MacroHW_scr[i].App.ProcessName) &&
												layer.DisplayName.Equals(xkbt.MacroHW_scr[i].Layer.DisplayName) &&
												state.Equals(xkbt.MacroHW_scr[i].MacroState))
										{
												return i;
										}
								}
						}
						return -1;
				}

				public static void ShowAbout(Form parentForm)
				{
						// Appends contact lines and the error log path to the About box's extra
						// text and shows it modally over parentForm.
						string more = "";
						more += Environment.NewLine + Environment.NewLine;
						more += "http://www.product.example/" + Environment.NewLine;
						more += "http://www.vendor.example/" + Environment.NewLine;
						more += "mailto:tech@vendor.example" + Environment.NewLine;
						more += Environment.NewLine;

						more += "Error Log location: " + ERRORLOG + Environment.NewLine;

						AboutBox abox = new AboutBox();
						abox.AppMoreInfo += more;
						abox.ShowDialog(parentForm);
				}

				public static bool isButtonsRestricted(List<XKButton> selButts, bool allKeys)
				{
						// True when every selected button is restricted, or when only some are and
						// allKeys is false; an empty selection gives false. With three selected
						// and one restricted the result is true for allKeys false and false for
						// allKeys true.
						List<bool> restricted = new List<bool>();
						foreach (XKButton xkb in selButts)
						{
								if (xkb.Restricted)
								{
										restricted.Add(true);
								}
						}
						if (restricted.Count() > 0 && restricted.Count() == selButts.Count())
						{
								return true;
						}
						if (restricted.Count() > 0 && restricted.Count() < selButts.Count() && !allKeys)
						{
								return true;
						}
						return false;
				}

				public static bool isButtonsBlocker(List<XKButton> selButts, bool allKeys)
				{
						// Same rule as isButtonsRestricted, applied to the Blocked flag.
						List<bool> blocked = new List<bool>();
						foreach (XKButton xkb in selButts)
						{
								if (xkb.Blocked)
								{
										blocked.Add(true);
								}
						}
						if (blocked.Count() > 0 && blocked.Count() == selButts.Count())
						{
								return true;
						}
						if (blocked.Count() > 0 && blocked.Count() < selButts.Count() && !allKeys)
						{
								return true;
						}
						return false;
				}

				public static bool isButtonsLargeKey(List<XKButton> selButts, bool allKeys)
				{
						// Differs from the two checks above when every button is multi-key: then
						// the result is true only with allKeys true. Some but not all multi-key
						// gives true only with allKeys false, and two of two multi-key with
						// allKeys false gives false.
						List<bool> multikey = new List<bool>();
						foreach (XKButton xkb in selButts)
						{
								if (!String.IsNullOrEmpty(xkb.MultiKey))
								{
										multikey.Add(true);
								}
						}
						if (multikey.Count() > 0 && multikey.Count() == selButts.Count())
						{
								if (allKeys) { return true; }
						}
						if (multikey.Count() > 0 && multikey.Count() < selButts.Count() && !allKeys && !allKeys)
						{
								return true;
						}
						return false;
				}

				public static bool isEmptyDevice(XKDevice xkd)
				{
						// True only for a non-null device with no name, PID 0, UID -1 and DevID -1
						// all at once.
						if (xkd != null &&
							String.IsNullOrEmpty(xkd.DeviceName) &&
							xkd.PID == 0 &&
							xkd.UID == -1 &&
							xkd.DevID == -1)
								return true;
						else
								return false;
				}

				public static void BuildMacroHex(MacroElement mL, ref string HWMacroLine)
				{
						// Appends a key macro element's keystrokes to HWMacroLine as hex HID
						// usages. Each ScanCodes entry is [scan code, state]: state 1 writes the
						// usage, state 0 writes "FE" and then the usage, other states nothing.
						// Scan codes above 255 are lowered by 128 until they fit, so 347 becomes
						// 219, whose usage E3 equals scantohid[347]. Codes whose usage is 0 are
						// dropped.
						string t = "";
						foreach (int[] arr in mL.ScanCodes)
						{
								int j = arr[0]; int k = arr[1];
								while (j > 255)
								{
										j -= 128;
								}
								string hexSC = Util.BinToHex(Convert.ToByte(MW.scantohid[j]));
								if (hexSC != "00")
								{
										if (k == 1)
												t += hexSC + ' ';
										else if (k == 0)
												t += "FE " + hexSC + ' ';
								}
						}
						HWMacroLine += t;
				}

				public static void BuildMacroHexMWII(MacroElement mL, ref string HWMacroLine)
				{
						string t = "";
						// Second encoding of the same input. Usages 224 to 231 are modifier keys
						// kept in one bit mask at bit (usage - 224): each press or release updates
						// the mask and writes "EC" plus the whole mask, while other keys write the
						// usage on press and "E8" plus it on release. Shift (scan 42, usage E1)
						// then a (usage 04): press shift "EC 02", press a "04", release a "E8 04",
						// release shift "EC 00". The mask starts at 0 on each call, and the result
						// is trimmed.
						byte modifier = 0;
						foreach (int[] arr in mL.ScanCodes)
						{
								int j = arr[0]; int k = arr[1];
								while (j > 255)
								{
										j -= 128;
								}
								string hexSC = Util.BinToHex(Convert.ToByte(scantohid[j]));
								if (hexSC != "00")
								{
										if (k == 1)
										{
												if (scantohid[j] > 223 && scantohid[j] < 232)
												{
														modifier |= (byte)Math.Pow(2, (scantohid[j] - 224));
														t += "EC " + Util.BinToHex(modifier) + ' ';
												}
												else
														t += hexSC + ' ';
										}
										else if (k == 0)
										{
												if (scantohid[j] > 223 && scantohid[j] < 232)
												{
														modifier &= (byte)~((byte)Math.Pow(2, (scantohid[j] - 224)));
														t += "EC " + Util.BinToHex(modifier) + ' ';
												}
												else
														t += "E8 " + hexSC + ' ';
										}
								}
						}
						HWMacroLine += t;
						HWMacroLine = HWMacroLine.Trim();
				}

				private static void FillScanHidMap()
				{
						// Clears all 512 entries first, so any index not assigned below reads 0 or
						// the empty string.
						for (int i = 0; i < 512; i++)
						{
								scantohid[i] = 0;
								scantochar[i] = "";
								hidtoscan[i] = 0;
						}

						scantohid[0] = 0; // error
						scantohid[1] = 0x29; //escape
						scantohid[2] = 0x1E; //1
						scantohid[3] = 0x1F; //2
						scantohid[4] = 0x20; //3
						scantohid[5] = 0x21; //4
						scantohid[6] = 0x22; //5
						scantohid[7] = 0x23; //6
						scantohid[8] = 0x24; //7
						scantohid[9] = 0x25; //8
						scantohid[10] = 0x26; //9
						scantohid[11] = 0x27; //0
						scantohid[12] = 0x2D; //-
						scantohid[13] = 0x2E; //=
						scantohid[14] = 0x2A; //backspace
						scantohid[15] = 0x2B; //tab
						scantohid[16] = 0x14; //q
						scantohid[17] = 0x1A; //w
						scantohid[18] = 0x08; //e
						scantohid[19] = 0x15; //r
						scantohid[20] = 0x17; //t
						scantohid[21] = 0x1C; //y
						scantohid[22] = 0x18; //u
						scantohid[23] = 0x0C; //i
						scantohid[24] = 0x12; //o
						scantohid[25] = 0x13; //p
						scantohid[26] = 0x2F; //[
						scantohid[27] = 0x30; //]
						scantohid[28] = 0x28; //enter
						scantohid[29] = 0xE0; //lctrl
						scantohid[30] = 0x04; //a
						scantohid[31] = 0x16; //s
						scantohid[32] = 0x07; //d
						scantohid[33] = 0x09; //f
						scantohid[34] = 0x0A; //g
						scantohid[35] = 0x0B; //h
						scantohid[36] = 0x0D; //j
						scantohid[37] = 0x0E; //k
						scantohid[38] = 0x0F; //l
						scantohid[39] = 0x33; //;
						scantohid[40] = 0x34; //'
						scantohid[41] = 0x35; //`
						scantohid[42] = 0xE1; //lshift
						scantohid[43] = 0x31; //\ (101/102 keyboard)
						scantohid[44] = 0x1D; //z
						scantohid[45] = 0x1B; //x
						scantohid[46] = 0x06; //c
						scantohid[47] = 0x19; //v
						scantohid[48] = 0x05; //b
						scantohid[49] = 0x11; //n
						scantohid[50] = 0x10; //m
						scantohid[51] = 0x36; //,
						scantohid[52] = 0x37; //.
						scantohid[53] = 0x38; ///
						scantohid[54] = 0xE5; //rshift
						scantohid[55] = 0x55; //keypad *
						scantohid[56] = 0xE2; //lalt
						scantohid[57] = 0x2C; //space
						scantohid[58] = 0x39; //caps
						scantohid[59] = 0x3A;//F1
						scantohid[60] = 0x3B; //F2
						scantohid[61] = 0x3C;//F3
						scantohid[62] = 0x3D;//F4
						scantohid[63] = 0x3E;//F5
						scantohid[64] = 0x3F;//F6
						scantohid[65] = 0x40;//F7
						scantohid[66] = 0x41;//F8
						scantohid[67] = 0x42;//F9
						scantohid[68] = 0x43;//F10
						scantohid[69] = 0x53;//numlock
						scantohid[70] = 0x47;//scrl lock
						scantohid[71] = 0x5F;//keypad 7
						scantohid[72] = 0x60;//keypad 8
						scantohid[73] = 0x61; //keypad 9
						scantohid[74] = 0x56; //keypad -
						scantohid[75] = 0x5C; //k4
						scantohid[76] = 0x5D; //k5
						scantohid[77] = 0x5E; //k6
						scantohid[78] = 0x57; //k+
						scantohid[79] = 0x59; //k1
						scantohid[80] = 0x5A; //k2
						scantohid[81] = 0x5B; //k3
						scantohid[82] = 0x62; //k0
						scantohid[83] = 0x63; //k.
						scantohid[86] = 0x64; // backslash and vertical line, non-US keyboards
						scantohid[87] = 0x44;//F11
						scantohid[88] = 0x45;//F12
						scantohid[89] = 0x67; //kp=
						scantohid[92] = 0x8C; // keyboard international 6
						scantohid[100] = 0x68;//f13
						scantohid[101] = 0x69;//f14
						scantohid[102] = 0x6A;//f15
						scantohid[103] = 0x6B;//f16
						scantohid[104] = 0x6C;//f17
						scantohid[105] = 0x6D;//f18
						scantohid[106] = 0x6E;//f19
						scantohid[107] = 0x6F;//f20
						scantohid[108] = 0x70;//f21
						scantohid[109] = 0x71;//f22
						scantohid[110] = 0x72;//f23
						scantohid[112] = 0x88; //kana
						scantohid[115] = 0x87; //Abnt c1 Brazillian keyboard
						scantohid[118] = 0x73; //f24
						scantohid[119] = 0x93; //keyboard lang 4
						scantohid[120] = 0x92; //keyboard lang 3
						scantohid[121] = 0x8A; //convert
						scantohid[123] = 0x8B; //no convert
						scantohid[125] = 0x89; //yen
						scantohid[126] = 0x85; //abnt c2  brazillian keyboard
						// Entries set to 000 have no usage in this table; BuildMacroHex drops them
						// because their hex text is "00".
						scantohid[141] = 000; //numpad = pc9800 keyboard
						scantohid[144] = 000; // prev track
						scantohid[145] = 000; // keyboard at
						scantohid[146] = 000; // keyboard colon
						scantohid[147] = 000; // keyboard underline
						scantohid[148] = 000; // 258 kanji
						scantohid[149] = 000; //stop key
						scantohid[150] = 000; //AX key
						scantohid[151] = 000; // unlabeled
						scantohid[153] = 000; // next track
						scantohid[156] = 0x58; // keypad enter
						scantohid[157] = 0xE4; // rctrl
						scantohid[160] = 000; // mute
						scantohid[161] = 000; // calculator
						scantohid[162] = 000; // play/pause
						scantohid[164] = 000; // media stop
						scantohid[174] = 000; // decrease volume
						scantohid[176] = 000; //increase volume
						scantohid[178] = 000; // web home
						scantohid[179] = 000; //numpad comma Brazillian keyboard
						scantohid[181] = 0x54; // keypad /
						scantohid[182] = 0xE5; //right shift
						scantohid[183] = 0x46; // printscreen/sysrq
						scantohid[184] = 0xE6; //right Alt
						scantohid[197] = 0x48; //pause/break
						scantohid[199] = 0x4A; // home
						scantohid[200] = 0x52; // uparrow
						scantohid[201] = 0x4B; // pgup
						scantohid[203] = 0x50; // left
						scantohid[205] = 0x4F; // right
						scantohid[207] = 0x4D; // end
						scantohid[208] = 0x51; //down
						scantohid[209] = 0x4E; // pgdn
						scantohid[210] = 0x49; // ins
						scantohid[211] = 0x4C; // delete
						scantohid[212] = 0x46; // printscreen/sysrq
						scantohid[219] = 0xE3; // left win key, windows logo key
						scantohid[220] = 0xE7; // right win key, windows logo key
						scantohid[221] = 0x65; // application : Microsoft Natural
						scantohid[222] = 0x81; // power : Microsoft natural
						scantohid[223] = 0x82; //sleep key : Microsoft natural
						scantohid[227] = 0x83; //wake key
						scantohid[229] = 000; // web search
						scantohid[230] = 000; // web favorites
						scantohid[231] = 000; // web refresh
						scantohid[232] = 000; // web stop
						scantohid[233] = 000; // web forward
						scantohid[234] = 000; // web back
						scantohid[235] = 000; // my computer
						scantohid[236] = 000; // mail
						scantohid[237] = 000; // media select
						scantohid[241] = 0x91; // keyboard lang 2
						scantohid[242] = 0x90; // keyboard lang 1

						//Extended keys table
						scantohid[309] = 0x54; // keypad /
						// Entries above 255 cover scan codes that hidtoscan yields; each agrees
						// with the entry 128 lower (309 and 181, 311 and 183, 347 and 219),
						// matching the minus-128 reduction in BuildMacroHex.
						scantohid[311] = 0x46; // printscreen/sysrq
						scantohid[347] = 0xE3; // left win key, windows logo key

						//more mappings
						hidtoscan[4] = 30;				//a
						// hidtoscan runs the other way, from HID usage to scan code; usage 4 gives
						// 30, and scantohid[30] gives 4 back.
						hidtoscan[5] = 48;				//b
						hidtoscan[6] = 46;				//c
						hidtoscan[7] = 32;				//d
						hidtoscan[8] = 18;				//e
						hidtoscan[9] = 33;				//f
						hidtoscan[10] = 34;				//g
						hidtoscan[11] = 35;				//h
						hidtoscan[12] = 23;				//i
						hidtoscan[13] = 36;				//j
						hidtoscan[14] = 37;				//k
						hidtoscan[15] = 38;				//l
						hidtoscan[16] = 50;				//m
						hidtoscan[17] = 49;				//n
						hidtoscan[18] = 24;				//o
						hidtoscan[19] = 25;				//p
						hidtoscan[20] = 16;				//q
						hidtoscan[21] = 19;				//r
						hidtoscan[22] = 31;				//s
						hidtoscan[23] = 20;				//t
						hidtoscan[24] = 22;				//u
						hidtoscan[25] = 47;				//v
						hidtoscan[26] = 17;				//w
						hidtoscan[27] = 45;				//x
						hidtoscan[28] = 21;				//y
						hidtoscan[29] = 44;				//z

						hidtoscan[30] = 2;				//1
						hidtoscan[31] = 3;				//2
						hidtoscan[32] = 4;				//3
						hidtoscan[33] = 5;				//4
						hidtoscan[34] = 6;				//5
						hidtoscan[35] = 7;				//6
						hidtoscan[36] = 8;				//7
						hidtoscan[37] = 9;				//8
						hidtoscan[38] = 10;				//9
						hidtoscan[39] = 11;				//0

						hidtoscan[40] = 28;				//enter
						hidtoscan[41] = 1;				//escape
						hidtoscan[42] = 14;				//backspace
						hidtoscan[43] = 15;				//tab
						hidtoscan[44] = 57;				//space
						hidtoscan[45] = 12;				//-
						hidtoscan[46] = 13;				//+
						hidtoscan[47] = 26;				//[
						hidtoscan[48] = 27;				//]
						hidtoscan[49] = 43;				//| or \ non US keyboards

						hidtoscan[51] = 39;				//;
						hidtoscan[52] = 40;				//'
						hidtoscan[53] = 41;				//~
						hidtoscan[54] = 51;				//,
						hidtoscan[55] = 52;				//.
						hidtoscan[56] = 53;				//?
						hidtoscan[57] = 58;				//caps lock

						hidtoscan[58] = 59;				//f1
						hidtoscan[59] = 60;				//f2
						hidtoscan[60] = 61;				//f3
						hidtoscan[61] = 62;				//f4
						hidtoscan[62] = 63;				//f5
						hidtoscan[63] = 64;				//f6
						hidtoscan[64] = 65;				//f7
						hidtoscan[65] = 66;				//f8
						hidtoscan[66] = 67;				//f9
						hidtoscan[67] = 68;				//f10
						hidtoscan[68] = 87;				//f11
						hidtoscan[69] = 88;				//f12
						// Maps to an extended code: scantohid[311] returns usage 70 again, and
						// scantochar[311] names it.
						hidtoscan[70] = 311;				//ps/sr (normal id=70)
						hidtoscan[71] = 70;				//scroll lock
						hidtoscan[72] = 197; 			//pause
						hidtoscan[73] = 210;		//insert
						// Where an index is assigned twice, the later line is the value kept, so
						// the navigation keys end with their codes above 255: hidtoscan[73] is
						// 338, named Insert in scantochar.
						hidtoscan[73] = 338; //Keyboard insert
						hidtoscan[74] = 199;		//home
						hidtoscan[74] = 327; //Keyboard Home
						hidtoscan[75] = 201;				//pg up
						hidtoscan[75] = 329;
						hidtoscan[76] = 211;
						hidtoscan[76] = 339;    //Keyboard delete
						hidtoscan[77] = 207;		//end
						hidtoscan[77] = 335; //Keyboard end
						hidtoscan[78] = 209;				//pg down
						hidtoscan[78] = 337;

						hidtoscan[79] = 205;          //right arrow
						hidtoscan[79] = 333; //Keyboard Right Arrow
						hidtoscan[80] = 203;          // left arrow
						hidtoscan[80] = 331; //Keyboard Left Arrow
						hidtoscan[81] = 208;          // down arrow
						hidtoscan[81] = 336;//keyboard Down Arrow
						hidtoscan[82] = 200;		//up arrow
						hidtoscan[82] = 328; //Keyboard Up Arrow

						hidtoscan[83] = 69;			//num lock
						hidtoscan[84] = 181;			//npd /
						hidtoscan[84] = 309;
						hidtoscan[85] = 55;				//npd *
						hidtoscan[86] = 74;				//npd -
						hidtoscan[87] = 78;				//npd +
						hidtoscan[88] = 156;			//npd enter
						hidtoscan[89] = 79;
						hidtoscan[90] = 80;
						hidtoscan[91] = 81;
						hidtoscan[92] = 75;
						hidtoscan[93] = 76;
						hidtoscan[94] = 77;
						hidtoscan[95] = 71;
						hidtoscan[96] = 72;
						hidtoscan[97] = 73;
						hidtoscan[98] = 82;
						hidtoscan[99] = 83;
						hidtoscan[100] = 86;        //various keyboards have different scan code values for these.
						hidtoscan[101] = 221;               //microsoft natural "application menu"
						hidtoscan[101] = 349;               //various keyboards have different scan code values for these.

						hidtoscan[103] = 89;			// npd num lock *
						hidtoscan[104] = 100;          // f13
						hidtoscan[105] = 101;          // f14
						hidtoscan[106] = 102;          // f15
						hidtoscan[107] = 103;          // f16
						hidtoscan[108] = 104;          // f17
						hidtoscan[109] = 105;          // f18
						hidtoscan[110] = 106;          // f19
						hidtoscan[111] = 107;          // f20
						hidtoscan[112] = 108;          // f21
						hidtoscan[113] = 109;          // f22
						hidtoscan[114] = 110;          // f23
						hidtoscan[115] = 118;          // f24

						hidtoscan[129] = 222;               //microsoft natural "power"
						hidtoscan[130] = 223;               //microsoft natural "sleep"
						hidtoscan[131] = 227;               //microsoft natural "wake"
						hidtoscan[133] = 126;          // brazillian keyboard abnt2
						hidtoscan[135] = 115;          // brazillian keyboard
						hidtoscan[136] = 112;          // PC9800, 112=HankakuZenkaku
						hidtoscan[137] = 125;          // jpn14, Agrees with kinesis
						hidtoscan[138] = 121;          // jpn14
						hidtoscan[139] = 123;          // jpn14
						hidtoscan[140] = 92;          // Keyboard International 6
						hidtoscan[144] = 242;          // Keyboard Lang 1
						hidtoscan[145] = 241;          // keyboard lang 2
						hidtoscan[146] = 120;          // keyboard lang 3
						hidtoscan[147] = 119;          // keyboard lang 4

						hidtoscan[224] = 29;			//L ctrl
						hidtoscan[225] = 42;			//L shift
						hidtoscan[226] = 56;			//L alt
						hidtoscan[227] = 347;			// GUI L (Windows key)
						hidtoscan[228] = 285;			//RCtrl key
						hidtoscan[229] = 54;				//R shift
						hidtoscan[230] = 312;			//R alt
						hidtoscan[231] = 348; // R GUI


						// Display names by scan code; the entries from 285 up name the extended
						// codes that hidtoscan returns, e.g. hidtoscan[228] is 285, named RCtrl.
						scantochar[0] = "";
						scantochar[1] = "Escape";
						scantochar[2] = "1";
						scantochar[3] = "2";
						scantochar[4] = "3";
						scantochar[5] = "4";
						scantochar[6] = "5";
						scantochar[7] = "6";
						scantochar[8] = "7";
						scantochar[9] = "8";
						scantochar[10] = "9";
						scantochar[11] = "0";
						scantochar[12] = "-";
						scantochar[13] = "=";
						scantochar[14] = "Backspace";
						scantochar[15] = "Tab";
						scantochar[16] = "q";
						scantochar[17] = "w";
						scantochar[18] = "e";
						scantochar[19] = "r";
						scantochar[20] = "t";
						scantochar[21] = "y";
						scantochar[22] = "u";
						scantochar[23] = "i";
						scantochar[24] = "o";

						scantochar[25] = "p";
						scantochar[26] = "[";
						scantochar[27] = "]";
						scantochar[28] = "Enter";
						scantochar[29] = "LCtrl";
						scantochar[30] = "a";
						scantochar[31] = "s";
						scantochar[32] = "d";
						scantochar[33] = "f";
						scantochar[34] = "g";

						scantochar[35] = "h";
						scantochar[36] = "j";
						scantochar[37] = "k";
						scantochar[38] = "l";
						scantochar[39] = ";";
						scantochar[40] = "'";
						scantochar[41] = "`";
						scantochar[42] = "LShift";
						scantochar[43] = "\\";
						scantochar[44] = "z";

						scantochar[45] = "x";
						scantochar[46] = "c";
						scantochar[47] = "v";
						scantochar[48] = "b";
						scantochar[49] = "n";
						scantochar[50] = "m";
						scantochar[51] = ",";
						scantochar[52] = ".";
						scantochar[53] = "/";
						scantochar[54] = "RShift";

						scantochar[55] = "*";
						scantochar[56] = "LAlt";
						scantochar[57] = "Space";
						scantochar[58] = "CapsLock";
						scantochar[59] = "F1";
						scantochar[60] = "F2";
						scantochar[61] = "F3";
						scantochar[62] = "F4";
						scantochar[63] = "F5";
						scantochar[64] = "F6";

						scantochar[65] = "F7";
						scantochar[66] = "F8";
						scantochar[67] = "F9";
						scantochar[68] = "F10";
						scantochar[69] = "NumLock";
						scantochar[70] = "ScrollLock";
						scantochar[71] = "#7";
						scantochar[72] = "#8";
						scantochar[73] = "#9";
						scantochar[74] = "-";

						scantochar[75] = "#4";
						scantochar[76] = "#5";
						scantochar[77] = "#6";
						scantochar[78] = "+";
						scantochar[79] = "#1";
						scantochar[80] = "#2";
						scantochar[81] = "#3";
						scantochar[82] = "#0";
						scantochar[83] = "#Decimal";
						scantochar[86] = "Non US '' and |";

						scantochar[87] = "F11";
						scantochar[88] = "F12";
						scantochar[89] = "#=";
						scantochar[92] = "Keyboard Int'l 6";
						scantochar[100] = "F13";
						scantochar[101] = "F14";
						scantochar[102] = "F15";
						scantochar[103] = "F16";
						scantochar[104] = "F17";
						scantochar[105] = "F18";

						scantochar[106] = "F19";
						scantochar[107] = "F20";
						scantochar[108] = "F21";
						scantochar[109] = "F22";
						scantochar[110] = "F23";
						scantochar[112] = "Kana";
						scantochar[115] = "AbntC1";
						scantochar[118] = "F24";
						scantochar[119] = "Keyboard Lang 4";
						scantochar[120] = "Keyboard Lang 3";

						scantochar[121] = "Convert";
						scantochar[123] = "NoConvert";
						scantochar[125] = "Yen";
						scantochar[126] = "AbntC2";
						scantochar[141] = "Numpad =";
						scantochar[144] = "Prev Track";
						scantochar[145] = "At";
						scantochar[146] = "Colon";
						scantochar[147] = "Underline";
						scantochar[148] = "Kanji";

						scantochar[149] = "Stop";
						scantochar[150] = "AX";
						scantochar[151] = "Unlabeled";
						scantochar[153] = "Next Track";
						scantochar[156] = "#Enter";
						scantochar[157] = "RCtrl";
						scantochar[160] = "Mute";
						scantochar[161] = "Calculator";
						scantochar[162] = "Play Pause";
						scantochar[164] = "Media Stop";

						scantochar[174] = "Volume Down";
						scantochar[176] = "Volume Up";
						scantochar[178] = "Web Home";
						scantochar[179] = "#Comma";
						scantochar[181] = "#/";
						scantochar[182] = "RShift";
						scantochar[183] = "PrintScreen";
						scantochar[184] = "RAlt";
						scantochar[197] = "PauseKey";
						scantochar[199] = "Home";

						scantochar[200] = "Up";
						scantochar[201] = "PageUp";
						scantochar[203] = "Left";
						scantochar[205] = "Right";
						scantochar[207] = "End";
						scantochar[208] = "Down";
						scantochar[209] = "PageDown";
						scantochar[210] = "Insert";
						scantochar[211] = "Delete";
						scantochar[212] = "PrintScreen";

						scantochar[219] = "LWin";
						scantochar[220] = "RWin";
						scantochar[221] = "App Menu";
						scantochar[222] = "Power";
						scantochar[223] = "Sleep";
						scantochar[227] = "Wake";
						scantochar[229] = "Web Search";
						scantochar[230] = "Web Favorites";
						scantochar[231] = "Web Refresh";
						scantochar[232] = "Web Stop";

						scantochar[233] = "Web Forward";
						scantochar[234] = "Web Back";
						scantochar[235] = "My Computer";
						scantochar[236] = "Mail";
						scantochar[237] = "Media Select";
						scantochar[241] = "Keyboard Lang 2";
						scantochar[242] = "Keyboard Lang 1";

						scantochar[285] = "RCtrl";
						scantochar[309] = "#/";
						scantochar[311] = "PrintScreen";
						scantochar[312] = "RAlt";
						scantochar[327] = "Home";
						scantochar[328] = "Up";
						scantochar[329] = "PageUp";
						scantochar[331] = "Left";
						scantochar[333] = "Right";
						scantochar[335] = "End";

						scantochar[336] = "Down";
						scantochar[337] = "PageDown";
						scantochar[338] = "Insert";
						scantochar[339] = "Delete";
						scantochar[340] = "PrintScreen";
						scantochar[347] = "LWin";
						scantochar[348] = "RWin";
						scantochar[349] = "App Menu";
				}

				#region "Trace and Error Logs"
				//Message for trace and error log
				public static void TraceMessagePump(string msg)
				{
						// Writes to every Trace listener and flushes them at once, so the message
						// is not left in a buffer.
						Trace.WriteLine(msg);
						Trace.Flush();
				}

				public static void LogErrorText(Exception e, bool handled)
				{
						// The exception is handed to ErrorLog.ErrorRoutine on a new thread so the
						// caller does not wait for logging; new threads are foreground by default,
						// so the process does not exit before the log routine finishes.
						ThreadStart ts = delegate
						{
								ErrorLog.ErrorRoutine("1", e, handled);
						};
						new Thread(ts).Start();
				}
				#endregion "Trace and Error Logs"

				public static string FormatEscapeChars(string s)
				{
						// Prepares text for a double-quoted script string: CRLF becomes the return
						// symbol, tab the arrow, curly double quotes straight ones, and then every
						// straight quote is doubled. Curly quotes must be straightened before the
						// doubling step so they get doubled too: He said “hi” followed by CRLF
						// becomes He said ""hi"" and the return symbol. A lone CR or LF is left as
						// it is.
						s = s.Replace("\r\n", ReturnStr);
						s = s.Replace("\t", TabStr);
						s = s.Replace(QutationMarkLeftDouble, '\"');
						s = s.Replace(QutationMarkRightDouble, '\"');
						s = s.Replace("\"", "\"\"");
						return s;
				}

				public static string ReplaceEscapeCharsRev(string s)
				{
						// Turns the return and tab symbols back into CRLF and tab; doubled quotes
						// and curly quotes are not restored.
						s = s.Replace(ReturnStr, "\r\n");
						s = s.Replace(TabStr, "\t");
						return s;
				}

				public static int[] DiffCharCodes(string aText, bool ignoreCase)
				{
						int i;
						// Returns each UTF-16 code unit as an int, after uppercasing with the
						// invariant culture when ignoreCase is set: "ab" gives [97, 98], or [65,
						// 66] with ignoreCase.
						if (ignoreCase) { aText = aText.ToUpperInvariant(); }
						int[] charCodes = new int[aText.Length];

						for (i = 0; i < aText.Length; i++)
								charCodes[i] = aText[i];
						return charCodes;
				}

				public static void HWMacroToHex(List<string> codeLines, string macroDesc, ref string HWMacroLine, int start, int stop, XKDevice xkd)
				{
						// Turns script lines start to stop - 1 into hex tokens for the device's
						// hardware mode, where -1 for either bound means the start or the end of
						// the list. Each line is scanned for an "HW.Name(args)" call, the
						// arguments are split on every comma, and a recognised name appends its
						// tokens to t; unknown names and lines containing any "<" add nothing. The
						// tokens are then joined to HWMacroLine.
						string t = "";
						// The dot after HW is unescaped and matches any character, and the greedy
						// argument group runs to the last closing parenthesis on the line.
						string pattern = @"HW.([A-Za-z0-9_]+)(\((.+)\))?";
						// Set to "FB " by any Repeat line and then placed in front of the whole
						// result, not at the position of that line.
						string filterState = "";

						if (start == -1) start = 0;
						if (stop == -1) stop = codeLines.Count();

						for (int i = start; i < stop; i++)
						{
								string funcName = null;
								string funcParam = null;
								List<string> funcParams = null;

								Match funcmatch = Regex.Match(codeLines[i], pattern);

								if (funcmatch.Success)
								{
										// Groups.Count is the number of groups in the pattern,
										// four here, so both checks pass whenever the match
										// succeeds; without parentheses group 3 is empty and
										// funcParams stays null.
										if (funcmatch.Groups.Count >= 2)
												funcName = funcmatch.Groups[1].Value;

										if (funcmatch.Groups.Count >= 4)
										{
												funcParam = funcmatch.Groups[3].Value;
												// Commas inside quoted text also split, so a string
												// argument containing a comma shifts every later
												// argument.
												if (!String.IsNullOrEmpty(funcParam))
														funcParams = new List<string>(Regex.Split(funcParam, ","));
										}
								}

								if (!String.IsNullOrEmpty(funcName) && !codeLines[i].Contains("<"))
								{
										if (funcName == "sendMouseClick")
										{
												if (funcParams != null && funcParams.Count == 2)
												{
														// The button name is compared untrimmed and with its
														// quotes, while the state is trimmed:
														// HW.sendMouseClick("Left", true) gives the
														// arguments "Left" in quotes and " true" and writes
														// F0 00; a release writes the same with FE before
														// it.
														if (funcParams[0] == "\"Left\"")
														{
																if (funcParams[1].Trim() == "true")
																		t += "F0 00 ";
																else if (funcParams[1].Trim() == "false")
																		t += "FE F0 00 ";
														}
														else if (funcParams[0] == "\"Right\"")
														{
																if (funcParams[1].Trim() == "true")
																		t += "F0 01 ";
																else if (funcParams[1].Trim() == "false")
																		t += "FE F0 01 ";
														}
														else if (funcParams[0] == "\"Middle\"")
														{
																if (funcParams[1].Trim() == "true")
																		t += "F0 02 ";
																else if (funcParams[1].Trim() == "false")
																		t += "FE F0 02 ";
														}
														else if (funcParams[0] == "\"XButton1\"")
														{
																if (funcParams[1].Trim() == "true")
																		t += "F0 03 ";
																else if (funcParams[1].Trim() == "false")
																		t += "FE F0 03 ";
														}
														else if (funcParams[0] == "\"XButton2\"")
														{
																if (funcParams[1].Trim() == "true")
																		t += "F0 04 ";
																else if (funcParams[1].Trim() == "false")
																		t += "FE F0 04 ";
														}
												}
										}
										else if (funcName == "MouseMoveRelative")
										{
												// Each delta must fit a signed byte and is written
												// as the byte with the same bits, so -5 becomes FB.
												// A value outside -128 to 127 throws
												// OverflowException inside the try, leaving that
												// delta and any not yet parsed at 0. After the move
												// the line also writes zero deltas for both axes.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte dx = 0, dy = 0;
														try
														{
																dx = (byte)Convert.ToSByte(Convert.ToInt16(Util.CleanInput(funcParams[0])));
																dy = (byte)Convert.ToSByte(Convert.ToInt16(Util.CleanInput(funcParams[1])));
														}
														catch { }
														t += "F4 " + Util.BinToHex(dx) + ' ';
														t += "F5 " + Util.BinToHex(dy) + ' ';
														t += "F4 " + Util.BinToHex((sbyte)0) + ' ';
														t += "F5 " + Util.BinToHex((sbyte)0) + ' ';
												}
										}
										else if (funcName == "sendMouseWheel")
										{
												// Wheel delta converted the same way as a relative
												// move, after an F7 token.
												if (funcParams != null && funcParams.Count == 1)
												{
														byte dx = 0;
														try { dx = (byte)Convert.ToSByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														t += "F7 " + Util.BinToHex(dx) + ' ';
												}
										}
										else if (funcName == "MouseMoveAbsoluteHW")
										{
												// Absolute coordinates are split into low and high
												// bytes, low first, so x 1000 gives E8 then 03. Each
												// byte has its own try, so a bad argument zeroes
												// only its own bytes.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte ld = 0, lm = 0, hd = 0, hm = 0;
														try { lm = (byte)Convert.ToInt32(Util.CleanInput(funcParams[0])); }
														catch { }
														try { hm = (byte)(Convert.ToInt32(Util.CleanInput(funcParams[0])) >> 8); }
														catch { }
														try { ld = (byte)Convert.ToInt32(Util.CleanInput(funcParams[1])); }
														catch { }
														try { hd = (byte)(Convert.ToInt32(Util.CleanInput(funcParams[1])) >> 8); }
														catch { }
														t += "F3 00 C0 00 C0 F3 " + Util.BinToHex(lm) + ' ' + Util.BinToHex(hm) + ' ' + Util.BinToHex(ld) + ' ' + Util.BinToHex(hd) + ' ';
												}
										}
										else if (funcName == "Repeat")
												filterState = "FB ";
										else if (funcName == "insertDelay")
										{
												// Milliseconds become tens of milliseconds with
												// Math.Round's round-half-to-even: 250 gives 25 (hex
												// 19), 15 gives 2 and 25 gives 2. From 2555 up the
												// result exceeds a byte, the conversion throws, and
												// the delay is written as 00.
												if (funcParams != null && funcParams.Count == 1)
												{
														byte d = 0;
														try { d = Convert.ToByte(Math.Round(Convert.ToDouble(Util.CleanInput(funcParams[0])) / 10.0)); }
														catch { }
														t += "FD " + Util.BinToHex(d) + ' ';
												}
										}
										else if (funcName == "LayerToggle")
										{
												// Only the quoted words red and green are
												// recognised; any other argument writes nothing.
												if (funcParams[0] == "\"red\"")
														t += "FC 02 D5 01 ";
												else if (funcParams[0] == "\"green\"")
														t += "FC 02 D5 00 ";
										}
										else if (funcName == "SetLED")
										{
												if (funcParams[0] == "\"red\"")
														t += "FC 02 BA 80 ";
												else if (funcParams[0] == "\"green\"")
														t += "FC 02 BA 40 ";
										}
										else if (funcName == "SetGreenLED")
										{
												// Accepts 0, 1 or 2, with or without a leading zero;
												// any other value writes nothing.
												if (funcParams[0].Trim() == "1" || funcParams[0].Trim() == "01")
														t += "FC 03 B3 06 01 ";
												else if (funcParams[0].Trim() == "0" || funcParams[0].Trim() == "00")
														t += "FC 03 B3 06 00 ";
												else if (funcParams[0].Trim() == "2" || funcParams[0].Trim() == "02")
														t += "FC 03 B3 06 02 ";
										}
										else if (funcName == "SetRedLED")
										{
												if (funcParams[0].Trim() == "1" || funcParams[0].Trim() == "01")
														t += "FC 03 B3 07 01 ";
												else if (funcParams[0].Trim() == "0" || funcParams[0].Trim() == "00")
														t += "FC 03 B3 07 00 ";
												else if (funcParams[0].Trim() == "2" || funcParams[0].Trim() == "02")
														t += "FC 03 B3 07 02 ";
										}
										else if (funcName == "ClearLCD")
										{
												// Line and cursor position must each be 0 or 1, and
												// other pairs write nothing; the text written is
												// sixteen 20 bytes after the position.
												int line = Convert.ToInt16(funcParams[0]);
												int cursor = Convert.ToInt16(funcParams[1]);
												if (line == 0 && cursor == 0)
														t += "FC 13 CE 00 00 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 ";
												else if (line == 0 && cursor == 1)
														t += "FC 13 CE 00 01 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 ";
												else if (line == 1 && cursor == 0)
														t += "FC 13 CE 01 00 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 ";
												else if (line == 1 && cursor == 1)
														t += "FC 13 CE 01 01 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 20 ";
										}
										else if (funcName == "WriteLCD")
										{
												// Strips one quote from each end, cuts the text to
												// 16 characters and pads it with spaces to exactly
												// 16; each character is cast to a byte, so
												// characters above 255 keep only their low byte.
												// "Hi" becomes 48 69 followed by fourteen 20 bytes.
												// The arguments are text, line and cursor, with the
												// same 0-or-1 rule as ClearLCD.
												string text = funcParams[0];
												string delim = "\"";
												if (text.Length > 1)
												{
														if (text.Substring(0, 1) == delim) text = text.Substring(1, text.Length - 1);
														if (text.Substring(text.Length - 1, 1) == delim) text = text.Substring(0, text.Length - 1);
												}
												if (text.Length > 16)
												{
														text = text.Substring(0, 16);
												}
												string hextext = "";
												string filler = "                "; // 16 chars
												text += filler.Substring(0, 16 - text.Length);
												for (int j = 0; j < text.Length; j++)
												{
														hextext += Util.BinToHex((byte)text[j]) + ' ';
												}
												int line = Convert.ToInt16(funcParams[1]);
												int cursor = Convert.ToInt16(funcParams[2]);
												if (line == 0 && cursor == 0)
														t += "FC 13 CE 00 00 " + hextext;
												else if (line == 0 && cursor == 1)
														t += "FC 13 CE 00 01 " + hextext;
												else if (line == 1 && cursor == 0)
														t += "FC 13 CE 01 00 " + hextext;
												else if (line == 1 && cursor == 1)
														t += "FC 13 CE 01 01 " + hextext;
										}
										else if (funcName == "SendBuffer")
												t += "FC 01 CF ";
										else if (funcName == "ClearBuffer")
												t += "FC 01 D1 ";
										else if (funcName == "BackspaceBuffer")
										{
												// Only "0" and "1" are recognised.
												if (funcParams[0].Trim() == "1")
														t += "FC 03 D0 01 01 ";
												else if (funcParams[0].Trim() == "0")
														t += "FC 03 D0 01 00 ";
										}
										else if (funcName == "SaveBuffer")
										{
												// Arguments are buffer name, text and a contents
												// flag. The text goes through Util.AsciiToHidMacro2
												// and its length counts that output in
												// three-character steps, taken before trimming;
												// empty text becomes the single token AB. The name
												// is stripped of quotes and written byte by byte
												// with length tokens + 2, and an empty name becomes
												// AB with length 3. A flag of "0" writes 00,
												// anything else 01. Empty text, name "A" and flag 1
												// give FC 03 F1 01 AB FC 05 F2 03 01 01 41.
												string bufferText = funcParams[1].Trim();
												string delim = "\"";
												if (bufferText.Length > 1)
												{
														if (bufferText.Substring(0, 1) == delim) bufferText = bufferText.Remove(0, 1);
														if (bufferText.Substring(bufferText.Length - 1, 1) == delim) bufferText = bufferText.Remove(bufferText.Length - 1, 1);
												}
												string localTextLine = "";
												int locallength = 0;
												if (bufferText.Length == 0)
												{
														localTextLine = "AB";
														locallength = 1;
												}
												else
												{
														localTextLine = Util.AsciiToHidMacro2(bufferText);
														locallength = localTextLine.Length / 3;
														localTextLine = localTextLine.Trim();
												}
												string bufferName = funcParams[0];
												if (bufferName.Length > 2)
												{
														if (bufferName.Substring(0, 1) == delim) bufferName = bufferName.Substring(1, bufferName.Length - 1);
														if (bufferName.Substring(bufferName.Length - 1, 1) == delim) bufferName = bufferName.Substring(0, bufferName.Length - 1);
												}
												else if (bufferName.Length == 2)
												{
														bufferName = "";
												}

												string bufferName2 = ""; int length = 0;
												if (bufferName.Length != 0)
												{
														while (bufferName.Length > 0)
														{
																bufferName2 += Util.BinToHex((byte)bufferName[0]) + ' ';
																bufferName = bufferName.Remove(0, 1);
														}
														length = bufferName2.Count() / 3 + 2;
												}
												else
												{
														bufferName2 = "AB ";
														length = 3;
												}
												string contents = "01 ";
												if (funcParams[2].Trim() == "0")
														contents = "00 ";
												t += "FC " + Util.BinToHex((byte)(locallength + 2)) + " F1 " + Util.BinToHex((byte)locallength) + ' ' +
														localTextLine + " FC " + Util.BinToHex((byte)(length + 2)) + " F2 " + Util.BinToHex((byte)length) + " 01 " + contents + bufferName2;
										}
										else if (funcName == "RawHWMacro")
										{
												// Copies the first argument, after Util.CleanInput,
												// into the output as written.
												string rawMacro = Util.CleanInput(funcParams[0]);
												t += rawMacro.Trim() + ' ';
										}
										else if (funcName == "sendScanCode")
										{
												// Each argument has the form scan:state, optionally
												// quoted. Only the first quote is removed and one
												// character after the colon is read, so a closing
												// quote is ignored: "42:1" in quotes gives usage E1.
												// Scan codes above 256 are lowered by 128 once, and
												// state 0 writes FE before the usage.
												Util.CleanInput(funcParams[0]);
												for (int j = 0; j < funcParams.Count; j++)
												{
														string tempMacro = funcParams[j];
														string delim = "\"";
														int temp = tempMacro.IndexOf(delim);
														if (temp != -1) tempMacro = tempMacro.Remove(temp, 1);
														temp = tempMacro.IndexOf(":");
														if (temp != -1)
														{
																int up = Convert.ToInt16(tempMacro.Substring(temp + 1, 1));
																int st = Convert.ToInt16(tempMacro.Substring(0, temp));
																if (st > 256) st -= 128;
																int index = scantohid[st];
																if (up == 0)
																		t += "FE " + Util.BinToHex(Convert.ToByte(index)) + ' ';
																else
																		t += Util.BinToHex(Convert.ToByte(index)) + ' ';
														}
												}
										}
										else if (funcName == "SetFlashFrequency")
										{
												// The frequency argument is parsed as a decimal byte
												// and written after FC 02 B4.
												string freqHexStr = Util.CleanInput(funcParams[0]);
												byte freqHex = Convert.ToByte(freqHexStr);
												t += "FC 02 B4 " + Util.BinToHex(freqHex);
										}
										else if (funcName == "SetSingleBacklightLED")
										{
												// Arguments are LED index, set and value. The
												// control id is 10000 + index, or 11000 + index for
												// set 1, so index 5 in set 1 looks up 11005 among
												// the device's backlights; that backlight's Val is
												// written, or 0 when none matches. The line is
												// skipped when xkd is null.
												if (funcParams != null && funcParams.Count == 3)
												{
														if (xkd == null) continue;

														int cid = 0;
														byte c = 0;
														try
														{
																byte whichSet = 0;
																whichSet = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1])));
																cid = Convert.ToInt16(Util.CleanInput(funcParams[0])) + 10000;
																if (whichSet == 1) cid = 11000 + Convert.ToInt16(Util.CleanInput(funcParams[0]));
																foreach (XKBacklight b in xkd.XKControl.XKbacklight)
																		if (b.CID == cid)
																		{
																				c = (byte)b.Val;
																				break;
																		}
														}
														catch { }
														byte val = 0;
														try { val = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[2]))); }
														catch { }
														t += "FC 03 B5 " + Util.BinToHex(c) + ' ' + Util.BinToHex(val) + ' ';
												}
										}
										else if (funcName == "SetSingleRGBBacklightLED")
										{
												// Arguments are index, whichSet, set, red, green and
												// blue. The control id follows the
												// SetSingleBacklightLED rule, and the byte written
												// first comes from the control bytes stored under
												// the SetBacklightRGB output report, found by that
												// Cid; break leaves only the inner loop.
												if (funcParams != null && funcParams.Count == 6)
												{
														if (xkd == null) continue;

														int cid = 0; byte color = 0;
														byte whichSet = 0;
														try
														{
																whichSet = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1])));
																cid = Convert.ToInt16(Util.CleanInput(funcParams[0])) + 10000;
																if (whichSet == 1) cid = 11000 + Convert.ToInt16(Util.CleanInput(funcParams[0]));
																for (int j = 0; j < xkd.OutputType.OutputReport.Count; j++)
																{
																		if (xkd.OutputType.OutputReport.Keys[j] == "SetBacklightRGB")
																		{
																				for (int k = 0; k < xkd.OutputType.OutputReport.Values[j].ControlBytes.Count; k++)
																				{
																						if (xkd.OutputType.OutputReport.Values[j].ControlBytes[k].Cid == cid)
																						{
																								color = (byte)xkd.OutputType.OutputReport.Values[j].ControlBytes[k].Value;
																								break;
																						}
																				}
																		}
																}
														}
														catch { }
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[2]))); }
														catch { }
														byte red = 0;
														try { red = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[3]))); }
														catch { }
														byte green = 0;
														try { green = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[4]))); }
														catch { }
														byte blue = 0;
														try { blue = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[5]))); }
														catch { }
														t += "FC 07 A5 " + Util.BinToHex(color) + ' ' + Util.BinToHex(whichSet) + ' ' + Util.BinToHex(set) + ' ' +
																Util.BinToHex(red) + ' ' + Util.BinToHex(green) + ' ' + Util.BinToHex(blue) + ' ';
												}
										}
										else if (funcName == "SetAllBacklightLED")
										{
												// A value of 1 is written as 255; other values pass
												// through as given.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														byte val = 0;
														try
														{
																val = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1])));
																if (val == 1) val = 255;
														}
														catch { }
														t += "FC 03 B6 " + Util.BinToHex(set) + ' ' + Util.BinToHex(val) + ' ';
												}
										}
										else if (funcName == "SetAllRGBBacklightLED")
										{
												// Set and the three colour values are written in
												// argument order after FC 05 A6.
												if (funcParams != null && funcParams.Count == 4)
												{
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														byte red = 0;
														try { red = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1]))); }
														catch { }
														byte green = 0;
														try { green = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[2]))); }
														catch { }
														byte blue = 0;
														try { blue = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[3]))); }
														catch { }
														t += "FC 05 A6 " + Util.BinToHex(set) + ' ' + Util.BinToHex(red) + ' ' + Util.BinToHex(green) + ' ' + Util.BinToHex(blue) + ' ';
												}
										}
										else if (funcName == "SetRowsBacklightLED")
										{
												// Row and set are written after the same FC 03 B6
												// prefix that SetAllBacklightLED uses.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte row = 0;
														try { row = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1]))); }
														catch { }
														t += "FC 03 B6 " + Util.BinToHex(row) + ' ' + Util.BinToHex(set) + ' ';
												}
										}
										else if (funcName == "SetBacklightIntensity")
										{
												// Set and intensity are written in argument order
												// after FC 03 BB.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														byte intensity = 0;
														try { intensity = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1]))); }
														catch { }
														t += "FC 03 BB " + Util.BinToHex(set) + ' ' + Util.BinToHex(intensity) + ' ';
												}
										}
										else if (funcName == "SetRGBBacklightIntensity")
										{
												if (funcParams != null && funcParams.Count == 2)
												{
														byte intensity = 0;
														try
														{
																intensity = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0])));
																if (intensity == 0) intensity = 1; // one is the smallest possible value - MWII compatible
														}
														catch { }

														byte set = 0;
														try
														{
																set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1])));
																if (set == 0) set = 1; // one is the smallest possible value - MWII compatible
														}
														catch { }

														// the syntax is fc 03 A4 intensity set
														t += "FC 03 A4 " + Util.BinToHex(intensity) + ' ' + Util.BinToHex(set) + ' ';
												}
										}
										else if (funcName == "IncrementalIntensity")
										{
												// Three byte arguments written in order: set, value
												// and intensity set.
												if (funcParams != null && funcParams.Count == 3)
												{
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														byte val = 0;
														try { val = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1]))); }
														catch { }
														byte intSet = 0;
														try { intSet = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[2]))); }
														catch { }
														t += "FC 04 AD " + Util.BinToHex(set) + ' ' + Util.BinToHex(val) + ' ' + Util.BinToHex(intSet) + ' ';
												}
										}

										else if (funcName == "sendReflectorMultimedia")
										{
												// Set and value are written after FC 03 E1.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte set = 0;
														try { set = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
														catch { }
														byte val = 0;
														try { val = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[1]))); }
														catch { }
														t += "FC 03 E1 " + Util.BinToHex(set) + ' ' + Util.BinToHex(val) + ' ';
												}
										}
										else if (funcName == "sendJoystickXY")
										{
												// Axis values take -256 to 255: negatives get 256
												// added, so -1 becomes 255 (FF); values outside that
												// range fail the byte conversion and are written as
												// 00.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte j1 = 0;
														try
														{
																Int16 jtemp1 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp1 < 0) jtemp1 += 256;
																j1 = Convert.ToByte(jtemp1);
														}
														catch { }
														byte j2 = 0;
														try
														{
																Int16 jtemp2 = Convert.ToInt16(Util.CleanInput(funcParams[1]));
																if (jtemp2 < 0) jtemp2 += 256;
																j2 = Convert.ToByte(jtemp2);
														}
														catch { }
														t += "E9 " + Util.BinToHex(j1) + ' ' + Util.BinToHex(j2) + ' ';
												}
										}
										else if (funcName == "sendJoystickDeltaX")
										{
												// Same wrapping as sendJoystickXY; the delta goes in
												// the first position after EC and the second is 00,
												// while sendJoystickDeltaY below swaps the two.
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j3 = 0;
														try
														{
																Int16 jtemp3 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp3 < 0) jtemp3 += 256;
																j3 = Convert.ToByte(jtemp3);
														}
														catch { }
														t += "EC " + Util.BinToHex(j3) + ' ' + Util.BinToHex((sbyte)0) + ' ';
												}
										}
										else if (funcName == "sendJoystickDeltaY")
										{
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j4 = 0;
														try
														{
																Int16 jtemp4 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp4 < 0) jtemp4 += 256;
																j4 = Convert.ToByte(jtemp4);
														}
														catch { }
														t += "EC " + Util.BinToHex((sbyte)0) + ' ' + Util.BinToHex(j4) + ' ';
												}
										}
										else if (funcName == "sendJoystickDeltaZr")
										{
												// The single-axis forms from here on share the
												// wrapping rule and differ only in their leading
												// token.
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j5 = 0;
														try
														{
																Int16 jtemp5 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp5 < 0) jtemp5 += 256;
																j5 = Convert.ToByte(jtemp5);
														}
														catch { }
														t += "ED " + Util.BinToHex(j5) + ' ';
												}
										}
										else if (funcName == "sendJoystickZ")
										{
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j6 = 0;
														try
														{
																Int16 jtemp6 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp6 < 0) jtemp6 += 256;
																j6 = Convert.ToByte(jtemp6);
														}
														catch { }
														t += "EE " + Util.BinToHex(j6) + ' ';
												}
										}
										else if (funcName == "sendJoystickZr")
										{
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j7 = 0;
														try
														{
																Int16 jtemp7 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp7 < 0) jtemp7 += 256;
																j7 = Convert.ToByte(jtemp7);
														}
														catch { }
														t += "EA " + Util.BinToHex(j7) + ' ';
												}
										}
										else if (funcName == "sendJoystickSlider")
										{
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j8 = 0;
														try
														{
																Int16 jtemp8 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp8 < 0) jtemp8 += 256;
																j8 = Convert.ToByte(jtemp8);
														}
														catch { }
														t += "EF " + Util.BinToHex(j8) + ' ';
												}
										}
										else if (funcName == "sendJoystickHat")
										{
												// Hat direction is shifted down by one with 0 moved
												// to 8: 1 gives 0, 8 gives 7 and 0 gives 8.
												if (funcParams != null && funcParams.Count == 1)
												{
														byte j9 = 0;
														try
														{
																Int16 jtemp9 = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																if (jtemp9 == 0)
																		jtemp9 = 8;
																else
																		jtemp9--;
																j9 = Convert.ToByte(jtemp9);
														}
														catch { }
														t += "EB " + Util.BinToHex(j9) + ' ';
												}
										}
										else if (funcName == "sendJoystickButton")
										{
												// Arguments are button number and state: state 0
												// writes number - 1 + 128, any other state number -
												// 1, so button 3 gives 82 for state 0 and 02 for
												// state 1.
												if (funcParams != null && funcParams.Count == 2)
												{
														byte ju1 = 0;
														int ju3 = 0;
														try
														{
																ju3 = Convert.ToInt16(Util.CleanInput(funcParams[1]));
																if (ju3 == 0)
																		ju1 = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0])) - 1 + 128);
																else
																		ju1 = Convert.ToByte(Convert.ToInt16(Util.CleanInput(funcParams[0])) - 1);
														}
														catch { }
														t += "E8 " + Util.BinToHex(ju1) + ' ';
												}
										}
								}
						}

						// Keeps one space between the existing text and the new tokens; with an
						// empty HWMacroLine the added space is removed by TrimStart below.
						HWMacroLine += (HWMacroLine.EndsWith(" ") ? t : " " + t);
						// filterState goes in front of everything, including text the caller
						// passed in.
						HWMacroLine = filterState + HWMacroLine.TrimStart();
				}

				public static void HWMacroToHexMWII(List<string> codeLines, string macroDesc, ref string HWMacroLine, int start, int stop, XKDevice xkd)
				{
						// Encoding with a smaller command set: mouse clicks, relative moves,
						// wheel, delays, layer toggle and raw tokens. Unlike HWMacroToHex it
						// honours macroDesc, ignores Repeat, and neither trims nor prefixes the
						// result.
						string t = "";
						string pattern = @"HW.([A-Za-z0-9_]+)(\((.+)\))?";

						if (start == -1) start = 0;
						if (stop == -1) stop = codeLines.Count();

						for (int i = start; i < stop; i++)
						{
								string funcName = null;
								string funcParam = null;
								List<string> funcParams = null;

								Match funcmatch = Regex.Match(codeLines[i], pattern);

								if (funcmatch.Success)
								{
										if (funcmatch.Groups.Count >= 2)
												funcName = funcmatch.Groups[1].Value;

										if (funcmatch.Groups.Count >= 4)
										{
												funcParam = funcmatch.Groups[3].Value;
												if (!String.IsNullOrEmpty(funcParam))
														funcParams = new List<string>(Regex.Split(funcParam, ","));
										}
								}

								// With a non-empty macroDesc, a call is converted only when the
								// line above contains macroDesc; the first line of the list has no
								// line above and passes this test.
								if (!String.IsNullOrEmpty(funcName) && (String.IsNullOrEmpty(macroDesc) || i - 1 < 0 || codeLines[i - 1].Contains(macroDesc)))
								{
										if (!codeLines[i].Contains("<"))
										{
												// A press writes a button-specific token after F5,
												// while a release writes F5 F0 whichever button is
												// named.
												if (funcName == "sendMouseClick")
												{
														if (funcParams != null && funcParams.Count == 2)
														{
																if (funcParams[0] == "\"Left\"")
																{
																		if (funcParams[1].Trim() == "true")
																				t += "F5 F1 ";
																		else if (funcParams[1].Trim() == "false")
																				t += "F5 F0 ";
																}
																else if (funcParams[0] == "\"Right\"")
																{
																		if (funcParams[1].Trim() == "true")
																				t += "F5 F2 ";
																		else if (funcParams[1].Trim() == "false")
																				t += "F5 F0 ";
																}
																else if (funcParams[0] == "\"Middle\"")
																{
																		if (funcParams[1].Trim() == "true")
																				t += "F5 F4 ";
																		else if (funcParams[1].Trim() == "false")
																				t += "F5 F0 ";
																}
																else if (funcParams[0] == "\"Button\"") //backwards compatibility
																{
																		if (funcParams[1].Trim() == "true")
																				t += "F5 F1 ";
																		else if (funcParams[1].Trim() == "false")
																				t += "F5 F0 ";
																}
														}
												}
												else if (funcName == "MouseMoveRelative")
												{
														if (funcParams != null && funcParams.Count == 2)
														{
																byte dx = 0, dy = 0;
																try
																{
																		dx = (byte)Convert.ToSByte(Convert.ToInt16(Util.CleanInput(funcParams[0])));
																		dy = (byte)Convert.ToSByte(Convert.ToInt16(Util.CleanInput(funcParams[1])));
																}
																catch { }
																// Only one axis per call: dy 0 writes the X delta
																// after F1, otherwise dx 0 writes the Y delta after
																// F0, and a move on both axes writes nothing.
																if (dy == 0)
																		t += "F1 " + Util.BinToHex(dx) + ' ';
																else if (dx == 0)
																		t += "F0 " + Util.BinToHex(dy) + ' ';
														}
												}
												else if (funcName == "sendMouseWheel")
												{
														if (funcParams != null && funcParams.Count == 1)
														{
																byte dx = 0;
																try { dx = (byte)Convert.ToSByte(Convert.ToInt16(Util.CleanInput(funcParams[0]))); }
																catch { }
																t += "F2 " + Util.BinToHex(dx) + ' ';
														}
												}
												else if (funcName == "insertDelay")
												{
														// Delays are counted in 500 ms steps with integer
														// division, and any positive delay below 500 counts
														// as one step: 1200 gives E9 E9, 300 gives E9, and 0
														// adds only a space.
														if (funcParams != null && funcParams.Count == 1)
														{
																int time = 0, div = 0;
																try
																{
																		time = Convert.ToInt16(Util.CleanInput(funcParams[0]));
																		div = time / 500;
																		if (div == 0 && time > 0) div = 1;
																}
																catch { }

																string delayCodes = "";
																for (int j = 0; j < div; j++)
																		delayCodes += "E9 ";
																delayCodes = delayCodes.Trim();
																t += delayCodes + ' ';
														}
												}
												else if (funcName == "LayerToggle")
												{
														// Writes EA whatever the arguments.
														t += "EA ";
												}
												else if (funcName == "RawHWMacro")
												{
														string rawMacro = Util.CleanInput(funcParams[0]);
														t += rawMacro.Trim() + ' ';
												}
										}
								}
						}
						HWMacroLine += (HWMacroLine.EndsWith(" ") ? t : " " + t);
				}

				public static bool ContainsWholeKeyMacro(XKButton xkb)
				{
						// True when any element of any software or hardware-script macro has a
						// scriplet flagged whole-key; null lists are skipped.
						if (xkb.MacroSW != null)
						{
								foreach (Macro m in xkb.MacroSW)
								{
										foreach (MacroElement ml in m.MacroElements)
										{
												if (ml.Scriplet != null)
												{
														if (ml.Scriplet.wholekey)
														{
																return true;
														}
												}
										}
								}
						}
						if (xkb.MacroHW_scr != null)
						{
								foreach (Macro m in xkb.MacroHW_scr)
								{
										foreach (MacroElement ml in m.MacroElements)
										{
												if (ml.Scriplet != null)
												{
														if (ml.Scriplet.wholekey)
														{
																return true;
														}
												}
										}
								}
						}
						return false;
				}

				public static bool GridRowHasMacro(DataGridViewCell dc)
				{
						// Looks at column 1 of the cell's row, not at the cell passed in: the row
						// holds a macro when that cell's Tag is a MacroElement.
						if (dc == null) return false;

						DataGridViewRow dr = dc.OwningRow;
						if (dr.Cells[1].Tag != null && dr.Cells[1].Tag is MacroElement)
								return true;
						return false;
				}

				public static bool GridRowHasMacro(ref DataGridViewCell dc)
				{
						// Same test, and on success dc is moved to the row's column 1 cell so the
						// caller continues from the cell holding the macro.
						if (dc == null) return false;

						DataGridViewRow dr = dc.OwningRow;
						if (dr.Cells[1].Tag != null && dr.Cells[1].Tag is MacroElement)
						{
								if (dc != dr.Cells[1])
										dc = dr.Cells[1];

								return true;
						}
						return false;
				}

				public static bool GridCellHasKeyMacro(DataGridViewCell dc)
				{
						// Unlike the row checks, these cell checks read the cell's own Tag: it
						// must be a MacroElement whose key-capture flag is set, and the three
						// methods below test the shortcut, text and function flags the same way.
						if (dc != null)
						{
								if (dc.Tag != null && dc.Tag is MacroElement)
								{
										MacroElement me = (MacroElement)dc.Tag;
										if (!me.isKeycaptureMacro)
												return false;
										return true;
								}
						}
						return false;
				}

				public static bool GridCellHasShortCutMacro(DataGridViewCell dc)
				{
						if (dc != null)
						{
								if (dc.Tag != null && dc.Tag is MacroElement)
								{
										MacroElement me = (MacroElement)dc.Tag;
										if (!me.isShortcutMacro)
												return false;
										return true;
								}
						}
						return false;
				}

				public static bool GridCellHasTextMacro(DataGridViewCell dc)
				{
						if (dc != null)
						{
								if (dc.Tag != null && dc.Tag is MacroElement)
								{
										MacroElement me = (MacroElement)dc.Tag;
										if (!me.isTextMacro)
												return false;
										return true;
								}
						}
						return false;
				}

				public static bool GridCellHasFuncMacro(DataGridViewCell dc)
				{
						if (dc != null)
						{
								if (dc.Tag != null && dc.Tag is MacroElement)
								{
										MacroElement me = (MacroElement)dc.Tag;
										if (!me.isFunctionMacro)
												return false;
										return true;
								}
						}
						return false;
				}
		}
}
