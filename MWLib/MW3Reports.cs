using System;
using System.Collections.Generic;
using System.Xml.Serialization;



namespace MWLib
{
    //This is the main output report object. 
    //Each MacroWorks output report is defined in a subclass of OUTPUT
    [Serializable]
    public class OUTPUT
    {
        //Each subclass contains a container called CommandBytes and ControlBytes defined in OutputReportType that is a collection of commandBytReport or controlBytReport respectively.

        //Building output report

        private byte _value = new byte();
        /// <summary>
        /// The ID byte and value are plain bytes, so an IDByte or Value attribute outside 0 to 255
        /// makes deserialization fail. Both stay 0 when the attribute is absent, since new byte()
        /// is just 0.
        /// </summary>
        private byte idByte;

        /// <summary>
        /// XmlSerializer always writes value-type attributes, so IDByte and Value appear in every
        /// serialized report even when they are 0. The string "IDByte" is the name used in stored
        /// files: changing it stops existing files from reading back, while renaming the property
        /// does not.
        /// </summary>
        [XmlAttribute("IDByte")]
        public byte IDByte
        {
            get { return idByte; }
            set { idByte = value; }
        }


        [XmlAttribute("Value")] 
		public byte Value
        {
            get { return _value; }
            set { _value = value; }
        }
        
        /// <summary>
        /// Each report type is written as an element named after its property. Every backing field
        /// starts as an empty instance, so a report element missing from the XML leaves an empty
        /// report with empty lists rather than null. The getters return null only if a caller
        /// assigns null.
        /// </summary>
        [XmlElement("SetLed")]
        public SetLed SetLed
        {
            get { return _SetLed; }
            set { _SetLed = value; }
        }

        [XmlElement("IndexLed1")]
        public IndexLed1 IndexLed1
        {
            get { return _IndexLed1; }
            set { _IndexLed1 = value; }
        }

        [XmlElement("IndexLed2")]
        public IndexLed2 IndexLed2
        {
            get { return _IndexLed2; }
            set { _IndexLed2 = value; }
        }

        [XmlElement("IndexLed3")]
        public IndexLed3 IndexLed3
        {
            get { return _IndexLed3; }
            set { _IndexLed3 = value; }
        }

        [XmlElement("IndexLed4")]
        public IndexLed4 IndexLed4
        {
            get { return _IndexLed4; }
            set { _IndexLed4 = value; }
        }

        [XmlElement("SetFreq")]
        public SetFreq SetFreq
        {
            get { return _SetFreq; }
            set { _SetFreq = value; }
        }

        [XmlElement("SetUID")]
        public SetUID SetUID
        {
            get { return _SetUID; }
            set { _SetUID = value; }
        }

        [XmlElement("SetMode")]
        public SetMode SetMode
        {
            get { return _SetMode; }
            set { _SetMode = value; }
        }

        [XmlElement("SetBacklight")]
        public SetBacklight SetBacklight
        {
            get { return _SetBacklight; }
            set { _SetBacklight = value; }
        }
        [XmlElement("SetBacklightP3")]
        public SetBacklightP3 SetBacklightP3
        {
            get { return _SetBacklightP3; }
            set { _SetBacklightP3 = value; }
        }
        [XmlElement("SetBacklightRGB")]
        public SetBacklightRGB SetBacklightRGB
        {
            get { return _SetBacklightRGB; }
            set { _SetBacklightRGB = value; }
        }

        [XmlElement("SetBacklightIntensity")]
        public SetBacklightIntensity SetBacklightIntensity
        {
            get { return _SetBacklightIntensity; }
            set { _SetBacklightIntensity = value; }
        }

        [XmlElement("IncrementalIntensity")]
        public IncrementalIntensity IncrementalIntensity
        {
            get { return _IncrementalIntensity; }
            set { _IncrementalIntensity = value; }
        }

        [XmlElement("ToggleBacklight")]
        public ToggleBacklight ToggleBacklight
        {
            get { return _ToggleBacklight; }
            set { _ToggleBacklight = value; }
        }

