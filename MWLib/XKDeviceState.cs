using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace MWLib
{
		/// <summary>
		/// Runtime state of one connected (or remembered) X-keys device: built from its Device description,
		/// holding its controls (XKControl), its script and the last input report.
		/// </summary>
		[DataContract]
		public class XKDevice
		{
				private int _pid = 0;
				private int _uid = -1;
				private int _devID = -1;
				private List<string> _images = new List<string>();
				private List<Mode> _modes = new List<Mode>();
				private List<EndPoint> _endpoints = new List<EndPoint>();
				private List<Endpoint> _myEndpoints = new List<Endpoint>();
				private List<byte> _lastInputReport = new List<byte>();
				private XKControl _xkControl = new XKControl();
				private InputType _inputType = new InputType();
				private OutputType _outputType = new OutputType();
				private TimeStampData _timeStampData = new TimeStampData();
				private List<DescriptorInfo> _descriptorData = new List<DescriptorInfo>();

				public XKDevice()
				{
				}

				[DataMember]
				public int PID
				{
						get { return _pid; }
						set { _pid = value; }
				}

				[DataMember]
				public int UID
				{
						get { return _uid; }
						set { _uid = value; }
				}

				/// <summary>
				/// Index into the connected PIE devices; -1 when the device is offline.
				/// </summary>
				[DataMember]
				public int DevID
				{
						get { return _devID; }
						set { _devID = value; }
				}

				[DataMember]
				public bool Online { get; set; }

				[DataMember]
				public string DeviceName { get; set; }

				[DataMember]
				public DeviceMode DeviceMode { get; set; }

				[DataMember]
				public string DeviceModeDisplay { get; set; }

				/// <summary>
				/// Firmware type of the device description (0, 1 = MW II firmware, 2 = PI3 firmware).
				/// </summary>
				[DataMember]
				public byte Type { get; set; }

				[DataMember]
				public int FVersion { get; set; }

				[DataMember]
				public byte unitIDByte { get; set; }

				[DataMember]
				public int MemoryCapacity { get; set; }

				[DataMember]
				public bool Rotatable { get; set; }

				[DataMember]
				public bool MultiKey { get; set; }

				[DataMember]
				public bool StaticUID { get; set; }

				[DataMember]
				public int RotationDegree { get; set; }

				[DataMember]
				public bool MidiMacro { get; set; }

				[DataMember]
				public int DeviceWasConverted { get; set; }

				[DataMember]
				public bool Locked { get; set; }

				[DataMember]
				public int Locking { get; set; }

				[DataMember]
				public int KeyCap { get; set; }

				[DataMember]
				public int KeyMapStart { get; set; }

				[DataMember]
				public int KeyMapStartMSB { get; set; }

				[DataMember]
				public int Layer2Offset { get; set; }

				[DataMember]
				public int Layer2OffsetMSB { get; set; }

				[DataMember]
				public int MaxCols { get; set; }

				[DataMember]
				public int MaxAddressToRead { get; set; }

				[DataMember]
				public bool GUIOpen { get; set; }

				[DataMember]
				public string ConfigPath { get; set; }

				[DataMember]
				public string DeviceFolderPath { get; set; }

				[DataMember]
				public string DeviceImgPath { get; set; }

				[DataMember]
				public List<string> Images
				{
						get { return _images; }
						set { _images = value; }
				}

				[DataMember]
				public string ScriptPath { get; set; }

				[DataMember]
				public string ScriptSource { get; set; }

				/// <summary>
				/// The compiled device script; lives in this process only.
				/// </summary>
				public Interfaces.IScript ScriptInterface { get; set; }

				/// <summary>
				/// Open stream on the script file while it is locked; lives in this process only.
				/// </summary>
				public FileStream FileStream { get; set; }

				[DataMember]
				public XKControl XKControl
				{
						get { return _xkControl; }
						set { _xkControl = value; }
				}

				[DataMember]
				public List<Mode> Modes
				{
						get { return _modes; }
						set { _modes = value; }
				}

				[DataMember]
				public List<EndPoint> Endpoints
				{
						get { return _endpoints; }
						set { _endpoints = value; }
				}

				[DataMember]
				public List<Endpoint> MyEndpoints
				{
						get { return _myEndpoints; }
						set { _myEndpoints = value; }
				}

				[DataMember]
				public List<byte> LastInputReport
				{
						get { return _lastInputReport; }
						set { _lastInputReport = value; }
				}

				public InputType InputType
				{
						get { return _inputType; }
						set { _inputType = value; }
				}

				public OutputType OutputType
				{
						get { return _outputType; }
						set { _outputType = value; }
				}

				public TimeStampData TimeStampData
				{
						get { return _timeStampData; }
						set { _timeStampData = value; }
				}

				public List<DescriptorInfo> DescriptorData
				{
						get { return _descriptorData; }
						set { _descriptorData = value; }
				}

				public XKButton GetXKButton(ushort cid)
				{
						return MW.GetXKButton(this, cid);
				}

				public XKButton GetXKButton(string name)
				{
						return MW.GetXKButton(this, name);
				}
		}
}
