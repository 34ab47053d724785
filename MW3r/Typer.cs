using MWLib;

namespace MW3r
{
	/// <summary>
	/// One repeating control of a device script (FormMain.ProcessTimerEvent): the device {PID, -1, UID}, the control
	/// and, for an analog control, the value that is repeated while the control keeps it.
	/// </summary>
	public class Typer
	{
		public int[] _DevInfo;
		public int _CID;
		public int[] _Val;

		public Typer(int[] DevInfo, int CID, int[] Val)
		{
			_DevInfo = DevInfo;
			_CID = CID;
			_Val = Val;
		}

		public MWLib.ButtonState GetButtState()
		{
			XKButton button = MW.GetXKButton(FormMain.XKdevices, _DevInfo[0], _DevInfo[2], true, (ushort)_CID);
			if (button == null)
			{
				return MWLib.ButtonState.RELEASED;
			}
			return button.BS;
		}

		public int[] GetAnalogVal()
		{
			XKAnalog analog = MW.GetXKAnalog(FormMain.XKdevices, _DevInfo[0], _DevInfo[2], true, (ushort)_CID);
			if (analog == null || analog.Value == null)
			{
				return new int[0];
			}
			return analog.Value;
		}
	}
}
