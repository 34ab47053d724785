using System.Collections.Generic;
using System.Threading;

namespace MW3r
{
	/// <summary>
	/// The one-shot timers of the script API (repeats and delayed messages), by key "pid/-1/uid/cid[/...]",
	/// with the number of times each has fired.
	/// </summary>
	public static class TimerPool
	{
		private class PoolTimer
		{
			public Timer Timer;
			public int Period;
			public int TickCount;
		}

		private static readonly Dictionary<string, PoolTimer> timers = new Dictionary<string, PoolTimer>();
		private static readonly object sync = new object();

		/// <summary>
		/// Starts a timer under key unless one runs under it: callback after dueTime ms; UpdateTimer re-arms it for period ms.
		/// </summary>
		public static bool AddTimer(string key, TimerCallback callback, object state, int dueTime, int period)
		{
			lock (sync)
			{
				if (timers.ContainsKey(key))
				{
					return false;
				}
				PoolTimer poolTimer = new PoolTimer();
				poolTimer.Period = period;
				timers.Add(key, poolTimer);
				poolTimer.Timer = new Timer(callback, state, dueTime, Timeout.Infinite);
				return true;
			}
		}

		public static void IncrementTickCount(string key)
		{
			lock (sync)
			{
				if (timers.ContainsKey(key))
				{
					timers[key].TickCount++;
				}
			}
		}

		public static int GetTickCount(string key)
		{
			lock (sync)
			{
				if (timers.ContainsKey(key))
				{
					return timers[key].TickCount;
				}
				return 0;
			}
		}

		public static void UpdateTimer(string key)
		{
			lock (sync)
			{
				if (timers.ContainsKey(key))
				{
					timers[key].Timer.Change(timers[key].Period, Timeout.Infinite);
				}
			}
		}

		public static void DisposeTimer(string key)
		{
			lock (sync)
			{
				if (timers.ContainsKey(key))
				{
					timers[key].Timer.Dispose();
					timers.Remove(key);
				}
			}
		}
	}
}
