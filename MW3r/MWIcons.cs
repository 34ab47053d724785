namespace MW3r
{
	/// <summary>
	/// The four states of the tray icon (FormMain.LoadIcons, FormMain.SetNotifyIcon).
	/// </summary>
	public enum MWIcons
	{
		DeviceLoaded,
		ScriptError,
		DeviceLoading,
		NoDevice
	}
}