        [XmlElement("EnableScrLk")]
        public EnableScrLk EnableScrLk
        {
            get { return _EnableScrLk; }
            set { _EnableScrLk = value; }
        }

        [XmlElement("BacklightRows")]
        public BacklightRows BacklightRows
        {
            get { return _BacklightRows; }
            set { _BacklightRows = value; }
        }

        [XmlElement("SaveBLState")]
        public SaveBLState SaveBLState
        {
            get { return _SaveBLState; }
            set { _SaveBLState = value; }
        }

        [XmlElement("SetTimeStamp")]
        public SetTimeStamp SetTimeStamp
        {
            get { return _SetTimeStamp; }
            set { _SetTimeStamp = value; }
        }


        [XmlElement("GetDeviceState")]
        public GetDeviceState GetDeviceState
        {
            get { return _GetDeviceState; }
            set { _GetDeviceState = value; }
        }

        [XmlElement("SendDescriptor")]
        public SendDescriptor SendDescriptor
        {
            get { return _SendDescriptor; }
            set { _SendDescriptor = value; }
        }
        [XmlElement("ClearLCD")]
        public ClearLCD ClearLCD
        {
            get { return _ClearLCD; }
            set { _ClearLCD = value; }
        }
        [XmlElement("ShowPreSavedMessage")]
        public ShowPreSavedMessage ShowPreSavedMessage
        {
            get { return _ShowPreSavedMessage; }
            set { _ShowPreSavedMessage = value; }
        }
        [XmlElement("WriteLCD")]
        public WriteLCD WriteLCD
        {
            get { return _WriteLCD; }
            set { _WriteLCD = value; }
        }

        [XmlElement("EnableDisableReader")]
        public EnableDisableReader EnableDisableReader
        {
            get { return _EnableDisableReader; }
            set { _EnableDisableReader = value; }
        }
        [XmlElement("ControlBeep")]
        public ControlBeep ControlBeep
        {
            get { return _ControlBeep; }
            set { _ControlBeep = value; }
        }
        [XmlElement("BlinkDisplay")]
        public BlinkDisplay BlinkDisplay
        {
            get { return _BlinkDisplay; }
            set { _BlinkDisplay = value; }
        }


        [XmlElement("InitializeDevice")]
        public InitializeDevice InitializeDevice
        {
            get { return _InitializeDevice; }
            set { _InitializeDevice = value; }
        }

        [XmlElement("BeepKeyPress")]
        public BeepKeyPress BeepKeyPress
        {
            get { return _BeepKeyPress; }
            set { _BeepKeyPress = value; }
        }
        [XmlElement("SendKB")]
        public SendKB SendKB
        {
            get { return _sendKB; }
            set { _sendKB = value; }
        }
        [XmlElement("SendJoy")]
        public SendJoy SendJoy
        {
            get { return _sendJoy; }
            set { _sendJoy = value; }
        }
        
        [XmlElement("SuppressParse")]
        public SuppressParse SuppressParse
        {
            get { return _SuppressParse; }
            set { _SuppressParse = value; }
        }

        [XmlElement("SetReportRate")]
        public SetReportRate SetReportRate
        {
            get { return _SetReportRate; }
            set { _SetReportRate = value; }
        }

        [XmlElement("SetDigOutput")]
        public SetDigOutput SetDigOutput
        {
            get { return _SetDigOutput; }
            set { _SetDigOutput = value; }
        }



        //Attributes
        private SetLed _SetLed = new SetLed();
        /// <summary>
        /// Only the public properties above are serialized. These private fields carry no XML
        /// names, so renaming or reordering them leaves stored files readable. The element strings
        /// on the properties are what must stay stable.
        /// </summary>
        private SetUID _SetUID = new SetUID();

        private ClearLCD _ClearLCD = new ClearLCD();
        private ShowPreSavedMessage _ShowPreSavedMessage = new ShowPreSavedMessage();
        private WriteLCD _WriteLCD = new WriteLCD();

        private EnableDisableReader _EnableDisableReader = new EnableDisableReader();
        private ControlBeep _ControlBeep = new ControlBeep();
        private BlinkDisplay _BlinkDisplay = new BlinkDisplay();

