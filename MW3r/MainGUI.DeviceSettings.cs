/*
 * Handles the device-settings part of the main form, working on the selected device `xd` and its
 * `ScriptSource` text. Script edits (default mode, show-select flag, description, restrict marks)
 * split the script into lines, change or insert lines, join them back with `ScriptLinesToString`
 * and assign `ScriptSource`. After that they call `UpdateSelectedDevice(null, true)` and
 * `UpdateScriptInfo` so the form reparses the result. Unit ID, PID/endpoint, bank and backlight
 * handlers build short byte reports for `WriteDeviceDatas` or `WriteData`; the ID and PID changes
 * then close the device or shut the application down. Blinking runs on a `System.Threading.Timer`
 * that shares `deviceBlinking` and `FlashLedTimer` with its callback.
 * `CompareHWMacrosForDifferences` checks the script's hardware macros against the device's and
 * decides whether to read, write or do nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;

using MWLib;
using ControlLib;
using PIEHid32Net;

namespace MW3r
{
    public partial class MainGUI : Form
    {
        /// <summary>
        /// Writes the default mode into the comment block between the apostrophe lines tagged
        /// [MWTAG1] and [/MWTAG1]. If either tag is missing, the script is left untouched and no
        /// refresh runs.
        /// </summary>
        private void UpdateScriptMode(string thismode)
        {
            List<string> Lines = new List<string>(Regex.Split(xd.ScriptSource, "\r\n"));
            int tagindex = -1;
            int tagindex2 = -1;

            // Every line is scanned with no break, so when a tag appears more than once, the last
            // occurrence is the one kept.
            for (int i = 0; i < Lines.Count(); i++)
            {
                if (Lines[i].StartsWith("'") && Lines[i].Contains("[MWTAG1]"))
                {
                    tagindex = i;
                }
                if (Lines[i].StartsWith("'") && Lines[i].Contains("[/MWTAG1]"))
                {
                    tagindex2 = i;
                }
            }
            if (tagindex >= 0 && tagindex2 >= 0) //add to existing MW3 comments
            {
                bool done = false;
                // The search is limited to the block, with both tag lines included, so a "Default
                // Mode:" line elsewhere in the script is ignored.
                for(int i = tagindex; i <= tagindex2; i++)
                {
                    if(Lines[i].StartsWith("'") && Lines[i].Contains("Default Mode:"))
                    {
                        done = true;
                        // The whole line is replaced, so any other text on it is dropped. With
                        // thismode "X", the line becomes "' Default Mode: X".
                        Lines[i] = "' Default Mode: " + thismode;
                        string tmpbuffer = "";
                        // The script is rejoined and stored each time a matching line is found
                        // inside the loop, not once after it.
                        MW.ScriptLinesToString(Lines, ref tmpbuffer);
                        xd.ScriptSource = tmpbuffer;
                    }
                }
                if (!done)
                {
                    // A new line goes two lines above the closing tag. With [/MWTAG1] at index 10,
                    // it lands at index 8 and the closing tag moves to index 11.
                    Lines.Insert(tagindex2 - 2, "' Default Mode: " + thismode);
                    string tmpbuffer = "";
                    MW.ScriptLinesToString(Lines, ref tmpbuffer);
                    xd.ScriptSource = tmpbuffer;
                    // Shifts the saved closing-tag index by one to follow the line that was just
                    // inserted.
                    tagindex2 = tagindex2 + 1;
                }
                // Reparsing runs only when the tag block exists, so the form always reflects the
                // rewritten source.
                UpdateSelectedDevice(null, true);
                UpdateScriptInfo();
            }
        }

        /// <summary>
        /// Stores the show-selection flag in the same [MWTAG1] comment block, found the same way as
        /// the default mode.
        /// </summary>
        private void UpdateShowSelectMode(bool showselectmode)
        {
            List<string> Lines = new List<string>(Regex.Split(xd.ScriptSource, "\r\n"));
            int tagindex = -1;
            int tagindex2 = -1;

            for (int i = 0; i < Lines.Count(); i++)
            {
                if (Lines[i].StartsWith("'") && Lines[i].Contains("[MWTAG1]"))
                {
                    tagindex = i;
                }
                if (Lines[i].StartsWith("'") && Lines[i].Contains("[/MWTAG1]"))
                {
                    tagindex2 = i;
                }
            }
            if (tagindex >= 0 && tagindex2 >= 0) //add to existing MW3 comments
            {
                bool done = false;
                for (int i = tagindex; i <= tagindex2; i++)
                {
                    if (Lines[i].StartsWith("'") && Lines[i].Contains("Show Select Mode:"))
                    {
                        done = true;
                        // Concatenating a bool gives "True" or "False", so the line reads, for
                        // example, "' Show Select Mode: False".
                        Lines[i] = "' Show Select Mode: " + showselectmode;
                        string tmpbuffer = "";
                        MW.ScriptLinesToString(Lines, ref tmpbuffer);
                        xd.ScriptSource = tmpbuffer;
                        // Unlike the default-mode update, the refresh happens here inside the
                        // loop, once for each matching line.
                        UpdateSelectedDevice(null, true);
                        UpdateScriptInfo();
                    }
                }
                // A missing line is added only for false. Turning the flag on when no line exists
                // leaves the script unchanged.
                if (!done && !showselectmode)
                {
                    // The insert position is the same as for the default mode: two lines above the
                    // closing tag.
                    Lines.Insert(tagindex2 - 2, "' Show Select Mode: " + showselectmode);
                    string tmpbuffer = "";
                    MW.ScriptLinesToString(Lines, ref tmpbuffer);
                    xd.ScriptSource = tmpbuffer;
                    UpdateSelectedDevice(null, true);
                    UpdateScriptInfo();
                }
            }
        }

        private void LayoutViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The `TabView` values are cast straight to tab indexes, so the enum order must match
            // the order of the tab pages.
            tabControlDevice.SelectTab((int)TabView.layout);
        }

        private void LabelsViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControlDevice.SelectTab((int)TabView.labels);
        }

        private void MacroListViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControlDevice.SelectTab((int)TabView.macrolist);
        }

        private void UnitDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControlDevice.SelectTab((int)TabView.unitdata);
        } 

        // View > Show Selection: On (toolStripMenuItem2) or Off (toolStripMenuItem3)
        private void showSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no selected device there is no script to update and the menu checks stay as
            // they are.
            if (xd == null) return;
            // Only `toolStripMenuItem2` means On; a click from any other sender turns selection
            // display off.
            bool on = sender == toolStripMenuItem2;
            UpdateShowSelectMode(on);
            // The two check marks are set as opposites, so exactly one of the pair shows as
            // checked.
            toolStripMenuItem2.Checked = on;
            toolStripMenuItem3.Checked = !on;
            // Redraws the image maps so the new selection setting shows at once.
            ImageMapsRefresh();
        }

        private void buttonScrInfoEdit_Click(object sender, EventArgs e)
        {
            // Without a device there is no script to read a description from.
            if (xd == null)
            {
                return;
            }
            string title = "Enter desired Script Description.";
            string data = "";
            string desc = "";
            List<string> Lines;
            // `i` ends as the index of the first line containing [MWTAG19], or equals
            // `Lines.Count` when no such line exists.
            Lines = Util.SplitScrLines(xd.ScriptSource);
            int i = 0;
            foreach (string Line in Lines)
            {
                if (Line.Contains("[MWTAG19]"))
                {
                    // Keeps the text before the tag and trims spaces and apostrophes. "' Script
                    // Description: Foo [MWTAG19]" becomes "Script Description: Foo".
                    desc = Line.Substring(0, Line.IndexOf("[MWTAG19]")).Trim(new char[] { ' ', '\'' });
                    break;
                }
                i++;
            }

            // Drops everything up to and including the first colon. "Script Description: Foo"
            // trims to "Foo". With no colon, `IndexOf` returns -1, so `Remove(0, 0)` leaves the
            // text unchanged.
            desc = desc.Remove(0, desc.IndexOf(":") + 1);
            desc = desc.Trim();
            // `data` receives the text the user typed; only a return of "3" applies it to the
            // script.
            string result = MyMessageBox.ShowBox(title, "MacroWorks 3.1", "", "", "&OK", "&Cancel", desc, ref data);

            if (result == "3")
            {
                labelScrDesc.Text = "Script Description: " + data;
                if (i == Lines.Count) // no description line yet: one before [/MWTAG1] as UpdateScriptMode does
                {
                    // If no closing tag is found, `FindIndex` returns -1 and the -3 result is
                    // clamped to 0. With the closing tag at 10, a blank line is inserted at 8.
                    i = Math.Max(0, Lines.FindIndex(l => l.StartsWith("'") && l.Contains("[/MWTAG1]")) - 2);
                    Lines.Insert(i, "");
                }
                // The stored line carries the "Script Description: " prefix from the label, which
                // the colon-stripping above removes on the next edit.
                Lines[i] = "' " + labelScrDesc.Text + " [MWTAG19]";
                string tmpbuffer = "";
                MW.ScriptLinesToString(Lines, ref tmpbuffer);
                xd.ScriptSource = tmpbuffer;
                UpdateSelectedDevice(null, true);
                UpdateScriptInfo();
                return;
            }
        }

        private void setFlashFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void bank1ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void bank2ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void buttonChangeEndpoint_Click(object sender, EventArgs e)
        {
            // Passes null event args; the endpoint handler does not use them.
            endpointsPIDChangerToolStripMenuItem_Click(this, null);
        }

        /// <summary>
        /// Offers a new unit ID for the selected device and sends it to the hardware. The ID list
        /// excludes IDs held by other listed devices with the same PID, and the device's own ID.
        /// </summary>
        private void unitIDChangerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (xd == null)
            {
                return;
            }
            List<int> haveIDs = new List<int>();
            // Skips the combo entry at `SelectedIndex` so that only other devices' IDs are
            // collected here; the device's own ID is added just after.
            for (int i = 0; i < comboBoxDevice.Items.Count; i++)
            {
                DevItem di = ((DevItem)comboBoxDevice.Items[i]);
                if (i != comboBoxDevice.SelectedIndex)
                {
                    if (di.Pid == xd.PID)
                    {
                        haveIDs.Add(di.UnitID);
                    }
                }
            }
            haveIDs.Add(xd.UID);
            List<string> passIDs = new List<string>();
            // Candidates run from 0 to 126. Every value fits in a byte, which the `Convert.ToByte`
            // calls below rely on.
            for (int i = 0; i < 127; i++)
            {
                if(!haveIDs.Contains(i))
                {
                    passIDs.Add(i.ToString());
                }
            }

            string cx = "This action will reinitialize MW3.1.  This action may result in a new script if one does not exist for the chosen Unit ID.  Select desired Unit ID from the list of those available and wait for New device plugged message.";
            // These two hardware types get a restart message instead of the reinitialize message.
            if (xd.Type == (byte)HardwareType.NeverKeys || xd.Type == (byte)HardwareType.Keypad)
            {   
                 cx = "This action requires MW3.1 to be restarted.  This action may result in a new script if one does not exist for the chosen Unit ID.  Select desired Unit ID from the list of those available.";
            }
            // The first free ID is preselected in the dialog.
            string passIDstr = passIDs[0];
            string result = MyMessageBox.ShowBox(cx, "Change Unit ID", "", "", "&OK", "&Cancel", passIDs, ref passIDstr);

            if (result == "3")
            {
                // The report layout depends on the hardware type. Types other than the three below
                // send an empty list.
                List<byte> bData = new List<byte>();
                bData.Clear();
                if (xd.Type == (byte)HardwareType.Keywall)
                {
                    bData.Add(0xBD);
                    bData.Add(Convert.ToByte(passIDstr)); 
                }
                else if(xd.Type == (byte)HardwareType.NeverKeys)
                {
                    bData.Add(0xBD);
                    bData.Add(Convert.ToByte(passIDstr));
                    string cx2 = "Move program switch up, red dot showing.";
                    // This prompt appears before the write, so the switch is set before the report
                    // reaches the device.
                    MyMessageBox.ShowBox(cx2, "Change Unit ID", "", "", "", "&Continue");
                }
                else if (xd.Type == (byte)HardwareType.Keypad)
                {
                    // The keypad report is eight bytes long, with the chosen unit ID at zero-based
                    // position 6.
                    bData.Add(0x89);
                    bData.Add(0x89);
                    bData.Add(0x00); 
                    bData.Add(0x00);
                    bData.Add(0x00);
                    bData.Add(0x00); 
                    bData.Add(Convert.ToByte(passIDstr)); 
                    bData.Add(0x10);
                }

                WriteDeviceDatas(xd, bData);
                // Keywall devices get a second one-byte report, then `xd` is cleared and the
                // device view closes. The other types go through the exit prompt instead.
                if (xd.Type == (byte)HardwareType.Keywall)
                {
                    bData.Clear();
                    bData.Add(0xEE);
                    WriteDeviceDatas(xd, bData);
                    xd = null;
                    this.CloseToolStripMenuItem_Click(this, null);
                }
                else
                {
                    cx = "MacroWorks 3.1 must exit.";
                    result = MyMessageBox.ShowBox(cx, "Exiting", "", "", "", "&OK");
                    // Shutdown happens only when the single-button box returns "4"; any other
                    // result leaves the application running.
                    if (result != null && result.Equals("4"))
                    {
                        xd = null;

                        // `PCleanupIcon` runs before each `Kill`, so scripts are unloaded and the
                        // tray icon disposed before the processes are ended.
                        Process[] localByName = Process.GetProcessesByName("MacroWorks3r");
                        int ix = localByName.Count();
                        for (int i = 0; i < ix; i++)
                        {
                            PCleanupIcon();
                            localByName[i].Kill();
                            localByName[i].Close();
                            localByName[i].Dispose();
                        }
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Unloads or unlocks every device script and then disposes the tray icon, as a step before
        /// processes are killed.
        /// </summary>
        private void PCleanupIcon()
        {
            int ix = FormMain.XKdevices.Count();
            // Walks the list from the end so that `Remove` does not shift entries that have not
            // been visited yet.
            for (int i = ix - 1; i >= 0; i--)
            {
                int[] thisArray = new int[3] { FormMain.XKdevices[i].PID, -1, FormMain.XKdevices[i].UID };
                // Looks the device up again by PID and UID; `thisArray[1]` is not read.
                XKDevice xdev = MW.GetXKDevice(FormMain.XKdevices, thisArray[0], thisArray[2], true);
                if (xdev != null)
                {
                    if (xdev.ScriptInterface != null)
                    {
                        // A device whose script unloads successfully stays in the list. Only a
                        // failed unload, or a device with no script interface, leads to unlocking
                        // and removal.
                        if (!xdev.ScriptInterface.ScriptUnload())
                        {
                            MW.UnlockScriptFile(ref xdev);
                            FormMain.XKdevices.Remove(xdev);
                        }
                        
                    }
                    else
                    {
                        MW.UnlockScriptFile(ref xdev);
                        FormMain.XKdevices.Remove(xdev);
                    }   
                }
            }
            // The tray icon is disposed after the device loop, whatever the loop did.
            FormMain._formMain.sysTrayIcon.Dispose();
        }

        /// <summary>
        /// Lets the user pick another PID/endpoint combination and sends its position to the
        /// hardware. For Keywall devices, and Keypad devices with PID 210, the byte sent is the
        /// chosen PID's index in the sorted list of all non-KVM mode PIDs.
        /// </summary>
        private void endpointsPIDChangerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (xd == null)
            {
                return;
            }
            List<string> endPts = new List<string>();

            // This PID, taken from `Delete4thPID`, is kept out of the offered list but still goes
            // into `havePIDs`.
            int excludedPid = Delete4thPID(xd.PID, xd.FVersion);

            List<int> havePIDs = new List<int>();
            int PtIndex = -1;
            int j = 0;

            if (xd.PID == (int)DevPID.P1 || xd.PID == (int)DevPID.P3)
            {
                // For P1/P3 devices below firmware 37, `xd.Modes` is cut to its first four entries
                // in place, so the cut persists on the device object.
                if (xd.FVersion < 37 && xd.Modes.Count > 4)
                {
                    xd.Modes.RemoveRange(4, xd.Modes.Count - 4);
                }
            }

            foreach (Mode m in xd.Modes)
            {
                bool isKvm = false;
                // Any mode whose display name contains "KVM" is left out of both the offered list
                // and the index list.
                if (m.Display.Contains("KVM"))
                {
                    isKvm = true;
                }
                if (!isKvm)
                {
                    havePIDs.Add(m.PID);
                    // The current PID and the excluded PID are counted in `havePIDs` but not
                    // offered as choices.
                    if (m.PID != xd.PID && m.PID != excludedPid)
                    {
                        String thisPt = m.PID.ToString();
                        foreach (Endpoint e2 in m.Endpoints)
                        {
                            // Endpoint "4" is never named in the entry text.
                            if (e2.ID != "4")
                            {
                                // `j` counts only entries that were added, so `PtIndex` points to
                                // the first offered entry that has endpoint "5".
                                if (e2.ID == "5" && PtIndex == -1)
                                {
                                    PtIndex = j;
                                }
                                // A mode with PID 1234 and endpoints A and B yields the entry
                                // "1234 | A | B".
                                thisPt = thisPt + " | " + e2.Name;
                            }
                        }
                        endPts.Add(thisPt);
                        j = j + 1;
                    }
                }
            }
            // The sort makes the byte sent below a rank. For `{1029, 1027, 1028}`, choosing 1029
            // sends 2.
            havePIDs.Sort();

            string cx = "This action will reinitialize MW3.1.  This action may result in a new script if one does not exist for the chosen PID/Unit ID.  Select desired endpoint combination from the list of those available and wait for the New device plugged message.";
            if (PtIndex == -1)
            {
                // If no entry has endpoint "5", the first entry is preselected.
                PtIndex = 0;
            }

            string passIDstr = endPts[PtIndex];
            string result = MyMessageBox.ShowBox(cx, "Change PID & Endpoints", "", "", "&OK", "&Cancel", endPts, ref passIDstr);

            if (result == "3")
            {
                List<byte> bData = new List<byte>();
                bData.Clear();

                if (xd.Type == (byte)HardwareType.Keywall)
                {
                    bData.Add((byte)MW.HWDataID.conv);
                    // Takes the text up to one character before '|', which drops the space. For
                    // "1029 | A", `IndexOf` gives 5 and `Substring(0, 4)` gives "1029".
                    int pid = Convert.ToInt32(passIDstr.Substring(0, passIDstr.IndexOf('|') - 1));
                    // If the PID is not found, only the leading ID byte is sent.
                    for (int i = 0; i < havePIDs.Count; i++)
                    {
                        if (pid == havePIDs[i])
                        {
                            bData.Add((byte)i);
                            break;
                        }
                    }
                }
                else if (xd.Type == (byte)HardwareType.NeverKeys)
                {
                    string cx2 = "Move program switch up, red dot showing."; 
                    string pswitchresult = MyMessageBox.ShowBox(cx2, "Change PID & Endpoints", "", "", "&OK", "&Cancel");
                    // For this type no PID is sent, only the `hwbet` ID. Cancelling the switch
                    // prompt returns before anything is written.
                    if (pswitchresult == "3")
                    {
                        bData.Add((byte)MW.HWDataID.hwbet);
                    }
                    else
                    {
                        return;
                    }
                }
                else if (xd.Type == (byte)HardwareType.Keypad)
                {
                    // Only PID 210 keypads send a conversion report; other keypad PIDs write an
                    // empty list.
                    if (xd.PID == 210)
                    {
                        bData.Add((byte)MW.HWDataID.conv);
                        int pid = Convert.ToInt32(passIDstr.Substring(0, passIDstr.IndexOf('|') - 1));
                        for (int i = 0; i < havePIDs.Count; i++)
                        {
                            if (pid == havePIDs[i])
                            {
                                bData.Add((byte)i);
                                break;
                            }
                        }
                    }
                }

                // `DeviceWasConverted` is reset before the write. The device reference is then
                // dropped and the view closed, because the device comes back as a new plug event.
                xd.DeviceWasConverted = 0;
                WriteDeviceDatas(xd, bData);
                xd = null;
                this.CloseToolStripMenuItem_Click(this, null);
           }
        }

        private void buttonSaveBacklighting_Click(object sender, EventArgs e)
        {
            // The helper starts only if it exists in the start directory. It runs directly,
            // without the shell and without a new console window.
            if (File.Exists(MW.STARTDIR + "\\XKeysBacklight.exe"))
            {
                Process p = new Process();
                p.StartInfo.FileName = MW.STARTDIR + "\\XKeysBacklight.exe";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
            }
        }

        private void checkBoxBank1_CheckedChanged(object sender, EventArgs e)
        {
            // `updatingUnitData` blocks writes while the form itself sets the checkbox, so only a
            // user click reaches the device.
            if (updatingUnitData == false) //only from main gui click
            {
                List<byte> bData = new List<byte>();
                bData.Clear();
                // This is a three-byte report: 0xB6, then bank index 0, then 0xFF when checked or
                // 0x00 when cleared.
                bData.Add(0xB6);
                bData.Add(0x00);
                if (checkBoxBank1.Checked)
                {
                    bData.Add(0xFF);
                }
                else
                {
                    bData.Add(0x00);
                }
                WriteDeviceDatas(xd, bData);
            }
        }

        private void checkBoxBank2_CheckedChanged(object sender, EventArgs e)
        {
            if (updatingUnitData == false) //only from main gui click
            {
                List<byte> bData = new List<byte>();
                bData.Clear();
                // This is the same report as for bank 1, with bank index 1 instead of 0.
                bData.Add(0xB6);
                bData.Add(0x01);
                if (checkBoxBank2.Checked)
                {
                    bData.Add(0xFF);
                }
                else
                {
                    bData.Add(0x00);
                }
                WriteDeviceDatas(xd, bData);
            }
        }

        private void numericUpDownBank_ValueChanged(object sender, EventArgs e)
        {
            // Both numeric values are read on every change, so each report carries the current
            // values of both controls. There is no `updatingUnitData` guard here.
            List<byte> bData = new List<byte>();
            bData.Clear();
            bData.Add(0xBB);
            bData.Add((byte)numericUpDownBank1.Value);
            bData.Add((byte)numericUpDownBank2.Value);
            WriteDeviceDatas(xd, bData);
        }

        private void CharacterMaptoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The path is built from the `windir` environment variable; if charmap.exe is not in
            // system32, nothing starts.
            string windir = System.Environment.GetEnvironmentVariable("windir");
            if (File.Exists(windir + "\\system32\\charmap.exe"))
            {
                Process p = new Process();
                p.StartInfo.FileName = windir + "\\system32\\charmap.exe";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
            }
        }

        private void MouseUtilitytoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This launches like the backlight helper: only if the file exists in the start
            // directory, without shell execute.
            if (File.Exists(MW.STARTDIR + "\\MouseButtonTest.exe"))
            {
                Process p = new Process();
                p.StartInfo.FileName = MW.STARTDIR + "\\MouseButtonTest.exe";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
            }
        }

        /// <summary>
        /// Sets one backlight entry on Keywall devices only; other types and a null device are
        /// ignored.
        /// </summary>
        private void BlinkRGBLED(int blindex, int state, int r, int g, int b)
        {
            if (xd != null)
            {
                if (xd.Type == (byte)HardwareType.Keywall)
                {
                    byte[] OutBuf = null;
                    // The buffer size comes from the device's `WriteLength`, which must be at
                    // least 8 for the fields set below.
                    OutBuf = new byte[PIdevices[xd.DevID].WriteLength];

                    for (int i = 0; i < PIdevices[xd.DevID].WriteLength; i++)
                    {
                        OutBuf[i] = 0;
                    }
                    OutBuf[0] = 0x00;
                    // The layout is: byte 1 is 0xA5, byte 2 is the index, bytes 4 to 6 are red,
                    // green and blue, and byte 7 is the state.
                    OutBuf[1] = 0xA5;
                    OutBuf[2] = (byte)blindex;
                    OutBuf[3] = 0x00;
                    OutBuf[4] = (byte)r;
                    OutBuf[5] = (byte)g;
                    OutBuf[6] = (byte)b;
                    OutBuf[7] = (byte)state;

                    int retv = 404;
                    // The write is retried for as long as `WriteData` returns 404; any other
                    // return value ends the loop.
                    while (retv == 404)
                    {
                        retv = PIdevices[xd.DevID].WriteData(OutBuf);
                    }
                }
            }
        }

        /// <summary>
        /// The menu check state decides the action. When turning on, it starts the flashing timer
        /// and, on Keywall devices, saves the current backlight colour and sets it to white. When
        /// turning off, it stops the timer and restores the saved colour.
        /// </summary>
        private void BlinkDevicetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (BlinkDevicetoolStripMenuItem.Checked == false)
            {
                deviceBlinking = true;
                // The first tick comes after 500 ms, then one every 300 ms. The `Flasher3` object
                // starts with state 0, so the first tick writes 1 to LED 3001.
                FlashLedTimer = new System.Threading.Timer(FlashLEDTimerEvent2, new Flasher3(xd, 3001, 0), 500, 300);

                //save rgb info here.  write to device and send request for value.  read result, save.
                if (xd != null)
                {
                    // `offset2` is read from the `SetBacklightRGB` control byte whose `Cid` is
                    // 10001. If none is found, it stays 0.
                    int index2 = 10001;
                    int offset2 = 0;
                    bool has2 = false;
                    for (int j = 0; j < xd.OutputType.OutputReport.Count(); j++)
                    {
                        if (xd.OutputType.OutputReport.Keys[j] == "SetBacklightRGB")
                        {
                            has2 = true;
                            for (int i = 0; i < xd.OutputType.OutputReport.Values[j].ControlBytes.Count(); i++)
                            {
                                if (xd.OutputType.OutputReport.Values[j].ControlBytes[i].Cid == index2)
                                {
                                    offset2 = (byte)xd.OutputType.OutputReport.Values[j].ControlBytes[i].Value;
                                    break;
                                }
                            }
                        }
                    }

                    if (xd.Type == (byte)HardwareType.Keywall)
                    {
                        if (has2)
                        {
                            // The two device flags are saved and forced for the query, then
                            // restored after the reply handling below.
                            bool suppressDupl = PIdevices[xd.DevID].suppressDuplicateReports;
                            bool never = PIdevices[xd.DevID].callNever;
                            PIdevices[xd.DevID].callNever = true;
                            PIdevices[xd.DevID].suppressDuplicateReports = false;
                            byte[] OutBuf = null;
                            OutBuf = new byte[PIdevices[xd.DevID].WriteLength];
                            for (int i = 0; i < PIdevices[xd.DevID].WriteLength; i++)
                            {
                                OutBuf[i] = 0;
                            }

                            OutBuf[0] = 0x00;
                            // This query report sends 0xA7 with the offset; its reply is
                            // recognised by 0xA7 at byte 2.
                            OutBuf[1] = 0xA7;
                            OutBuf[2] = (byte)offset2;
                            //send it, get response
                            int retv = 404;
                            while (retv == 404)
                            {
                                retv = PIdevices[xd.DevID].WriteData(OutBuf);
                            }

                            byte[] inBuf = null;
                            int count = 0;
                            inBuf = new byte[80];
                            int wresult = PIdevices[xd.DevID].BlockingReadData(ref inBuf, 100);
                            // The wait continues while reads succeed with other reports or return
                            // 304. A 304 adds 100 to the counter and any other pass adds 1, so
                            // eleven 304s in a row, or 1001 non-matching reports, end the wait.
                            // Any other return code ends it at once.
                            while ((wresult == 0 && inBuf[2] != 0xA7) || wresult == 304)
                            {
                                if (wresult == 304)
                                {
                                    count = count + 99;
                                }
                                count = count + 1;
                                if (count > 1000)
                                {
                                    break;
                                }
                                wresult = PIdevices[xd.DevID].BlockingReadData(ref inBuf, 100);
                            }
                            //have response r,g,b
                            if (wresult == 0 && inBuf[2] == 0xA7)
                            {
                                savergbRed = (int)inBuf[4];
                                savergbGreen = (int)inBuf[5];
                                savergbBlue = (int)inBuf[6];
                            }

                            PIdevices[xd.DevID].suppressDuplicateReports = suppressDupl;
                            PIdevices[xd.DevID].callNever = never;

                            // Sets backlight index 0 to white with state 1 while blinking.
                            BlinkRGBLED(0, 1, 255, 255, 255);
                        }
                    }
                }
 
                BlinkDevicetoolStripMenuItem.Checked = true;
            }
            else
            {
                // `deviceBlinking` is cleared as well, so a tick that is already running disposes
                // nothing further and simply stops toggling.
                FlashLedTimer.Dispose();
                deviceBlinking = false;
                //restore rgb info
                if (savergbRed != -1)
                {
                    BlinkRGBLED(0, 0, savergbRed, savergbGreen, savergbBlue);
                }
                BlinkDevicetoolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// Runs on a timer thread. Each tick flips `Flasher3.state` and writes it to LED 3001. Once
        /// `deviceBlinking` is false, the callback disposes the shared timer itself.
        /// </summary>
        private void FlashLEDTimerEvent2(object obj)
        {
            if (MainGUI.deviceBlinking == true)
            {
                Flasher3 Tobj = (Flasher3)obj;
                XKDevice xdev = Tobj.xkdevice;
                if (Tobj.state == 1)
                {
                    Tobj.state = 0;
                    FormMain.SetLEDBits(xdev, 3001, Convert.ToByte(0));
                }
                else
                {
                    Tobj.state = 1;
                    FormMain.SetLEDBits(xdev, 3001, Convert.ToByte(1));
                }
            }
            else
            {
                if (MainGUI.FlashLedTimer != null)
                {
                    MainGUI.FlashLedTimer.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns false only when the dialog result is "4". Null devices, Keypad types, no
        /// differences and every other path return true. Differences are tracked in three flags:
        /// macros (mp), blockers (bk) and multi-key (mk).
        /// </summary>
        private bool CompareHWMacrosForDifferences(bool onenter)
        {
            if (xd != null)
            {
                if (xd.Type != (byte)HardwareType.Keypad)
                {
                    bool foundmp = false;
                    bool foundbk = false; 
                    bool foundmk = false; 
                    // Every button is checked; finding a difference does not end the loop.
                    for (int i = 0; i < xd.XKControl.XKbutton.Count(); i++)
                    {
                        if (xd.XKControl.XKbutton[i].MacroHW_dev != null && xd.XKControl.XKbutton[i].MacroHW_scr != null)
                        {
                            // A different count alone marks a macro difference without comparing
                            // entries.
                            if (xd.XKControl.XKbutton[i].MacroHW_scr.Count() != xd.XKControl.XKbutton[i].MacroHW_dev.Count())
                            {
                                foundmp = true;
                            }
                            else
                            {
                                for (int j = 0; j < xd.XKControl.XKbutton[i].MacroHW_scr.Count(); j++)
                                {
                                    // Hex strings are compared without regard to case, so "0a" and
                                    // "0A" count as equal.
                                    if (xd.XKControl.XKbutton[i].MacroHW_scr[j].Hex.ToUpper() != xd.XKControl.XKbutton[i].MacroHW_dev[j].Hex.ToUpper())
                                    {
                                        foundmp = true;
                                    }
                                }
                            }
                        }
                        else if (xd.XKControl.XKbutton[i].MacroHW_scr != null || xd.XKControl.XKbutton[i].MacroHW_dev != null)
                        {
                            if (xd.XKControl.XKbutton[i].MacroHW_scr != null)
                            {
                                if (xd.XKControl.XKbutton[i].MacroHW_scr.Count > 0)
                                {
                                    foundmp = true;
                                }
                            }
                            else if (xd.XKControl.XKbutton[i].MacroHW_dev != null)
                            {
                                if (xd.XKControl.XKbutton[i].MacroHW_dev.Count > 0)
                                {
                                    foundmp = true;
                                }
                            }
                        }

                        // Blocked and MultiKey states are compared with their hardware copies only
                        // on Keywall devices.
                        if (xd.Type == (byte)HardwareType.Keywall)
                        {
                            if (xd.XKControl.XKbutton[i].Blocked != xd.XKControl.XKbutton[i].BlockedHW)
                            {
                                foundbk = true;
                            }
                            if (xd.XKControl.XKbutton[i].MultiKey != xd.XKControl.XKbutton[i].MultiKeyHW)
                            {
                                foundmk = true;
                            }
                        }
                    }

                    // A counter value of 0 forces the matching flag even when no button differs.
                    if (blockersremoved == 0)
                    {
                        foundbk = true;
                    }
                    if (largekeyremoved == 0)
                    {
                        foundmk = true;
                    }

                    if (foundmp || foundbk || foundmk)
                    {   //have differences
                        string cx = "";

                        string name1 = "&Yes";
                        string name2 = "&No";
                        string name3 = "&Cancel";
                        // When only blocker or multi-key flags are set, the result is "2" with
                        // `onenter` cleared, which goes straight to the write path below with no
                        // dialog.
                        if (!foundmp && foundmk != false && foundbk != false)
                        {   //blockers and large key differences
                            //reload script, no popup
                            cx = "2"; //yes
                            onenter = false;
                        }
                        else if (!foundmp && foundmk != false && foundbk == false)
                        {   //large key differences
                            //reload script, no popup
                            cx = "2"; //yes
                            onenter = false;
                        }
                        else if (!foundmp && foundmk == false && foundbk != false)
                        {   //blockers differences
                            //reload script, no popup
                            cx = "2"; //yes
                            onenter = false;
                        }
                        else if (foundmp && foundmk == false && foundbk == false)
                        {   //MultiPress Differences
                            if (onenter)
                            {
                                name1 = "    &Read Device";
                                name2 = "&Write to Device";
                                cx = MyMessageBox.ShowBox("Differences were detected between the hardware mode macros currently in the device and those in the script.\n\nPlease select an action.\n\nRead will copy the macros from the device to the script.\nWrite will copy the macros from the script to the device.\nCancel will do nothing, you can chose Read Device or Write to Device from the File menu at a later time."
                                , "Script Out of Alignment with Device", "", name1, name2, name3, 2);
                            }
                            else
                            {
                                name1 = "&Write to Device";
                                cx = MyMessageBox.ShowBox("Differences were detected in the hardware mode macros.  Write changes to device?", "Script Out of Alignment with Device", "", name1, name2, name3, 1);
                            }
                        }
                        else if (foundmp && foundmk != false && foundbk == false)
                        {   //MultiPress, Large key Differences
                            if (onenter)
                            {
                                name1 = "    &Read Device";
                                name2 = "&Write to Device";
                                cx = MyMessageBox.ShowBox("Differences were detected between the hardware mode macros currently in the device and those in the script.\n\nPlease select an action.\n\nRead will copy the macros from the device to the script.\nWrite will copy the macros from the script to the device.\nCancel will do nothing, you can chose Read Device or Write to Device from the File menu at a later time."
                                , "Script Out of Alignment with Device", "", name1, name2, name3, 2);
                            }
                            else
                            {
                                name1 = "&Write to Device";
                                cx = MyMessageBox.ShowBox("Differences were detected in the hardware mode macros.  Write changes to device?", "Script Out of Alignment with Device", "", name1, name2, name3, 1);
                            }
                        }
                        else if (foundmp && foundmk == false && foundbk != false)
                        {   //MultiPress, Blockers Differences
                            if (onenter)
                            {
                                name1 = "    &Read Device";
                                name2 = "&Write to Device";
                                cx = MyMessageBox.ShowBox("Differences were detected between the hardware mode macros currently in the device and those in the script.\n\nPlease select an action.\n\nRead will copy the macros from the device to the script.\nWrite will copy the macros from the script to the device.\nCancel will do nothing, you can chose Read Device or Write to Device from the File menu at a later time."
                                , "Script Out of Alignment with Device", "", name1, name2, name3, 2);
                            }
                            else
                            {
                                name1 = "&Write to Device";
                                cx = MyMessageBox.ShowBox("Differences were detected in the hardware mode macros.  Write changes to device?", "Script Out of Alignment with Device", "", name1, name2, name3, 1);
                            }
                        }
                        else if (foundmp)
                        {   //MultiPress, Large key , Blockers
                            if (foundmk)
                            {
                                if (foundbk)
                                {
                                    if (onenter)
                                    {
                                        name1 = "    &Read Device";
                                        name2 = "&Write to Device";
                                        cx = MyMessageBox.ShowBox("Differences were detected between the hardware mode macros currently in the device and those in the script.\n\nPlease select an action.\n\nRead will copy the macros from the device to the script.\nWrite will copy the macros from the script to the device.\nCancel will do nothing, you can chose Read Device or Write to Device from the File menu at a later time."
                                        , "Script Out of Alignment with Device", "", name1, name2, name3, 2);
                                    }
                                    else
                                    {
                                        name1 = "&Write to Device";
                                        cx = MyMessageBox.ShowBox("Differences were detected in the hardware mode macros.  Write changes to device?", "Script Out of Alignment with Device", "", name1, name2, name3, 1);
                                    }
                                }
                            }
                        }

                        if (cx == "4")
                        {
                            return false;
                        }
                        else if (cx == "3")
                        {
                            // Outside the entry check, "3" returns true without touching the
                            // device.
                            if (!onenter)
                            {
                                return true;
                            }
                            //write script to device
                            string xdfile = xd.ScriptPath + "bk";
                            string name1a = "&Write to Device";
                            string name2a = "&Cancel";
                            string cx2 = MyMessageBox.ShowBox("Hardware macros in the device will be overwritten with those in the script.\n\nMacros will be backed up to " + xdfile, "Confirm", "", "", name1a, name2a, 0);
                            if (cx2 == "4")
                            {
                                return true;
                            }
                            else
                            {
                                // The device is read first with the backup flag set, and then the
                                // write handler runs.
                                backuphwmacros = true;
                                ReadDevice(false, false, false, false);

                                WriteTotoolStripMenuItem_Click(this, null);
                            }
                        }
                        else if (cx == "2")
                        {
                            if (!onenter)
                            {
                                backuphwmacros = true;
                                // When both counters are -1, the device is read before writing.
                                // Otherwise they are reset to -1 without a read, so the next
                                // comparison does not force the flags again.
                                if (blockersremoved == -1 && largekeyremoved == -1)
                                {
                                    ReadDevice(false, false, false, false);
                                }
                                else
                                {
                                    blockersremoved = -1;
                                    largekeyremoved = -1;
                                }
                                WriteTotoolStripMenuItem_Click(this, null);
                                return true;
                            }

                            string xdfile2 = xd.ScriptPath + "bk";
                           
                            string name1a = "&Read Device";
                            string name2a = "&Cancel";
                            string cx2 = MyMessageBox.ShowBox("Hardware macros in the script will be overwritten with those in the device.\n\nCurrent script will be backed up to " + xdfile2, "Confirm", "", "", name1a, name2a, 0);
                            if (cx2 == "4")
                            {
                                return true;
                            }
                            else
                            {
                                // The script copy overwrites any earlier backup before the read
                                // replaces the script's hardware macros.
                                File.Copy(xd.ScriptPath, xdfile2, true);
                                SetMouseCursor(this, Cursors.WaitCursor);

                                // After the device read, the hardware and software macros are
                                // reloaded so the form shows the new script.
                                ReadDevice(true, false, true, true);
                                LoadMacros_HW_Script();
                                LoadMacros_SW();
                                SetMouseCursor(this, Cursors.Default);
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return true; //comparison of hw macros against device macros.
        }
        private void BackupHWMacroScript()
        {
        }

        private void toolStripMenuItemRestrictAll_Click(object sender, EventArgs e)
        {
            if (xd == null)
            {
                return;
            }

            // Waits 50 ms before reading `ScriptSource`.
            Thread.Sleep(50);

            List<string> newlines = Util.SplitScrLines(xd.ScriptSource);

            foreach (XKButton xkbk in xd.XKControl.XKbutton)
            {
                if (xkbk.ImagePaths.Count > 0)
                {
                    // Finds the first line that the matcher built from "Case <CID>" accepts. Only
                    // buttons with images are marked in the script.
                    int index = newlines.FindIndex(0, new Predicate<string>(new stringMatcher("Case " + xkbk.CID.ToString()).Match));
                    // The hyphens are literal in this pattern, so this is a plain substring test
                    // that stops the suffix being added twice.
                    if (!Regex.IsMatch(newlines[index], "-restricted-"))
                    {
                        newlines[index] = newlines[index] + "-restricted-"; 
                    }
                }
                // Every button is flagged restricted, including those without images, whose script
                // lines are left unchanged.
                xkbk.Restricted = true;
            }
            string newscrsrc="";
            MW.ScriptLinesToString(newlines, ref newscrsrc);

            xd.ScriptSource = newscrsrc;
            
            UpdateSelectedDevice(null, true);
            UpdateScriptInfo();
            ImageMapsRefresh();
        }

        private void toolStripMenuItemUnRestrictAll_Click(object sender, EventArgs e)
        {
            if (xd == null)
            {
                return;
            }
            Thread.Sleep(50);
            List<string> newlines = Util.SplitScrLines(xd.ScriptSource);
            foreach (XKButton xkbk in xd.XKControl.XKbutton)
            {
                if (xkbk.ImagePaths.Count > 0)
                {
                    int index = newlines.FindIndex(0, new Predicate<string>(new stringMatcher("Case " + xkbk.CID.ToString()).Match));
                    if (Regex.IsMatch(newlines[index], "-restricted-"))
                    {
                        // `Replace` removes every occurrence of the suffix on that line.
                        newlines[index] = newlines[index].Replace("-restricted-", "");
                    }
                }
                // Every button is cleared, matching Restrict All, which sets the flag on all
                // buttons.
                xkbk.Restricted = false;
            }
            string newscrsrc = "";
            MW.ScriptLinesToString(newlines, ref newscrsrc);

            xd.ScriptSource = newscrsrc;

            UpdateSelectedDevice(null, true);
            UpdateScriptInfo();
            ImageMapsRefresh();

        }

        private void toolStripMenuItemDeviceFinder_Click(object sender, EventArgs e)
        {
            // Starts DeviceFinder only if it exists next to the application; otherwise the click
            // does nothing.
            if (File.Exists(MW.STARTDIR + "\\DeviceFinder.exe"))
            {
                Process p = new Process();
                p.StartInfo.FileName = MW.STARTDIR + "\\DeviceFinder.exe";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
            }
        }

        /// <summary>
        /// For rotatable devices, rotates both layout images 90° clockwise in place. It then fits
        /// the preview inside the given box while keeping its aspect ratio. Button paths are not
        /// changed here; `rotateButtonCoordinates` does that.
        /// </summary>
        private void RotateCoordinates(XKDevice xkd, bool loading, int imageBoxwidth, int imageBoxheight)
        {
            if (xkd != null)
            {
                if (xkd.Rotatable)
                {
                    Bitmap bitmap = (Bitmap)IM.Image;
                    bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    IM.Image = bitmap;

                    double heightratio = Convert.ToDouble(imageBoxheight) / Convert.ToDouble(IM.Image.Size.Height);
                    double widthratio = Convert.ToDouble(imageBoxwidth) / Convert.ToDouble(IM.Image.Size.Width);
                    // Uses the smaller ratio. For a 400x300 box and a rotated 200x400 image, the
                    // ratios are 0.75 (height) and 2 (width), so the size becomes 150 wide by 300
                    // high.
                    if (heightratio > widthratio)
                    {
                        IM.Height = Convert.ToInt32(Convert.ToDouble(IM.Image.Size.Height) * widthratio);
                        IM.Width = imageBoxwidth;
                    }
                    else
                    {
                        IM.Width = Convert.ToInt32(Convert.ToDouble(IM.Image.Size.Width) * heightratio);
                        IM.Height = imageBoxheight;
                    }

                    Bitmap bitmap2 = (Bitmap)IMFull.Image;
                    bitmap2.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    IMFull.Image = bitmap2;
                    // The full-size view always takes the rotated image's exact size.
                    IMFull.Size = new System.Drawing.Size(IMFull.Image.Width, IMFull.Image.Height);

                    // While loading, the stored angle is already in the script, so only user
                    // rotations advance it and write it back.
                    if (loading == false)
                    {
                        int rd = xkd.RotationDegree;
                        rd = rd + 90;
                        // Angles step 0, 90, 180, 270 and back to 0; only 360 is wrapped.
                        if (rd == 360)
                        {
                            rd = 0;
                        }
                        xkd.RotationDegree = rd;
                        UpdateScriptRotation(rd);
                    }
                }
            }
        }

        /// <summary>
        /// Turns every button outline in both views by 90° in place. Each point (x, y) maps to
        /// (Width − y, x) using the control's current width. With a width of 150, (10, 20) becomes
        /// (130, 10).
        /// </summary>
        private void rotateButtonCoordinates()
        {
            foreach (ButtonLayout xLayoutbtn in IM.DeviceLayout)
            {
                GraphicsPath hPath = xLayoutbtn.PathData;
                Matrix translateMatrix = new Matrix();
                // Rotation is applied before translation, because the rotation alone would move
                // the points to negative x.
                translateMatrix.Rotate(90, MatrixOrder.Append);
                translateMatrix.Translate(IM.Width, 0, MatrixOrder.Append);
                hPath.Transform(translateMatrix);
            }

            foreach (ButtonLayout xLayoutbtn in IMFull.DeviceLayout)
            {
                GraphicsPath hPath = xLayoutbtn.PathData;
                Matrix translateMatrix = new Matrix();
                translateMatrix.Rotate(90, MatrixOrder.Append);
                translateMatrix.Translate(IMFull.Width, 0, MatrixOrder.Append);
                hPath.Transform(translateMatrix);
            }
        }
    }
}
