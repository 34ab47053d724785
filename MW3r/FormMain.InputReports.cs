/*
 * Turns raw HID input reports from PIE devices into per-control events and hands them to each
 * device's script interface, mostly on short-lived background threads. HandlePIEHidData compares
 * every report with the device's previous one and routes changed buttons, analog bytes, scrollers
 * and string bytes to XKeyHit, XKeyAnalog and XKeyString. Timer callbacks replay held buttons and
 * unchanged analog values through the virtual variants, counting repeats in TimerPool.
 * WriteDeviceBuffer_mw2 reads the device's stored macro bytes with the data callback switched off,
 * then WriteMW2Eeprom packs the macro table with PackMW2Macros and writes it back in four-byte
 * chunks. The remaining handlers cover errors, power and session changes, the tray icon and
 * script-folder tidying.
 */
using ControlLib;
using MWLib;
using PIEHid32Net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MACRO_TABLE = MW3r.MainGUI.MACRO_TABLE;

namespace MW3r
{
	public partial class FormMain : Form, PIEHid32Net.PIEDataHandler, PIEHid32Net.PIEErrorHandler, Interfaces.MW3
	{
		public void HandlePIEHidData(byte[] data, PIEDevice sourceDevice, int error)
		{
			_ = data[0];
			List<byte> analogBytes = new List<byte>();
			int pid = sourceDevice.Pid;
			// GetUnitID returns -1 when the report cannot be tied to a unit, and the report is
			// then dropped without touching any device state.
			int unitId = GetUnitID(pid, data);
			if (unitId == -1)
			{
				return;
			}
			// With no matching XKDevice the report is ignored, so LastInputReport is only ever
			// updated for known devices.
			XKDevice device = MWLib.MW.GetXKDevice(XKdevices, pid, unitId, true);
			if (device == null)
			{
				return;
			}
			try
			{
				long timestamp = 0L;
				InputReport inputReportType = InputReport.UNABLE_TO_DETERMINE_REPORTTYPE;
				SortedList<int, List<int>> changedBits = new SortedList<int, List<int>>();
				inputReportType = MWLib.MW.GetInputReportType(device.InputType.InputReport, data);
				// Only key/button and forward-events reports are decoded. Any other report type
				// falls through the try block and changes nothing.
				if (inputReportType == InputReport.KEY_BUTTON_REPORT || inputReportType == InputReport.FOWARD_EVENTS_REPORT)
				{
					// For each byte that differs from the previous report, XOR yields the flipped
					// bits. Example: old 0x05 and new 0x04 give diff 0x01, so changedBits gets key
					// i with bits [0]. Unchanged bytes get no key at all.
					for (int i = 0; i < sourceDevice.ReadLength; i++)
					{
						if (data[i] != device.LastInputReport[i])
						{
							int diff = data[i] ^ device.LastInputReport[i];
							List<int> bits = new List<int>();
							for (int j = 0; j < 8; j++)
							{
								int mask = 1 << j;
								int masked = mask & diff;
								if (mask == masked)
								{
									bits.Add(j);
								}
							}
							changedBits.Add(i, bits);
						}
					}
					// The copy must follow the diff; doing it first would make every byte compare
					// equal and no control would ever fire.
					for (int k = 0; k < sourceDevice.ReadLength; k++)
					{
						device.LastInputReport[k] = data[k];
					}
					// Timestamp bytes are combined least-significant first in the listed order.
					// Example: positions [10,11] holding 0x34 and 0x12 give 52 + 256*18 = 4660.
					if (device.TimeStampData.BytesInOrder != null && device.TimeStampData.BytesInOrder.Count() > 0)
					{
						for (int l = 0; l < device.TimeStampData.BytesInOrder.Count(); l++)
						{
							timestamp += (long)(Math.Pow(256.0, l) * (double)(int)data[device.TimeStampData.BytesInOrder[l]]);
						}
					}
					else
					{
						// Devices without timestamp bytes fall back to the system tick count.
						timestamp += Environment.TickCount;
					}
					// A change on a button's byte and bit toggles its stored state rather than
					// reading the bit's value. A button recorded as PRESSED is treated as
					// released, and one recorded as RELEASED is treated as pressed.
					foreach (XKButton button in device.XKControl.XKbutton)
					{
						if (changedBits.ContainsKey(button.Byte))
						{
							foreach (int bit in changedBits[button.Byte])
							{
								if (bit != button.Bit)
								{
									continue;
								}
								if (button.BS == MWLib.ButtonState.PRESSED)
								{
									// Forward-events reports only update the stored button state.
									// Script events are raised for key/button reports only.
									if (inputReportType == InputReport.KEY_BUTTON_REPORT)
									{
										if (button.MultiKey.Equals(string.Empty))
										{
											XKeyHit(device, button.CID, false, timestamp);
										}
										else if (Regex.IsMatch(button.MultiKey, "-m[0-9]+-") || Regex.IsMatch(button.MultiKey, "-m[0-9]+m-"))
										{
											// A MultiKey tag such as "-m3-" marks a group member
											// and "-m3m-" the group's master, and ExtractNumbers
											// yields 3. The master's release is sent only when no
											// other member is still PRESSED, so the group behaves
											// as one key.
											int groupNumber = Convert.ToInt16(Util.ExtractNumbers(button.MultiKey));
											bool allReleased = true;
											XKButton masterButton = null;
											foreach (XKButton other in device.XKControl.XKbutton)
											{
												if (other.MultiKey == "-m" + groupNumber + "-" || other.MultiKey == "-m" + groupNumber + "m-")
												{
													if (other.BS == MWLib.ButtonState.PRESSED && other.CID != button.CID)
													{
														allReleased = false;
													}
													if (other.MultiKey == "-m" + groupNumber + "m-")
													{
														masterButton = other;
													}
												}
											}
											if (allReleased)
											{
												XKeyHit(device, masterButton.CID, false, timestamp);
											}
										}
									}
									// The state is recorded after the events are raised, so the
									// group scans above still see this button's previous state.
									button.BS = MWLib.ButtonState.RELEASED;
								}
								else
								{
									// Buttons in any state other than RELEASED are left alone on
									// this path.
									if (button.BS != MWLib.ButtonState.RELEASED)
									{
										continue;
									}
									if (inputReportType == InputReport.KEY_BUTTON_REPORT)
									{
										if (button.MultiKey.Equals(string.Empty))
										{
											XKeyHit(device, button.CID, true, timestamp);
										}
										else if (Regex.IsMatch(button.MultiKey, "-m[0-9]+-") || Regex.IsMatch(button.MultiKey, "-m[0-9]+m-"))
										{
											// On press the master's press is sent only if no
											// member is already PRESSED. This button still reads
											// RELEASED here because its state is set afterwards,
											// so only the first press in a group fires.
											int groupNumber = Convert.ToInt16(Util.ExtractNumbers(button.MultiKey));
											bool anyPressed = false;
											XKButton masterButton = null;
											foreach (XKButton other in device.XKControl.XKbutton)
											{
												if (other.MultiKey == "-m" + groupNumber + "-" || other.MultiKey == "-m" + groupNumber + "m-")
												{
													if (other.BS == MWLib.ButtonState.PRESSED)
													{
														anyPressed = true;
													}
													if (other.MultiKey == "-m" + groupNumber + "m-")
													{
														masterButton = other;
													}
												}
											}
											if (!anyPressed)
											{
												XKeyHit(device, masterButton.CID, true, timestamp);
											}
										}
									}
									// Recording PRESSED here makes the next change on this bit
									// take the release branch.
									button.BS = MWLib.ButtonState.PRESSED;
								}
							}
						}
					}
					// An analog with Val above -1 is built from every XKanalog entry sharing its
					// CID. Their bytes are gathered in list order, the combined value is stored on
					// each part, and a single event carries all the bytes.
					foreach (XKAnalog analog in device.XKControl.XKanalog)
					{
						if (changedBits.ContainsKey(analog.Byte))
						{
							analogBytes = new List<byte>();
							if (analog.Val > -1)
							{
								foreach (XKAnalog part in device.XKControl.XKanalog)
								{
									if (part.CID == analog.CID)
									{
										analogBytes.Add(data[part.Byte]);
									}
								}
								foreach (XKAnalog part in device.XKControl.XKanalog)
								{
									if (part.CID == analog.CID)
									{
										part.Value = Util.ByteArrayToIntArray(analogBytes.ToArray());
									}
								}
								XKeyAnalog(device, analog.CID, analogBytes.ToArray(), timestamp);
								// Removing the byte from changedBits stops later entries in this
								// loop from treating it as changed again.
								changedBits.Remove(analog.Byte);
							}
							else
							{
								// A single-byte analog sends just its own byte.
								analogBytes.Add(data[analog.Byte]);
								analog.Value = Util.ByteArrayToIntArray(analogBytes.ToArray());
								XKeyAnalog(device, analog.CID, analogBytes.ToArray(), timestamp);
								changedBits.Remove(analog.Byte);
							}
						}
					}
					// Scrollers are checked on every report, not only changed bytes, so any
					// nonzero scroller byte raises an event each time a report arrives.
					foreach (XKScroller scroller in device.XKControl.XKscroller)
					{
						if (data[((XKAnalog)scroller).Byte] > 0)
						{
							analogBytes = new List<byte>();
							analogBytes.Add(data[((XKAnalog)scroller).Byte]);
							scroller.Value = data[((XKAnalog)scroller).Byte];
							XKeyAnalog(device, ((XKAnalog)scroller).CID, analogBytes.ToArray(), timestamp);
						}
					}
					// String input applies only to devices with a string control. data[3] holds
					// the byte count and the bytes start at data[4].
					int stringLength = 0;
					if (device.XKControl.XKString.Count <= 0)
					{
						return;
					}
					stringLength = data[3];
					if (stringLength <= 0)
					{
						return;
					}
					// A 2 at data[4] starts a new string. PCIDValues is cleared and m starts at 1
					// to skip that marker. Example: data[3]=4 and data[4..7] = 2,'A','B',3
					// dispatches "AB" when the 3 is reached.
					if (data[4] == 2)
					{
						PCIDValues.Clear();
						for (int m = 1; m < stringLength; m++)
						{
							int value = data[3 + m + 1];
							if (value == 3)
							{
								XKeyString(device, device.XKControl.XKString[0].CID, PCIDValues.ToArray(), timestamp);
								break;
							}
							PCIDValues.Add((byte)value);
						}
						return;
					}
					// Without the start marker, bytes from data[4] are appended to what PCIDValues
					// already holds, so a string can continue over several reports until a 3
					// dispatches it.
					for (int n = 0; n < stringLength; n++)
					{
						int value = data[3 + n + 1];
						if (value == 3)
						{
							XKeyString(device, device.XKControl.XKString[0].CID, PCIDValues.ToArray(), timestamp);
							break;
						}
						PCIDValues.Add((byte)value);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception during decoding is logged and the report is abandoned part-way, so
				// later controls in that report are not processed.
				MWLib.MW.LogErrorText(ex, true);
			}
		}

		/// <summary>
		/// Mirrors a button's state into the Pressed flag of the same-named button on the selected
		/// device. Nothing happens when no device is selected or the name is not found.
		/// </summary>
		private void UpdateControlStateforGUI(string keyname, bool state)
		{
			if (selecteDevice != null)
			{
				XKButton button = MWLib.MW.GetXKButton(selecteDevice, keyname);
				if (button != null)
				{
					if (state)
					{
						button.Pressed = true;
					}
					else
					{
						button.Pressed = false;
					}
				}
			}
		}

		/// <summary>
		/// Every error code is stored in PIEHIDerror. For 307 the thread-safe text box alternates
		/// between "PID_0" and "PID_1" by reading the character after the underscore, so its text
		/// changes on each such error. Example: "1234_0" becomes "&lt;pid&gt;_1".
		/// </summary>
		public void HandlePIEHidError(PIEDevice sourceDevice, int error)
		{
			PIEHIDerror = error;
			if (error == 307)
			{
				c = txtThreadSafe;
				int underscore = c.Text.IndexOf("_");
				if (underscore == -1)
				{
					SetText(sourceDevice.Pid + "_0");
				}
				else if (c.Text.Substring(underscore + 1, 1) == "0")
				{
					SetText(sourceDevice.Pid + "_1");
				}
				else
				{
					SetText(sourceDevice.Pid + "_0");
				}
			}
		}

		/// <summary>
		/// Repeats events while a control stays in the same state. The key "pid/x/unit/cid"
		/// identifies the timer, and CIDs of 1000-1999 are treated as buttons and 2000-2999 as
		/// analogs.
		/// </summary>
		private void ProcessTimerEvent(object obj)
		{
			Typer typer = (Typer)obj;
			string timerKey = typer._DevInfo[0] + "/" + typer._DevInfo[1] + "/" + typer._DevInfo[2] + "/" + typer._CID;
			if (Regex.IsMatch(typer._CID.ToString(), "^1\\d\\d\\d$"))
			{
				// While the button is still PRESSED, the tick count is raised, sent as the timer
				// counter and the timer rescheduled. Once it is released the timer is disposed and
				// repeating stops.
				if (typer.GetButtState() == MWLib.ButtonState.PRESSED)
				{
					XKDevice device = MWLib.MW.GetXKDevice(XKdevices, typer._DevInfo[0], typer._DevInfo[2], true);
					TimerPool.IncrementTickCount(timerKey);
					XKeyHitVirtual(device, typer._CID, state: true, TimerPool.GetTickCount(timerKey));
					TimerPool.UpdateTimer(timerKey);
				}
				else
				{
					TimerPool.DisposeTimer(timerKey);
				}
			}
			else if (Regex.IsMatch(typer._CID.ToString(), "^2\\d\\d\\d$"))
			{
				// An analog repeats only while its current value still equals the value captured
				// when the timer was created. Any change disposes the timer.
				if (Util.CompareArray(typer.GetAnalogVal(), typer._Val))
				{
					XKDevice device = MWLib.MW.GetXKDevice(XKdevices, typer._DevInfo[0], typer._DevInfo[2], true);
					TimerPool.IncrementTickCount(timerKey);
					XKeyAnalogVirtual(device, typer._CID, typer._Val, TimerPool.GetTickCount(timerKey));
					TimerPool.UpdateTimer(timerKey);
				}
				else
				{
					TimerPool.DisposeTimer(timerKey);
				}
			}
		}

		/// <summary>
		/// Analog events go to the script only when the main form is not the active form and
		/// large-key-set mode is off. forced is always false here. Each event runs on its own
		/// background thread named "PID/CID".
		/// </summary>
		private void XKeyAnalog(XKDevice device, int cid, byte[] value, long timestamp)
		{
			bool forced = false;
			Form activeForm = Form.ActiveForm;
			if ((((activeForm == null || activeForm.Name != "FormMain") && !largeKeySetMode) || forced) && device.ScriptInterface != null)
			{
				Thread thread = new Thread(new ScriptAction(device, cid, false, Util.ByteArrayToIntArray(value), null, timestamp).DoWork);
				thread.IsBackground = true;
				thread.Name = device.PID + "/" + cid;
				thread.Start();
			}
		}

		/// <summary>
		/// String bytes are decoded as ASCII and sent without the focus and mode checks that button
		/// and analog events use.
		/// </summary>
		public void XKeyString(XKDevice device, int cid, byte[] value, long timestamp)
		{
			string stringValue = Encoding.ASCII.GetString(value);
			if (device.ScriptInterface != null)
			{
				Thread thread = new Thread(new ScriptAction(device, cid, false, null, stringValue, timestamp).DoWork);
				thread.IsBackground = true;
				thread.Name = device.PID + "/" + cid;
				thread.Start();
			}
		}

		/// <summary>
		/// Decides two separate things for a button change: whether to flag the programming
		/// interface for the selected device's button, and whether to run the device's script.
		/// </summary>
		public void XKeyHit(XKDevice device, int cid, bool state, long timestamp)
		{
			try
			{
				bool restricted = false;
				bool blocked = false;
				bool deviceMatches = false;
				bool guiFocused = false;
				bool programming = false;
				string selectedName = "";
				guiFocused = IsGUIFocused;
				programming = IsProgramming;
				if (MWLib.MW.isDeviceMatch(device, selecteDevice))
				{
					deviceMatches = true;
				}
				else
				{
					deviceMatches = false;
				}
				// selectedButton is looked up by the same CID on the selected device and gates the
				// programming-interface flag. deviceButton comes from the source device and gates
				// the script.
				XKButton selectedButton = MWLib.MW.GetXKButton(selecteDevice, (ushort)cid);
				XKButton deviceButton = MWLib.MW.GetXKButton(device, (ushort)cid);
				if (selectedButton != null && selectedButton.Restricted)
				{
					restricted = true;
				}
				if (selectedButton != null && selectedButton.Blocked)
				{
					blocked = true;
				}
				// Programming the current layer counts as restricted, so the interface flag is
				// never set in that mode.
				if (progMode == ProgrammingMode.PROGRAMMING_CURRENT_LAYER)
				{
					restricted = true;
				}
				if (selectedButton != null)
				{
					selectedName = selectedButton.Name;
				}
				// The flag is set only on a press from the selected device that is neither blocked
				// nor restricted and not named ProgSwitch, while the GUI is focused or programming
				// is active. ((g && !p) || p) reduces to g || p.
				if (!blocked && !largeKeySetMode && !restricted && deviceMatches && state && ((guiFocused && !programming) || programming) && selectedName != "ProgSwitch")
				{
					openproginterface = 1;
					openprogcid = selectedButton.CID;
				}
				// Scripts are suppressed while programming, except for events from a device other
				// than the selected one.
				bool suppress = programming;
				if (programming && selecteDevice != null && !deviceMatches)
				{
					suppress = false;
				}
				// The script runs when the button is not blocked or suppressed, large-key-set mode
				// is off and the device has a script interface. With the GUI focused only
				// ProgSwitch gets through.
				if (!deviceButton.Blocked && !suppress && !largeKeySetMode && device.ScriptInterface != null && (!guiFocused || (guiFocused && deviceButton.Name == "ProgSwitch")))
				{
					Thread thread = new Thread(new ScriptAction(device, cid, state, null, null, timestamp).DoWork);
					thread.IsBackground = true;
					thread.Name = device.PID + "/" + device.UID + "/" + cid + "/" + state;
					thread.Start();
				}
			}
			catch (Exception ex)
			{
				// Errors are tagged and passed to ErrorRoutine without being rethrown, so a
				// failing hit never reaches HandlePIEHidData's catch.
				ex.Source = "Casey Message XKeyHit";
				ErrorLog.ErrorRoutine("1", ex, false);
			}
		}

		/// <summary>
		/// The virtual variants call the script synchronously on the caller's thread. They pass the
		/// timer counter and a zero timestamp, unlike the threaded report-driven paths.
		/// </summary>
		private void XKeyHitVirtual(XKDevice device, int cid, bool state, int timercounter)
		{
			if (device.ScriptInterface != null)
			{
				device.ScriptInterface.XKEvent(cid, state, timercounter, 0L, 0);
			}
		}

		private void XKeyAnalogVirtual(XKDevice device, int cid, int[] value, int timercounter)
		{
			if (device.ScriptInterface != null)
			{
				device.ScriptInterface.XKAnalogEvent(cid, value, timercounter, 0L, 0);
			}
		}

		private void XKeyStringVirtual(XKDevice device, int cid, string s, int timercounter)
		{
			if (device.ScriptInterface != null)
			{
				device.ScriptInterface.XKStringEvent(cid, s, timercounter, 0L, 0);
			}
		}

		/// <summary>
		/// Builds the unit-ID query report from LookupOutputReport's index/value pairs and sends
		/// it, retrying while WriteData returns 404. Any reply arrives through the normal data
		/// callback.
		/// </summary>
		public static void GetDevState(XKDevice xkd)
		{
			if (xkd != null)
			{
				byte[] report = new byte[PIEdevices[xkd.DevID].WriteLength];
				foreach (KeyValuePair<byte, byte> entry in LookupOutputReport(xkd, OutputReport.UNITID_QUERY_IOCTL_REPORT))
				{
					report[entry.Key] = entry.Value;
				}
				int result = 404;
				while (result == 404)
				{
					result = PIEdevices[xkd.DevID].WriteData(report);
				}
			}
		}

		/// <summary>
		/// Sends the same query, then reads the reply directly with BlockingReadData (timeout
		/// argument 100). Callback mode 0 is set around the read and mode 1 restored. The input
		/// buffer is returned only when the read result is 0; otherwise the result is null.
		/// </summary>
		private byte[] ReadDevState(XKDevice xkd)
		{
			if (xkd != null)
			{
				byte[] input = new byte[PIEdevices[xkd.DevID].ReadLength];
				byte[] report = new byte[PIEdevices[xkd.DevID].WriteLength];
				foreach (KeyValuePair<byte, byte> entry in LookupOutputReport(xkd, OutputReport.UNITID_QUERY_IOCTL_REPORT))
				{
					report[entry.Key] = entry.Value;
				}
				SetPIEDataCallback(xkd.DevID, 0);
				int result = 404;
				while (result == 404)
				{
					result = PIEdevices[xkd.DevID].WriteData(report);
				}
				int readResult = PIEdevices[xkd.DevID].BlockingReadData(ref input, 100);
				SetPIEDataCallback(xkd.DevID, 1);
				if (readResult == 0)
				{
					return input;
				}
			}
			return null;
		}

		/// <summary>
		/// Sends a command holding a length rounded up to a multiple of 28 and stores that length
		/// in endMacroPosition. Example: 4050 rounds to 4060, sent as low byte 220 at index 4 and
		/// high byte 15 at index 5.
		/// </summary>
		private static void SendReadEepromCommand(XKDevice xkdev, ref int result)
		{
			byte[] report = new byte[PIEdevices[xkdev.DevID].WriteLength];
			report[0] = 2;
			report[1] = 191;
			uint position = MW.PACKED_MACROS_MAX_LEN;
			int blockSize = 28;
			while (position % blockSize != 0)
			{
				position++;
			}
			endMacroPosition = (int)position;
			report[4] = (byte)(position & 0xFFu);
			report[5] = (byte)((position >> 8) & 0xFFu);
			result = 404;
			while (result == 404)
			{
				result = PIEdevices[xkdev.DevID].WriteData(report);
			}
		}

		/// <summary>
		/// Reads back the device's current macro bytes into both PackedMacros and PackedMacrosTemp,
		/// then rewrites them. Both arrays are reset to 4180 zeros first and currAddr restarts at
		/// 0.
		/// </summary>
		public static void WriteDeviceBuffer_mw2(XKDevice xkdev)
		{
			if (xkdev == null)
			{
				return;
			}
			SetPIEDataCallback(xkdev.DevID, 0);
			byte[] input = new byte[PIEdevices[xkdev.DevID].ReadLength];
			PackedMacrosTemp = Enumerable.Repeat(0, 4180).ToArray();
			PackedMacros = new int[4180];
			currAddr = 0;
			int result = -1;
			SendReadEepromCommand(xkdev, ref result);
			input[1] = 0;
			int attempts = 0;
			int readResult = PIEdevices[xkdev.DevID].BlockingReadData(ref input, 100);
			// Each reply with input[0]==3 carries a count in input[1], an address with low byte
			// input[2] and high byte input[3], and data from input[4]. Example: 0x10 and 0x01 give
			// address 272. A 304 result adds 100 to attempts, so about ten of them end the loop,
			// while good reads add 1.
			while ((readResult == 0 && input[0] == 3) || readResult == 304)
			{
				if (readResult == 304)
				{
					attempts += 99;
				}
				attempts++;
				if (attempts > 1000)
				{
					break;
				}
				int count = input[1];
				int address = 256 * input[3] + input[2];
				for (int i = 0; i < count; i++)
				{
					PackedMacros[address + i] = input[4 + i];
					PackedMacrosTemp[address + i] = input[4 + i];
				}
				readResult = PIEdevices[xkdev.DevID].BlockingReadData(ref input, 100);
			}
			// The write runs before callbacks are restored, so its replies are not handled as
			// input reports.
			WriteMW2Eeprom(xkdev);
			SetPIEDataCallback(xkdev.DevID, 1);
		}

		/// <summary>
		/// Finds the last nonzero byte, searching down from index 4059, in the old contents and in
		/// the newly packed macros, and writes up to the later of the two. Old bytes beyond the new
		/// end are therefore overwritten with zeros.
		/// </summary>
		private static void WriteMW2Eeprom(XKDevice xkdev)
		{
			if (xkdev == null)
			{
				return;
			}
			byte[] report = null;
			int oldEnd = 4059;
			while (PackedMacrosTemp[oldEnd] == 0)
			{
				oldEnd--;
				if (oldEnd < 0)
				{
					break;
				}
			}
			PackMW2Macros(xkdev);
			int newEnd = 4059;
			while (PackedMacros[newEnd] == 0)
			{
				newEnd--;
				if (newEnd < 0)
				{
					break;
				}
			}
			int writeEnd = 0;
			writeEnd = ((oldEnd < newEnd) ? newEnd : oldEnd);
			report = Enumerable.Repeat((byte)0, PIEdevices[xkdev.DevID].WriteLength).ToArray();
			report[0] = 2;
			report[1] = 188;
			while (currAddr < writeEnd + 1)
			{
				// Each report carries four bytes at currAddr, low address byte first. Example:
				// currAddr 260 sends low 4 and high 1.
				int high = currAddr / 256;
				int low = currAddr - high * 256;
				report[2] = (byte)low;
				report[3] = (byte)high;
				for (int i = 0; i < 4; i++)
				{
					report[4 + i] = (byte)PackedMacros[currAddr + i];
				}
				int result = 404;
				while (result == 404)
				{
					result = PIEdevices[xkdev.DevID].WriteData(report);
				}
				// After a 411 result currAddr steps back by 4, so once the user confirms, the same
				// chunk is sent again. A dialog result of "4" abandons the write without the final
				// command.
				if (result != 0 && result == 411)
				{
					currAddr -= 4;
					if (MyMessageBox.ShowBox("Unplug and replug device then click OK", "Write Interrupted", "", "", "", "&OK") == "4")
					{
						return;
					}
				}
				currAddr += 4;
			}
			// The closing command report is sent after all chunks, again retrying on 404.
			report = Enumerable.Repeat((byte)0, PIEdevices[xkdev.DevID].WriteLength).ToArray();
			report[0] = 2;
			report[1] = 186;
			report[7] = 64;
			int finishResult = 404;
			while (finishResult == 404)
			{
				finishResult = PIEdevices[xkdev.DevID].WriteData(report);
			}
		}

		/// <summary>
		/// Fills MyMacroTable with 128 keys of four 1024-code slots set to -1. Slot 0 holds Layer_1
		/// short macros, slot 1 other Layer_1 macros, slot 2 short macros of other layers and slot
		/// 3 the rest. The slots are then packed into PackedMacros.
		/// </summary>
		private static void PackMW2Macros(XKDevice xkdev)
		{
			int programmableCount = 0;
			MyMacroTable = new MACRO_TABLE[128];
			for (int i = 0; i < 128; i++)
			{
				MyMacroTable[i].macro = new int[4, 1024];
				for (int j = 0; j < 1024; j++)
				{
					MyMacroTable[i].macro[0, j] = -1;
					MyMacroTable[i].macro[1, j] = -1;
					MyMacroTable[i].macro[2, j] = -1;
					MyMacroTable[i].macro[3, j] = -1;
				}
			}
			// Only the first programmableCount buttons, in XKbutton order, are packed. The table
			// still takes the scan codes and macros of every button.
			foreach (XKButton button in xkdev.XKControl.XKbutton)
			{
				if (button.HWModeProgrammable)
				{
					programmableCount++;
				}
			}
			int keyIndex = 0;
			foreach (XKButton button in xkdev.XKControl.XKbutton)
			{
				MyMacroTable[keyIndex].scanCode = button.ScanCode;
				foreach (Macro macro in xkdev.XKControl.XKbutton[keyIndex].MacroHW_scr)
				{
					if (macro.Layer.DisplayName == "Layer_1")
					{
						if (macro.MacroState == MacroState.SHORT_MACRO)
						{
							string hex = macro.Hex;
							int position = 0;
							// Space-separated hex tokens go to consecutive positions, with the
							// last token parsed whole. Example: "0A 1B 2C" stores 10, 27 and 44 at
							// positions 0-2, leaving -1 after them as the end marker.
							while (hex.Length > 0)
							{
								int space = hex.IndexOf(" ");
								if (space != -1)
								{
									MyMacroTable[keyIndex].macro[0, position] = Util.HexToBin(hex.Substring(0, space));
									hex = hex.Remove(0, space).Trim();
									position++;
									continue;
								}
								MyMacroTable[keyIndex].macro[0, position] = Util.HexToBin(hex);
								hex = hex.Remove(0, 2).Trim();
								break;
							}
						}
						else
						{
							string hex = macro.Hex;
							int position = 0;
							while (hex.Length > 0)
							{
								int space = hex.IndexOf(" ");
								if (space != -1)
								{
									MyMacroTable[keyIndex].macro[1, position] = Util.HexToBin(hex.Substring(0, space));
									hex = hex.Remove(0, space).Trim();
									position++;
									continue;
								}
								MyMacroTable[keyIndex].macro[1, position] = Util.HexToBin(hex);
								hex = hex.Remove(0, 2).Trim();
								break;
							}
						}
					}
					else if (macro.MacroState == MacroState.SHORT_MACRO)
					{
						string hex = macro.Hex;
						int position = 0;
						while (hex.Length > 0)
						{
							int space = hex.IndexOf(" ");
							if (space != -1)
							{
								MyMacroTable[keyIndex].macro[2, position] = Util.HexToBin(hex.Substring(0, space));
								hex = hex.Remove(0, space).Trim();
								position++;
								continue;
							}
							MyMacroTable[keyIndex].macro[2, position] = Util.HexToBin(hex);
							hex = hex.Remove(0, 2).Trim();
							break;
						}
					}
					else
					{
						string hex = macro.Hex;
						int position = 0;
						while (hex.Length > 0)
						{
							int space = hex.IndexOf(" ");
							if (space != -1)
							{
								MyMacroTable[keyIndex].macro[3, position] = Util.HexToBin(hex.Substring(0, space));
								hex = hex.Remove(0, space).Trim();
								position++;
								continue;
							}
							MyMacroTable[keyIndex].macro[3, position] = Util.HexToBin(hex);
							hex = hex.Remove(0, 2).Trim();
							break;
						}
					}
				}
				keyIndex++;
			}
			// The packed layout starts with four tables, one per slot, of one pointer byte per
			// scan code, spaced layerStride apart. Macro bodies follow the tables on 16-byte
			// boundaries.
			PackedMacros = Enumerable.Repeat(0, 4180).ToArray();
			int address;
			// The stride is the last programmable key's scan code rounded up to a multiple of 16,
			// with a minimum of 80, and 96 raised to 128. Example: scan code 70 gives 85 & 0xFF0 =
			// 80, and bodies start at 4*80 = 320.
			int layerStride = (address = (MyMacroTable[programmableCount - 1].scanCode + 15 & 0xFF0));
			if (layerStride < 80)
			{
				layerStride = 80;
				address = 80;
			}
			if (layerStride == 96)
			{
				layerStride = 128;
				address = 128;
			}
			address *= 4;
			for (int layer = 0; layer < 4; layer++)
			{
				for (int key = 0; key < programmableCount; key++)
				{
					if (MyMacroTable[key].macro[layer, 0] == -1)
					{
						continue;
					}
					int macroLen = GetMacroLen(key, layer);
					int otherKey = 0;
					int otherLayer = 0;
					// Earlier slots are scanned in layer-then-key order for a macro of the same
					// length and content. The loop stops at a match, or at this slot itself when
					// there is none.
					while (otherLayer < layer || (otherLayer == layer && otherKey < key))
					{
						if (GetMacroLen(otherKey, otherLayer) == macroLen)
						{
							bool same = true;
							for (int m = 0; m < macroLen; m++)
							{
								if (MyMacroTable[otherKey].macro[otherLayer, m] != MyMacroTable[key].macro[layer, m])
								{
									same = false;
								}
							}
							if (same)
							{
								break;
							}
						}
						if (++otherKey == programmableCount)
						{
							otherKey = 0;
							otherLayer++;
						}
					}
					// A duplicate reuses the earlier macro's pointer byte instead of storing its
					// body again.
					if (otherKey < key || (otherKey == key && otherLayer < layer))
					{
						PackedMacros[MyMacroTable[key].scanCode + layer * layerStride] = PackedMacros[MyMacroTable[otherKey].scanCode + otherLayer * layerStride];
						continue;
					}
					// Packing stops completely at the first macro that would pass
					// PACKED_MACROS_MAX_LEN. Later slots keep zero pointers.
					if (macroLen + address > MW.PACKED_MACROS_MAX_LEN)
					{
						return;
					}
					// The -1 end marker, which GetMacroLen counts as the last code, is written as
					// 0.
					for (int n = 0; n < macroLen; n++)
					{
						if (MyMacroTable[key].macro[layer, n] == -1)
						{
							PackedMacros[address + n] = 0;
						}
						else
						{
							PackedMacros[address + n] = MyMacroTable[key].macro[layer, n];
						}
					}
					// Pointers are stored in 16-byte units. Example: address 336 is stored as 21.
					PackedMacros[MyMacroTable[key].scanCode + layer * layerStride] = (address >> 4) & 0xFF;
					address += macroLen;
					// The next body starts on a 16-byte boundary. Example: 340 becomes 355 & 0xFF0
					// = 352.
					address = (address + 15) & 0xFF0;
				}
			}
		}

		/// <summary>
		/// A first code above 239 always gives length 2. Otherwise codes are counted up to -1, with
		/// each 236 also counting the code after it unchecked, plus one for the terminator.
		/// Example: [5, 236, 7, 9, -1] gives 5.
		/// </summary>
		private static int GetMacroLen(int keynumm, int layernumm)
		{
			int length = 0;
			int index = 0;
			if (MyMacroTable[keynumm].macro[layernumm, index] > 239)
			{
				length = 2;
				return length;
			}
			while (MyMacroTable[keynumm].macro[layernumm, index] != -1)
			{
				if (MyMacroTable[keynumm].macro[layernumm, index] == 236)
				{
					length++;
					index++;
				}
				length++;
				index++;
			}
			length++;
			return length;
		}

		/// <summary>
		/// Registers this form as the data callback, with callNever true for state 0 and false for
		/// state 1. Other states do nothing. The blocking-read paths set 0 before reading and 1
		/// afterwards.
		/// </summary>
		public static void SetPIEDataCallback(int devindex, int state)
		{
			if (state == 0)
			{
				PIEdevices[devindex].SetDataCallback(_formMain);
				PIEdevices[devindex].callNever = true;
			}
			else if (state == 1)
			{
				PIEdevices[devindex].SetDataCallback(_formMain);
				PIEdevices[devindex].callNever = false;
			}
		}

		/// <summary>
		/// One-shot delivery: the timer is disposed by its own key first. The CID is then matched
		/// against buttons, analogs and strings in that order, and _StateVal is cast to that
		/// control's value type.
		/// </summary>
		private void PieMessageTimer(object obj)
		{
			PieMsg pieMsg = (PieMsg)obj;
			TimerPool.DisposeTimer(pieMsg._DevInfo[0] + "/" + pieMsg._DevInfo[1] + "/" + pieMsg._DevInfo[2] + "/" + pieMsg._CID + "/" + pieMsg._Val);
			XKDevice device = MWLib.MW.GetXKDevice(XKdevices, pieMsg._DevInfo[0], pieMsg._DevInfo[2], true);
			if (device != null)
			{
				XKButton button = MWLib.MW.GetXKButton(device, (ushort)pieMsg._CID);
				XKAnalog analog = MWLib.MW.GetXKAnalog(device, (ushort)pieMsg._CID);
				XKString stringControl = MWLib.MW.GetXKString(device, (ushort)pieMsg._CID);
				if (button != null)
				{
					device.ScriptInterface.XKEvent(button.CID, (bool)pieMsg._StateVal, -1, Environment.TickCount, pieMsg._Val);
				}
				else if (analog != null)
				{
					device.ScriptInterface.XKAnalogEvent(analog.CID, (int[])pieMsg._StateVal, Environment.TickCount, -1L, pieMsg._Val);
				}
				else if (stringControl != null)
				{
					device.ScriptInterface.XKStringEvent(stringControl.CID, (string)pieMsg._StateVal, Environment.TickCount, -1L, pieMsg._Val);
				}
			}
		}

		/// <summary>
		/// Moves top-level "pid_n.mw3" scripts into a subfolder named after the folder of the
		/// device XML whose Mode has that PID. With no match folderName stays empty and the target
		/// equals the source, so the file stays put. Existing targets are never overwritten.
		/// </summary>
		private void RestructureMyScripts()
		{
			if (!Directory.Exists(MWLib.MW.MyScriptsPath))
			{
				return;
			}
			string[] files = Directory.GetFiles(MWLib.MW.MyScriptsPath, "*.mw3", SearchOption.TopDirectoryOnly);
			foreach (string scriptFile in files)
			{
				Match match = Regex.Match(Path.GetFileName(scriptFile), "([0-9]+)_([0-9]+).mw3");
				if (!match.Success)
				{
					continue;
				}
				int pid = Convert.ToInt16(match.Groups[1].Value);
				string path = "";
				string folderName = "";
				if (Directory.Exists(MWLib.MW.DEVDIRPATH))
				{
					string[] deviceFiles = Directory.GetFiles(MWLib.MW.DEVDIRPATH, "*.xml", SearchOption.AllDirectories);
					foreach (string deviceFile in deviceFiles)
					{
						IEnumerable<XElement> modes = from c in XElement.Load(deviceFile).Elements("Modes").Elements("Mode")
							select c;
						foreach (XElement mode in modes)
						{
							if (mode.Attribute("PID").Value == pid.ToString())
							{
								FileInfo fileInfo = new FileInfo(deviceFile);
								folderName = fileInfo.Directory.Name;
								break;
							}
						}
						if (folderName.Length > 0)
						{
							break;
						}
					}
				}
				path = Path.Combine(MWLib.MW.MyScriptsPath, folderName);
				if (string.IsNullOrEmpty(path))
				{
					continue;
				}
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				string sourceFileName = scriptFile;
				string targetPath = Util.BuildFilePath(MWLib.MW.MyScriptsPath, folderName, Path.GetFileName(sourceFileName));
				if (!File.Exists(targetPath))
				{
					File.Move(sourceFileName, targetPath);
				}
			}
		}

		/// <summary>
		/// Resume is reported to every script as 0 and suspend as 1.
		/// </summary>
		private void PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			switch (e.Mode)
			{
			case Microsoft.Win32.PowerModes.Resume:
				{
					foreach (XKDevice dev in XKdevices)
					{
						if (dev.ScriptInterface != null)
						{
							dev.ScriptInterface.SysPowerChange(0);
						}
					}
					break;
				}
			case Microsoft.Win32.PowerModes.Suspend:
				{
					foreach (XKDevice dev in XKdevices)
					{
						if (dev.ScriptInterface != null)
						{
							dev.ScriptInterface.SysPowerChange(1);
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Logoff is reported as 2 and system shutdown as 3. Other end reasons are ignored.
		/// </summary>
		private void SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
		{
			switch (e.Reason)
			{
			case Microsoft.Win32.SessionEndReasons.Logoff:
				{
					foreach (XKDevice dev in XKdevices)
					{
						if (dev.ScriptInterface != null)
						{
							dev.ScriptInterface.SysPowerChange(2);
						}
					}
					break;
				}
			case Microsoft.Win32.SessionEndReasons.SystemShutdown:
				{
					foreach (XKDevice dev in XKdevices)
					{
						if (dev.ScriptInterface != null)
						{
							dev.ScriptInterface.SysPowerChange(3);
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Only a left click opens the tray menu, at the cursor position.
		/// </summary>
		private void sysTrayIcon_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				contextMenuStripSysTray.Show(Cursor.Position);
			}
		}

		/// <summary>
		/// A double-click selects the first menu item whose name starts with "XKDevice". Nothing
		/// happens when there is none.
		/// </summary>
		private void sysTrayIcon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ToolStripMenuItem deviceItem = null;
			for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
			{
				if (contextMenuStripSysTray.Items[i].Name.StartsWith("XKDevice"))
				{
					deviceItem = (ToolStripMenuItem)contextMenuStripSysTray.Items[i];
					break;
				}
			}
			if (deviceItem != null)
			{
				SelectDevice_taskbar(deviceItem, null);
			}
		}

		/// <summary>
		/// Compares window titles exactly and case-sensitively against every open form.
		/// </summary>
		public static bool IsFormAlreadyOpen(string formTitle)
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.Text.Equals(formTitle))
				{
					return true;
				}
			}
			return false;
		}
	}
}