        private InitializeDevice _InitializeDevice = new InitializeDevice();
        private BeepKeyPress _BeepKeyPress = new BeepKeyPress();
        private SendKB _sendKB = new SendKB();
        private SendJoy _sendJoy = new SendJoy();
        private SendDescriptor _SendDescriptor = new SendDescriptor();
        private GetDeviceState _GetDeviceState = new GetDeviceState();


        private SetBacklight _SetBacklight = new SetBacklight();
        private SetBacklightP3 _SetBacklightP3 = new SetBacklightP3();
        private SetBacklightRGB _SetBacklightRGB = new SetBacklightRGB();
        private SetBacklightIntensity _SetBacklightIntensity = new SetBacklightIntensity();
        private IncrementalIntensity _IncrementalIntensity = new IncrementalIntensity();
        private ToggleBacklight _ToggleBacklight = new ToggleBacklight();
        private IndexLed1 _IndexLed1 = new IndexLed1();
        private IndexLed2 _IndexLed2 = new IndexLed2();
        private IndexLed3 _IndexLed3 = new IndexLed3();
        private IndexLed4 _IndexLed4 = new IndexLed4();
        private SetFreq _SetFreq = new SetFreq();
        private BacklightRows _BacklightRows = new BacklightRows();
        private EnableScrLk _EnableScrLk = new EnableScrLk();
        private SetTimeStamp _SetTimeStamp = new SetTimeStamp();
        private SaveBLState _SaveBLState = new SaveBLState();
        private SuppressParse _SuppressParse = new SuppressParse();
        private SetMode _SetMode = new SetMode();
        private SetReportRate _SetReportRate = new SetReportRate();
        private SetDigOutput _SetDigOutput = new SetDigOutput();

    }

    //OutputReportType is a base class for all output report types. Each type has an container called commandBytes and controlBytes for the bytes of report and desired bits.
    public class OutputReportType
    {
        //Building output report
        [XmlArrayItem(typeof(CommandByte))]
        [XmlArray("CommandBytes")]
        public List<CommandByte> CommandBytes
        {
            // The list is created once per instance, and XmlSerializer adds deserialized items to
            // the list the getter returns instead of replacing it. Any item put into the list
            // before reading would therefore stay in front of the items from the file.
            get { return commandBytes; }
            // If null is assigned, the CommandBytes element is left out when serializing, and
            // reading that file back gives the initial empty list. An empty list still writes an
            // empty CommandBytes element.
            set { commandBytes = value; }
        }

        /// <summary>
        /// Items are written as elements named after the item type inside ControlBytes, so renaming
        /// the ControlByte class changes the element name in the file format. The same holds for
        /// CommandByte above.
        /// </summary>
        [XmlArrayItem(typeof(ControlByte))]
        [XmlArray("ControlBytes")]
        public List<ControlByte> ControlBytes
        {
        get { return controlBytes; }
        set { controlBytes = value; }
        }

        //Attributes
        List<CommandByte> commandBytes = new List<CommandByte>();
        List<ControlByte> controlBytes = new List<ControlByte>();
    }

    //This is the class for SetLed report type. Most efficient, no bit manipulation on the host required to turn on the LEDs or backlight. This is in fact the "desired state report" for LEDs.
    //Meaning, the user does not need to track which LEDs or backlights have been turned on or off. The next time this report comes in, the device turns on the LEDs and backlights that are on and turns off the ones that are off.
    [Serializable]
    public class SetLed : OutputReportType
    {
    }

    //This is the class for SetDigOutput report type. Most efficient, no bit manipulation on the host required to turn on the LEDs or backlight. This is in fact the "desired state report" for LEDs.
    //Meaning, the user does not need to track which LEDs or backlights have been turned on or off. The next time this report comes in, the device turns on the LEDs and backlights that are on and turns off the ones that are off.
    [Serializable]
    public class SetDigOutput : OutputReportType
    {
    }


