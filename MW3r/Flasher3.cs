using MWLib;

namespace MW3r
{
	/// <summary>
	/// State of the editor's "Blink Device" timer: the device, the LED it blinks and its current state.
	/// </summary>
	public class Flasher3
	{
		public XKDevice xkdevice;
		public int cid;
		public int state;

		public Flasher3(XKDevice xkdevice, int cid, int state)
		{
			this.xkdevice = xkdevice;
			this.cid = cid;
			this.state = state;
		}
	}
}
