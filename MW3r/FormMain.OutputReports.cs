/*
 * Builds output reports for connected devices and writes them through PIEdevices, and manages the
 * tray menu of devices and the conversion of hardware-mode devices. Most report methods follow one
 * pattern: a zeroed buffer sized to the device's WriteLength is filled from a LookupOutputReport
 * map of byte offsets to values, then written in a loop that repeats while WriteData returns 404.
 * The tray methods pass device data through menu item names. TaskBarAddDevice encodes a device
 * into an item Name, SelectDevice_taskbar decodes it, and ConvertHWModeDevices leaves a
 * lastdevices snapshot and a savedevicewasconverted value that TaskBarAddDevice uses when the
 * converted device shows up again. The LED methods keep each device's stored XKled states in step
 * with what they send.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using ControlLib;
using Interfaces;
using MWLib;
using PIEHid32Net;

#endregion

namespace MW3r
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, MW3
    {
        #region OutputReports

        /// <summary>
        /// Sends the blink report; offsets the lookup does not name stay zero.
        /// </summary>
        private void BlinkDisplay(XKDevice xkd)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
            foreach (var lookup in LookupOutputReport(xkd, 0, OutputReport.Blink))
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            // The write repeats for as long as WriteData returns 404, so the call blocks until the
            // device stops answering 404; any other return value ends the loop and is not
            // examined.
            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        /// <summary>
        /// status is handed to the RFIDEnableDisable lookup as its parameter; that lookup decides
        /// which byte and value it becomes.
        /// </summary>
        private void EnableDisableReader(XKDevice xkd, byte status)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
            foreach (var lookup in LookupOutputReport(xkd, status, OutputReport.RFIDEnableDisable))
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        /// <summary>
        /// PageNumber is the parameter of the UserLCDPageData lookup, so the report names one
        /// stored page.
        /// </summary>
        private void ShowPreSavedMessage(XKDevice xkd, byte PageNumber)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
            foreach (var lookup in LookupOutputReport(xkd, PageNumber, OutputReport.UserLCDPageData))
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        /// <summary>
        /// Clears a row by writing a single space, which WriteLCD pads to sixteen spaces; the
        /// backlight value is sent with it, so a clear also sets that row's backlight.
        /// </summary>
        private void ClearLCD(XKDevice xkd, int row, int backlight)
        {
            WriteLCD(xkd, " ", row, backlight);
        }
        /// <summary>
        /// Uses the parameterless ClearLCD lookup, while ClearLCD above goes through WriteLCD
        /// instead.
        /// </summary>
        private void ClearLCDObsolete(XKDevice xkd)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
            foreach (var lookup in LookupOutputReport(xkd, OutputReport.ClearLCD))
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        /// <summary>
        /// Sends serial data in packets: byte 1 is 0xD8, byte 2 the payload length (at most 32),
        /// and the payload starts at byte 3. Type 0 sends the message characters, type 2 parses
        /// colon-separated hex fields, and any other type parses colon-separated decimal fields. An
        /// empty message sends nothing.
        /// </summary>
        private void sendRS232(XKDevice xkd, string message, int type)
        {
            if(message == "")
            {
                return;
            }

            if(type == 0)
            {
                //string - 32 chars at a time
                List<string> strings = new List<string>();
                // Cuts the message into 32-character chunks: for 70 characters i takes 0, 32 and
                // 64, giving chunks of 32, 32 and 6. When exactly 32 remain, the else branch takes
                // them, so no empty chunk follows.
                for(int i= 0; i<message.Length; i+= 32)
                {
                    if(i+32 < message.Length)
                    {
                        strings.Add(message.Substring(i, 32));
                    }
                    else
                    {
                        strings.Add(message.Substring(i));
                    }
                }

                foreach(string s in strings)
                {
                    var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
                    // Bytes 0 to 35 cover the header and the largest payload (bytes 3 to 34), so
                    // WriteLength must be at least 36 or this loop throws
                    // IndexOutOfRangeException.
                    for(int j = 0; j< 36; j++)
                    {
                        reportdata[j] = 0;
                    }
                    reportdata[0] = 0;
                    reportdata[1] = 0xD8;
                    reportdata[2] = (byte)s.Length;
                    for(int j = 0; j<s.Length; j++)
                    {
                        // Each char is cast to byte, which keeps only its low 8 bits.
                        reportdata[j + 3] = (byte)s[j];
                    }

                    var pieresult = 404;
                    while (pieresult == 404)
                    {
                        pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                    }
                }
            }
            else if(type != 2)
            {
                //decimal
                List<byte> bytes = new List<byte>();
                var tempstring = message;

                // Splits on ':' and trims each field, so "10: 20 :255" yields 10, 20 and 255. A
                // trailing colon just ends the loop because the remainder trims to empty.
                // Convert.ToByte throws FormatException for a non-number, such as the empty field
                // in "1::2", and OverflowException for a value above 255.
                while (tempstring.Length > 0)
                {
                    var index = tempstring.IndexOf(":");
                    if (index == -1)
                    {
                        bytes.Add(Convert.ToByte(tempstring.Trim()));
                        tempstring = "";
                    }
                    else
                    {
                        var pair = tempstring.Substring(0, index);
                        bytes.Add(Convert.ToByte(pair.Trim()));
                        tempstring = tempstring.Remove(0, index + 1).Trim();
                    }
                }

                // Counts one packet plus one more for each 32-step start j that has more than 32
                // bytes after it. For 70 bytes, j = 0 and j = 32 count and j = 64 does not, giving
                // 3 packets; exactly 64 bytes gives 2.
                int numpackets = 1;
                for (int j = 0; j < bytes.Count; j += 32)
                {
                    if (j + 32 < bytes.Count)
                    {
                        numpackets++;
                    }
                }

                // j0 counts the full packets already sent, so the next one starts at bytes[32 *
                // j0]. One buffer is reused, and its first 36 bytes are zeroed again before each
                // packet.
                int j0 = 0;
                var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
                while (numpackets > 0)
                {
                    // The last packet carries whatever is left: for 70 bytes with j0 = 2, that is
                    // 70 - 64 = 6. The length byte also serves as the copy bound.
                    if (numpackets == 1)
                    {
                        for (int j = 0; j < 36; j++)
                        {
                            reportdata[j] = 0;
                        }
                        reportdata[0] = 0;
                        reportdata[1] = 0xD8;
                        reportdata[2] = (byte)(bytes.Count - (32 * j0));
                        for (int j = 0; j < reportdata[2]; j++)
                        {
                            reportdata[j + 3] = bytes[j + (32 * j0)];
                        }

                        var pieresult = 404;
                        while (pieresult == 404)
                        {
                            pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                        }

                        numpackets--;
                    }
                    else
                    {
                        // Every packet before the last carries exactly 0x20 (32) bytes.
                        for (var j = 0; j < 36; j++)
                        {
                            reportdata[j] = 0;
                        }
                        reportdata[0] = 0;
                        reportdata[1] = 0xD8;
                        reportdata[2] = 0x20;
                        for (int j = 0; j < 0x20; j++)
                        {
                            reportdata[j + 3] = bytes[j + (32 * j0)];
                        }

                        var pieresult = 404;
                        while (pieresult == 404)
                        {
                            pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                        }

                        j0++;
                        numpackets--;
                    }
                }
            }
            else if(type == 2)
            {
                //hex
                List<byte> bytes = new List<byte>();
                var tempstring = message;

                // Same field splitting as the decimal branch, except that each field is converted
                // by Util.HexToBin.
                while (tempstring.Length > 0)
                {
                    var index = tempstring.IndexOf(":");
                    if (index == -1)
                    {
                        bytes.Add(Util.HexToBin(tempstring.Trim()));
                        tempstring = "";
                    }
                    else
                    {
                        var pair = tempstring.Substring(0, index);
                        bytes.Add(Util.HexToBin(pair.Trim()));
                        tempstring = tempstring.Remove(0, index + 1).Trim();
                    }
                }

                // Packet counting and slicing work as in the decimal branch.
                int numpackets = 1;
                for (int j = 0; j < bytes.Count; j += 32)
                {
                    if (j + 32 < bytes.Count)
                    {
                        numpackets++;
                    }
                }

                int j0 = 0;
                var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];
                while (numpackets > 0)
                {
                    if (numpackets == 1)
                    {
                        for (int j = 0; j < 36; j++)
                        {
                            reportdata[j] = 0;
                        }
                        reportdata[0] = 0;
                        reportdata[1] = 0xD8;
                        reportdata[2] = (byte)(bytes.Count - (32 * j0));
                        for (int j = 0; j < reportdata[2]; j++)
                        {
                            reportdata[j + 3] = bytes[j + (32 * j0)];
                        }

                        var pieresult = 404;
                        while (pieresult == 404)
                        {
                            pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                        }

                        numpackets--;
                    }
                    else
                    {
                        for (var j = 0; j < 36; j++)
                        {
                            reportdata[j] = 0;
                        }
                        reportdata[0] = 0;
                        reportdata[1] = 0xD8;
                        reportdata[2] = 0x20;
                        for (int j = 0; j < 0x20; j++)
                        {
                            reportdata[j + 3] = bytes[j + (32 * j0)];
                        }

                        var pieresult = 404;
                        while (pieresult == 404)
                        {
                            pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                        }

                        j0++;
                        numpackets--;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one LCD row. The WriteLCDline lookup supplies the command bytes, then byte 2
        /// takes line, byte 3 takes backlight and bytes 4 to 19 take the text. SortedList.Add
        /// throws ArgumentException if the lookup already holds any of those offsets.
        /// </summary>
        private void WriteLCD(XKDevice xkd, string LCDmessage, int line, int backlight)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            //I need to pass the line number and backlight color
            var lookupData = LookupOutputReport(xkd, OutputReport.WriteLCDline);
            lookupData.Add(2, (byte)line);
            lookupData.Add(3, (byte)backlight);

            // Padding makes every write cover the whole 16-character row: "Hi" becomes "Hi" plus
            // 14 spaces. Longer text is cut to its first 16 characters.
            string spaces = "                ";
            if (LCDmessage.Length > 16)
            {
                LCDmessage = LCDmessage.Substring(0, 16);
            }
            LCDmessage += spaces.Substring(0, 16 - LCDmessage.Length);

            for (var i = 0; i < LCDmessage.Length; i++)
            {
                // Offsets run up to 4 + 15 = 19, so WriteLength must be greater than 19.
                lookupData.Add((byte)(4 + i), (byte)LCDmessage[i]);
            }

            foreach (var lookup in lookupData)
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }

        }

        /// <summary>
        /// Sends up to 32 characters as a chain of 0xED reports. The first report carries
        /// defaultTextPage (0 becomes 0x30) and up to three characters, later reports carry up to
        /// six, and a 0x03 byte ends the text. LCDmessage must hold at least one character, because
        /// an empty one reaches the three-character branch, where Substring throws.
        /// </summary>
        private void WriteLCDObsolete(XKDevice xkd, string LCDmessage, byte defaultTextPage = 0x00)
        {
            int pieresult = 0;

            string message = LCDmessage;

            byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            if (defaultTextPage == 0x00)
                defaultTextPage = 0x30;

            if (message.Length > 32)
                message = message.Substring(0, 32);

            // One or two characters fit in the first report, with 0x03 right after them; byte 2 is
            // 5 or 6 to match, and the method returns before the continuation loop.
            if (message.Length == 1)
            {
                reportdata[0x01] = 0xED;
                reportdata[0x02] = 0x05;
                reportdata[0x03] = 0x02;
                reportdata[0x04] = 0x59;
                reportdata[0x05] = defaultTextPage;
                reportdata[0x06] = (byte)message[0];
                reportdata[0x07] = 0x03;

                pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
                return;
            }
            else if (message.Length == 2)
            {
                reportdata[0x01] = 0xED;
                reportdata[0x02] = 0x06;
                reportdata[0x03] = 0x02;
                reportdata[0x04] = 0x59;
                reportdata[0x05] = defaultTextPage;

                string temp = message.Substring(0, 1);
                reportdata[0x06] = (byte)temp[0];
                temp = message.Substring(1, 1);
                reportdata[0x07] = (byte)temp[0];
                reportdata[0x08] = 0x03;

                pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }

                return;
            }
            else
            {
                // With three or more characters, the first three fill bytes 6 to 8 and the rest go
                // in later reports. With exactly three, a separate report with length 1 and only
                // 0x03 ends the text.
                reportdata[0x01] = 0xED;
                reportdata[0x02] = 0x06;
                reportdata[0x03] = 0x02;
                reportdata[0x04] = 0x59;
                reportdata[0x05] = defaultTextPage;
                for (int ii = 0; ii < 3; ii++)
                {
                    string temp = message.Substring(ii, 1);
                    reportdata[ii + 0x06] = (byte)temp[0];
                }

                pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }

                message = message.Substring(3, message.Length - 3);

                if (message.Length == 0)
                {
                    for (int i = 0x02; i < 0x09; i++)
                    {
                        reportdata[i] = 0x00;
                    }
                    reportdata[0x02] = 0x01;
                    reportdata[0x03] = 0x03;

                    pieresult = 404;
                    while (pieresult == 404)
                    {
                        pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                    }
                }
            }

            // rows is the remaining length divided by 6. Under 1 means a final short chunk,
            // exactly 1 means six remain, and anything else means more than six. For 20
            // characters, 17 remain after the first report: chunks of 6 and 6 go out, then 5
            // characters with 0x03 at byte 8 and length 6.
            double rows = 0.0;
            while (message.Length > 0)
            {
                rows = message.Length / 6.0;
                if (rows < 1)
                {
                    for (int i = 0x02; i < 0x09; i++)
                    {
                        reportdata[i] = 0x00;
                    }
                    // Byte 1 is set to 0xED again only here; the other branches rely on it still
                    // holding 0xED from the first report. Bytes 2 to 8 are cleared so stale
                    // characters cannot follow the terminator.
                    reportdata[0x01] = 0xED;
                    int count = message.Length;

                    for (int i = 0; i < count; i++)
                    {
                        string s = message.Substring(i, 1);
                        reportdata[i + 0x03] = (byte)s[0];
                    }

                    reportdata[count + 0x03] = 0x03;
                    reportdata[0x02] = (byte)Convert.ToInt16(count + 1);

                    pieresult = 404;
                    while (pieresult == 404)
                    {
                        pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                    }

                    message = "";
                }
                else if (rows == 1)
                {
                    // Six characters fill bytes 3 to 8 and leave no room for 0x03, so a separate
                    // length-1 report with just the terminator follows.
                    reportdata[0x02] = 0x06;
                    for (int i = 0; i < 6; i++)
                    {
                        string s = message.Substring(i, 1);
                        reportdata[i + 0x03] = (byte)s[0];
                    }

                    pieresult = 404;
                    while (pieresult == 404)
                    {
                        pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                    }

                    for (int i = 0x02; i < 0x09; i++)
                    {
                        reportdata[i] = 0x00;
                    }
                    reportdata[0x02] = 0x01;
                    reportdata[0x03] = 0x03;

                    pieresult = 404;
                    while (pieresult == 404)
                    {
                        pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                    }

                    message = "";
                }
                else if (message.Length > 6)
                {
                    // More than six remain: send six with length 6 and no terminator, then loop on
                    // the rest. The six characters overwrite every payload byte, so no clearing is
                    // needed.
                    reportdata[0x02] = 0x06;
                    for (int i = 0; i < 6; i++)
                    {
                        string s = message.Substring(i, 1);
                        reportdata[i + 0x03] = (byte)s[0];
                    }

                    pieresult = 404;
                    while (pieresult == 404)
                    {
                        pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                    }

                    message = message.Substring(6, message.Length - 6);
                }
            }
        }

        /// <summary>
        /// Only MK3 devices get a report; for any other type nothing is sent. bank1 and bank2 reach
        /// the LCD2FixedIntensity lookup as a two-item list in that order.
        /// </summary>
        private void SetBacklightIntensity(XKDevice xkd, int bank1, int bank2)
        {
            SortedList<byte, byte> lookupData = new SortedList<byte, byte>();
            byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            List<int> banks = new List<int>();
            banks.Add(bank1);
            banks.Add(bank2);

            if (xkd.Type == (byte)DevType.MK3)
            {
                lookupData = LookupOutputReport(xkd, banks, OutputReport.LCD2FixedIntensity);
                foreach (var lookup in lookupData)
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }

        /// <summary>
        /// MK3 only; the LCD2IntensityIncDec lookup receives the list in the order bank, incdec,
        /// wrap.
        /// </summary>
        private void IncrementalIntensity(XKDevice xkd, int bank, int incdec, int wrap)
        {
            SortedList<byte, byte> lookupData = new SortedList<byte, byte>();
            byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            List<int> commandbytes = new List<int>();
            commandbytes.Add(bank);
            commandbytes.Add(incdec);
            commandbytes.Add(wrap);

            if (xkd.Type == (byte)DevType.MK3)
            {
                lookupData = LookupOutputReport(xkd, commandbytes, OutputReport.LCD2IntensityIncDec);
                foreach (var lookup in lookupData)
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }

        /// <summary>
        /// MK3 only; the ToggleBacklight lookup gets null as its parameter.
        /// </summary>
        private void ToggleBacklight(XKDevice xkd)
        {
            SortedList<byte, byte> lookupData = new SortedList<byte, byte>();
            byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            if (xkd.Type == (byte)DevType.MK3)
            {
                lookupData = LookupOutputReport(xkd, null, OutputReport.ToggleBacklight);
                foreach (var lookup in lookupData)
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }

        /// <summary>
        /// beepstr is passed to Util.BinaryToDecimal only if it contains a '0' or '1' and has at
        /// most 8 characters, one byte's worth of digits; otherwise beepbyte stays 0. The result is
        /// cast to byte before it goes to the ControlBeep lookup.
        /// </summary>
        private void ControlBeep(XKDevice xkd, string beepstr)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            byte beepbyte = 0x00;
            if (beepstr.Contains("1") || beepstr.Contains("0"))
            {
                if (beepstr.Length < 9)
                {
                    beepbyte = (byte)Util.BinaryToDecimal(beepstr);
                }
            }

            foreach (var lookup in LookupOutputReport(xkd, beepbyte, OutputReport.ControlBeep))
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        /// <summary>
        /// Sends a report of all zero bytes, with no lookup, retried on 404 like the others.
        /// </summary>
        private void ResetDevice(XKDevice xkd)
        {
            var reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        #endregion

        #region Form Events

        /// <summary>
        /// Safe to call from a worker thread: when c needs it, the call is re-run on the UI thread
        /// through this form's Invoke, which blocks until the cursor is set.
        /// </summary>
        private void SetMouseCursor(Control c, Cursor type)
        {
            if (c.InvokeRequired)
            {
                SetCursorCallback d = SetMouseCursor;
                Invoke(d, new object[] { c, type });
            }
            else
            {
                c.Cursor = type;
            }
        }
        /// <summary>
        /// Same marshalling pattern, but it checks this form's InvokeRequired before setting
        /// c.Text.
        /// </summary>
        private void SetText(string text)
        {
            if (InvokeRequired)
            {
                SetTextCallback d = SetText;
                Invoke(d, new object[] { text });
            }
            else
            {
                c.Text = text;
            }
        }
        
        #endregion

        #region SysTray

        /// <summary>
        /// Click handler for tray device items, ignored in invisible or prohibited mode. The item
        /// Name is split on '|' in the layout TaskBarAddDevice builds: [1] name, [2] PID, [3] UID,
        /// [4] DevID, [5] mode.
        /// </summary>
        private void SelectDevice_taskbar(object sender, EventArgs e)
        {
            if (FormMain.InvisibleMode || FormMain.ProhibitedMode)
                return;

            if (sender is ToolStripMenuItem smi)
            {
                var descriptor = smi.Name.Split(new char[] { '|' });
                DeviceMode mode = 0;
                // The placeholder item's Name contains no '|', so descriptor[0] is the whole name
                // and this branch is skipped. Convert.ToInt16 requires each numeric field to fit
                // in a short.
                if (descriptor[0] != "No Device Connected")
                {
                    // Enum.Parse ignores case and throws ArgumentException if the text is not a
                    // DeviceMode name.
                    mode = (DeviceMode)Enum.Parse(typeof(DeviceMode), descriptor[5], true);
                    int devID = Convert.ToInt16(descriptor[4]);
                    int uid = Convert.ToInt16(descriptor[3]);
                    int pid = Convert.ToInt16(descriptor[2]);
                    string name = descriptor[1];
                    selecteDevice = MW.GetXKDevice(FormMain.XKdevices, pid, uid, devID); 
                    
                    if (DeviceLocked(selecteDevice))
                        return;
                    // Hardware-mode devices are never opened for editing; the user is offered a
                    // conversion instead, and the method ends whatever they choose.
                    if (mode == DeviceMode.Hardware)
                    {
                        ConvertHWModeDevices(selecteDevice);
                        return;
                    }

                    GetDeviceDescriptor(selecteDevice, "UnitID");

                    // At most one MainGUI is created; if one is already open, the existing
                    // instance is shown and restored from a minimized or maximized state.
                    selecteDevice.GUIOpen = true;
                    if (Application.OpenForms.OfType<MainGUI>().Count() == 0)
                    {
                        frmgui = new MainGUI();
                        frmgui.Show();
                    }
                    else
                    {
                        if (frmgui != null)
                        {
                            frmgui.Show();
                            frmgui.WindowState = FormWindowState.Normal;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// A ShowBox result of "3" is treated as the first custom button (Yes or OK). Returns false
        /// if the user declines, if an MK3 has no other mode with an endpoint of ID "5", or if the
        /// endpoint choice is cancelled. Otherwise it returns true, including for a Pro1 after
        /// Cancel and for other device types where nothing is sent.
        /// </summary>
        private bool ConvertHWModeDevices(XKDevice thisdevice)
        {
            if (MyMessageBox.ShowBox("Must convert hardware mode device before editing.  Do you wish to convert device?", "MacroWorks 3.1", "", "", "&Yes", "&No") == "3")
            {
                if (thisdevice.Type == (byte)DevType.MK3)
                {
                    List<string> strings = new List<string>();
                    string thispid = thisdevice.PID.ToString();
                    List<int> pids = new List<int>();

                    // For P1, P2 and P3 with firmware below 0x25, the device's own Modes list is
                    // cut to its first four entries, and the change stays on thisdevice.
                    if (thisdevice.PID == (int)DevPID.P1 || thisdevice.PID == (int)DevPID.P3 || thisdevice.PID == (int)DevPID.P2)
                    {
                        if (thisdevice.FVersion < 0x25)
                        {
                            //these accept USB only
                            if (thisdevice.Modes.Count > 4)
                            {
                                thisdevice.Modes.RemoveRange(4, thisdevice.Modes.Count - 4);
                            }
                        }
                    }

                    // Every mode's PID goes into pids, and other modes with an endpoint of ID "5"
                    // are offered as "PID | endpoint name". For the current mode,
                    // savedevicewasconverted becomes 3 if it has an endpoint of ID "6" and 1
                    // otherwise; TaskBarAddDevice later copies this value to the returning device.
                    foreach (Mode deviceMode in thisdevice.Modes)
                    {
                        pids.Add(deviceMode.PID);
                        if (deviceMode.PID != thisdevice.PID)
                        {
                            string display = deviceMode.PID.ToString();
                            bool haveauthcode = false;
                            foreach (Endpoint ep in deviceMode.Endpoints)
                            {
                                if (ep.ID == "5")
                                {
                                    display = display + " | " + ep.Name;
                                    haveauthcode = true;
                                }
                            }
                            if (haveauthcode)
                            {
                                strings.Add(display);
                            }
                        }
                        else
                        {
                            bool haveccid = false;
                            foreach (Endpoint ep in deviceMode.Endpoints)
                            {
                                if (ep.ID == "6")
                                {
                                    haveccid = true;
                                }
                            }
                            if (haveccid)
                            {
                                savedevicewasconverted = 3;
                            }
                            else
                            {
                                savedevicewasconverted = 1;
                            }
                        }
                    }
                   
                    
                    // After sorting, the index sent to the device is the chosen PID's place in
                    // ascending order: with PIDs 300, 100 and 200, choosing 300 sends index 2.
                    pids.Sort();
                    if (strings.Count == 0)
                    {
                        return false;
                    }
                    var caption = "Select desired endpoint combination from the list of those available.  After conversion wait for beeps.";
                    var choice = strings[0];
                    var r = MyMessageBox.ShowBox(caption, "Change PID & Endpoints", "", "", "&OK", "&Cancel", strings, ref choice);
                    if (r == "3")
                    {
                        noPI4Check = true;
                        // Takes the text before " | ": for "1234 | Name", '|' is at index 5, so
                        // Substring(0, 4) gives "1234".
                        int pid = Convert.ToInt16(choice.Substring(0, choice.IndexOf("|") - 1));
                        int pidindex = -1;
                        for (int i = 0; i < pids.Count; i++)
                        {
                            if (pid == pids[i])
                            {
                                pidindex = i;
                                break;
                            }
                        }
                        // The conversion report holds the conv data ID in byte 1 and the PID index
                        // in byte 2.
                        var reportdata = new byte[PIEdevices[thisdevice.DevID].WriteLength];
                        reportdata[1] = (byte)MW.HWDataID.conv;
                        reportdata[2] = (byte)pidindex;

                        // Records the current device item names so that TaskBarAddDevice can
                        // recognise the device when it comes back under a new Name after
                        // conversion.
                        lastdevices.Clear();

                        for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
                        {
                            if (contextMenuStripSysTray.Items[i].Name.Contains("|"))
                            {
                                lastdevices.Add(contextMenuStripSysTray.Items[i].Name);
                            }
                        }

                        var pieresult = 404;
                        while (pieresult == 404)
                        {
                            pieresult = PIEdevices[thisdevice.DevID].WriteData(reportdata);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (thisdevice.Type == (byte)DevType.Pro1)
                {
                    // A Pro1 needs its program switch moved by hand. After OK, the tray items are
                    // recorded the same way, the converted value is set to 1 and SendLEDSausage is
                    // called.
                    if (MyMessageBox.ShowBox("Move program switch up, red dot showing.  After conversion wait for beeps.", "Change PID & Endpoints", "", "", "&OK", "&Cancel") == "3")
                    {
                        lastdevices.Clear();
                        for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
                        {
                            if (contextMenuStripSysTray.Items[i].Name.Contains("|"))
                            {
                                lastdevices.Add(contextMenuStripSysTray.Items[i].Name);
                            }
                        }

                        savedevicewasconverted = 1;
                        PIEdevices[thisdevice.DevID].SendLEDSausage();
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens or restores MainGUI unless selecteDevice is locked. Creation goes through
        /// this.Invoke so the form is built on the UI thread.
        /// </summary>
        private void StartMW3gNew()
        {
            if (DeviceLocked(selecteDevice))
                return;
            if (Application.OpenForms.OfType<MainGUI>().Count() == 0)
            {
                this.Invoke(new Action(() =>
                {
                    frmgui = new MainGUI();
                    frmgui.Show();
                }));
            }
            else
            {
                if (frmgui != null)
                {
                    frmgui.Show();
                    frmgui.WindowState = FormWindowState.Normal;
                }
            }

        }
        /// <summary>
        /// Inserts a menu item right after toolStripSeparator1. A null device adds the "No Device
        /// Connected" placeholder only if none exists yet, closes frmgui if set and shows a
        /// message. WriteDevicesFromSysTray runs at the end in every case.
        /// </summary>
        private void TaskBarAddDevice(XKDevice xkd)
        {
            if (xkd == null)
            {
                bool foundnodevice = false;
                for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
                {
                    if (contextMenuStripSysTray.Items[i].Text == "No Device Connected")
                    {
                        foundnodevice = true;
                    }
                }

                if (!foundnodevice)
                {
                    int index = contextMenuStripSysTray.Items.IndexOf(toolStripSeparator1);
                    ToolStripMenuItem tsi = new ToolStripMenuItem();

                    tsi.Name = "No Device Connected";
                    tsi.Text = "No Device Connected";
                    tsi.Tag = -1;
                    tsi.Click += new System.EventHandler(this.SelectDevice_taskbar);

                    contextMenuStripSysTray.Items.Insert(index+1, tsi);

                    if(frmgui != null)
                    {
                        frmgui.Close();
                    }

                    MessageBox.Show("No Device Connected", this.Text, MessageBoxButtons.OK);
                }
            }
            else if (xkd != null && xkd.DevID > -1 && xkd.PID > 0 && !string.IsNullOrEmpty(xkd.DeviceName))
            {
                // Only devices with DevID above -1, PID above 0 and a non-empty name are listed;
                // any other device only reaches WriteDevicesFromSysTray.
                int index = contextMenuStripSysTray.Items.IndexOf(toolStripSeparator1);
                ToolStripMenuItem tsi = new ToolStripMenuItem();

                // The Name encodes the device for SelectDevice_taskbar as
                // XKDevice|name|PID|UID|DevID|mode|display. It is also the key that
                // CheckSysTrayForItem and the lastdevices snapshot compare against.
                tsi.Name = "XKDevice|" + xkd.DeviceName + "|" + xkd.PID.ToString() + "|" + xkd.UID.ToString() + "|" + xkd.DevID.ToString() + "|" + xkd.DeviceMode.ToString() + "|" + xkd.DeviceModeDisplay;
                tsi.Tag = xkd.DevID;
                tsi.Click += new System.EventHandler(this.SelectDevice_taskbar);

                var imageFile = MW.LookupDeviceImage(xkd.DeviceFolderPath);
                tsi.Image = Image.FromFile(MW.ValidateImagePath(xkd.DeviceFolderPath, imageFile));

                // The text shows the unit ID when UID is 0 or more; for a UID below -1, neither
                // branch sets Text.
                if (xkd.UID > -1)
                {
                    tsi.Text = string.Format("{0}{1} | ID: {2}", xkd.DeviceName, xkd.DeviceModeDisplay, xkd.UID);
                }
                else if (xkd.UID == -1)
                {
                    tsi.Text = string.Format("{0} | {1}", xkd.DeviceName, xkd.DeviceModeDisplay);
                }

                
                if (!CheckSysTrayForItem(tsi.Name))
                {
                    contextMenuStripSysTray.Items.Insert(index + 1, tsi);
                }

                // firstDeviceMenuIndex is updated even when the item already existed and was not
                // inserted again.
                firstDeviceMenuIndex = index + 1;

                // After a conversion, lastdevices holds the names from before it. The first device
                // whose Name is not among them is taken as the converted one and gets
                // savedevicewasconverted; clearing the snapshot makes this happen only once.
                if (lastdevices.Count > 0)
                {
                    if (!lastdevices.Contains(tsi.Name))
                    {
                        xkd.DeviceWasConverted = savedevicewasconverted;
                        lastdevices.Clear();
                    }
                }
            }

            WriteDevicesFromSysTray();
        }

        #endregion

        #region Backlight & LED

        /// <summary>
        /// color and AllON are passed to the BacklightByRow lookup in that order.
        /// </summary>
        private void SetBacklightRow(XKDevice xkd, byte color, byte AllON)
        {
            SortedList<byte, byte> lookupData = new SortedList<byte, byte>();
            byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

            foreach (var lookup in LookupOutputReport(xkd, color, AllON, OutputReport.BacklightByRow))
            {
                reportdata[lookup.Key] = lookup.Value;
            }

            var pieresult = 404;
            while (pieresult == 404)
            {
                pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
            }
        }

        /// <summary>
        /// Rebuilds the full set of lit LEDs from the stored states, so a report about one LED
        /// still carries all the others. Blink states are turned Off first, so blinking LEDs go
        /// dark. Then state 1 adds the target CID, 0 removes it, and any other value leaves it as
        /// it was.
        /// </summary>
        private void SetLED(XKDevice xkd, int CID, byte state)
        {
            if (xkd.DevID >= 0)
            {
                List<int> ledtolight = new List<int>();
                byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if (i.LS == LedState.Blink)
                        i.LS = LedState.Off;

                    if (i.LS == LedState.On)
                        ledtolight.Add(i.CID);
                }

                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if(i.CID == CID)
                    {
                        if (state == 1)
                        {
                            i.LS = LedState.On;
                            ledtolight.Add(i.CID);
                        }
                        else if (state == 0)
                        {
                            i.LS = LedState.Off;
                            ledtolight.Remove(i.CID);
                        }
                        // Only the first LED with a matching CID is changed.
                        break;
                    }
                }

                foreach (var lookup in LookupOutputReport(xkd, ledtolight, OutputReport.SetLED))
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                // If cidmap has entries and the device defines an IndexLed1 command, an entry
                // keyed by this CID replaces bytes 1 and up with a single indexed command. That
                // command holds the first command value, the index mapped in cidmap, and state at
                // the control byte, while byte 0 is kept.
                if (cidmap.Count > 0 && xkd.OutputType.OutputReport["IndexLed1"].CommandBytes.Count > 0)
                {
                    foreach (KeyValuePair<string, string> kvp in cidmap)
                    {
                        if (kvp.Key == CID.ToString())
                        {
                            for(int i = 1; i< PIEdevices[xkd.DevID].WriteLength; i++)
                            {
                                reportdata[i] = 0x00;
                            }
                            reportdata[xkd.OutputType.OutputReport["IndexLed1"].CommandBytes[0].Byte] = (byte)xkd.OutputType.OutputReport["IndexLed1"].CommandBytes[0].Value;
                            reportdata[xkd.OutputType.OutputReport["IndexLed1"].CommandBytes[1].Byte] = (byte)Convert.ToInt16(kvp.Value);
                            reportdata[xkd.OutputType.OutputReport["IndexLed1"].ControlBytes[0].Byte] = state;
                        }
                    }
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }
        /// <summary>
        /// Static form of SetLED, with the same state rebuild and SetLED lookup but no cidmap step.
        /// PIEdevices and the LookupOutputReport overload it calls are therefore static.
        /// </summary>
        public static void SetLEDBits(XKDevice xkd, int CID, byte state)
        {
            if (xkd.DevID >= 0)
            {
                List<int> ledtolight = new List<int>();
                byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if (i.LS == LedState.Blink)
                        i.LS = LedState.Off;

                    if (i.LS == LedState.On)
                        ledtolight.Add(i.CID);
                }

                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if(i.CID == CID)
                    {
                        if(state == 1)
                        {
                            i.LS = LedState.On;
                            ledtolight.Add(i.CID);
                        }
                        else if(state == 0)
                        {
                            i.LS = LedState.Off;
                            ledtolight.Remove(i.CID);
                        }
                        break;
                    }
                }

                foreach (var lookup in LookupOutputReport(xkd, ledtolight, OutputReport.SetLED))
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }
        /// <summary>
        /// Disposes the tray icon of the form held in _formMain.
        /// </summary>
        public static void CleanupIcon()
        {
             _formMain.sysTrayIcon.Dispose();
        }

        /// <summary>
        /// Unlike the XKDevice overload, this one checks that devID indexes PIEdevices, leaves the
        /// stored LED states untouched, passes CID and state straight to the lookup, and skips any
        /// offset beyond the buffer.
        /// </summary>
        private void SetLED(Device device, int devID, int CID, bool state)
        {
            if (devID >= 0 && PIEdevices.Count() > 0 && devID < PIEdevices.Count())
            {
                byte[] reportdata = new byte[PIEdevices[devID].WriteLength];
                foreach (var lookup in LookupOutputReport(device, CID, state, OutputReport.SetLED))
                {
                    if(lookup.Key < reportdata.Count())
                    {
                        reportdata[lookup.Key] = lookup.Value;
                    }
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[devID].WriteData(reportdata);
                }
            }
        }

        /// <summary>
        /// Sets the LED with CID 3001: on for state 1 or 2, off for 0. The rest of the lit set is
        /// rebuilt the same way as in SetLED.
        /// </summary>
        private void SetGreenLED(XKDevice xkd, byte state)
        {
            if (xkd.DevID >= 0)
            {
                List<int> ledtolight = new List<int>();
                byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if (i.LS == LedState.Blink)
                        i.LS = LedState.Off;

                    if (i.LS == LedState.On)
                        ledtolight.Add(i.CID);
                }

                int cid = 3001;
                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if(i.CID == cid)
                    {
                        if(state == 1 || state == 2)
                        {
                            i.LS = LedState.On;
                            ledtolight.Add(i.CID);
                        }
                        else if(state == 0)
                        {
                            i.LS = LedState.Off;
                            ledtolight.Remove(i.CID);
                        }
                        break;
                    }
                }

                // MK3 devices use the GreenLED report with the raw state at byte 3, so 1 and 2
                // reach the device unchanged; Add throws ArgumentException if the lookup already
                // has offset 3. Other types fall back to the SetLED report for the whole lit set.
                SortedList < byte, byte > cmds;
                if (xkd.Type == (byte)DevType.MK3)
                {
                    cmds = LookupOutputReport(xkd, ledtolight, OutputReport.GreenLED);
                    cmds.Add(3, state);
                }
                else
                {
                    cmds = LookupOutputReport(xkd, ledtolight, OutputReport.SetLED);
                }

                foreach (var lookup in cmds)
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }

        /// <summary>
        /// Same as SetGreenLED, but for CID 3002 and using the RedLED report on MK3.
        /// </summary>
        private void SetRedLED(XKDevice xkd, byte state)
        {
            if (xkd.DevID >= 0)
            {
                List<int> ledtolight = new List<int>();
                byte[] reportdata = new byte[PIEdevices[xkd.DevID].WriteLength];

                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if (i.LS == LedState.Blink)
                        i.LS = LedState.Off;

                    if (i.LS == LedState.On)
                        ledtolight.Add(i.CID);
                }

                int cid = 3002;
                foreach (XKLed i in xkd.XKControl.XKled)
                {
                    if(i.CID == cid)
                    {
                        if(state == 1 || state == 2)
                        {
                            i.LS = LedState.On;
                            ledtolight.Add(i.CID);
                        }
                        else if(state == 0)
                        {
                            i.LS = LedState.Off;
                            ledtolight.Remove(i.CID);
                        }
                        break;
                    }
                }

                SortedList<byte, byte> cmds;
                if (xkd.Type == (byte)DevType.MK3)
                {
                    cmds = LookupOutputReport(xkd, ledtolight, OutputReport.RedLED);
                    cmds.Add(3, state);
                }
                else
                {
                    cmds = LookupOutputReport(xkd, ledtolight, OutputReport.SetLED);
                }

                foreach (var lookup in cmds)
                {
                    reportdata[lookup.Key] = lookup.Value;
                }

                var pieresult = 404;
                while (pieresult == 404)
                {
                    pieresult = PIEdevices[xkd.DevID].WriteData(reportdata);
                }
            }
        }

        #endregion
    }
}