    //Each device has a unique serial number by default. With this report, the device would change the device serial number as reported to the host. This could be useful in an enterprise environment where a datacenter would like to logically group devices of certain places.
    //In addition to the activation of that logical grouping, usernames and passwords can then be set to gain acccess to those grouped devices to write and read. This is safer and more efficient that time stamping a device by changing it's serial number. 
    //However, this report type allowed to exist just for the sake of providing the option to change the serial number. Not recommended for time stamping throughout a batch of devices.
    [Serializable]
    public class SetUID : OutputReportType
    {
    }

    //This is the class for SetBacklight report type. This report allows to set backlight rows and Intensity level per row.
    //For simple two-row devices, this report allows to set and individual row and intensity. For more complex four-row devices, this allows to leave some rows on or off and set other rows while setting its intensity.
    //set each individual row and intensity. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class SetBacklight : OutputReportType
    {
    }

    //This is the class for SetBacklightP3 report type. This report allows to set backlight rows and Intensity level per row.
    //For simple 4-bit intensity devices, this report allows to set and individual row and intensity. For more complex 7-bit intensity devices, this allows to set an individual intensity level per row.
    //set each individual row and intensity. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class SetBacklightP3 : OutputReportType
    {
    }

    //This is the class for SetBacklightRGB report type. This report allows to set the backlight color
    //set each individual row and intensity. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class SetBacklightRGB : OutputReportType
    {
    }

    //This is the class for SetBacklightIntensity report type. This report allows to set the backlight intensity
    //set each individual row and intensity. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class SetBacklightIntensity : OutputReportType
    {
    }

    //This is the class for IncrementalIntensity report type. Used to set the increment of the backlight intensity
    [Serializable]
    public class IncrementalIntensity : OutputReportType
    {
    }

    //This is the class for ToggleBacklight report type. Used to toggle the backlight on or off depending on whether it is currently on or off.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class ToggleBacklight : OutputReportType
    {
    }

    //This is the class for IndexLed_1 report type. This report masks the ordering of LED bits, that is computed by Device API in three bytes LED Data array, allowing to simplify the process of bits manipulation.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class IndexLed1 : OutputReportType
    {
    }

    //This is the class for IndexLed_2 report type. This report masks the ordering of LED bits, that is computed by Device API in three bytes LED Data array, allowing to simplify the process of bits manipulation.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class IndexLed2 : OutputReportType
    {
    }

    //This is the class for IndexLed_3 report type. This report masks the ordering of LED bits, that is computed by Device API in three bytes LED Data array, allowing to simplify the process of bits manipulation.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class IndexLed3 : OutputReportType
    {
    }

    //This is the class for IndexLed_4 report type. This report masks the ordering of LED bits, that is computed by Device API in three bytes LED Data array, allowing to simplify the process of bits manipulation.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility.
    [Serializable]
    public class IndexLed4 : OutputReportType
    {
    }

    //This is the class for SetFreq_1 report type. This report allows to set blinking frequency of LEDs
    [Serializable]
    public class SetFreq : OutputReportType
    {

    }

    //This is the class for BacklightRows report type. This report masks the ordering of backlight rows, that is computed by Device API in three bytes LED Data array, allowing to simplify the process of bits manipulation.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class BacklightRows : OutputReportType
    {
    }

    //This is the class for EnableScrLk report type. This report allows the firmware to keep updating the Scroll Lock LED according to the Scroll Lock of a PC OS; basically passed along the wire as a raw keyboard data elemenmt a PC Host needs to act on to update LED state.
    [Serializable]
    public class EnableScrLk : OutputReportType
    {
    }

    //This is the class for SaveBLState report type. This report allows to set backlight rows and Intensity level per row and save the state.
    //This report either allows to set or individual row or intensity or, for host devices of more complex features, allows to leave rows intensity untouched while setting other rows.
    //Applications with the knowledge of which rows etc. are currently set can leverage this report for batching purpuoses, for instance.
    //In conjunction with Set LED report stack, or Set Backlight Intensity report, can produce blinking and dimming effects using Time-Streamed Controller, or exploit other uses of MacroWorks Output Report Shell (ORShell) API.
    [Serializable]
    public class SaveBLState : OutputReportType
    {
    }

