using System;
using System.Runtime.Serialization;

namespace MWLib
{
    public enum ButtonState { Up, Down }

    public enum LedState { Off, On, Unknown }

    public enum GUIMode { Software, Hardware, SoftwareOnly, HardwareOnly }

    public enum DeviceWriteState { None, InProgress, Finished }

    public enum DeviceReadState { None, InProgress, Finished }

    public enum InputReport { None, GeneralData, Dongle, Descriptor, DumpEeprom, DeviceState }

    public enum OutputReport {SetLed, SetBacklight, SetUID, SetDongle, CheckDongle, SetMode, SetTimeStamp,
                             SendKB, SendJoy, SetLayer, SendDescriptor, SetIns,
                             WriteEeprom, ReadEeprom, SaveBLState, WriteLCD, ClearLCD,
                             ShowPreSavedMessage, EnableDisableReader, ControlBeep,
                             BlinkDisplay, ResetDevice, SetBacklightP3, SetBacklightIntensity,
                             EnableScrLk, BacklightRows, SetReportRate, SetDigOutput,
                             GetDeviceState, ToggleBacklight, IndexLed1, IndexLed2, 
                             SetFreq, IncrementalIntensity, SetBacklightRGB, 
                             SetBacklightIntensityRGB, IndexLed3, IndexLed4}

    [Serializable]
    [DataContract]
    public enum EndPoint { [EnumMember] Unknown, [EnumMember] Keyboard, [EnumMember] Joystick, [EnumMember] Mouse, [EnumMember] SplatOutput, [EnumMember] SplatInput, [EnumMember]Multimedia }

    [Serializable]
    [DataContract]
    public enum MacroState { [EnumMember] Press, [EnumMember] Release, [EnumMember] None }

}
