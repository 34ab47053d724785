using System;
using MWLib;

namespace MW3r
{
	/// <summary>
	/// One input event of a device, run on its own thread: the script's XKEvent (button), XKAnalogEvent (analog
	/// value) or XKStringEvent (string data).
	/// </summary>
	public class ScriptAction
	{
		private XKDevice device;
		private int cid;
		private bool state;
		private int[] analog;
		private string text;
		private long timestamp;

		public ScriptAction(XKDevice device, int cid, bool state, int[] analog, string text, long timestamp)
		{
			this.device = device;
			this.cid = cid;
			this.state = state;
			this.analog = analog;
			this.text = text;
			this.timestamp = timestamp;
		}

		public void DoWork()
		{
			try
			{
				if (text != null)
				{
					device.ScriptInterface.XKStringEvent(cid, text, 0, timestamp, 0);
				}
				else if (analog != null)
				{
					device.ScriptInterface.XKAnalogEvent(cid, analog, 0, timestamp, 0);
				}
				else
				{
					device.ScriptInterface.XKEvent(cid, state, 0, timestamp, 0);
				}
			}
			catch (Exception ex)
			{
				MW.LogErrorText(ex, true);
			}
		}
	}
}
