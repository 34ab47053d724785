// Stands in for the X-keys hardware behind PIEHid32Net: devices, input reports and answers from the PIEHID_SIM folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace PIEHid32Net
{
	// One line of PIEHID_SIM/devices: "PID UID Version [name=value ...]".
	internal sealed class SimLine
	{
		public string Key;
		public int Index;
		public int RawLine;
		public int Pid;
		public int Uid;
		public int Version;
		public int ReadLength;
		public int WriteLength;
		public int UsagePage;
		public readonly Dictionary<string, int> Values = new Dictionary<string, int>();
		public readonly SortedList<int, int> DescriptorBytes = new SortedList<int, int>();

		public int Get(string name, int defaultValue)
		{
			int value;
			return Values.TryGetValue(name, out value) ? value : defaultValue;
		}

		public static SimLine Parse(string raw)
		{
			int comment = raw.IndexOf('#');
			if (comment >= 0)
			{
				raw = raw.Substring(0, comment);
			}
			string[] tokens = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			SimLine line = new SimLine();
			if (tokens.Length < 3 || !TryNumber(tokens[0], out line.Pid) || !TryNumber(tokens[1], out line.Uid) || !TryNumber(tokens[2], out line.Version))
			{
				return null;
			}
			for (int i = 3; i < tokens.Length; i++)
			{
				string[] pair = tokens[i].Split('=');
				int value;
				int descriptorByte;
				if (pair.Length != 2 || !TryNumber(pair[1], out value))
				{
					continue;
				}
				string name = pair[0].ToLowerInvariant();
				if (name.StartsWith("d") && int.TryParse(name.Substring(1), out descriptorByte))
				{
					line.DescriptorBytes[descriptorByte] = value;
				}
				else
				{
					line.Values[name] = value;
				}
			}
			line.ReadLength = line.Get("read", 33);
			line.WriteLength = line.Get("write", 36);
			line.UsagePage = line.Get("usage", 12);
			return line;
		}

		public static bool TryNumber(string text, out int value)
		{
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				return int.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
			}
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}
	}

	// What a simulated device keeps while the program runs.
	internal sealed class SimUnit
	{
		public byte[] Memory;
		public byte[] LastInput;
		public readonly Dictionary<int, byte[]> Rgb = new Dictionary<int, byte[]>();
	}

	internal static class SimHost
	{
		private static readonly object sync = new object();
		private static readonly List<PIEDevice> attached = new List<PIEDevice>();
		private static readonly Dictionary<string, SimUnit> units = new Dictionary<string, SimUnit>();
		private static readonly List<Tuple<DateTime, int, string>> returning = new List<Tuple<DateTime, int, string>>();
		private static Thread watcher;
		private static long inputOffset;
		private static string inputRest = "";
		private static string lastSignature;

		private static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("PIEHID_SIM");
				return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : null;
			}
		}

		public static List<SimLine> ReadDevices()
		{
			List<SimLine> lines = new List<SimLine>();
			string[] raw = ReadDeviceFile();
			if (raw == null)
			{
				return lines;
			}
			Dictionary<int, int> perPid = new Dictionary<int, int>();
			for (int i = 0; i < raw.Length; i++)
			{
				SimLine line = SimLine.Parse(raw[i]);
				if (line == null)
				{
					continue;
				}
				int earlier;
				perPid.TryGetValue(line.Pid, out earlier);
				perPid[line.Pid] = earlier + 1;
				line.Key = line.Pid + "#" + earlier;
				line.Index = lines.Count;
				line.RawLine = i;
				lines.Add(line);
			}
			return lines;
		}

		private static string[] ReadDeviceFile()
		{
			string folder = Folder;
			if (folder == null)
			{
				return null;
			}
			string path = Path.Combine(folder, "devices");
			for (int attempt = 0; attempt < 5; attempt++)
			{
				try
				{
					return File.Exists(path) ? File.ReadAllLines(path) : null;
				}
				catch (IOException)
				{
					Thread.Sleep(10);
				}
			}
			return null;
		}

		private static SimLine Find(string key)
		{
			return ReadDevices().FirstOrDefault(l => l.Key == key);
		}

		// The device's line now; looked at twice before a device counts as gone (the file may be being rewritten).
		private static SimLine FindConnected(string key)
		{
			SimLine line = Find(key);
			if (line == null)
			{
				Thread.Sleep(20);
				line = Find(key);
			}
			return line;
		}

		public static bool IsConnected(string key)
		{
			return FindConnected(key) != null;
		}

		public static void Attach(PIEDevice device)
		{
			lock (sync)
			{
				if (!attached.Contains(device))
				{
					attached.Add(device);
				}
				if (watcher == null)
				{
					string input = Path.Combine(Folder, "input");
					inputOffset = File.Exists(input) ? new FileInfo(input).Length : 0;
					watcher = new Thread(Watch);
					watcher.IsBackground = true;
					watcher.Name = "PIEHid32Net input";
					watcher.Start();
				}
			}
		}

		public static void Detach(PIEDevice device)
		{
			lock (sync)
			{
				attached.Remove(device);
			}
		}

		// WriteData: logs the report to PIEHID_SIM/output and answers it; false when the device is gone.
		public static bool Write(PIEDevice device, byte[] report)
		{
			SimLine line = FindConnected(device.Key);
			if (line == null)
			{
				return false;
			}
			lock (sync)
			{
				AppendOutput(line.Index + " " + string.Join(" ", report.Select(b => b.ToString("X2"))));
				Answer(line, report);
			}
			return true;
		}

		public static bool WriteLine(PIEDevice device, string text)
		{
			SimLine line = FindConnected(device.Key);
			if (line == null)
			{
				return false;
			}
			lock (sync)
			{
				AppendOutput(line.Index + " " + text);
			}
			return true;
		}

		private static void AppendOutput(string text)
		{
			File.AppendAllText(Path.Combine(Folder, "output"), text + "\n");
		}

		private static SimUnit Unit(SimLine line)
		{
			SimUnit unit;
			if (!units.TryGetValue(line.Key, out unit))
			{
				unit = new SimUnit();
				units.Add(line.Key, unit);
			}
			if (unit.Memory == null)
			{
				unit.Memory = new byte[line.Get("mem", 4096)];
			}
			return unit;
		}

		private static int At(byte[] report, int index)
		{
			return index < report.Length ? report[index] : 0;
		}

		private static void Put(byte[] report, int index, int value)
		{
			if (index >= 0 && index < report.Length)
			{
				report[index] = (byte)value;
			}
		}

		// The device's side of the output reports the program waits on (byte 1 = command).
		private static void Answer(SimLine line, byte[] report)
		{
			SimUnit unit = Unit(line);
			byte[] reply;
			switch (At(report, 1))
			{
				case 214:
					reply = new byte[line.ReadLength];
					Put(reply, 1, line.Uid);
					Put(reply, 2, 214);
					Put(reply, 3, line.Get("mode", 0));
					Put(reply, 4, line.Get("keymap", 0));
					Put(reply, 5, line.Get("layer2", 0));
					Put(reply, 6, line.WriteLength - 1);
					Put(reply, 7, line.ReadLength - 1);
					Put(reply, 8, line.Get("cols", 4));
					Put(reply, 9, line.Get("rows", 6));
					Put(reply, 11, line.Get("fw", line.Version));
					Put(reply, 12, line.Pid & 0xFF);
					Put(reply, 13, line.Pid >> 8);
					Put(reply, 15, (unit.Memory.Length - 1) & 0xFF);
					Put(reply, 16, (unit.Memory.Length - 1) >> 8);
					foreach (KeyValuePair<int, int> descriptorByte in line.DescriptorBytes)
					{
						Put(reply, descriptorByte.Key, descriptorByte.Value);
					}
					DeliverToUnit(line.Key, reply);
					break;
				case 177:
					reply = new byte[line.ReadLength];
					if (unit.LastInput != null)
					{
						Array.Copy(unit.LastInput, reply, Math.Min(unit.LastInput.Length, reply.Length));
					}
					Put(reply, 0, 0);
					Put(reply, 1, line.Uid);
					Put(reply, 2, At(reply, 2) | 2);
					DeliverToUnit(line.Key, reply);
					break;
				case 189:
					SetUnitID(line, At(report, 2));
					break;
				case 238:
					Restart(line, null);
					break;
				case 204:
					Restart(line, Mode(line.Pid, At(report, 2)));
					break;
				case 188:
					int address = At(report, 2) + 256 * At(report, 3);
					for (int i = 0; i < 4; i++)
					{
						if (address + i < unit.Memory.Length)
						{
							unit.Memory[address + i] = (byte)At(report, 4 + i);
						}
					}
					break;
				case 191:
					DumpMemory(line, unit, report);
					break;
				case 165:
					unit.Rgb[At(report, 2)] = new byte[] { (byte)At(report, 4), (byte)At(report, 5), (byte)At(report, 6) };
					break;
				case 167:
					byte[] rgb;
					if (!unit.Rgb.TryGetValue(At(report, 2), out rgb))
					{
						rgb = new byte[3];
					}
					reply = new byte[line.ReadLength];
					Put(reply, 1, line.Uid);
					Put(reply, 2, 167);
					Put(reply, 3, At(report, 2));
					Put(reply, 4, rgb[0]);
					Put(reply, 5, rgb[1]);
					Put(reply, 6, rgb[2]);
					DeliverToUnit(line.Key, reply);
					break;
			}
		}

		// EEPROM read: report id 2 (MW II) answers as report 3 [count, addr lsb, addr msb, data...]; PI3 as [0, UID, 191, count, addr lsb, addr msb, data...].
		private static void DumpMemory(SimLine line, SimUnit unit, byte[] report)
		{
			bool mw2 = At(report, 0) == 2;
			int header = mw2 ? 4 : 6;
			int chunk = Math.Min(28, line.ReadLength - header);
			int start = At(report, 2) + 256 * At(report, 3);
			int end = At(report, 4) + 256 * At(report, 5);
			if (end == 0 || end > unit.Memory.Length)
			{
				end = unit.Memory.Length;
			}
			for (int address = start; chunk > 0 && address < end; address += chunk)
			{
				int count = Math.Min(chunk, end - address);
				byte[] reply = new byte[line.ReadLength];
				if (mw2)
				{
					Put(reply, 0, 3);
					Put(reply, 1, count);
					Put(reply, 2, address & 0xFF);
					Put(reply, 3, address >> 8);
				}
				else
				{
					Put(reply, 1, line.Uid);
					Put(reply, 2, 191);
					Put(reply, 3, count);
					Put(reply, 4, address & 0xFF);
					Put(reply, 5, address >> 8);
				}
				Array.Copy(unit.Memory, address, reply, header, count);
				DeliverToUnit(line.Key, reply);
			}
		}

		// Set Unit ID: the UID field of the device's line is rewritten, so the new Unit ID is what the device reports from now on.
		private static void SetUnitID(SimLine line, int uid)
		{
			string[] raw = ReadDeviceFile();
			raw[line.RawLine] = Regex.Replace(raw[line.RawLine], @"^(\s*\S+\s+)\S+", "${1}" + uid);
			WriteDevices(raw);
			line.Uid = uid;
		}

		// Mode change 0xCC n: the n-th mode of the device's description, counted as the PID changer counts them (by PID, KVM modes after the others).
		private static XElement Mode(int pid, int n)
		{
			string devices = Path.Combine(Path.GetDirectoryName(typeof(SimHost).Assembly.Location), "Devices");
			foreach (string xml in Directory.GetFiles(devices, "ReportConfig.xml", SearchOption.AllDirectories))
			{
				List<XElement> modes = XElement.Load(xml).Elements("Modes").Elements("Mode").ToList();
				if (modes.Any(m => (int)m.Attribute("PID") == pid))
				{
					return modes.OrderBy(m => ((string)m.Attribute("Display")).Contains("KVM")).ThenBy(m => (int)m.Attribute("PID")).ElementAtOrDefault(n);
				}
			}
			return null;
		}

		// Restart (0xEE) and mode change: the device's line leaves PIEHID_SIM/devices and comes back a second later,
		// in a new mode with its PID and, without the SplatInput endpoint (ID 5), read=0 as a hardware mode device.
		private static void Restart(SimLine line, XElement mode)
		{
			List<string> raw = ReadDeviceFile().ToList();
			string back = raw[line.RawLine];
			if (mode != null)
			{
				bool hardware = !mode.Descendants("Endpoint").Any(e => (string)e.Attribute("ID") == "5");
				back = Regex.Replace(back, @"\s+read=\S+", "", RegexOptions.IgnoreCase);
				back = Regex.Replace(back, @"^(\s*)\S+(\s+\S+\s+\S+)", "${1}" + (int)mode.Attribute("PID") + "${2}" + (hardware ? " read=0" : ""));
			}
			raw.RemoveAt(line.RawLine);
			WriteDevices(raw);
			returning.Add(Tuple.Create(DateTime.UtcNow.AddSeconds(1), line.RawLine, back));
		}

		// The lines of restarted devices go back to their places when their second is over.
		private static void PlugBack()
		{
			lock (sync)
			{
				foreach (Tuple<DateTime, int, string> device in returning.Where(r => r.Item1 <= DateTime.UtcNow).ToArray())
				{
					returning.Remove(device);
					List<string> raw = ReadDeviceFile().ToList();
					raw.Insert(Math.Min(device.Item2, raw.Count), device.Item3);
					WriteDevices(raw);
				}
			}
		}

		private static void WriteDevices(IEnumerable<string> raw)
		{
			string path = Path.Combine(Folder, "devices");
			File.WriteAllLines(path + ".new", raw);
			File.Replace(path + ".new", path, null);
		}

		private static void DeliverToUnit(string key, byte[] report)
		{
			foreach (PIEDevice device in attached.Where(d => d.Key == key).ToArray())
			{
				device.Deliver(report);
			}
		}

		private static void Watch()
		{
			for (int tick = 1; ; tick++)
			{
				Thread.Sleep(20);
				try
				{
					if (tick % 5 == 0)
					{
						CheckPresence();
					}
					PlugBack();
					ReadInput();
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("PIEHid32Net: " + ex.Message);
				}
			}
		}

		// Open devices whose line has gone (the same for two looks in a row) are unplugged.
		private static void CheckPresence()
		{
			List<SimLine> lines = ReadDevices();
			string signature = string.Join(" ", lines.Select(l => l.Key));
			if (signature != lastSignature)
			{
				lastSignature = signature;
				return;
			}
			lock (sync)
			{
				foreach (PIEDevice device in attached.Where(d => !lines.Any(l => l.Key == d.Key)))
				{
					device.MarkUnplugged();
				}
			}
		}

		private static void ReadInput()
		{
			string folder = Folder;
			string path = folder == null ? null : Path.Combine(folder, "input");
			if (path == null || !File.Exists(path))
			{
				inputOffset = 0;
				inputRest = "";
				return;
			}
			string text;
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				if (stream.Length < inputOffset)
				{
					inputOffset = 0;
					inputRest = "";
				}
				if (stream.Length == inputOffset)
				{
					return;
				}
				byte[] bytes = new byte[stream.Length - inputOffset];
				stream.Seek(inputOffset, SeekOrigin.Begin);
				int read = stream.Read(bytes, 0, bytes.Length);
				inputOffset += read;
				text = inputRest + Encoding.ASCII.GetString(bytes, 0, read);
			}
			int end = text.LastIndexOf('\n');
			inputRest = text.Substring(end + 1);
			if (end < 0)
			{
				return;
			}
			foreach (string inputLine in text.Substring(0, end).Split('\n'))
			{
				HandleInputLine(inputLine);
			}
		}

		// "<device index> <hex bytes>": one input report of that device.
		private static void HandleInputLine(string text)
		{
			int comment = text.IndexOf('#');
			if (comment >= 0)
			{
				text = text.Substring(0, comment);
			}
			string[] tokens = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int index;
			if (tokens.Length < 2 || !int.TryParse(tokens[0], out index))
			{
				return;
			}
			string hex = string.Concat(tokens.Skip(1));
			if (hex.Length % 2 != 0 || !Regex.IsMatch(hex, "^[0-9A-Fa-f]+$"))
			{
				Console.Error.WriteLine("PIEHid32Net: input line is not hex bytes: " + text);
				return;
			}
			List<SimLine> lines = ReadDevices();
			if (index < 0 || index >= lines.Count)
			{
				return;
			}
			SimLine line = lines[index];
			byte[] report = new byte[line.ReadLength];
			for (int i = 0; i < hex.Length / 2 && i < report.Length; i++)
			{
				report[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
			}
			lock (sync)
			{
				Unit(line).LastInput = report;
				DeliverToUnit(line.Key, report);
			}
		}
	}
}
