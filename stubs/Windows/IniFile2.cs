// Stands in for Ini2.IniFile2 (kernel32 GetPrivateProfileString/WritePrivateProfileString): a managed ini file.
using System;
using System.Collections.Generic;
using System.IO;

namespace Ini2
{
	public class IniFile2
	{
		private readonly string path;

		public IniFile2(string INIPath)
		{
			path = INIPath;
		}

		// Sets Key in [Section], adding the section, the key or the file when missing.
		public void IniWriteValue(string Section, string Key, string Value)
		{
			List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
			int sectionStart = -1;
			int insertAt = lines.Count;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					if (sectionStart >= 0)
					{
						break;
					}
					if (string.Equals(line.Substring(1, line.Length - 2).Trim(), Section, StringComparison.OrdinalIgnoreCase))
					{
						sectionStart = i;
						insertAt = i + 1;
					}
				}
				else if (sectionStart >= 0 && line.Length > 0)
				{
					if (IsKey(line, Key))
					{
						lines[i] = Key + "=" + Value;
						File.WriteAllLines(path, lines.ToArray());
						return;
					}
					insertAt = i + 1;
				}
			}
			if (sectionStart < 0)
			{
				lines.Add("[" + Section + "]");
				insertAt = lines.Count;
			}
			lines.Insert(insertAt, Key + "=" + Value);
			File.WriteAllLines(path, lines.ToArray());
		}

		private static bool IsKey(string line, string Key)
		{
			int equals = line.IndexOf('=');
			return equals > 0 && string.Equals(line.Substring(0, equals).Trim(), Key, StringComparison.OrdinalIgnoreCase);
		}
	}
}
