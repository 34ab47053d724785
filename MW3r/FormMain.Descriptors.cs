/*
 * Handles the tray menu's exit and about actions, shuts down every device on exit, and runs the
 * HID exchange that asks a device for its descriptor report and reads named values out of it. Each
 * descriptor reader builds a request from the device's output-report configuration and writes it
 * until WriteData stops returning 404. It then reads in 100 ms blocking reads until the byte at
 * the configured descriptor position holds the expected value, or gives up once a retry budget is
 * spent. While a request whose first two bytes are 0 and 214 is pending, the device's callNever
 * and suppressDuplicateReports settings are overridden and then put back before the method
 * returns. Results go back to the caller and are also stored on the device object or in shared
 * static fields such as keymapstart, locked and uidReadError.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MWLib;
using ControlLib;
using System.IO;
using System.Linq;
using Interfaces;
using System.ServiceModel;
using System.Diagnostics;

#region PIE HID Net
using PIEHid32Net;
#endregion

namespace MW3r
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, MW3
    {
        #region Event Handlers

        /// <summary>
        /// Asks for confirmation before shutting down, because software macros stop working once
        /// the application exits.
        /// </summary>
        private void toolStripMenuItem_Exit_Click(object sender, EventArgs e)
        {
            // The last four arguments label up to four buttons, and the two empty strings leave
            // the first two unlabeled.
            string result = MyMessageBox.ShowBox("Software macros require MacroWorks 3.1 to be running.  Are you sure you want to exit?",
                "Confirm Exit", "", "", "E&xit", "&Cancel");
            // Only the result "3" leads to termination; null or any other result leaves the
            // application running. TerminateApp is marked Conditional("RELEASE"), so in a build
            // without that symbol the compiler removes this call and the menu item does nothing.
            if (result != null && result.Equals("3"))
                TerminateApp();
        }

        /// <summary> Terminates the application, and unloads the main assembly. </summary>
        [Conditional("RELEASE")]
        public static void TerminateApp()
        {
            // Walks the list from the end so that removing the current device does not shift the
            // indices still to be visited.
            for (int i = XKdevices.Count() - 1; i >= 0; i--)
            {
                Int32[] cIDarray = new Int32[3];
                cIDarray[0] = XKdevices[i].PID;
                cIDarray[1] = -1;
                cIDarray[2] = XKdevices[i].UID;
                // Looks the device up again by PID and UID rather than using XKdevices[i]
                // directly; the entry at index 1 of the array is set to -1 but is never read.
                XKDevice xkd = MW.GetXKDevice(XKdevices, cIDarray[0], cIDarray[2], true);

                if (xkd != null)
                {
                    if (xkd.ScriptInterface != null)
                    {
                        // A device whose script reports a successful unload (true) is neither
                        // unlocked nor removed; only a false result, or a device with no script
                        // interface, leads to unlocking and removal.
                        if (xkd.ScriptInterface.ScriptUnload() == false)
                        {
                            MW.UnlockScriptFile(ref xkd);
                            XKdevices.Remove(xkd);
                        }
                    }
                    else
                    {
                        MW.UnlockScriptFile(ref xkd);
                        XKdevices.Remove(xkd);
                    }
                }
            }

            // Deletes the pipe and script-source files stored beside the local settings file. Each
            // delete is guarded by an existence check, so a missing file is skipped instead of
            // raising an exception.
            if (File.Exists(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + @"\pipeR.ini"))
                File.Delete(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + @"\pipeR.ini");

            if (File.Exists(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + @"\pipeG.ini"))
                File.Delete(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + @"\pipeG.ini");

            if (File.Exists(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + @"\scriptsource.txt"))
                File.Delete(Path.GetDirectoryName(MW.PATH_LOCALAPPSETTING) + @"\scriptsource.txt");

            // Interfaces are closed only after the device loop, and the tray icon is disposed
            // before the process exits.
            CloseInterfaceAll();

            // Disposing the icon before Environment.Exit removes it from the notification area
            // immediately; Environment.Exit(0) then ends the process with exit code 0.
            _formMain.sysTrayIcon.Dispose();
            Environment.Exit(0);
        }

        
        private void toolStripMenuItem_About_Click(object sender, EventArgs e)
        {
            MW.ShowAbout(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// All four watcher handlers (changed, created, deleted, renamed) rescan the whole plugin
        /// folder and replace Plugins with the new result, rather than adjusting the list for the
        /// single file that changed.
        /// </summary>
        private void fsw_plugin_Changed(object sender, FileSystemEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER));
        }
        private void fsw_plugin_Created(object sender, FileSystemEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER));
        }
        private void fsw_plugin_Deleted(object sender, FileSystemEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER));
        }
        private void fsw_plugin_Renamed(object sender, RenamedEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(MW.STARTDIR, MW.PLUGIN_FOLDER));
        }
        /// <summary>
        /// Pulls one device descriptor value from a RailDriver.  The device
        /// is specified by the caller, while the descriptor name is taken from
        /// the list given as a parameter.
        /// </summary>
        /// <param name="xkd">Specified XKDevice</param>
        /// <param name="DescNames">List of desriptor names from device</param>
        /// <returns>List of integers containing the descriptor value.</returns>
        public static List<int> GetDeviceDescriptor(XKDevice xkd, List<string> DescNames)
        {
            // A null device gives null rather than an empty list. The same null is also returned
            // after a read error 307 or a timeout, so callers cannot tell these cases apart by the
            // result.
            if (xkd == null)
                return null;

            int cDevID = xkd.DevID;
            List<int> cRV = new List<int>();
            int cRetryCnt = 0;

            // bMask holds the byte position and the expected value that identify a descriptor
            // reply. If the Descriptors entry has several pairs, only the last one is kept; if
            // there is none, both bytes stay 0, so the reply is checked at byte 0 for the value 0.
            Byte[] bMask = new Byte[2];
            Byte[] cReportWrite = new Byte[PIEdevices[cDevID].WriteLength];
            Byte[] cReportRead = new Byte[PIEdevices[cDevID].ReadLength];
            SortedDictionary<string, string> devInfo = new SortedDictionary<string, string>();
            if (xkd.InputType.InputReport.ContainsKey(InputReport.Descriptors.ToString()))
            {
                foreach (var keyPair in xkd.InputType.InputReport[InputReport.Descriptors.ToString()])
                {
                    bMask[0] = keyPair.Key;
                    bMask[1] = Convert.ToByte(keyPair.Value);
                }
            }

            // The request starts as all zeros, and each configured byte position is filled with
            // its value; any position that is not configured stays 0.
            foreach (KeyValuePair<byte, byte> elem in LookupOutputReport(xkd, OutputReport.Request))
            {
                cReportWrite[elem.Key] = elem.Value;
            }

            // The original settings are saved before the override so that every exit path below
            // can restore them.
            bool PIERetryFlag = PIEdevices[cDevID].callNever;
            bool PIEDuplicateFlag = PIEdevices[cDevID].suppressDuplicateReports;

            // The override applies only when the configured request has 0 in byte 0 and 214 in
            // byte 1. Any other request leaves the device settings unchanged, and the later
            // restore steps are skipped under the same test.
            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
            {
                PIEdevices[cDevID].callNever = true;
                PIEdevices[cDevID].suppressDuplicateReports = false;
            }

            // Writes repeat for as long as WriteData returns 404; there is no cap on retries here,
            // so a device that keeps returning 404 keeps this loop running.
            int cRetVal = 404;
            while (cRetVal == 404)
                cRetVal = PIEdevices[cDevID].WriteData(cReportWrite);

            // The blocking read is only started once the write loop has finished.
            int cErrVal = PIEdevices[cDevID].BlockingReadData(ref cReportRead, 100);

            // Operator precedence groups this as (read returned 0 AND mask byte differs) OR error
            // 304. Reading continues past unrelated reports and through 304 results, and stops on
            // a matching report or on any other error code.
            while ((cErrVal == 0) && (cReportRead[bMask[0]] != bMask[1]) || cErrVal == 304)
            {
                // A 304 adds 99 and then 1, so each 304 costs 100 against the limit of 1000 while
                // each non-matching report costs 1. For example, ten 304 results in a row bring
                // the count to 1000, and the eleventh pushes it past the limit.
                if (cErrVal == 304)
                    cRetryCnt = cRetryCnt + 99;
                cRetryCnt++;
                if (cRetryCnt > 1000)       // Appx 100 seconds
                {
                    cErrVal = PIEdevices[xkd.DevID].ReadLast(ref cReportRead);

                    break;
                }
                cErrVal = PIEdevices[cDevID].BlockingReadData(ref cReportRead, 100);
            }

            // After the budget runs out, the last report is read into the buffer but not used,
            // because cRetryCnt is above 1000 and this branch returns null.
            if (cErrVal == 307 || cRetryCnt > 1000)
            {
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[cDevID].callNever = PIERetryFlag;
                    PIEdevices[cDevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                return null;
            }

            byte SizeMSB = 0;
            byte SizeLSB = 0;
            // the Unit ID is read from its own descriptor element, or else once from the Unit ID byte
            bool unitIDAdded = xkd.DescriptorData.Exists(d => d.Name == "UnitID");

            // unitIDAdded starts true when the configuration already has a "UnitID" element, so
            // the fallback below is skipped and the named element supplies the value. Values are
            // added in DescriptorData order, not in the order of DescNames.
            foreach (DescriptorInfo dscElem in xkd.DescriptorData)
            {
                if (DescNames.Contains(dscElem.Name))
                {
                    // A Bit of 0 or more selects a single flag, giving 1 or 0; for example, Bit 3
                    // tests the mask 8. A Bit of -1 returns the whole byte.
                    if (dscElem.Bit > -1)
                    {
                        if ((cReportRead[dscElem.Byte] & (byte)Math.Pow(2, dscElem.Bit)) != 0)
                            cRV.Add(1);
                        else
                            cRV.Add(0);
                    }
                    else
                        cRV.Add(cReportRead[dscElem.Byte]);
                }
                else if (DescNames.Contains("UnitID") && !unitIDAdded)
                {
                    // The fallback adds the unit ID byte at the position of the first element
                    // whose name is not requested, and the flag stops it from being added again.
                    cRV.Add(cReportRead[xkd.unitIDByte]);
                    unitIDAdded = true;
                }
                if (dscElem.Name == "Outsize") SizeMSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "ReportSize") SizeLSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "EepromSizeMSB") SizeMSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "EepromSizeLSB") SizeLSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "Version")
                {
                    var foo = cReportRead[dscElem.Byte];
                }

                // The size is recalculated after every element from the bytes found so far. For
                // example, an MSB of 255 and an LSB of 255 give 65535, the only value that sets
                // MemoryCapacity.
                int SizeNumber = SizeMSB * 256 + SizeLSB;
                if (SizeNumber == 65535)
                    xkd.MemoryCapacity = SizeNumber;
            }

            // The layout values are taken from fixed positions in the reply, and only for the
            // request whose first two bytes are 0 and 214. They are stored on the device object,
            // not in the returned list.
            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
            {
                PIEdevices[cDevID].callNever = PIERetryFlag;
                PIEdevices[cDevID].suppressDuplicateReports = PIEDuplicateFlag;
                xkd.KeyMapStart = cReportRead[4];
                xkd.Layer2Offset = cReportRead[5];
                xkd.MaxCols = cReportRead[8];
                // Byte 16 is the high byte and byte 15 the low byte; for example, 2 and 16 give
                // 528.
                xkd.MaxAddressToRead = (256 * cReportRead[16]) + cReportRead[15];
            }
            return cRV;
        }

        /// <summary>
        /// Writes data to a RailDriver device.
        /// </summary>
        /// <param name="xkd">Specified XKDevice</param>
        /// <param name="Wdata">Data to be sent to device</param>
        /// <returns>Integer indicating status of operation</returns>
        public static int WriteDeviceData(XKDevice xkd, List<byte> Wdata)
        {
            // Returns -1 for a null device or a failed write and 0 on success. The code accepts no
            // other results.
            int cRV = -1;
                if (xkd == null)
                    return -1;


                int cDevID = xkd.DevID;

                Byte[] bMask = new Byte[2];
                Byte[] cReportWrite = new Byte[PIEdevices[cDevID].WriteLength];
                // Byte 0 holds the output report value, and the caller's data starts at byte 1.
                // Wdata may therefore hold at most WriteLength - 1 bytes; a longer list makes the
                // array index throw.
                cReportWrite[0] = xkd.OutputType.ReportValue;
                for (int x = 0; x < Wdata.Count; x++)
                {
                    cReportWrite[x + 1] = Wdata[x];
                }
                // Retries while WriteData returns 404, as the descriptor readers do. Any other
                // non-zero code is turned into -1.
                cRV = 404;
                while (cRV == 404)
                    cRV = PIEdevices[cDevID].WriteData(cReportWrite);
                if (cRV != 0)
                    cRV = -1;
            return cRV;
        }

        /// <summary>
        /// Pulls one device descriptor value from a RailDriver.  The device
        /// is specified by the caller, as is the descriptor name.
        /// </summary>
        /// <param name="xkd">Specified XKDevice</param>
        /// <param name="DescName">Desriptor name from device</param>
        /// <returns>Integer containing the descriptor value.</returns>
        public static int GetDeviceDescriptor(XKDevice xkd, string DescName)
        {
            // Returns -1 for a null device or a device with DevID -1, before PIEdevices is
            // indexed. Note that -1 can also be a real result when the name is not found.
            if (xkd == null)
                return -1;

            int cDevID = xkd.DevID;
            // A DevID of -1 is rejected here because it would be an invalid index into PIEdevices.
            if (cDevID == -1)
                return -1;
            int cRV = -1;
            int cRetryCnt = 0;

            Byte[] bMask = new Byte[2];
            Byte[] cReportWrite = new Byte[PIEdevices[cDevID].WriteLength];
            Byte[] cReportRead = new Byte[PIEdevices[cDevID].ReadLength];
            SortedDictionary<string, string> devInfo = new SortedDictionary<string, string>();
            List<DescriptorInfo> dscInfo = new List<DescriptorInfo>();
            // Takes the reply byte position and expected value the same way as the list overload,
            // and only the last pair is kept.
            if (xkd.InputType.InputReport.ContainsKey(InputReport.Descriptors.ToString()))
            {
                foreach (var keyPair in xkd.InputType.InputReport[InputReport.Descriptors.ToString()])
                {
                    bMask[0] = keyPair.Key;
                    bMask[1] = Convert.ToByte(keyPair.Value);
                }
            }

            bool tPIDexception = false;

            // PID 210 gets its own raw request before the configured one. Its reply decides
            // whether the six combination modes are added to xkd.Modes.
            if(xkd.PID==210)
            {
                tPIDexception = true;
                bool callNeverBefore = PIEdevices[cDevID].callNever;
                  PIEdevices[cDevID].callNever = true;
                Int32 ret;

                // The whole write buffer is cleared so that only bytes 0 and 1 carry values. This
                // buffer is filled again from the configured request further below.
                for (int i = 0; i < PIEdevices[cDevID].WriteLength; i++)
                {
                    cReportWrite[i] = 0;
                }
                cReportWrite[0] = 0;
                cReportWrite[1] = 214;  //0xd6 always descriptors!
                ret = 404;
                while (ret == 404)
                {
                    ret = PIEdevices[cDevID].WriteData(cReportWrite);
                }

                int descErrVal;
                int timeoutcount = 0;
                byte[] buf = null;

                // The reply goes into a separate 80-byte buffer, so cReportRead is not touched.
                // The expected reply has 214 at byte 2.
                buf = new byte[80];
                buf[1] = 0;
                descErrVal = PIEdevices[cDevID].BlockingReadData(ref buf, 100);
                // Uses the same retry accounting as the other readers: each 304 costs 100 and each
                // other report costs 1, with a cap of 1000. Only callNever was overridden here,
                // not suppressDuplicateReports.
                while ((descErrVal == 0) && (buf[2] != 214)
                    || descErrVal == 304)
                {
                    if (descErrVal == 304)
                    {
                        timeoutcount = timeoutcount + 99;
                    }
                    timeoutcount++;

                    if (timeoutcount > 1000)       // 100 seconds
                    {
                        break;
                    }
                    descErrVal = PIEdevices[cDevID].BlockingReadData(ref buf, 100);
                }
                // callNever is restored whether the loop matched, timed out or stopped on an error
                // code.
                PIEdevices[cDevID].callNever = callNeverBefore;

                // Modes are added only if the wait did not run out, byte 12 of the reply echoes
                // 210, and byte 14 is not 53. After a timeout or error the buffer holds whatever
                // the last read left, so the byte tests run on that data.
                if (timeoutcount <= 1000 && buf[12] == 210 && buf[14] != 53)
                {
                    Mode mode7 = new Mode();
                    mode7.Default = false;
                    mode7.Display = "";
                    Endpoint point7 = new Endpoint();
                    point7.ID = "1";
                    point7.Name = "Keyboard";
                    mode7.Endpoints.Add(point7);
                    MWLib.Endpoint point8 = new Endpoint();
                    point8.ID = "6";
                    point8.Name = "Multimedia";
                    mode7.Endpoints.Add(point8);
                    MWLib.Endpoint point9 = new Endpoint();
                    point9.ID = "5";
                    point9.Name = "PI Consumer";
                    mode7.Endpoints.Add(point9);          
                    MWLib.Endpoint point10 = new Endpoint();
                    point10.ID = "4";
                    point10.Name = "SplatOutput";
                    mode7.Endpoints.Add(point10);          
                    mode7.Name = "Combination1";
                    mode7.PID = 1471;
                    xkd.Modes.Add(mode7);

                    Mode mode8 = new Mode();
                    mode8.Default = false;
                    mode8.Display = "";
                    Endpoint point11 = new Endpoint();
                    point11.ID = "1";
                    point11.Name = "Keyboard (boot)";
                    mode8.Endpoints.Add(point11);
                    MWLib.Endpoint point12 = new Endpoint();
                    point12.ID = "6";
                    point12.Name = "Multimedia";
                    mode8.Endpoints.Add(point12);
                    MWLib.Endpoint point13 = new Endpoint();
                    point13.ID = "5";
                    point13.Name = "PI Consumer";
                    mode8.Endpoints.Add(point13);
                    MWLib.Endpoint point14 = new Endpoint();
                    point14.ID = "4";
                    point14.Name = "SplatOutput";
                    mode8.Endpoints.Add(point14);
                    mode8.Name = "Combination2";
                    mode8.PID = 1472;
                    xkd.Modes.Add(mode8);

                    Mode mode9 = new Mode();
                    mode9.Default = false;
                    mode9.Display = "";
                    Endpoint point15 = new Endpoint();
                    point15.ID = "1";
                    point15.Name = "Keyboard";
                    mode9.Endpoints.Add(point15);
                    MWLib.Endpoint point16 = new Endpoint();
                    point16.ID = "2";
                    point16.Name = "Joystick";
                    mode9.Endpoints.Add(point16);
                    MWLib.Endpoint point17 = new Endpoint();
                    point17.ID = "5";
                    point17.Name = "PI Consumer";
                    mode9.Endpoints.Add(point17);
                    MWLib.Endpoint point18 = new Endpoint();
                    point18.ID = "4";
                    point18.Name = "SplatOutput";
                    mode9.Endpoints.Add(point18);
                    mode9.Name = "Combination3";
                    mode9.PID = 1473;
                    xkd.Modes.Add(mode9);

                    Mode mode10 = new Mode();
                    mode10.Default = false;
                    mode10.Display = "";
                    Endpoint point19 = new Endpoint();
                    point19.ID = "2";
                    point19.Name = "Joystick";
                    mode10.Endpoints.Add(point19);
                    MWLib.Endpoint point20 = new Endpoint();
                    point20.ID = "3";
                    point20.Name = "Mouse (a)";
                    mode10.Endpoints.Add(point20);
                    MWLib.Endpoint point21 = new Endpoint();
                    point21.ID = "5";
                    point21.Name = "PI Consumer";
                    mode10.Endpoints.Add(point21);
                    MWLib.Endpoint point22 = new Endpoint();
                    point22.ID = "4";
                    point22.Name = "SplatOutput";
                    mode10.Endpoints.Add(point22);
                    mode10.Name = "Combination4";
                    mode10.PID = 1474;
                    xkd.Modes.Add(mode10);

                    Mode mode11 = new Mode();
                    mode11.Default = false;
                    mode11.Display = "";
                    Endpoint point23 = new Endpoint();
                    point23.ID = "1";
                    point23.Name = "Keyboard (boot)";
                    mode11.Endpoints.Add(point23);
                    MWLib.Endpoint point24 = new Endpoint();
                    point24.ID = "3";
                    point24.Name = "Mouse (a)";
                    mode11.Endpoints.Add(point24);
                    MWLib.Endpoint point25 = new Endpoint();
                    point25.ID = "5";
                    point25.Name = "PI Consumer";
                    mode11.Endpoints.Add(point25);
                    MWLib.Endpoint point26 = new Endpoint();
                    point26.ID = "4";
                    point26.Name = "SplatOutput";
                    mode11.Endpoints.Add(point26);
                    mode11.Name = "Combination5";
                    mode11.PID = 1475;
                    xkd.Modes.Add(mode11);

                    Mode mode12 = new Mode();
                    mode12.Default = false;
                    mode12.Display = "";
                    Endpoint point27 = new Endpoint();
                    point27.ID = "1";
                    point27.Name = "Keyboard";
                    mode12.Endpoints.Add(point27);
                    MWLib.Endpoint point28 = new Endpoint();
                    point28.ID = "2";
                    point28.Name = "Joystick";
                    mode12.Endpoints.Add(point28);
                    MWLib.Endpoint point29 = new Endpoint();
                    point29.ID = "3";
                    point29.Name = "Mouse (a)";
                    mode12.Endpoints.Add(point29);
                    MWLib.Endpoint point30 = new Endpoint();
                    point30.ID = "6";
                    point30.Name = "Multimedia";
                    mode12.Endpoints.Add(point30);
                    MWLib.Endpoint point31 = new Endpoint();
                    point31.ID = "5";
                    point31.Name = "PI Consumer";
                    mode12.Endpoints.Add(point31);
                    MWLib.Endpoint point32 = new Endpoint();
                    point32.ID = "4";
                    point32.Name = "SplatOutput";
                    mode12.Endpoints.Add(point32);
                    mode12.Name = "Combination6";
                    mode12.PID = 1476;
                    xkd.Modes.Add(mode12);                    
                }
            }
            else if (xkd.PID > 1470 && xkd.PID < 1477)
            {
                // A device in the PID range 1471 to 1476 gets a mode with PID 210 placed at the
                // front of its Modes list, ahead of any modes it already has.
                Mode mode13 = new Mode();
                mode13.Default = false;
                mode13.Display = "";
                Endpoint point33 = new Endpoint();
                point33.ID = "5";
                point33.Name = "PI Consumer";
                mode13.Endpoints.Add(point33);
                MWLib.Endpoint point34 = new Endpoint();
                point34.ID = "4";
                point34.Name = "SplatOutput";
                mode13.Endpoints.Add(point34);
                mode13.Name = "Original RailDriver";
                mode13.PID = 210;
                // Using Insert at index 0 rather than Add makes this mode the first one in the
                // list.
                xkd.Modes.Insert(0, mode13);
            }

            foreach (KeyValuePair<byte, byte> elem in LookupOutputReport(xkd, OutputReport.Request))
            {
                cReportWrite[elem.Key] = elem.Value;
            }

            // From here on the flow matches the list overload: save the flags, override them for
            // the request whose first two bytes are 0 and 214, then write.
            bool PIERetryFlag = PIEdevices[cDevID].callNever;
            bool PIEDuplicateFlag = PIEdevices[cDevID].suppressDuplicateReports;
            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
            {
                PIEdevices[cDevID].callNever = true;
                PIEdevices[cDevID].suppressDuplicateReports = false;
            }
            int cRetVal = 404;
            while (cRetVal == 404)
                cRetVal = PIEdevices[cDevID].WriteData(cReportWrite);
            // PIEHIDerror is a shared static field that this method does not set before this
            // point, so a 408 that was left in it from earlier also makes the call fail here.
            if (PIEHIDerror == 408)
            {
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[cDevID].callNever = PIERetryFlag;
                    PIEdevices[cDevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                return -1;
            }

            // The retry budget is 3000 here, three times the list overload's limit, and timedOut
            // records whether it ran out.
            int cErrVal = PIEdevices[cDevID].BlockingReadData(ref cReportRead, 100);
            bool timedOut = false;

            while ((cErrVal == 0) && (cReportRead[bMask[0]] != bMask[1]) || cErrVal == 304)
            {
                if (cErrVal == 304)
                    cRetryCnt = cRetryCnt + 99;
                cRetryCnt++;
                if (cRetryCnt > 3000)       // Appx 300 seconds
                {
                    cErrVal = PIEdevices[cDevID].ReadLast(ref cReportRead);
                    timedOut = true;
                    break;
                }
                cErrVal = PIEdevices[cDevID].BlockingReadData(ref cReportRead, 100);
            }

            // The PIEHIDerror checks read the shared field again after the reads, so a 309 or 408
            // stored in it during the wait also ends in failure.
            if (cErrVal == 307 || PIEHIDerror == 309 || PIEHIDerror == 408)
            {
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[cDevID].callNever = PIERetryFlag;
                    PIEdevices[cDevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                // The assignment stores -1 in PIEHIDerror and returns -1, which clears the stored
                // 309 or 408 for the next call.
                return PIEHIDerror = -1;
            }
            // This branch is reached only when ReadLast did not return 307, since the check above
            // runs first.
            if (timedOut == true)
            {
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[cDevID].callNever = PIERetryFlag;
                    PIEdevices[cDevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                return -1;
            }

            byte SizeMSB = 0;
            byte SizeLSB = 0;

            // Each element with a matching name overwrites cRV, so a later duplicate name wins. If
            // nothing matches and the name is not "UnitID", the result stays -1.
            foreach (DescriptorInfo dscElem in xkd.DescriptorData)
            {
                if (DescName == dscElem.Name)
                {
                    if (dscElem.Bit > -1)
                    {
                        if ((cReportRead[dscElem.Byte] & (byte)Math.Pow(2, dscElem.Bit)) != 0)
                            cRV = 1;
                        else
                            cRV = 0;
                    }
                    else
                        cRV = cReportRead[dscElem.Byte];
                }
                else if (DescName == "UnitID")
                {
                    // When "UnitID" is requested, every element with a different name sets the
                    // same unit ID byte. If an element is actually named "UnitID", the branch
                    // above reads it instead.
                    cRV = cReportRead[xkd.unitIDByte];
                }

                if (dscElem.Name == "Outsize") SizeMSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "ReportSize") SizeLSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "EepromSizeMSB") SizeMSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "EepromSizeLSB") SizeLSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "Version")
                {
                    var foo = cReportRead[dscElem.Byte];
                }

                // The size rule is the same as in the list overload: only a combined size of 65535
                // (MSB 255, LSB 255) sets MemoryCapacity.
                int SizeNumber = SizeMSB * 256 + SizeLSB;
                if (SizeNumber == 65535)
                    xkd.MemoryCapacity = SizeNumber;
            }

            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
            {
                PIEdevices[cDevID].callNever = PIERetryFlag;
                PIEdevices[cDevID].suppressDuplicateReports = PIEDuplicateFlag;
            }
            // For a PID 210 device, tPIDexception blocks the layout update even when the
            // configured request is 0 and 214. The flags above are still restored.
            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214 && (tPIDexception == false)))
            {
                xkd.KeyMapStart = cReportRead[4];
                xkd.Layer2Offset = cReportRead[5];
                xkd.MaxCols = cReportRead[8];
                xkd.MaxAddressToRead = (256 * cReportRead[16]) + cReportRead[15];
            }
            return cRV;
        }

        /// <summary>
        /// Reads from a raw Device using an explicit PIEdevices index, loading both the reply mask
        /// and the descriptor layout from configuration. Results go to the return value and to
        /// shared static fields rather than to a device object.
        /// </summary>
        private static int GetDeviceDescriptor(Device device, Int32 DevID, string DescName)
        {
            if (device == null)
                return -1;

            int cRV = -1;
            int cRetryCnt = 0;

            Byte[] bMask = new Byte[2];
            Byte[] cReportWrite = new Byte[PIEdevices[DevID].WriteLength];
            Byte[] cReportRead = new Byte[PIEdevices[DevID].ReadLength];
            SortedDictionary<string, string> devInfo = new SortedDictionary<string, string>();
            SortedList<string, SortedList<byte, string>> devInput = new SortedList<string, SortedList<byte, string>>();
            List<DescriptorInfo> dscInfo = new List<DescriptorInfo>();


            // The input report table from configuration takes the place of
            // xkd.InputType.InputReport. Its last Descriptors pair supplies the mask.
            MW.GetInputReportsFromConfig(device, ref devInput);

            if (devInput.ContainsKey(InputReport.Descriptors.ToString()))
            {
                foreach (var keyPair in devInput[InputReport.Descriptors.ToString()])
                {
                    bMask[0] = keyPair.Key;
                    bMask[1] = Convert.ToByte(keyPair.Value);
                }
            }


            foreach (KeyValuePair<byte, byte> elem in LookupOutputReport(device, OutputReport.Request))
            {
                cReportWrite[elem.Key] = elem.Value;
            }

            bool PIERetryFlag = PIEdevices[DevID].callNever;
            bool PIEDuplicateFlag = PIEdevices[DevID].suppressDuplicateReports;
            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
            {
                PIEdevices[DevID].callNever = true;
                PIEdevices[DevID].suppressDuplicateReports = false;
            }

            int cRetVal = 404;
            while (cRetVal == 404)
                cRetVal = PIEdevices[DevID].WriteData(cReportWrite);

            // Each failure path writes a short code and reason to uidReadError before returning
            // -1, so the caller can tell which step failed: 1 for write, 2 for read error, 3 for
            // timeout.
            if (PIEHIDerror == 408)
            {
                // The same shared PIEHIDerror check as the XKDevice overload, but this overload
                // does not clear the field afterwards.
                uidReadError = "1 408";
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[DevID].callNever = PIERetryFlag;
                    PIEdevices[DevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                return -1;
            }

            int cErrVal = PIEdevices[DevID].BlockingReadData(ref cReportRead, 100);
            bool timedOut = false;

            // Retry accounting is the same as in the other readers, with a limit of 3000. Unlike
            // the XKDevice overload, PIEHIDerror values 309 and 408 are not checked after the
            // wait.
            while ((cErrVal == 0) && (cReportRead[bMask[0]] != bMask[1]) || cErrVal == 304)
            {
                if (cErrVal == 304)
                    cRetryCnt = cRetryCnt + 99;
                cRetryCnt++;
                if (cRetryCnt > 3000)       // Appx 300 seconds
                {
                    cErrVal = PIEdevices[DevID].ReadLast(ref cReportRead);
                    timedOut = true;
                    break;
                }
                cErrVal = PIEdevices[DevID].BlockingReadData(ref cReportRead, 100);
            }

            // A 307 from either the blocking read or ReadLast is reported as code 2, and it takes
            // priority over the timeout path.
            if (cErrVal == 307)
            {
                uidReadError = "2 307";
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[DevID].callNever = PIERetryFlag;
                    PIEdevices[DevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                return -1;
            }
            if (timedOut)
            {
                uidReadError = "3 timed out";
                if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
                {
                    PIEdevices[DevID].callNever = PIERetryFlag;
                    PIEdevices[DevID].suppressDuplicateReports = PIEDuplicateFlag;
                }
                return -1;
            }

            // The descriptor layout is loaded from configuration only after a reply has arrived,
            // so early failures never read it.
            MW.GetDescriptorDataFromConfig(device, ref dscInfo);

            byte SizeMSB = 0;
            byte SizeLSB = 0;
            // versionByte stays -1 when no "Version" element exists, so the lock test below is
            // skipped and locked keeps its previous value.
            int versionByte = -1;

            bool foundMsbKeymapstart = false;
            bool foundlayer2offset = false;

            // Element handling matches the single-name overload. This overload also records
            // firmwareVersion and notes whether the MSB keymap and layer-2 offset elements are
            // present.
            foreach (DescriptorInfo dscElem in dscInfo)
            {
                if (DescName == dscElem.Name)
                {
                    if (dscElem.Bit > -1)
                    {
                        if ((cReportRead[dscElem.Byte] & (byte)Math.Pow(2, dscElem.Bit)) != 0)
                            cRV = 1;
                        else
                            cRV = 0;
                    }
                    else
                        cRV = cReportRead[dscElem.Byte];
                }
                else if (DescName == "UnitID")
                {
                    // The unit ID position comes from the device's general input data rather than
                    // from an XKDevice field.
                    cRV = cReportRead[device.input.generalData.unitID.Byte];
                }

                // firmwareVersion and versionByte take the same byte; versionByte is the one used
                // by the lock test.
                if (dscElem.Name == "Version") firmwareVersion = cReportRead[dscElem.Byte];
                if (dscElem.Name == "Outsize") SizeMSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "ReportSize") SizeLSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "EepromSizeMSB") SizeMSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "EepromSizeLSB") SizeLSB = cReportRead[dscElem.Byte];
                if (dscElem.Name == "Version") versionByte = cReportRead[dscElem.Byte];

                int SizeNumber = SizeMSB * 256 + SizeLSB;
                if (SizeNumber == 65535)
                    device.MemoryCapacity = SizeNumber;

                if (dscElem.Name == "MSBKeymapstart")
                    foundMsbKeymapstart = true;

                if (dscElem.Name == "MSBLayer2Offset")
                    foundlayer2offset = true;
            }

            // The test runs only when locking is set and the firmware version is at least that
            // value; otherwise locked is left as it was.
            if (locking > -1 && versionByte >= locking)
            {
                // Tests the last byte of the reply: locked when its high four bits are all set and
                // the byte is not 0xFF. For example, 0xF3 gives locked true, while 0xFF and 0xE0
                // both give locked false.
                if ((byte)(cReportRead[PIEdevices[DevID].ReadLength - 1] & 0xF0) == 0xF0 && cReportRead[PIEdevices[DevID].ReadLength - 1] != 0xFF)
                {
                        locked = true;
                }
                else
                    locked = false;
            }

            // The layout fields are static, not per device, so each successful 0 and 214 read
            // replaces the values from the previous device.
            if ((cReportWrite[0] == 0) && (cReportWrite[1] == 214))
            {
                PIEdevices[DevID].callNever = PIERetryFlag;
                PIEdevices[DevID].suppressDuplicateReports = PIEDuplicateFlag;
                keymapstart = cReportRead[4];
                // The MSB bytes at positions 14 and 17 are used only when configuration names
                // them; otherwise they are set to 0, so stale values from an earlier device do not
                // remain.
                if (foundMsbKeymapstart)
                    keymapstartmsb = cReportRead[14];
                else
                    keymapstartmsb = 0;
                layer2offset = cReportRead[5];
                if (foundlayer2offset)
                    layer2offsetmsb = cReportRead[17];
                else
                    layer2offsetmsb = 0;
                maxcols = cReportRead[8];
                // Same layout as the other overloads: byte 16 is the high byte and byte 15 the low
                // byte; for example, 1 and 0 give 256.
                maxaddresstoread = (256 * cReportRead[16]) + cReportRead[15];
            }
            return cRV;
        }

        /// <summary>
        /// Builds a map from byte position to value for an LED control report. Because
        /// SortedList.Add throws on a duplicate key, no two entries (including the report ID byte)
        /// may share a position.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(Device device, int CID, bool state, OutputReport r)
        {
            SortedList<byte, byte> lb = new SortedList<byte, byte>();
            lb.Add(device.output.IDByte, device.output.Value);
            // Any report type other than Control returns only the report ID entry.
            if (r == OutputReport.Control)
            {
                foreach (CommandByte cb in device.output.SetLed.CommandBytes)
                {
                    lb.Add((byte)cb.Byte, (byte)cb.Value);
                }
                foreach (ControlByte controlByte in device.output.SetLed.ControlBytes)
                {
                    // Only control bytes for the given CID are added. When state is false, nothing
                    // is added for that control, so its byte stays 0 in the report the caller
                    // builds from this map.
                    if (controlByte.Cid == CID)
                    {
                        byte tbyte = (byte)controlByte.Byte;
                        // The bit number becomes a single-bit mask; for example, Bit 5 gives 32.
                        // Two controls for the same CID on the same byte would cause the Add below
                        // to throw rather than combining their bits.
                        byte tbit = (byte)Math.Pow(2, (double)controlByte.Bit);
                        if (state)
                            lb.Add(tbyte, tbit);
                    }
                }
            }
            return lb;
        }

        /// <summary>
        /// Builds the descriptor request map: the report ID entry plus the SendDescriptor command
        /// bytes, which the readers copy position by position into a zeroed write buffer.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(Device device, OutputReport r)
        {
            SortedList<byte, byte> lb = new SortedList<byte, byte>();
            lb.Add(device.output.IDByte, device.output.Value);
            // Any report type other than Request returns only the report ID entry.
            if (r == OutputReport.Request)
            {
                foreach (CommandByte cb in device.output.SendDescriptor.CommandBytes)
                {
                    lb.Add((byte)cb.Byte, (byte)cb.Value);
                }
            }
            return lb;
        }

        /// <summary>
        /// Builds the unit ID write map: the report ID entry, the SetUID command bytes, and val at
        /// every control byte position.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(Device device, byte val, OutputReport r)
        {
            SortedList<byte, byte> lb = new SortedList<byte, byte>();
            lb.Add(device.output.IDByte, device.output.Value);
            if (r == OutputReport.UniID)
            {
                foreach (CommandByte cb in device.output.SetUID.CommandBytes)
                {
                    lb.Add((byte)cb.Byte, (byte)cb.Value);
                }
                // Every control byte receives the same val whatever its configured value, so a new
                // unit ID is written to each listed position.
                foreach (ControlByte controlByte in device.output.SetUID.ControlBytes)
                {
                    lb.Add((byte)controlByte.Byte, val);
                }
            }
            return lb;
        }

        #endregion
    }
}
