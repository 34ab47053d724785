// Stands in for PIEHid32Net.PIEDevice (P.I. Engineering's HID device class): one simulated X-keys interface.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PIEHid32Net
{
	public class PIEDevice
	{
		private const int RingSize = 1024;

		private readonly object sync = new object();
		private readonly Queue<byte[]> ring = new Queue<byte[]>();
		private byte[] previous;
		private bool open;
		private int generation;
		private bool unplugged;
		private bool callNeverValue;
		private PIEDataHandler dataHandler;
		private PIEErrorHandler errorHandler;

		internal readonly string Key;

		public int Pid { get; }
		public int Version { get; }
		public int HidUsagePage { get; }
		public int ReadLength { get; }
		public int WriteLength { get; }
		public bool suppressDuplicateReports { get; set; }

		public bool callNever
		{
			get
			{
				return callNeverValue;
			}
			set
			{
				lock (sync)
				{
					callNeverValue = value;
					Monitor.PulseAll(sync);
				}
			}
		}

		internal PIEDevice(SimLine line)
		{
			Key = line.Key;
			Pid = line.Pid;
			Version = line.Version;
			HidUsagePage = line.UsagePage;
			ReadLength = line.ReadLength;
			WriteLength = line.WriteLength;
		}

		public static PIEDevice[] EnumeratePIE()
		{
			List<SimLine> lines = SimHost.ReadDevices();
			PIEDevice[] devices = new PIEDevice[lines.Count];
			for (int i = 0; i < lines.Count; i++)
			{
				devices[i] = new PIEDevice(lines[i]);
			}
			return devices;
		}

		public int SetupInterface()
		{
			lock (sync)
			{
				if (open)
				{
					return 0;
				}
				if (unplugged || !SimHost.IsConnected(Key))
				{
					unplugged = true;
					return 207;
				}
				open = true;
				generation++;
				ring.Clear();
				previous = null;
				int current = generation;
				Thread reader = new Thread(() => CallbackLoop(current));
				reader.IsBackground = true;
				reader.Name = "PIEHid32Net " + Key;
				reader.Start();
			}
			SimHost.Attach(this);
			return 0;
		}

		public void CloseInterface()
		{
			lock (sync)
			{
				open = false;
				dataHandler = null;
				errorHandler = null;
				Monitor.PulseAll(sync);
			}
			SimHost.Detach(this);
		}

		public int SetDataCallback(PIEDataHandler handler)
		{
			lock (sync)
			{
				dataHandler = handler;
				Monitor.PulseAll(sync);
			}
			return 0;
		}

		public int SetErrorCallback(PIEErrorHandler handler)
		{
			lock (sync)
			{
				errorHandler = handler;
				Monitor.PulseAll(sync);
			}
			return 0;
		}

		public int ReadData(ref byte[] data)
		{
			return BlockingReadData(ref data, 0);
		}

		public int BlockingReadData(ref byte[] data, int maxMillis)
		{
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(maxMillis);
			lock (sync)
			{
				while (open && ring.Count == 0 && !unplugged)
				{
					int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
					if (left <= 0)
					{
						break;
					}
					Monitor.Wait(sync, left);
				}
				if (!open)
				{
					return 309;
				}
				if (ring.Count > 0)
				{
					CopyReport(ring.Dequeue(), ref data);
					return 0;
				}
				return unplugged ? 307 : 304;
			}
		}

		public int ReadLast(ref byte[] data)
		{
			lock (sync)
			{
				if (!open)
				{
					return 309;
				}
				if (ring.Count > 0)
				{
					byte[] last = null;
					while (ring.Count > 0)
					{
						last = ring.Dequeue();
					}
					CopyReport(last, ref data);
					return 0;
				}
				return unplugged ? 307 : 304;
			}
		}

		public int WriteData(byte[] data)
		{
			PIEErrorHandler handler;
			lock (sync)
			{
				if (!open)
				{
					return 402;
				}
				handler = errorHandler;
			}
			byte[] report = new byte[WriteLength];
			Array.Copy(data, report, Math.Min(data.Length, report.Length));
			if (!SimHost.Write(this, report))
			{
				MarkUnplugged();
				handler?.HandlePIEHidError(this, 408);
				return 408;
			}
			return 0;
		}

		public int SendLEDSausage()
		{
			lock (sync)
			{
				if (!open)
				{
					return 402;
				}
			}
			if (!SimHost.WriteLine(this, "sausage"))
			{
				MarkUnplugged();
				return 408;
			}
			return 0;
		}

		// A report from the simulated device (an input line or the answer to a request).
		internal void Deliver(byte[] report)
		{
			byte[] data = new byte[ReadLength];
			Array.Copy(report, data, Math.Min(report.Length, data.Length));
			lock (sync)
			{
				if (!open || unplugged)
				{
					return;
				}
				if (suppressDuplicateReports && previous != null && SameBytes(previous, data))
				{
					return;
				}
				previous = data;
				ring.Enqueue(data);
				if (ring.Count > RingSize)
				{
					ring.Dequeue();
				}
				Monitor.PulseAll(sync);
			}
		}

		internal void MarkUnplugged()
		{
			lock (sync)
			{
				unplugged = true;
				Monitor.PulseAll(sync);
			}
		}

		// The device's reader thread: hands reports to the data callback, and reports an unplug (307) once.
		private void CallbackLoop(int current)
		{
			while (true)
			{
				byte[] data = null;
				PIEDataHandler onData = null;
				PIEErrorHandler onError = null;
				lock (sync)
				{
					while (open && generation == current && !(ring.Count > 0 && dataHandler != null && !callNeverValue) && !unplugged)
					{
						Monitor.Wait(sync);
					}
					if (!open || generation != current)
					{
						return;
					}
					if (ring.Count > 0 && dataHandler != null && !callNeverValue)
					{
						data = ring.Dequeue();
						onData = dataHandler;
					}
					else
					{
						onError = errorHandler;
					}
				}
				if (data == null)
				{
					try
					{
						onError?.HandlePIEHidError(this, 307);
					}
					catch (Exception ex)
					{
						Console.Error.WriteLine("PIEHid32Net: error callback of device " + Key + " failed: " + ex);
					}
					return;
				}
				try
				{
					onData.HandlePIEHidData(data, this, 0);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("PIEHid32Net: data callback of device " + Key + " failed: " + ex);
				}
			}
		}

		private static void CopyReport(byte[] report, ref byte[] data)
		{
			if (data == null || data.Length < report.Length)
			{
				data = new byte[report.Length];
			}
			Array.Copy(report, data, report.Length);
		}

		private static bool SameBytes(byte[] a, byte[] b)
		{
			if (a.Length != b.Length)
			{
				return false;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
