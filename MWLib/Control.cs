namespace MWLib
{
    // Enums with several names for one value (the spellings of the different parts of the program) are declared
    // in value order, each value's names ordered so that Enum.ToString() (a binary search over the names sorted
    // by value) returns its canonical name: the existing name, or the one named in the comment of the enum.

    public enum RecordingMode
    {
        Switch = 0, KEY = 0, KeyCapture = 0,
        Text = 1, TEXT = 1,
        Shortcut = 2, SHORTCUT = 2,
        FUNCTION = 3, Function = 3,
        Unknown = 4, macro = 4
    }

    public enum DeviceFirmware
    {
        Pi3 = 0, pi3 = 0,
        MW2 = 1, mw2 = 1,
        SE = 2
    }

    public enum SwitchState { Off, On }

    public enum KeyState { None, Press, Release }
    
    // Mode names of the device XML (<Mode Name=...>) are parsed into DeviceMode.
    public enum DeviceMode
    {
        Unknown = 0,
        Software = 1, NORMAL = 1,
        HW = 2, Hardware = 2,
        Reflector = 3,
        MW2 = 4,
        HID = 5,
        XKey = 6,
        PSN = 7
    }

    public enum ProgrammingMode {Full, Restricted, PROGRAMMING_CURRENT_LAYER}
}
