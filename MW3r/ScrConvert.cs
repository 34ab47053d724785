using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MWLib;

namespace MW3r
{
	/// <summary>
	/// Brings MacroWorks 3.0 scripts to the 3.1 form: the header block ([MWTAG1] ... [/MWTAG1]) gets the
	/// "Start Date" [MWTAG20] and "Last Update" [MWTAG21] lines that MacroWorks 3.1 keeps up to date.
	/// The original is saved as .old in the backup folder.
	/// </summary>
	public static class ScrConvert
	{
		public static void ConvertMW30Scripts()
		{
			if (!Directory.Exists(MW.MyScriptsPath))
			{
				return;
			}
			foreach (string scriptPath in Directory.GetFiles(MW.MyScriptsPath, "*.mw3", SearchOption.AllDirectories))
			{
				string source = MW.GetScriptSource(scriptPath);
				string converted;
				if (ConvertSource(source, scriptPath, out converted))
				{
					MW.ScriptFileWrite(scriptPath, false, Encoding.Unicode, converted, source, MW.ScriptBackup.Converted);
				}
			}
		}

		public static void ConvertMW30Script(ref XKDevice xkd)
		{
			string converted;
			if (ConvertSource(xkd.ScriptSource, xkd.ScriptPath, out converted))
			{
				MW.UnlockScriptFile(ref xkd);
				MW.ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, converted, xkd.ScriptSource, MW.ScriptBackup.Converted);
				xkd.ScriptSource = converted;
				MW.LockScriptFile(ref xkd);
			}
		}

		private static bool ConvertSource(string source, string scriptPath, out string converted)
		{
			converted = source;
			if (string.IsNullOrEmpty(source))
			{
				return false;
			}
			List<string> lines = Util.SplitScrLines(source);
			int headerEnd = lines.FindIndex(l => l.StartsWith("'") && l.Contains(MW.MWTAG1_));
			if (headerEnd < 0)
			{
				return false;
			}
			bool changed = false;
			if (!lines.Exists(l => l.Contains(MW.MWTAG20)))
			{
				lines.Insert(headerEnd, "' Start Date: " + File.GetCreationTime(scriptPath).ToString() + ' ' + MW.MWTAG20);
				headerEnd++;
				changed = true;
			}
			if (!lines.Exists(l => l.Contains(MW.MWTAG21)))
			{
				lines.Insert(headerEnd, "' Last Update: " + File.GetLastWriteTime(scriptPath).ToString() + ' ' + MW.MWTAG21);
				changed = true;
			}
			if (changed)
			{
				converted = MW.ScriptLinesToString(lines);
			}
			return changed;
		}
	}
}
