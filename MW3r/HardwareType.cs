namespace MW3r
{
	/// <summary>
	/// Firmware family of a device, as XKDevice.Type holds it: 0 no hardware macros, 1 MW II firmware (program switch), 2 PI3 firmware.
	/// </summary>
	public enum HardwareType : byte
	{
		Keypad = 0,
		NeverKeys = 1,
		Keywall = 2
	}
}
