namespace Interfaces
{
		/// <summary>
		/// The members of a device's VB.NET macro script that MacroWorks calls: the script is compiled
		/// against Interfaces.dll (MW.INTERFACELIBPATH) and its class implements this interface.
		/// </summary>
		public interface IScript
		{
				void Initialize(MW3 host);
				void Initializing();
				void ScriptLoad();
				bool ScriptUnload();
				void XKEvent(int CID, bool State, int Repeat, long TimeStamp, int MessageData);
				void XKAnalogEvent(int CID, int[] Value, int Repeat, long TimeStamp, int data);
				void XKStringEvent(int CID, string s, int Repeat, long TimeStamp, int data);
				void SysPowerChange(byte PowerState);
				void ActiveAppChange(string ActiveAppTitle, string ActiveAppName);
				void DeviceChange(int[] DevInfo, bool hotplug);
		}
}