    //This is the class for SuppressParse report type. With this report the device would suppress the keyboard stream parsing for time stamping. Is not drived from OUTPUT class, as implementing as of firmware version 1.5.45, was not feasible due to the time limitations.
    //Not recommended for time stamping per se and implemented only for the discussion and test purposes. It is recommended not to period cal this report, but to sent it once as per performcance needs.
    [Serializable]
    public class SuppressParse : OutputReportType
    {

    }

    //This is the class for SetTimeStamp report type. With this report the device would suppress the keyboard stream parsing for time stamping.
    //Not recommended for time stamping throughout a batch of devices. It is recommended not to period cal this report, but to sent it once as per performcance needs.
    [Serializable]
    public class SetTimeStamp : OutputReportType
    {
    }

    //SendDescriptor report type. Necessary to send the updated descriptor down and take effect prior to enumeration.
    [Serializable]
    public class SendDescriptor : OutputReportType
    {
    }

    //This is the class for ClearLCD report type.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class ClearLCD : OutputReportType
    {
    }

    //This is the class for ShowPreSavedMessage report type.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class ShowPreSavedMessage : OutputReportType
    {
    }

    //This is the class for WriteLCD report type.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class WriteLCD : OutputReportType
    {
    }

    //This is the class for EnableDisableReader report type.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class EnableDisableReader : OutputReportType
    {
    }

    //This is the class for ControlBeep report type.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class ControlBeep : OutputReportType
    {
    }

    //This is the class for BlinkDisplay report type.
    //Set each individual indicator LED. Device supports this report type for the purpose of application compatibility and backward compatibility. 
    [Serializable]
    public class BlinkDisplay : OutputReportType
    {
    }

    //This is the class for InitializeDevice report type.
    [Serializable]
    public class InitializeDevice : OutputReportType
    {
    }

    //This is the class forBeepKeyPress report type.
    [Serializable]
    public class BeepKeyPress : OutputReportType
    {
    }

    //This is the class for SendKB report type.
    [Serializable]
    public class SendKB : OutputReportType
    {

    }

    //This is the class for SendJoy report type.
    [Serializable]
    public class SendJoy : OutputReportType
    {
    }

    //This is the class for SetMode report type.
    [Serializable]
    public class SetMode : OutputReportType
    {
    }

    //This is the class for SetReportRate report type.
    [Serializable]
    public class SetReportRate : OutputReportType
    {
    }

    //This is the class for GetDeviceState report type.
    [Serializable]
    public class GetDeviceState : OutputReportType
    {
    }
    
    //This is the class that holds constructions and methods for a command byte to request devices to do something "special".
    //Each device implements a highly customize,ed version of output reports, with each customized version each bit in each byte of the output report carries a different meaning.
    //With MacroWorks, we document those bytes and bits, and build a command that the device can understand and are standard within any MacroWorks enabled device.
    [Serializable]
    public class CommandByte
    {

        //Command bytes, considered as generic attributes of the *.cs definition
        private int _Byte = -1; 
		/// <summary>
		/// Byte and Value start at -1 and keep it when the XML omits the attribute, which lets
		/// readers tell an absent entry from a real 0. Serializing writes -1 back out, because int
		/// attributes are always emitted.
		/// </summary>
		private int _Value = -1; 
		/// <summary>
		/// Name starts empty rather than null, so it is written as Name="" when unset. If a caller
		/// assigns null, the attribute is left out instead.
		/// </summary>
		private string _Name = "";

        //Command bytes, considered as generic XML attributes of the *.cs serialization definition
        [XmlAttribute("Byte")]
        public int Byte//Used to indicate byte in output report
        {
            get { return _Byte; }
            set { _Byte = value; }
        }

        [XmlAttribute("Value")]//Holds the value of a particular byte in report
        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        [XmlAttribute("Name")]
        //Name of the report. In this way, the Value and Bytes are not required as the Common Bytes already hold the defition and meaning of bytes and values of those bytes in the report.
        //That is, Name will point to those standard attributes on each device file. Saving us the effort of redefining the same paramaters everytime.
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }

