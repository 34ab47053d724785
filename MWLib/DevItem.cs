using System.Runtime.Serialization;

namespace MWLib
{
		/// <summary>
		/// A connected device as an item of the editor's device list.
		/// Display is the text shown, Value is "PID|UID|DevID".
		/// </summary>
		[DataContract]
		public class DevItem
		{
				public DevItem()
				{
				}

				public DevItem(string deviceName, int pid, int uid, int devId, string modeDisplay)
				{
						DeviceName = deviceName;
						Pid = pid;
						UnitID = uid;
						DevID = devId;
						ModeDisplay = modeDisplay;
				}

				[DataMember]
				public string DeviceName { get; set; }

				[DataMember]
				public int Pid { get; set; }

				[DataMember]
				public int UnitID { get; set; }

				[DataMember]
				public int DevID { get; set; }

				[DataMember]
				public string ModeDisplay { get; set; }

				public string Display
				{
						get
						{
								if (UnitID > -1)
										return string.Format("{0}{1} | ID: {2}", DeviceName, ModeDisplay, UnitID);
								return string.Format("{0} | {1}", DeviceName, ModeDisplay);
						}
				}

				public string Value
				{
						get { return Pid + "|" + UnitID + "|" + DevID; }
				}

				public override string ToString()
				{
						return Display;
				}
		}
}
