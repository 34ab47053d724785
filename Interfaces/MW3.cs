namespace Interfaces
{
		/// <summary>
		/// The script API: what a device script calls back in MacroWorks (implemented by FormMain).
		/// DevInfo is the script's MyDevice array {PID, -1, UID}.
		/// </summary>
		public interface MW3
		{
				void sendScanCode(string scanCodes);
				void sendUnicodeString(string text);
				void RunApp(string path, string arguments);
				void insertDelay(int milliseconds);
				void Repeat(int[] DevInfo, int CID);
				void PostMessage(int[] DevInfo, int CID, object State, int MessageData, int Delay);

				void SetLED(int[] DevInfo, int CID, byte State);
				void SetGreenLED(int[] DevInfo, byte State);
				void SetRedLED(int[] DevInfo, byte State);
				void SetBacklightRow(int[] DevInfo, byte Color, byte AllOn);
				void SetBacklightIntensity(int[] DevInfo, int Bank1, int Bank2);
				void IncrementalIntensity(int[] DevInfo, int Bank, int IncDec, int Wrap);
				void ToggleBacklight(int[] DevInfo);
				void WriteLCD(int[] DevInfo, string Text, int Line, int Backlight);
				void ClearLCD(int[] DevInfo, int Line, int Backlight);
				void ShowPreSavedMessage(int[] DevInfo, byte Page);
				void BlinkDisplay(int[] DevInfo);
				void ControlBeep(int[] DevInfo, string Beep);
				void sendRS232(int[] DevInfo, string Message, int Type);
				void EnableDisableReader(int[] DevInfo, byte Status);
				void ResetDevice(int[] DevInfo);
				void SendReflectorKB(int[] DevInfo, string[] HIDCodes, byte Modifier);
				void SendJoystick(int[] DevInfo, sbyte X, sbyte Y, sbyte Zr, sbyte Z, sbyte Slider, byte[] Buttons, byte Hat);
				int GetDeviceDescriptor(int[] DevInfo, string Name);
				byte[] GetDevState(int[] DevInfo);
				int WriteDeviceData(int[] DevInfo, byte[] Data);
		}
}
