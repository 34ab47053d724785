using MWLib;

namespace MW3r
{
	/// <summary>
	/// State of the LED flashed by FormMain.FlashLEDTimerEvent2 on a device that is not yet an XKDevice.
	/// </summary>
	public class Flasher2
	{
		public Device device;
		public int CID;
		public int devID;
		public bool state;

		public Flasher2(Device device, int cid, int devID, bool state)
		{
			this.device = device;
			this.CID = cid;
			this.devID = devID;
			this.state = state;
		}
	}
}
