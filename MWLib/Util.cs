using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace MWLib
{
		/// <summary>
		/// Helpers for strings, script text and hex data.
		/// </summary>
		public static class Util
		{
				/// <summary>
				/// Offset added to a HID usage for the shifted character (HidToAscii), as the device buffer
				/// decoder adds it after a Shift key code.
				/// </summary>
				public const int HID_SHIFT_OFFSET = 0xED;

				private const int HID_LEFTSHIFT = 0xE1;
				private const int HID_BREAK = 0xFE;

				// HID usages of the keyboard page and the characters they give without and with Shift.
				private static readonly SortedList<int, char> hidChars = new SortedList<int, char>();
				private static readonly SortedList<int, char> hidShiftChars = new SortedList<int, char>();

				static Util()
				{
						for (int i = 0; i < 26; i++)
						{
								hidChars.Add(0x04 + i, (char)('a' + i));
								hidShiftChars.Add(0x04 + i, (char)('A' + i));
						}
						string digits = "1234567890";
						string shiftDigits = "!@#$%^&*()";
						for (int i = 0; i < 10; i++)
						{
								hidChars.Add(0x1E + i, digits[i]);
								hidShiftChars.Add(0x1E + i, shiftDigits[i]);
						}
						hidChars.Add(0x2C, ' ');
						hidShiftChars.Add(0x2C, ' ');
						int[] punctHid = { 0x2D, 0x2E, 0x2F, 0x30, 0x31, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38 };
						string punct = "-=[]\\;'`,./";
						string shiftPunct = "_+{}|:\"~<>?";
						for (int i = 0; i < punctHid.Length; i++)
						{
								hidChars.Add(punctHid[i], punct[i]);
								hidShiftChars.Add(punctHid[i], shiftPunct[i]);
						}
				}

				#region script text

				/// <summary>
				/// Indents a script line by the given number of tabs.
				/// </summary>
				public static string AddTabTo(this string s, int tabs)
				{
						return new string('\t', Math.Max(tabs, 0)) + s;
				}

				/// <summary>
				/// Indents a script line by the given number of tabs, as a VB comment when comment is true.
				/// </summary>
				public static string AddTabTo(this string s, int tabs, bool comment)
				{
						return AddTabTo(comment ? "'" + s : s, tabs);
				}

				/// <summary>
				/// Indents every line by the given number of tabs.
				/// </summary>
				public static List<string> AddTabTo(List<string> lines, int tabs)
				{
						List<string> tabbed = new List<string>();
						foreach (string line in lines)
						{
								tabbed.Add(AddTabTo(line, tabs));
						}
						return tabbed;
				}

				/// <summary>
				/// Number of tabs a line starts with.
				/// </summary>
				public static int CountTabsStr(string s)
				{
						int count = 0;
						if (s == null) return count;
						while (count < s.Length && s[count] == '\t')
						{
								count++;
						}
						return count;
				}

				/// <summary>
				/// Splits a script source into its lines.
				/// </summary>
				public static List<string> SplitScrLines(string src)
				{
						if (src == null) return new List<string>();
						return new List<string>(Regex.Split(src, "\r\n|\n"));
				}

				public static string TrimLeadingWhiteSpaces(string s)
				{
						return s.TrimStart();
				}

				public static string TrimTrailingWhiteSpaces(string s)
				{
						return s.TrimEnd();
				}

				/// <summary>
				/// True when the line holds something besides blanks; false for an empty or blank line.
				/// </summary>
				public static bool ContainsSomethingButSpaces(string s)
				{
						return !String.IsNullOrWhiteSpace(s);
				}

				/// <summary>
				/// Shortens a "Text[...]" description for the one-line '&lt;tag&gt; comments of the script:
				/// line breaks become blanks and a text longer than MAX_TAG_TEXT ends with "...".
				/// </summary>
				public static string TruncateTag(string description)
				{
						if (description == null) return null;
						string tag = description.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
						int open = tag.IndexOf('[');
						int close = tag.LastIndexOf(']');
						if (open < 0 || close < open) return tag;
						string text = tag.Substring(open + 1, close - open - 1);
						if (text.Length > MAX_TAG_TEXT)
								text = text.Substring(0, MAX_TAG_TEXT) + "...";
						return tag.Substring(0, open + 1) + text + tag.Substring(close);
				}

				private const int MAX_TAG_TEXT = 32;

				#endregion

				#region strings

				/// <summary>
				/// Cleans a script argument: removes double quotes and parentheses and the blanks around it.
				/// </summary>
				public static string CleanInput(string s)
				{
						if (s == null) return null;
						return Regex.Replace(s, "[\"()]", "").Trim();
				}

				/// <summary>
				/// Removes double quotes: all of them when all is true (URLs), else only the enclosing pair (file paths).
				/// </summary>
				public static string StripDQ(string s, bool all)
				{
						if (s == null) return null;
						s = s.Trim();
						if (all) return s.Replace("\"", "");
						if (StringDoubleQuoted(s)) return s.Substring(1, s.Length - 2);
						return s;
				}

				/// <summary>
				/// Double quotes become single quotes (for display).
				/// </summary>
				public static string DQwSQ(string s)
				{
						if (s == null) return null;
						return s.Replace('"', '\'');
				}

				public static bool StringDoubleQuoted(string s)
				{
						return s != null && s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"");
				}

				public static string RemoveDoubleQuotes(string s)
				{
						if (s == null) return null;
						return s.Replace("\"", "");
				}

				/// <summary>
				/// The digits of a string, e.g. "12" of a multi-key group "-m12".
				/// </summary>
				public static string ExtractNumbers(string s)
				{
						if (s == null) return "";
						StringBuilder sb = new StringBuilder();
						foreach (char c in s)
						{
								if (c >= '0' && c <= '9') sb.Append(c);
						}
						return sb.ToString();
				}

				/// <summary>
				/// True when the string is an integral number.
				/// </summary>
				public static bool IsNumeric(string s)
				{
						long n;
						return !String.IsNullOrEmpty(s) && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
				}

				/// <summary>
				/// Evaluates a comparison of two integers, e.g. "12 &gt;= 10" (the rules of the device descriptions).
				/// </summary>
				public static bool EvaluateString(string expr)
				{
						Match m = Regex.Match(expr, @"^\s*(-?\d+)\s*(<=|>=|==|!=|<>|<|>|=)\s*(-?\d+)\s*$");
						if (!m.Success)
								throw new FormatException("Cannot evaluate '" + expr + "'.");
						long a = long.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
						long b = long.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
						switch (m.Groups[2].Value)
						{
								case "<": return a < b;
								case ">": return a > b;
								case "<=": return a <= b;
								case ">=": return a >= b;
								case "!=":
								case "<>": return a != b;
								default: return a == b;
						}
				}

				public static string BuildFilePath(params string[] parts)
				{
						return Path.Combine(parts);
				}

				#endregion

				#region numbers and hex

				/// <summary>
				/// Two-digit upper-case hex of a byte.
				/// </summary>
				public static string BinToHex(byte b)
				{
						return b.ToString("X2");
				}

				/// <summary>
				/// Two-digit upper-case hex of a signed byte (two's complement).
				/// </summary>
				public static string BinToHex(sbyte b)
				{
						return ((byte)b).ToString("X2");
				}

				/// <summary>
				/// The byte of a hex string such as "AA".
				/// </summary>
				public static byte HexToBin(string hex)
				{
						return Convert.ToByte(hex.Trim(), 16);
				}

				/// <summary>
				/// The value of a string of binary digits, e.g. "0101" = 5.
				/// </summary>
				public static int BinaryToDecimal(string bits)
				{
						int value = 0;
						foreach (char c in bits)
						{
								if (c == '0' || c == '1')
										value = (value << 1) | (c - '0');
						}
						return value;
				}

				public static int[] ByteArrayToIntArray(byte[] bytes)
				{
						int[] values = new int[bytes.Length];
						for (int i = 0; i < bytes.Length; i++)
						{
								values[i] = bytes[i];
						}
						return values;
				}

				/// <summary>
				/// True when both arrays hold the same values in the same order.
				/// </summary>
				public static bool CompareArray(int[] a, int[] b)
				{
						if (a == null || b == null) return a == b;
						if (a.Length != b.Length) return false;
						for (int i = 0; i < a.Length; i++)
						{
								if (a[i] != b[i]) return false;
						}
						return true;
				}

				public static T MaxValue<T>(IEnumerable<T> values) where T : IComparable<T>
				{
						bool first = true;
						T max = default(T);
						foreach (T v in values)
						{
								if (first || v.CompareTo(max) > 0) max = v;
								first = false;
						}
						return max;
				}

				public static T MinValue<T>(IEnumerable<T> values) where T : IComparable<T>
				{
						bool first = true;
						T min = default(T);
						foreach (T v in values)
						{
								if (first || v.CompareTo(min) < 0) min = v;
								first = false;
						}
						return min;
				}

				#endregion

				#region HID

				/// <summary>
				/// The character of a HID keyboard usage; usage + HID_SHIFT_OFFSET gives the shifted character.
				/// Returns -1 for a usage without a character.
				/// </summary>
				public static int HidToAscii(int hid)
				{
						char c;
						if (hid >= HID_SHIFT_OFFSET)
						{
								if (hidShiftChars.TryGetValue(hid - HID_SHIFT_OFFSET, out c)) return c;
						}
						else if (hidChars.TryGetValue(hid, out c))
						{
								return c;
						}
						return -1;
				}

				/// <summary>
				/// HID key codes that type the text in a hardware buffer: "XX " per code, a shifted character
				/// as Shift press, key, Shift break ("E1 XX FE E1 "). Characters without a key are left out.
				/// </summary>
				public static string AsciiToHidMacro2(string text)
				{
						StringBuilder sb = new StringBuilder();
						foreach (char c in text)
						{
								int index = hidChars.IndexOfValue(c);
								if (index >= 0)
								{
										sb.Append(BinToHex((byte)hidChars.Keys[index])).Append(' ');
										continue;
								}
								index = hidShiftChars.IndexOfValue(c);
								if (index >= 0)
								{
										sb.Append(BinToHex((byte)HID_LEFTSHIFT)).Append(' ');
										sb.Append(BinToHex((byte)hidShiftChars.Keys[index])).Append(' ');
										sb.Append(BinToHex((byte)HID_BREAK)).Append(' ');
										sb.Append(BinToHex((byte)HID_LEFTSHIFT)).Append(' ');
								}
						}
						return sb.ToString();
				}

				#endregion
		}
}
