using System;
using System.Runtime.Serialization;

namespace MWLib
{
    // Enums with several names for one value (the spellings of the different parts of the program) are declared
    // in value order, each value's names ordered so that Enum.ToString() (a binary search over the names sorted
    // by value) returns its canonical name: the existing name, or the one named in the comment of the enum.

    public enum ButtonState
    {
        Up = 0, RELEASED = 0,
        Down = 1, PRESSED = 1, ON = 1, pressed = 1
    }

    public enum LedState { Off, On, Unknown, Blink }

    // soft_*: software macros (XKButton.MacroSW), hard_*: hardware macros (XKButton.MacroHW_scr).
    // MainGUI (soft_/hard_), MW (Simple), ImageMap and ProgInterface_3 spell the same modes differently.
    public enum GUIMode
    {
        Simple = 0, soft_std = 0, Both = 0, BLOZE = 0, Software = 0,
        hard_std = 1, Press = 1, Hardware = 1, CONSOLEAPP = 1, KeyBoardOnly = 1,
        SoftwareOnly = 2, soft_layering = 2, FunctionOnly = 2, HWMACRO = 2,
        hard_layering = 3, Break = 3, HardwareOnly = 3, CA_HWMACRO = 3, KeyboardMouse = 3,
        edit = 4,
        Offline = 5,
        File = 6
    }

    // Device.Type / XKDevice.Type: 0 generic, 1 MW II firmware with program switch, 2 PI3 firmware.
    public enum DevType : byte { Generic = 0, Pro1 = 1, MK3 = 2 }

    public enum DeviceWriteState { None, InProgress, Finished }

    public enum DeviceReadState { None, InProgress, Finished }

    // The names of the input report classes (GeneralData, Descriptor, Acknowledgement...) are the keys of InputType.InputReport
    // and are parsed back by MW.GetInputReportType; ToString() gives these class names.
    public enum InputReport
    {
        None = 0, UNABLE_TO_DETERMINE_REPORTTYPE = 0,
        GeneralData = 1, KEY_BUTTON_REPORT = 1, Bit = 1,
        Dongle = 2,
        Descriptor = 3, Descriptors = 3,
        DumpEeprom = 4,
        DeviceState = 5,
        Acknowledgement = 6,
        FOWARD_EVENTS_REPORT = 7
    }

    // ToString() gives the names of the output report classes of the device description (keys of OutputType.OutputReport,
    // elements under <Output>); the other names are the spellings FormMain uses for the same reports.
    public enum OutputReport
    {
        SetLED = 0, Control = 0, OLED = 0, SetLed = 0,
        Blacklight = 1, SetBacklight = 1,
        UniID = 2, SetUID = 2, ResetConfiguration = 2,
        SetDongle = 3,
        CheckDongle = 4,
        SetMode = 5,
        SetTimeStamp = 6,
        SendKB = 7,
        SendJoy = 8,
        SetLayer = 9,
        SendDescriptor = 10, Request = 10,
        SetIns = 11,
        WriteEeprom = 12,
        ReadEeprom = 13,
        SaveBLState = 14,
        WriteLCD = 15, WriteLCDline = 15, LCD = 15,
        ClearLCD = 16,
        UserLCDPageData = 17, ShowPreSavedMessage = 17,
        RFIDEnableDisable = 18, EnableDisableReader = 18,
        ControlBeep = 19,
        BlinkDisplay = 20, Blink = 20,
        ResetDevice = 21,
        SetBacklightP3 = 22,
        LCD2FixedIntensity = 23, SetBacklightIntensity = 23,
        EnableScrLk = 24,
        BacklightRows = 25, BacklightByRow = 25, DigitalLCDAll = 25,
        PollingRate = 26, SetReportRate = 26,
        Digital = 27, SetDigOutput = 27,
        UNITID_QUERY_IOCTL_REPORT = 28, GetDeviceState = 28,
        ToggleBacklight = 29,
        IndexLed1 = 30, GreenLED = 30,
        RedLED = 31, IndexLed2 = 31,
        SetFreq = 32,
        IncrementalIntensity = 33, LCD2IntensityIncDec = 33,
        SetBacklightRGB = 34,
        SetBacklightIntensityRGB = 35,
        IndexLed3 = 36,
        IndexLed4 = 37,
        Analog2 = 38,
        LED = 39,
        DigitalLCD = 40,
        LEDOption = 41,
        JogOption = 42,
        TrackballOption = 43,
        TrackballOnOff = 44,
        Datetime = 45,
        ReflectorKB = 46,
        VirtualHID = 47
    }

    [Serializable]
    [DataContract]
    public enum EndPoint { [EnumMember] Unknown, [EnumMember] Keyboard, [EnumMember] Joystick, [EnumMember] Mouse, [EnumMember] SplatOutput, [EnumMember] SplatInput, [EnumMember]Multimedia }

    // ToString() gives "Pressed" / "Released" (written into scripts, compared with Section.subsection).
    [Serializable]
    [DataContract]
    public enum MacroState
    {
        [EnumMember] Press = 0, [EnumMember] pressed = 0, [EnumMember] SHORT_MACRO = 0, [EnumMember] Pressed = 0,
        [EnumMember] Release = 1, [EnumMember] Released = 1, [EnumMember] released = 1,
        [EnumMember] None = 2
    }

}
