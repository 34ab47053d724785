/*
 * Draws the selected device's image and control regions, and edits the device's script text for
 * the selected keys. Most edits follow one path: split xd.ScriptSource into lines, change the line
 * or section for each button found by its CID, and join the lines back into xd.ScriptSource. The
 * caller then runs UpdateSelectedDevice, UpdateScriptInfo and ImageMapsRefresh so the view matches
 * the text. Mouse clicks on image regions set each button's Selected flag, and the context-menu
 * actions read that flag. Form events redraw the layout, track focus or offer a conversion on
 * close, and the remaining helpers turn scriplets, custom macros and scan codes into script lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ControlLib;
using MWLib;

namespace MW3r
{
	public partial class MainGUI : System.Windows.Forms.Form
	{
		/// <summary>
		/// Scales the device image into IM and draws every LED, LCD, button, analog and beeper
		/// region twice: once in the scaled map (DrawShape) and once in the full-size map
		/// (DrawShape2). With initialLoad true it first rebuilds both image caches, loads the
		/// device image and rotates the device's mappings. With false it only clears and redraws,
		/// which is how the resize handler calls it.
		/// </summary>
		private void LoadDeviceGUI(XKDevice xkd, bool initialLoad)
		{
			if (xkd == null) return;
			double iHeightNew, iWidthNew, imageheight, imagewidth, widthRatio, heightRatio, startYImage, startXImage;

			if (initialLoad)
			{
				IM.ImagesInitialize();
				IMFull.ImagesInitialize();
				string sImgDir = AppDomain.CurrentDomain.BaseDirectory + "Images";
				string imgName = sImgDir + "\\single.png";
				xkd.Images.Add(imgName);
				imgName = sImgDir + "\\singlenev3.png";
				xkd.Images.Add(imgName);
				// The three extra images are added only while the list holds fewer than 16 entries
				// after the two added above.
				if (xkd.Images.Count < 16)
                {
					imgName = sImgDir + "\\widenevwear.png";
					xkd.Images.Add (imgName);
					imgName = sImgDir + "\\tallnevwear.png";
					xkd.Images.Add (imgName);
					imgName = sImgDir + "\\quadnevwear.png";
					xkd.Images.Add (imgName);
				}
				for (int ij = 0; ij < xkd.Images.Count; ij++) //Add all device images to image map cache
				{
					IM.AddImage(xkd.Images[ij]);
					IMFull.AddImage(xkd.Images[ij]);
				}
				//Load Image for XKeys Device
				if (!string.IsNullOrEmpty(xkd.DeviceImgPath))
				{

					IM.Image = IM.GetImage(xkd.DeviceImgPath);
					IMFull.Image = IMFull.GetImage(xkd.DeviceImgPath);
					// IMFull is sized to the image's own pixel size, and its regions are drawn
					// without the ratio and offsets that DrawShape receives.
					IMFull.Size = new System.Drawing.Size(IMFull.Image.Width, IMFull.Image.Height);
				}
				else
				{
					// Without a device image path a warning is shown and the method returns, so no
					// size is stored and nothing is rotated or drawn.
					MessageBox.Show("Device image could not be loaded for " + xkd.DeviceName, "Device Image Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// The unrotated image size is kept for the per-button rotation below, which runs
				// on every redraw and not only on the initial load.
				originalimageheight = IM.Image.Height;
				originalimagewidth = IM.Image.Width;

				//Rotate mappings counter clockwise for proper GUI representation
				int RotationNum = xd.RotationDegree / 90;
				// RotateCoordinates is called once per 90 degrees of RotationDegree, so 270 gives
				// three calls; this happens only on the initial load.
				if (RotationNum > 0)
				{
					for (int i = 0; i < RotationNum; i++)
					{
						RotateCoordinates(xd, true, IM.Width, IM.Height);
					}
				}
			}
			IM.ClearGraphics();
			IMFull.ClearGraphics();
			iHeightNew = IM.Height;
			iWidthNew = IM.Width;
			// imageheight holds the image width and imagewidth holds the image height. As a
			// result, heightRatio below is control height over image height, and widthRatio is
			// control width over image width.
			imageheight = IM.Image.Size.Width;
			imagewidth = IM.Image.Size.Height;
			heightRatio = iHeightNew / imagewidth;
			widthRatio = iWidthNew / imageheight;
			startYImage = 0;
			startXImage = 0;
			double ratio = 0;
			// The smaller ratio fits the whole image, and the leftover space on the other axis is
			// split evenly. Example: a 400x300 control and a 200x100 image give heightRatio 3 and
			// widthRatio 2, so ratio is 2, startXImage is 0 and startYImage is (300 - 100*2)/2 =
			// 50.
			if (heightRatio > widthRatio)
			{
				ratio = widthRatio;
				startXImage = 0;
				startYImage = (Convert.ToDouble(IM.Height) - Convert.ToDouble(IM.Image.Size.Height) * ratio) / 2;
			}
			else
			{
				ratio = heightRatio;
				startYImage = 0;
				startXImage = (Convert.ToDouble(IM.Width) - Convert.ToDouble(IM.Image.Size.Width) * ratio) / 2;
			}
			//Draw Colored Region Mappings
			foreach (XKLed xkLED in xkd.XKControl.XKled)
			{
				DrawShape(xkLED.Coordinates, xkLED.CID, ratio, startXImage, startYImage);  //draw filled picturebox for gui interface
				DrawShape2(xkLED.Coordinates, xkLED.CID); //draw complete device represenation picturebox
			}
			foreach (XKLCD xkLCD in xkd.XKControl.XKLCD)
			{
				DrawShape(xkLCD.Coordinates, xkLCD.CID, ratio, startXImage, startYImage);
				DrawShape2(xkLCD.Coordinates, xkLCD.CID);
			}
			foreach (XKButton xkBut in xkd.XKControl.XKbutton)
			{
				// Button rectangles are rotated here from their stored coordinates on each redraw.
				// The rotation uses the original image size and swaps width and height after each
				// quarter turn.
				List<ushort> rCoordinates = new List<ushort>();
				int RotationNum = xd.RotationDegree / 90;
				int tcLeft = xkBut.Coordinates[0];
				int tcTop = xkBut.Coordinates[1];
				int tcRight = xkBut.Coordinates[2];
				int tcBottom = xkBut.Coordinates[3];
				double width2 = originalimagewidth;
				double height2 = originalimageheight;

				for (int i = 0; i < RotationNum; i++)
				{
					//Save Current Coordinates prior to modifying
					int ntcTop = ((int)(height2 / 2) - tcTop) + (int)(height2 / 2);
					// Each step maps a point to (height - top, left): ntcLeft reduces to the old
					// left, and ntcTop to twice half the height minus the old top. Example with a
					// 100x60 image and left 10, top 5, right 30, bottom 20: one step gives left
					// 55, top 10, right 40, bottom 30, and the next step uses a 60x100 image.
					int ntcLeft = (int)(width2 / 2) - (-1 * (tcLeft - (int)width2 / 2));
					int ntcBottom = ((int)(height2 / 2) - tcBottom) + (int)(height2 / 2);
					int ntcRight = (int)(width2 / 2) - (-1 * (tcRight - (int)width2 / 2));
					tcLeft = ntcTop;
					tcTop = ntcLeft;
					tcRight = ntcBottom;
					tcBottom = ntcRight;

					double temp = height2;
					height2 = width2;
					width2 = temp;
				}
				//Add to Rotated Coordinates List
				rCoordinates.Add((ushort)(tcLeft));
				rCoordinates.Add((ushort)(tcTop));
				rCoordinates.Add((ushort)(tcRight));
				rCoordinates.Add((ushort)(tcBottom));

				DrawShape(rCoordinates, xkBut.CID, ratio, startXImage, startYImage);
				DrawShape2(rCoordinates, xkBut.CID);
			}
			foreach (XKAnalog xkAna in xkd.XKControl.XKanalog)
			{
				DrawShape(xkAna.Coordinates, xkAna.CID, ratio, startXImage, startYImage);
				DrawShape2(xkAna.Coordinates, xkAna.CID);
			}
			foreach (XKBeeper xkBpr in xkd.XKControl.XKBeeper)
			{
				DrawShape(xkBpr.Coordinates, xkBpr.CID, ratio, startXImage, startYImage);
				DrawShape2(xkBpr.Coordinates, xkBpr.CID);
			}
		}

		/// <summary>
		/// Finds the button's script section between StartIdx and EndIdx. It then looks for a
		/// hardware block that starts at the first [HWTAG1] line and ends just before the first
		/// later [MWTAG10], [MWTAG15] or [MWTAG16] line. "sw" replaces what follows that block, or
		/// the whole section body when no block was found, with an empty press/release template.
		/// "hw" deletes the block, and "all" does both.
		/// </summary>
		private void RemoveMacroFromButton(MWLib.XKButton xkb, string macroType)
		{
			if (xd == null) return;
			List<string> AllLines = Util.SplitScrLines(xd.ScriptSource);
			int StartIdx = -1, EndIdx = -1, StartIdx2 = -1, EndIdx2 = -1;
			MWLib.MW.UpdateSectionIndexes(null, xd, AllLines, xkb.CID, ref StartIdx, ref EndIdx);
			for (int i = StartIdx; i < EndIdx; i++)
			{
				if (AllLines[i].Contains("[HWTAG1]"))
				{
					StartIdx2 = i;
					break;
				}
			}
			// EndIdx2 is set only when a hardware block start was found; the block-relative
			// branches below need both indexes.
			if (StartIdx2 > -1)
			{
				for (int i = StartIdx2; i < EndIdx; i++)
				{
					if (AllLines[i].Contains("[MWTAG10]") || AllLines[i].Contains("[MWTAG15]") || AllLines[i].Contains("[MWTAG16]"))
					{
						EndIdx2 = i - 1;
						break;
					}
				}
			}
			if (macroType.Equals("sw") || macroType.Equals("all"))
			{
				//Remove Software Section Contents
				if (StartIdx2 > -1 && EndIdx2 > -1)
				{
					AllLines.RemoveRange((EndIdx2 + 1), EndIdx - EndIdx2);
				}
				else
				{
					AllLines.RemoveRange(StartIdx + 1, EndIdx - StartIdx);
				}
				List<string> newblanktemplatevalues = new List<string>();
				newblanktemplatevalues.Add(Util.AddTabTo("If State 'Pressed          [MWTAG10]", 3));
				newblanktemplatevalues.Add(Util.AddTabTo("Else 'Released             [MWTAG11]", 3));
				newblanktemplatevalues.Add(Util.AddTabTo("End If 'Press-Release      [/MWTAG10/MWTAG11]", 3));
				//Insert Template
				if (StartIdx2 > -1 && EndIdx2 > -1)
				{
					AllLines.InsertRange(EndIdx2 + 1, newblanktemplatevalues);
				}
				else
				{
					AllLines.InsertRange(StartIdx + 1, newblanktemplatevalues);
				}
			}
			if (macroType.Equals("hw") || macroType.Equals("all"))
			{
				//Remove Hardware Section
				if (StartIdx2 > -1 && EndIdx2 > -1)
				{
					AllLines.RemoveRange(StartIdx2, EndIdx2 - StartIdx2 + 1);
				}
			}

			//Recreate Script Source
			xd.ScriptSource = MWLib.MW.ScriptLinesToString(AllLines);
		}

		/// <summary>
		/// The in-memory macro lists are emptied before each button's script text is rewritten, and
		/// each button is passed to UpdateSelectedDevice. The script info and image maps are
		/// refreshed once, after the loop.
		/// </summary>
		private void DeleteMacrosFromButtons(List<XKButton> selButts, string macroType)
		{
			for (int i = 0; i < selButts.Count(); i++)
			{
				//Clear out macro list objects
				if (macroType.Equals("sw") || macroType.Equals("all"))
				{
					selButts[i].MacroSW = new List<Macro>();
				}
				if (macroType.Equals("hw") || macroType.Equals("all"))
				{
					selButts[i].MacroHW_scr = new List<Macro>();
				}
				RemoveMacroFromButton(selButts[i], macroType);
				UpdateSelectedDevice(selButts[i], true);
			}
			UpdateScriptInfo();
			ImageMapsRefresh();
			ControlLib.ProgramInterfaces.iProgram pinterface;
			pinterface = fm.GetCurrProgInterface();
			// An open programming window is closed, its button's ProgWndOpen is cleared and both
			// programming flags are reset.
			if (pinterface != null && programming)
			{
				pinterface.FormClose();
				MWLib.MW.GetXKButton(xd, pinterface.ButtonName).ProgWndOpen = false;
				programming = false;
				FormMain.IsProgramming = false;
			}
		}

		/// <summary>
		/// If any listed button holds a software or hardware macro, the whole list is refused and
		/// no key is blocked.
		/// </summary>
		private void BlockKey(List<XKButton> xkbuttons)
		{
			if (xd == null) return;


			bool keycontainsmacro = false;
			foreach (var button in xkbuttons)
			{
				if ((ImageMap.MacroExists(button.MacroSW)) || (ImageMap.MacroExists(button.MacroHW_scr)))
				{
					keycontainsmacro = true;
					break;
				}
			}
			if (keycontainsmacro)
			{
				MessageBox.Show("Please remove macro(s) from selected key(s) before applying Key Blockers.", "Macro present on selected key(s)", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			Thread.Sleep(50);
			List<string> scriptlines = Util.SplitScrLines(xd.ScriptSource);
			foreach (var button in xkbuttons)
			{
				// The button's line is the first one that stringMatcher matches for "Case "
				// followed by the CID.
				int bindex = scriptlines.FindIndex(0, new stringMatcher("Case " + button.CID.ToString()).Match);
				string match = "-blocked-";
				// The marker is added only once. Trailing spaces are trimmed first, so the line
				// ends in one space followed by the marker.
				if (!Regex.IsMatch(scriptlines[bindex], match))
				{
					scriptlines[bindex] = scriptlines[bindex].TrimEnd() + " -blocked-";
				}
				button.Blocked = true;
			}
			string scriptstr = "";
			MWLib.MW.ScriptLinesToString(scriptlines, ref scriptstr);
			xd.ScriptSource = scriptstr;
			UpdateSelectedDevice(null, true);
			MWLib.MW.junk1 = "4";
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		/// <summary>
		/// Removing "-blocked-" leaves behind the space that BlockKey put before it; BlockKey trims
		/// that space again if the key is blocked later. Each button is flagged for refresh, both
		/// blocked flags are cleared, and blockersremoved is reset to 0.
		/// </summary>
		private void UnBlockKey(List<XKButton> xkbuttons)
		{
			if (xd == null) return;


			Thread.Sleep(50);
			List<string> scriptlines = Util.SplitScrLines(xd.ScriptSource);
			foreach (var button in xkbuttons)
			{
				int bindex = scriptlines.FindIndex(0, new stringMatcher("Case " + button.CID.ToString()).Match);
				string match = "-blocked-";
				if (Regex.IsMatch(scriptlines[bindex], match))
				{
					scriptlines[bindex] = scriptlines[bindex].Replace(match, "");
				}
				button.Refresh = true;
				button.Blocked = false;
				button.BlockedHW = false;
				blockersremoved = 0;
			}
			string scriptstr = "";
			MWLib.MW.ScriptLinesToString(scriptlines, ref scriptstr);
			xd.ScriptSource = scriptstr;
			UpdateSelectedDevice(null, true);
			MWLib.MW.junk1 = "5";
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		/// <summary>
		/// Unlike BlockKey, a macro on the key does not stop this, and "-restricted-" is appended
		/// directly with no trimming and no space.
		/// </summary>
		private void RestrictKey(List<XKButton> xkbuttons)
		{
			if (xd == null) return;


			Thread.Sleep(50);
			List<string> scriptlines = Util.SplitScrLines(xd.ScriptSource);
			foreach (var button in xkbuttons)
			{
				int bindex = scriptlines.FindIndex(0, new stringMatcher("Case " + button.CID.ToString()).Match);
				string match = "-restricted-";
				if (!Regex.IsMatch(scriptlines[bindex], match))
				{
					scriptlines[bindex] = scriptlines[bindex] + "-restricted-";
				}
				button.Restricted = true;
			}
			string scriptstr = "";
			MWLib.MW.ScriptLinesToString(scriptlines, ref scriptstr);
			xd.ScriptSource = scriptstr;
			UpdateSelectedDevice(null, true);
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		private void UnRestrictKey(List<XKButton> xkbuttons)
		{
			if (xd == null) return;


			Thread.Sleep(50);
			List<string> scriptlines = Util.SplitScrLines(xd.ScriptSource);
			foreach (var button in xkbuttons)
			{
				int bindex = scriptlines.FindIndex(0, new stringMatcher("Case " + button.CID.ToString()).Match);
				string match = "-restricted-";
				// Replace removes every occurrence of the marker on the line.
				if (Regex.IsMatch(scriptlines[bindex], match))
				{
					scriptlines[bindex] = scriptlines[bindex].Replace(match, "");
				}
				button.Restricted = false;
			}
			string scriptstr = "";
			MWLib.MW.ScriptLinesToString(scriptlines, ref scriptstr);
			xd.ScriptSource = scriptstr;
			UpdateSelectedDevice(null, true);
			UpdateScriptInfo();
			ImageMapsRefresh();
		}

		private void labelDevice_Click(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// The scaled layout is redrawn only while the layout view is shown, but resized is set
		/// whenever a device is loaded.
		/// </summary>
		private void MainGUI_SizeChanged(object sender, EventArgs e)
		{
			if (xd != null)
			{
				if (ActiveView == TabView.layout)
				{
					LoadDeviceGUI(xd, false);
				}
				resized = true;
			}
		}

		/// <summary>
		/// Closing is cancelled in two cases: when CompareHWMacrosForDifferences(false) returns
		/// false for a device that is not a keypad, and when the user closes while programming is
		/// active. Devices whose DeviceWasConverted is 1 or 3 are first offered a conversion back.
		/// </summary>
		private void MainGUI_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (xd != null)
			{
				if (xd.Type != (byte)HardwareType.Keypad)
				{
					if (!CompareHWMacrosForDifferences(false))
					{
						e.Cancel = true;
						return;
					}
				}
				//Check for compatibility mode and convert back if needed
				if (((xd.DeviceWasConverted == 1) || (xd.DeviceWasConverted == 3)))
				{
					// Only a result of "3" leads to a write to the device; any other result leaves
					// the device as it is.
					string result = ControlLib.MyMessageBox.ShowBox("Would you like device converted back to hardware mode?  You can convert later using Endpoints/PID Changer.", "Change PID & Endpoints", "", "", "&Yes", "&No");
					List<byte> bytes = new List<byte>();
					bytes.Clear();
					if (result == "3")
					{
						if (xd.Type == (byte)HardwareType.Keywall)
						{
							// The keywall write carries the conv ID followed by the stored
							// conversion mode byte. Afterwards the mode is reset and xd is
							// dropped.
							bytes.Add((byte)(MWLib.MW.HWDataID.conv));
							bytes.Add((byte)xd.DeviceWasConverted);
							WriteDeviceDatas(xd, bytes);
							xd.DeviceWasConverted = 0;
							xd = null;
						}
						else if (xd.Type == (byte)HardwareType.NeverKeys) 
						{
							// NeverKeys needs a second confirmation, and only the hwbet ID is
							// written, with no mode byte.
							string switchresult = ControlLib.MyMessageBox.ShowBox("Move program switch up, red dot showing.", "Change PID & Endpoints", "", "", "&OK", "&Cancel");
							bytes.Add((byte)(MWLib.MW.HWDataID.hwbet));
							if (switchresult == "3")
							{
								WriteDeviceDatas(xd, bytes);
								xd.DeviceWasConverted = 0;
								xd = null;
							}
						}
					}
					// The selection is cleared in both this form and FormMain whether or not a
					// conversion was written.
					UpdateSelectedDevice(null, false);
					FormMain.selecteDevice = null;
				}
			}
			if (e.CloseReason == CloseReason.UserClosing)
			{
				if (programming)
				{
					e.Cancel = true;
					return;
				}
				TerminateApp();
			}
		}

		private void MainGUI_Activated(object sender, EventArgs e)
		{
			// Focus is recorded only when FormMain is not minimized, while deactivation clears it
			// unconditionally.
			if (fm.WindowState != FormWindowState.Minimized)
			{
				FormMain.IsGUIFocused = true;
			}
		}

		private void MainGUI_Deactivate(object sender, EventArgs e)
		{
			MainGUI.GUIFocused = false;
			FormMain.IsGUIFocused = false;
		}

		/// <summary>
		/// Clicks are ignored while programming. A cid below 0 clears every selection; otherwise
		/// the button under the click is looked up by CID. Mouse button 0 changes the selection,
		/// and mouse button 2 adjusts it and shows contextMenuStripIM.
		/// </summary>
		private void IM_RegionClick(int cid, byte mousebutton)
		{

			if (programming) return;

			if (cid > -1)
			{
				// Captures a multi-key group from MultiKey: "x-m3" gives "m3", and buttons whose
				// MultiKey contains "m3m-" or "m3-" are treated as linked to it.
				string Pattern = @"-(m[0-9]+)";
				if (xd != null)
				{
					XKButton xkb = MWLib.MW.GetXKButton(xd, (ushort)cid);

					//Left-click to select or deselect button
					if (xkb != null)
					{
						if (mousebutton == 0)
						{
							Match m = Regex.Match(xkb.MultiKey, Pattern);
							bool masterselectionmade = false;
							// On the labels tab, clicking a single key for which FindFakeMasterCid
							// returns a value clears every selection and selects the button at
							// index keynum instead. masterselectionmade then skips the normal
							// selection below.
							if (tabControlDevice.SelectedTab == tabControlDevice.TabPages["tabPageLabels"] && (m.Success == false))
							{
								int i = -1;
								for (int j = 0; j < xd.XKControl.XKbutton.Count; j++)
								{
									if (cid == xd.XKControl.XKbutton[j].CID)
									{
										i = j;
										break;
									}
								}
								if (i != -1)
								{
									if (FindFakeMasterCid(cid) != -1)
									{
										masterselectionmade = true;
										//Unselect everything
										for (int i2 = 0; i2 < xd.XKControl.XKbutton.Count(); i2++)
										{
											xd.XKControl.XKbutton[i2].Selected = false;
										}
										xd.XKControl.XKbutton[keynum].Selected = true;
									}
								}
							}
							if (m.Success)
							{
								//Duplicate Keys
								string MultiKeyGroup = m.Groups[1].Value;
								for (int i = 0; i < xd.XKControl.XKbutton.Count(); i++)
								{
									// Linked buttons are selected. With Ctrl or Shift they are
									// toggled instead, which adds to or removes from the current
									// selection.
									if (Regex.IsMatch(xd.XKControl.XKbutton[i].MultiKey, MultiKeyGroup + "m-") || Regex.IsMatch(xd.XKControl.XKbutton[i].MultiKey, MultiKeyGroup + "-"))
									{
										//Multiple keys (select all. can be additive)
										bool CTRLPressed = false;
										// ModifierKeys is compared for equality, so Ctrl or Shift
										// alone counts as a modifier, while Ctrl+Shift together
										// counts as none.
										if (ModifierKeys == Keys.Control)
											CTRLPressed = true;
										bool ShiftPressed = false;
										if (ModifierKeys == Keys.Shift)
											ShiftPressed = true;
										if (CTRLPressed || ShiftPressed)
										{
											if (xd.XKControl.XKbutton[i].Selected == false)
												xd.XKControl.XKbutton[i].Selected = true;
											else
												xd.XKControl.XKbutton[i].Selected = false;
										}
										else
										{
											xd.XKControl.XKbutton[i].Selected = true;
										}
									}
									else
									{
										bool CTRLPressed = false;
										if (ModifierKeys == Keys.Control)
											CTRLPressed = true;
										bool ShiftPressed = false;
										if (ModifierKeys == Keys.Shift)
											ShiftPressed = true;
										// Without a modifier, buttons outside the group are
										// deselected, so a plain click leaves only the group
										// selected.
										if (!CTRLPressed && !ShiftPressed)
										{
											xd.XKControl.XKbutton[i].Selected = false;  //unselect normally selected buttons
										}
									}
								}
							}
							else
							{
								//Process when not a multikey assignment
								if (masterselectionmade == false)
								{
									bool CTRLPressed = false;
									if (ModifierKeys == Keys.Control)
										CTRLPressed = true;
									bool ShiftPressed = false;
									if (ModifierKeys == Keys.Shift)
										ShiftPressed = true;
									//Toggle button for multiple selection
									if (CTRLPressed || ShiftPressed)
									{
										// Ctrl or Shift toggles only this key; a plain click
										// selects it and deselects every other button.
										if (xkb.Selected == false)
											xkb.Selected = true;
										else
											xkb.Selected = false;
									}
									else
									{
										//Single Button Selection
										for (int i = 0; i < xd.XKControl.XKbutton.Count(); i++)
										{
											if (xd.XKControl.XKbutton[i].CID != cid)
											{
												xd.XKControl.XKbutton[i].Selected = false;  //unselect normally selected buttons
											}
											else
											{
												xd.XKControl.XKbutton[i].Selected = true;
											}
										}
									}
								}
							}
						}

						//Right-click to show context menu options
						if ((xkb != null) && (mousebutton == 2))
						{
							// A right-click on a linked key with no modifier selects just its
							// group; with a modifier, the current selection is kept as it is.
							Match m = Regex.Match(xkb.MultiKey, Pattern);
							List<XKButton> sxkb = MWLib.MW.GetSelectedXKButtons(xd);
							if (m.Success)
							{
								//Duplicate Keys
								string MultiKeyGroup = m.Groups[1].Value;
								bool CTRLPressed = false;
								if (ModifierKeys == Keys.Control)
									CTRLPressed = true;
								bool ShiftPressed = false;
								if (ModifierKeys == Keys.Shift)
									ShiftPressed = true;
								if (!CTRLPressed && !ShiftPressed)
								{
									//Single Button Selection
									for (int i = 0; i < xd.XKControl.XKbutton.Count(); i++)
									{
										if (xd.XKControl.XKbutton[i].CID != cid)
										{
											xd.XKControl.XKbutton[i].Selected = false;  //unselect normally selected buttons
										}
										else
										{
											xd.XKControl.XKbutton[i].Selected = true;
										}
									}
									//Only Select Buttons linked with current button
									for (int i = 0; i < xd.XKControl.XKbutton.Count(); i++)
									{
										if (Regex.IsMatch(xd.XKControl.XKbutton[i].MultiKey, MultiKeyGroup + "m-") || Regex.IsMatch(xd.XKControl.XKbutton[i].MultiKey, MultiKeyGroup + "-"))
										{
											xd.XKControl.XKbutton[i].Selected = true;
										}
									}
									contextMenuStripIM.Show(this, this.PointToClient(Cursor.Position));
								}
								else
								{
									contextMenuStripIM.Show(this, this.PointToClient(Cursor.Position));
								}
							}
							else
							{
								// A right-click on an unselected single key makes it the only
								// selection, while a click on a selected one keeps the existing
								// selection. The menu is shown in both cases.
								if (xkb.Selected == false)
								{
									//Un Select All
									//unselect others that were clicked
									for (int i = 0; i < xd.XKControl.XKbutton.Count(); i++)
									{
										if (xd.XKControl.XKbutton[i].CID != cid)
										{
											xd.XKControl.XKbutton[i].Selected = false;  //unselect normally selected buttons
										}
										else
										{
											xd.XKControl.XKbutton[i].Selected = true;
										}
									}
								}
								if (xkb.Selected == true)
								{
									contextMenuStripIM.Show(this, this.PointToClient(Cursor.Position));
								}
							}
						}
					}
				}

			}
			else
			{
				if (xd != null)
				{
					//Unselect all buttons
					foreach (XKButton xkb in xd.XKControl.XKbutton)
					{
						xkb.Selected = false;
					}
				}
			}
		}

		//convert list of scancodes to a string representation for sendscancode method
		private string BuildScanCodeStr(List<int[]> scodes, bool sw)
		{
			// Each scan code pair is written as first:second, and the pairs are joined by commas.
			// Example: {42,1} and {30,1} with sw true give MW3.sendScanCode("42:1,30:1"), and an
			// empty list gives MW3.sendScanCode(""). The hardware form starts with ', which makes
			// it a comment line in the script.
			string sendscanmacrotext = "";
			if (sw == true)
			{
				sendscanmacrotext = "MW3.sendScanCode(\"";
			}
			else
			{
				sendscanmacrotext = "'HW.sendScanCode(\"";
			}
			foreach (int[] kp in scodes)
			{
				sendscanmacrotext = sendscanmacrotext + kp[0].ToString() + ":" + kp[1].ToString() + ",";
			}
			sendscanmacrotext = sendscanmacrotext.TrimEnd(new char[] { ',' });
			sendscanmacrotext += "\")";
			return sendscanmacrotext;
		}

		//get scriplet code from application and parse to replace function values with those assigned to control
		private List<string> GetScripletCode(MacroElement m, MWLib.MacroState mstate, bool SW)
		{
			// Builds the lines for one macro element, wrapped in '<Description> and
			// '</Description> lines. Only scriplet sections whose subsection is empty, or equals
			// mstate ignoring case, are used. The software path substitutes parameter values into
			// Code and the hardware path into HWCode. A matching section without methods supplies
			// its code unchanged and replaces any text built from earlier sections.
			List<string> SWCode = new List<string>();
			string tempswcode = null;

			if (m.Scriplet != null)
			{
				foreach (Section s in m.Scriplet.sections)
				{
					if ((!string.IsNullOrEmpty(s.subsection) && string.Compare(mstate.ToString(), s.subsection, true) == 0) || string.IsNullOrEmpty(s.subsection))
					{
						if (s.methods != null && s.methods.Count > 0 && SW)
						{
							foreach (Method met in s.methods)
							{
								foreach (ScripletFunc sf in m.Functions)
								{
									if (met.name.Equals(sf.FuncName))
									{
										foreach (Parameter parm in met.parameters)
										{
											if (!string.IsNullOrEmpty(parm.GUIControl))
											{
												string parmrval = MWLib.MW.GetFuncParamValFromIndex(sf, parm.order);
												// The first substituted parameter starts from the
												// section's Code; later ones edit the text already
												// built, so several substitutions accumulate.
												if (tempswcode == null)
												{
													tempswcode = s.Code;
													string temppart1 = tempswcode;
													// Only text after the first "(" is searched, and
													// every occurrence of the parameter name there is
													// replaced. Example: "F(text, delay)" with text
													// valued "hi" becomes "F(hi, delay)".
													int temp = temppart1.IndexOf("(");
													if (temp != -1)
													{
														temppart1 = temppart1.Substring(0, temp + 1);
														string temppart2 = tempswcode.Remove(0, temp + 1);
														if (temppart2.IndexOf(parm.name) != -1)
														{
															tempswcode = temppart1 + temppart2.Replace(parm.name, parmrval);
														}
													}
												}
												else
												{
													string temppart1 = tempswcode;
													int temp = temppart1.IndexOf("(");
													if (temp != -1)
													{
														temppart1 = temppart1.Substring(0, temp + 1);
														string temppart2 = tempswcode.Remove(0, temp + 1);
														if (temppart2.IndexOf(parm.name) != -1)
														{
															tempswcode = temppart1 + temppart2.Replace(parm.name, parmrval);
														}
													}
												}
											}
										}
										// Only the first function whose name matches supplies the
										// values for a method.
										break;
									}
								}
							}
						}
						else if (s.hwmethods != null && s.hwmethods.Count > 0 && !SW)
						{
							foreach (Method met in s.hwmethods)
							{
								foreach (ScripletFunc sf in m.Functions)
								{
									if (met.name.Equals(sf.FuncName))
									{
										foreach (Parameter parm in met.parameters)
										{
											if (!string.IsNullOrEmpty(parm.GUIControl))
											{
												string parmrval = MWLib.MW.GetFuncParamValFromIndex(sf, parm.order);
												if (tempswcode == null)
												{
													// Hardware arguments are matched whole. The text
													// between "(" and the first ")" is split at commas,
													// and only the argument equal to the name after
													// trimming is replaced, which drops its surrounding
													// spaces. Example: "HW.Led(idx, state)" with state
													// valued "1" becomes "HW.Led(idx,1)".
													string temppart1 = s.HWCode;
													int temp = temppart1.IndexOf("(");
													int temp2 = temppart1.IndexOf(")");
													int temp3 = temp + 1;
													for (int i = temp + 1; i < temp2 + 1; i++)
													{
														if ((temppart1.Substring(i, 1) == ",") || (temppart1.Substring(i, 1) == ")"))
														{
															if ((temppart1.Substring(temp3, i - temp3)).Trim() == (parm.name.Trim()))
															{
																temppart1 = temppart1.Remove(temp3, i - temp3);
																temppart1 = temppart1.Insert(temp3, parmrval);
																break;
															}
															else
															{
																temp3 = i + 1;
															}
														}
													}
													tempswcode = temppart1;
												}
												else
												{
													int temp = tempswcode.IndexOf("(");
													int temp2 = tempswcode.IndexOf(")");
													int temp3 = temp + 1;
													for (int i = temp + 1; i < temp2 + 1; i++)
													{
														if ((tempswcode.Substring(i, 1) == ",") || (tempswcode.Substring(i, 1) == ")"))
														{
															if ((tempswcode.Substring(temp3, i - temp3)).Trim() == (parm.name.Trim()))
															{
																tempswcode = tempswcode.Remove(temp3, i - temp3);
																tempswcode = tempswcode.Insert(temp3, parmrval);
																break;
															}
															else
															{
																temp3 = i + 1;
															}
														}
													}
												}
											}
										}
										break;
									}
								}
							}
						}
						else
						{
							if (SW)
							{
								if (!string.IsNullOrEmpty(s.Code))
								{
									tempswcode = s.Code;
								}
							}
							else
							{
								if (!string.IsNullOrEmpty(s.HWCode))
								{
									tempswcode = s.HWCode;
								}
							}
						}
					}
				}
				if (!string.IsNullOrEmpty(tempswcode))
				{
					//Remove padding spaces that could be added due to variation in xml sequence
					tempswcode = tempswcode.TrimEnd(new char[] { ' ', '\n' });
					tempswcode = tempswcode.TrimStart(new char[] { ' ', '\n' });
					List<string> tempsw = new List<string>(System.Text.RegularExpressions.Regex.Split(tempswcode, "\n"));
					//Remove leading tabs that could be added due to variation in xml sequence
					for (int i = 0; i < tempsw.Count(); i++)
					{
						tempsw[i] = tempsw[i].TrimStart(new char[] { ' ' });
						if (!MWLib.Util.ContainsSomethingButSpaces(tempsw[i]))
						{
							tempsw.RemoveAt(i);
							i--;
						}
					}
					SWCode.Add("'<" + m.Description + ">");
					SWCode.AddRange(tempsw);
					SWCode.Add("'</" + m.Description + ">");
				}
			}
			else if (m.Scriplet == null && m.CustomMacro != null && m.CustomMacro.Count() > 0)
			{
				// Custom macros are emitted only for software code; for hardware code the result
				// stays empty.
				if (SW == true)
				{
					SWCode.Add("'<" + m.Description + ">");
					SWCode.AddRange(m.CustomMacro);
					SWCode.Add("'</" + m.Description + ">");
				}
			}
			//Process Raw HW macros from Macro List
			else if ((m.Scriplet == null && (m.CustomMacro == null || m.CustomMacro.Count() == 0) && m.Description.Contains("RawHWMacro")))
			{
				// A raw hardware macro has no scriplet or custom lines, so its Description itself
				// becomes the commented 'HW. call.
				SWCode.Add("'<" + m.Description + ">");
				SWCode.Add("'HW." + m.Description);
				SWCode.Add("'</" + m.Description + ">");
			}
			return SWCode;
		}

		// Form main code to be inserted into macro section
		private void FormSkeletonLayer(ref List<string> skeleton, SortedList<Layer, List<App>> LayerApps)
		{
			// Wraps the skeleton in layer checks. Without the default layer, any other layer adds
			// a closing End If. With the default layer, two or more layers add an Else before the
			// End If, and the default alone adds nothing.
			if (!LayerApps.ContainsKey(Scope.LayerDefault_SW))
			{
				if (LayerApps.Keys.Count() >= 1)
				{
					skeleton.Add(MWLib.Util.AddTabTo("End If 'End Layer Check [/MWTAG16]", 3));
				}
			}
			else if (LayerApps.Keys.Count() >= 2)
			{
				skeleton.Add(MWLib.Util.AddTabTo("Else 'Layer Check          [MWTAG16]", 3));
				skeleton.Add(MWLib.Util.AddTabTo("End If 'End Layer Check [/MWTAG16]", 3));
			}
			int currlayindx = -1;
			// The first non-default layer in sorted order is inserted at index 0 as If, and each
			// later one is inserted at index 1 as Else If, so later layers end up in reverse
			// order. Example: layers A, B and C give If A, Else If C, Else If B, followed by the
			// existing lines.
			for (int i = 0; i < LayerApps.Count(); i++)
			{
				if (!LayerApps.Keys[i].DisplayName.Equals(Scope.LayerDefault_SW.DisplayName))
				{
					if (currlayindx == -1)
					{
						skeleton.Insert(0, MWLib.Util.AddTabTo("If " + LayerApps.Keys[i].VarName + " = 1 'Layer Check [MWTAG16]", 3));
						currlayindx = i;
					}
					else
					{
						skeleton.Insert(1, MWLib.Util.AddTabTo("Else If " + LayerApps.Keys[i].VarName + " = 1 'Layer Check [MWTAG16]", 3));
					}
				}
			}
		}
	}
}