    //This is the class that holds constructions and methods for a control byte to request devices to do something "special". In MacroWorks3, this is the "desired state report" style of report for a label LED. Device flags the usage
    //GUI indicating which LEDs are currently ON and OFF. That way, the user can turn on and off those indicators by pressing keys for instance.
    [Serializable]
    public class ControlByte
    {
        //Control bytes, considered as generic attributes of the *.cs definition
        private string _Name = "";
        /// <summary>
        /// Layer and Image also start empty rather than null, so both are written on every control
        /// even when never set.
        /// </summary>
        private string _Layer = "";
        private string _Image = "";
        /// <summary>
        /// Byte, Bit and GUIinterface are sbyte, so the XML can hold only -128 to 127. For example,
        /// a file with Byte="200" fails to deserialize. -1 is what remains when the XML leaves the
        /// attribute out.
        /// </summary>
        private sbyte _Byte = -1;
        private sbyte _Bit = -1;
        private sbyte _GUI = -1;
        /// <summary>
        /// Value is an int, unlike the sbyte fields beside it, so it accepts numbers wider than a
        /// byte and keeps -1 when absent.
        /// </summary>
        private int _Value = -1;
        //Control bytes, considered as generic XML attributes of the *.cs serialization definition

        //This is a signature byte. When the User builds the report, this is a signature that the report in question is a valid MacroWorks desired state report. 
        //When reading devices, this report is the means by which the User recognizes the type of the data block returned. Each data block returned from the device starts with the signature of the report that generated it by the device.
        private ushort _LedCID;

        //Control bytes, considered as generic attributes of the *.cs definition

        private ushort X1;

        private ushort X2;

        private ushort Y1;

        private ushort Y2;

        [XmlAttribute("Name")]
        //Name will point to those standard attributes on each device file
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [XmlAttribute("Image")]
        public string Image
        {
            get { return _Image; }
            set { _Image = value; }
        }

        /// <summary>
        /// The property is GUIinterface but the field is _GUI. Only the attribute string
        /// "GUIinterface" matters to stored files.
        /// </summary>
        [XmlAttribute("GUIinterface")]
        public sbyte GUIinterface
        {
            get { return _GUI; }
            set { _GUI = value; }
        }

        /// <summary>
        /// This Byte is sbyte while CommandByte.Byte is int, so a byte index above 127 reads fine
        /// in a command byte but fails in a control byte.
        /// </summary>
        [XmlAttribute("Byte")]
        public sbyte Byte
        {
            get { return _Byte; }
            set { _Byte = value; }
        }

        [XmlAttribute("Value")]
        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        [XmlAttribute("Bit")]
        public sbyte Bit
        {
            get { return _Bit; }
            set { _Bit = value; }
        }

        /// <summary>
        /// The attribute is spelled "CID" while the property is Cid. As a ushort defaulting to 0, a
        /// missing CID reads as 0, and negative values or values above 65535 fail to deserialize.
        /// </summary>
        [XmlAttribute("CID")]
        public ushort Cid
        {
            get { return _LedCID; }
            set { _LedCID = value; }
        }

        //This attribute controls which version of the Host Modeling User Interface to where this control will apply. This is how different versions of the output report will appear to users on MODISP.
        [XmlAttribute("Layer")]
        public string Layer
        {
            get { return _Layer; }
            set { _Layer = value; }
        }

        /// <summary>
        /// x1, y1, x2 and y2 are ushort and start at 0. Negative values in the XML fail to
        /// deserialize, and a missing attribute reads as 0.
        /// </summary>
        [XmlAttribute("x1")]
        public ushort x1
        {
            get { return X1; }
            set { X1 = value; }
        }

        /// <summary>
        /// The attributes are lowercase while the backing fields are uppercase. XML attribute names
        /// are case-sensitive, so an attribute written as X1 in a file is skipped by XmlSerializer
        /// as unknown and leaves 0.
        /// </summary>
        [XmlAttribute("y1")]
        public ushort y1
        {
            get { return Y1; }
            set { Y1 = value; }
        }

        [XmlAttribute("x2")]
        public ushort x2
        {
            get { return X2; }
            set { X2 = value; }
        }

        [XmlAttribute("y2")]
        public ushort y2
        {
            get { return Y2; }
            set { Y2 = value; }
        }
    }
}
