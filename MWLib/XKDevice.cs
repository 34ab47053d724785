/*
 * Describes a device's controls as objects that DataContractSerializer can write and read back.
 * XKControl is the root: it holds one list per kind of control (buttons, analog inputs, scrollers,
 * LEDs, digital outputs, backlights, strings, LCDs, beepers) and a single joystick. Each element
 * class is a property bag with no logic. Every public property carries [DataMember], so a
 * serialized control set holds flags such as Pressed and Selected next to names and macros.
 * Several types repeat the same fields (CID, Byte, Bit, Name, Coordinates, ImagePaths) rather than
 * sharing a base class; only XKScroller inherits, from XKAnalog.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MWLib
{
	[DataContractAttribute]
    public class XKControl 
    {
    	/// <summary>
    	/// Every list starts empty, so a new XKControl can be filled with Add without null checks,
    	/// and the setters swap in a whole list by reference. DataContractSerializer does not run
    	/// field initializers when it creates an object during deserialization, so a list missing
    	/// from the input stays null.
    	/// </summary>
    	private List<XKButton> _xkbutton = new List<XKButton>();
    	/// <summary>
    	/// The attribute sits on the property, so the member is serialized under the property name
    	/// XKbutton, not under the field name.
    	/// </summary>
    	[DataMember]
    	public List<XKButton> XKbutton {
    		get { return _xkbutton; }
    		set { _xkbutton = value; }
    	}
    	
    	private List<XKAnalog> _xkanalog = new List<XKAnalog>();	
    	[DataMember]
    	public List<XKAnalog> XKanalog {
    		get { return _xkanalog; }
    		set { _xkanalog = value; }
    	}
    	
    	/// <summary>
    	/// XKScroller derives from XKAnalog, so XKanalog would also accept a scroller; nothing here
    	/// checks which list a scroller is added to.
    	/// </summary>
    	private List<XKScroller> _xkscroller = new List<XKScroller>();
    	[DataMember]
    	public List<XKScroller> XKscroller {
    		get { return _xkscroller; }
    		set { _xkscroller = value; }
    	}
    	
    	private List<XKLed> _xkled = new List<XKLed>();
    	[DataMember]
    	public List<XKLed> XKled {
    		get { return _xkled; }
    		set { _xkled = value; }
    	}
    	
    	private List<XKDigiOut> _xkdigout = new List<XKDigiOut>();
    	[DataMember]
    	public List<XKDigiOut> XKdigiout {
    		get { return _xkdigout; }
    		set { _xkdigout = value; }
    	}
    	
    	private List<XKBacklight> _xkbacklight = new List<XKBacklight>();
    	[DataMember]
    	public List<XKBacklight> XKbacklight {
    		get { return _xkbacklight; }
    		set { _xkbacklight = value; }
    	}
    	
    	private List<XKString> _xkstring = new List<XKString>();
    	[DataMember]
    	public List<XKString> XKString {
    		get { return _xkstring; }
    		set { _xkstring = value; }
    	}
    	
    	private List<XKLCD> _xklcd = new List<XKLCD>();
    	[DataMember]
    	public List<XKLCD> XKLCD {
    		get { return _xklcd; }
    		set { _xklcd = value; }
    	}
    	
    	private List<XKBeeper> _xkbeeper = new List<XKBeeper>();
    	[DataMember]
    	public List<XKBeeper> XKBeeper {
    		get { return _xkbeeper; }
    		set { _xkbeeper = value; }
    	}    	
    	
    	/// <summary>
    	/// The joystick is one object, not a list, and is created together with the XKControl, so
    	/// XKJoystick is non-null until the setter assigns something else.
    	/// </summary>
    	private XKJoystick _xkjoy = new XKJoystick();
    	[DataMember]
    	public XKJoystick XKJoystick {
    		get { return _xkjoy; }
    		set { _xkjoy = value; }
    	}    	
    }
    
    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKButton
    {
    	private string _Name = "";
    	private string _MultiKey = "";
    	private string _MultiKeyHW = "";
    	private string _Text = "";
    	/// <summary>
    	/// ScanCode starts at -1, not 0, and stays there until assigned, so a button whose scan
    	/// code was never set can be told apart from one set to 0.
    	/// </summary>
    	private int _hwScan = -1;
    	
    	/// <summary>
    	/// CID, Byte, Bit and GUI are stored as given and not interpreted here. Byte and Bit are
    	/// unsigned bytes (0 to 255) in this class, while XKLed, XKDigiOut, XKBeeper and
    	/// XKBacklight use sbyte (-128 to 127) for the same names.
    	/// </summary>
    	private ushort _cid;
    	private byte _Byte;
    	private byte _Bit;
    	private byte _GUI;
    	
    	/// <summary>
    	/// BS defaults to ButtonState.Up, the zero value.
    	/// </summary>
    	private ButtonState _bs;
    	
    	/// <summary>
    	/// These three flags have DataMember properties like the rest, so their current values are
    	/// written out and restored with the button.
    	/// </summary>
    	private bool progWndOpen;
    	private bool pressed;
    	private bool selected;
    	
    	/// <summary>
    	/// Exposed as HWModeProgrammable; because DataMember takes the property name, this value is
    	/// serialized under that name, while XKAnalog serializes its field of the same name as
    	/// HardwareModeAvaliable.
    	/// </summary>
    	private bool _HWModeAvailable;
    	private bool _virtual;
    	private bool _blocked;
    	private bool _blockedHW;
    	private bool _Restricted;
    	private bool _refresh;
    	
    	/// <summary>
    	/// Three independent Macro lists, each starting empty; nothing in this class copies entries
    	/// between them or keeps them in step.
    	/// </summary>
    	private List<Macro> _xkmacroSW = new List<Macro>();
    	private List<Macro> _xkmacroHWdev = new List<Macro>();
    	private List<Macro> _xkmacroHWscr = new List<Macro>();
    	
    	/// <summary>
    	/// The 4 is only the initial capacity: the list starts with Count 0, so reading
    	/// Coordinates[0] before anything is added throws ArgumentOutOfRangeException.
    	/// </summary>
    	private List<ushort> coordinates = new List<ushort>(4);
    	/// <summary>
    	/// Keys are kept sorted by the default string comparer; Add with an existing key throws,
    	/// while the indexer setter replaces the value.
    	/// </summary>
    	private SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();

    	[DataMember]
		public ButtonState BS {
    		get { return _bs;}
    		set { _bs = value;}
    	}

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public byte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}

    	[DataMember]
    	public byte GUI {
    		get { return _GUI;}
    		set { _GUI = value;}
    	}

    	[DataMember]
    	public byte Bit {
    		get { return _Bit;}
    		set { _Bit = value;}
    	}

    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}
    	
    	[DataMember]
    	public string Text {
    		get { return _Text;}
    		set { _Text = value;}
    	}

    	/// <summary>
    	/// The property is named ScanCode although its field is _hwScan; the serialized name
    	/// follows the property.
    	/// </summary>
    	[DataMember]
    	public int ScanCode {
    		get { return _hwScan;}
    		set { _hwScan = value;}
    	}
    	
    	[DataMember]
    	public string MultiKey {
    		get { return _MultiKey;}
    		set { _MultiKey = value;}
    	}
    	
    	[DataMember]
    	public string MultiKeyHW {
    		get { return _MultiKeyHW;}
    		set { _MultiKeyHW = value;}
    	}
    	
    	[DataMember]
    	public List<Macro> MacroSW {
    		get { return _xkmacroSW;}
    		set { _xkmacroSW = value;}
    	}

    	[DataMember]
    	public List<Macro> MacroHW_dev {
    		get { return _xkmacroHWdev;}
    		set { _xkmacroHWdev = value;}
    	}

    	[DataMember]
    	public List<Macro> MacroHW_scr {
    		get { return _xkmacroHWscr;}
    		set { _xkmacroHWscr = value;}
    	}
    	
    	[DataMember]
    	public bool Restricted {
    		get { return _Restricted;}
    		set { _Restricted = value;}
    	}
    	
    	[DataMember]
    	public bool Refresh {
    		get { return _refresh;}
    		set { _refresh = value;}
    	}

    	[DataMember]
    	public bool Blocked{
    		get { return _blocked;}
    		set { _blocked = value;}
    	}

    	[DataMember]
    	public bool BlockedHW {
    		get { return _blockedHW;}
    		set { _blockedHW = value;}
    	}
    	
    	[DataMember]
    	public bool HWModeProgrammable {
    		get { return _HWModeAvailable;}
    		set { _HWModeAvailable = value;}
    	}
    	
    	[DataMember]
    	public bool Virtual {
    		get { return _virtual;}
    		set { _virtual = value;}
    	}

    	/// <summary>
    	/// Pressed is a separate bool from BS; setting one does not update the other.
    	/// </summary>
    	[DataMember]
    	public bool Pressed {
    		get { return pressed;}
    		set { pressed = value;}
    	}
    	
    	[DataMember]
    	public bool Selected {
    		get { return selected;}
    		set { selected = value;}
    	}

    	[DataMember]
    	public bool ProgWndOpen {
    		get { return progWndOpen;}
    		set { progWndOpen = value;}
    	}
    	
    	[DataMember]
    	public List<ushort> Coordinates {
    		get { return coordinates;}
    		set { coordinates = value;}
    	}

    	[DataMember]
    	public SortedDictionary<string, string> ImagePaths {
    		get { return imagePaths;}
    		set { imagePaths = value;}
    	}

    } // class XKButton
    
    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKAnalog
    {
    	private string _Name = "";

    	private ushort _cid;
    	private byte _Byte;
    	private byte _GUI;
    	/// <summary>
    	/// Val and Cal are sbyte, so each holds -128 to 127; a larger value must be converted
    	/// before assignment, and an unchecked cast wraps, for example 200 becomes -56.
    	/// </summary>
    	private sbyte _Val;
    	private sbyte _Cal;
    	
    	/// <summary>
    	/// No initializer: Value is null until assigned, unlike the lists in this class.
    	/// </summary>
    	private int[] _Value;
    	
    	private bool _HWModeAvailable;
    	private bool _Restricted;
    	private bool progWndOpen;
    	private bool pressed;
    	
    	/// <summary>
    	/// XKAnalog keeps a single Macro list, against the three in XKButton.
    	/// </summary>
    	private List<Macro> _xkmacro = new List<Macro>();
    	private List<ushort> coordinates = new List<ushort>(4);
    	private SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public byte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}

    	[DataMember]
    	public sbyte Val {
    		get { return _Val;}
    		set { _Val = value;}
    	}

    	[DataMember]
    	public sbyte Cal {
    		get { return _Cal;}
    		set { _Cal = value;}
    	}

    	[DataMember]
    	public byte GUI {
    		get { return _GUI;}
    		set { _GUI = value;}
    	}

    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}
    	
    	[DataMember]
    	public List<Macro> Macro {
    		get { return _xkmacro;}
    		set { _xkmacro = value;}
    	}
    	    	
    	[DataMember]
    	public bool Restricted {
    		get { return _Restricted;}
    		set { _Restricted = value;}
    	}
    	
    	[DataMember]
    	public bool HardwareModeAvaliable {
    		get { return _HWModeAvailable;}
    		set { _HWModeAvailable = value;}
    	}
    	
    	[DataMember]
    	public List<ushort> Coordinates {
    		get { return coordinates;}
    		set { coordinates = value;}
    	}
    	
    	[DataMember]
    	public SortedDictionary<string, string> ImagePaths {
    		get { return imagePaths;}
    		set { imagePaths = value;}
    	}

    	[DataMember]
    	public int[] Value {
    		get { return _Value;}
    		set { _Value = value;}
    	}
    	
    	[DataMember]
    	public bool Pressed {
    		get { return pressed;}
    		set { pressed = value;}
    	}

    	[DataMember]
    	public bool ProgWndOpen {
    		get { return progWndOpen;}
    		set { progWndOpen = value;}
    	}

    } // class XKAnalog
    
    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKScroller : XKAnalog
    {
    	/// <summary>
    	/// This byte field backs a new Value property that hides XKAnalog's int[] Value.
    	/// </summary>
    	private byte _Value;

    	/// <summary>
    	/// Member hiding, not overriding: code that holds an XKScroller through an XKAnalog
    	/// reference reads and writes the inherited int[] Value, while code typed as XKScroller
    	/// sees this byte.
    	/// </summary>
    	[DataMember]
    	public byte Value {
    		get { return _Value;}
    		set { _Value = value;}
    	}
    	
    } // class XKScroller
    
	// --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKJoystick
    {
    	/// <summary>
    	/// The axes are sbyte (-128 to 127), so 0 is the middle of each range; Hat is an unsigned
    	/// byte.
    	/// </summary>
    	private sbyte x;
    	private sbyte y;
    	private sbyte zr;
    	private sbyte z;
    	private sbyte slider;
    	private byte hat;
    	
    	/// <summary>
    	/// Joystick buttons are their own type with sbyte Byte and Bit and a ButtonState, not
    	/// XKButton.
    	/// </summary>
    	private List<XKJoystickButton> _buttons = new List<XKJoystickButton>();
    	
    	[DataMember]
    	public List<XKJoystickButton> Buttons {
    		get { return _buttons;}
    		set { _buttons = value;}
    	}
    	
    	[DataMember]
    	public sbyte X {
    		get { return x; }
    		set { x = value; }
    	}
    	
    	[DataMember]
    	public sbyte Y {
    		get { return y; }
    		set { y = value; }
    	}
    	
    	[DataMember]
    	public sbyte Zr {
    		get { return zr; }
    		set { zr = value; }
    	}
    	[DataMember]
    	public sbyte Z {
    		get { return z; }
    		set { z = value; }
    	}
    	
    	[DataMember]    	
    	public sbyte Slider {
    		get { return slider; }
    		set { slider = value; }
    	}
    	
    	[DataMember]    	
    	public byte Hat {
    		get { return hat; }
    		set { hat = value; }
    	}
    }
    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKJoystickButton
    {
    	private string _Name = "";
    
    	private sbyte _Byte;
    	private sbyte _Bit;
    	/// <summary>
    	/// _bs defaults to ButtonState.Up.
    	/// </summary>
    	private ButtonState _bs;
    	
    	[DataMember]
    	public sbyte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public sbyte Bit {
    		get { return _Bit;}
    		set { _Bit = value;}
    	}
    	
    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}
    	
    	[DataMember]
    	public ButtonState BS {
    		get { return _bs;}
    		set { _bs = value;}
    	}
    }

    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKString
    {
    	private string _Name = "";
    	/// <summary>
    	/// Value starts at -1 until assigned.
    	/// </summary>
    	private int _value = -1;
    	
    	/// <summary>
    	/// Byte here is an unsigned byte, unlike the sbyte Byte of XKLed and XKLCD.
    	/// </summary>
    	private byte _Byte;
    	private ushort _cid;

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public byte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}

    	[DataMember]
    	public int Value {
    		get { return _value;}
    		set { _value = value;}
    	}
    }

    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKLed
    {
    	/// <summary>
    	/// LS starts as LedState.Unknown, not Off, so a newly created LED reports Unknown until its
    	/// state is assigned.
    	/// </summary>
    	private LedState _ls = LedState.Unknown;
    	private string _Name = "";
    	private ushort _cid;
    	/// <summary>
    	/// _layer has no initializer and is null until set, while _Name starts as an empty string.
    	/// </summary>
    	private string _layer;
    	private sbyte _Byte;
    	private sbyte _Bit;
    	
    	private List<ushort> coordinates = new List<ushort>(4);
    	private SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();

    	[DataMember]
    	public LedState LS {
    		get { return _ls;}
    		set { _ls = value;}
    	}

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public string Layer {
    		get { return _layer;}
    		set { _layer = value;}
    	}

    	[DataMember]
    	public sbyte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public sbyte Bit {
    		get { return _Bit;}
    		set { _Bit = value;}
    	}

    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}
    	
    	[DataMember]
    	public List<ushort> Coordinates {
    		get { return coordinates;}
    		set { coordinates = value;}
    	}

    	[DataMember]
    	public SortedDictionary<string, string> ImagePaths {
    		get { return imagePaths;}
    		set { imagePaths = value;}
    	}

    }

    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKDigiOut
    {
    	/// <summary>
    	/// Same fields and defaults as XKLed, kept as a separate type and held in
    	/// XKControl.XKdigiout.
    	/// </summary>
    	private LedState _ls = LedState.Unknown;
    	private string _Name = "";
    	private ushort _cid;
    	private string _layer;
    	private sbyte _Byte;
    	private sbyte _Bit;

    	private List<ushort> coordinates = new List<ushort>(4);
    	private SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();

    	[DataMember]
    	public LedState LS {
    		get { return _ls;}
    		set { _ls = value;}
    	}
    	
    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public string Layer {
    		get { return _layer;}
    		set { _layer = value;}
    	}

    	[DataMember]
    	public sbyte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public sbyte Bit {
    		get { return _Bit;}
    		set { _Bit = value;}
    	}

    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}

    	[DataMember]
    	public List<ushort> Coordinates {
    		get { return coordinates;}
    		set { coordinates = value;}
    	}

    	[DataMember]
    	public SortedDictionary<string, string> ImagePaths {
    		get { return imagePaths;}
    		set { imagePaths = value;}
    	}

    } // class XKDigiOut

    // --------------------------------------------------------------------------------

    [DataContractAttribute]
    public class XKBeeper
    {
    	private string _Name = "";
    	
    	/// <summary>
    	/// A beeper has position, identity and bit fields but no state field, unlike XKLed.
    	/// </summary>
    	private ushort _cid;
    	private sbyte _Byte;
    	private sbyte _Bit;

    	private List<ushort> coordinates = new List<ushort>(4);
    	private SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public sbyte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public sbyte Bit {
    		get { return _Bit;}
    		set { _Bit = value;}
    	}

    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}

    	[DataMember]
    	public List<ushort> Coordinates {
    		get { return coordinates;}
    		set { coordinates = value;}
    	}

    	[DataMember]
    	public SortedDictionary<string, string> ImagePaths {
    		get { return imagePaths;}
    		set { imagePaths = value;}
    	}
    }

    // --------------------------------------------------------------------------------

    [DataContractAttribute]
    public class XKBacklight
    {
    	/// <summary>
    	/// LS starts as Unknown and Val as -1; both stay so until assigned.
    	/// </summary>
    	private LedState _ls = LedState.Unknown;
    	private int _Val = -1;
    	private string _Name = "";
    	private ushort _cid;
    	private sbyte _Byte;
    	private sbyte _Bit;

    	[DataMember]
    	public LedState LS {
    		get { return _ls;}
    		set { _ls = value;}
    	}

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public sbyte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public sbyte Bit {
    		get { return _Bit;}
    		set { _Bit = value;}
    	}

    	/// <summary>
    	/// Val is an int, unlike the sbyte Val of XKAnalog, so it is not limited to -128 to 127.
    	/// </summary>
    	[DataMember]
    	public int Val {
    		get { return _Val;}
    		set { _Val = value;}
    	}

    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}
    }

    // --------------------------------------------------------------------------------
    
    [DataContractAttribute]
    public class XKLCD
    {
    	/// <summary>
    	/// An LCD has CID, an sbyte Byte and Name but no Bit, unlike the other output types here.
    	/// </summary>
    	private string _Name = "";
    	private ushort _cid;
    	private sbyte _Byte;
    	
    	private List<ushort> coordinates = new List<ushort>(4);
    	private SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();

    	[DataMember]
    	public ushort CID {
    		get { return _cid;}
    		set { _cid = value;}
    	}

    	[DataMember]
    	public sbyte Byte {
    		get { return _Byte;}
    		set { _Byte = value;}
    	}
    	
    	[DataMember]
    	public string Name {
    		get { return _Name;}
    		set { _Name = value;}
    	}

    	[DataMember]
    	public List<ushort> Coordinates {
    		get { return coordinates;}
    		set { coordinates = value;}
    	}

    	[DataMember]
    	public SortedDictionary<string, string> ImagePaths {
    		get { return imagePaths;}
    		set { imagePaths = value;}
    	}

    }
    
    // --------------------------------------------------------------------------------

} // namespace MWLib
