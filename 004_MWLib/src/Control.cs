namespace MWLib
{
    public enum RecordingMode { KeyCapture, Text, Shortcut, Function, Unknown }

    public enum DeviceFirmware { Pi3, MW2, SE }

    public enum SwitchState { Off, On }

    public enum KeyState { None, Press, Release }
    
    public enum DeviceMode { Unknown, Software, Hardware, Reflector }

    public enum ProgrammingMode {Full, Restricted}
}
