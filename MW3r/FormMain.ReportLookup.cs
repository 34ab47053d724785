/*
 * Translates output requests for X-keys devices into sparse maps from report byte offset to byte
 * value, and reads or sets per-device state such as the unit ID, the programming switch and key
 * flags taken from script markers. Each LookupOutputReport overload puts the report ID byte into a
 * SortedList first, then adds the fixed command bytes configured for the chosen OutputReport. It
 * then adds control bytes taken from the device model or from the device's XML config file.
 * Callers such as GetUnitID and SendReflectorKBReport copy each pair into a zeroed array of the
 * device's WriteLength and send it through the matching PIEdevices entry, retrying while WriteData
 * returns 404. The Initialize methods first reset a flag on every button and then set it again
 * from markers in the device's script source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using MWLib;
using PIEHid32Net;

namespace MW3r
{
    public partial class FormMain : System.Windows.Forms.Form, PIEHid32Net.PIEDataHandler, PIEHid32Net.PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Builds the offset-to-value map for LED-style reports from a list of control IDs.
        /// SortedList.Add throws on a duplicate key, so two entries at one offset, such as a
        /// command byte at the report ID offset, raise an ArgumentException. The bit-packing
        /// branches avoid this by adding into the existing value. With an empty CID list the OLED
        /// and Digital branches add nothing, leaving only header and command bytes, which GetUnitID
        /// relies on.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(XKDevice xkd, List<int> CID, OutputReport r)
        {
            //looks for byte offset for OutputReport ControlProperty

            var LookupOutput = new SortedList<byte, byte>();
            LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
            {
                if (ob.Key == r.ToString())
                {
                    foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                    {
                        // Command bytes with a negative Byte or Value are skipped; the rest are
                        // copied in as fixed values.
                        if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                    }
                    // For the LCD2 intensity reports CID holds raw values rather than control IDs:
                    // ControlBytes[i] receives CID[i], so CID needs at least as many items as
                    // there are control bytes or indexing throws.
                    if (r == OutputReport.LCD2FixedIntensity || r == OutputReport.LCD2IntensityIncDec)
                    {
                        for (int i = 0; i < ob.Value.ControlBytes.Count(); i++)
                        {
                            LookupOutput.Add((byte)ob.Value.ControlBytes[i].Byte, (byte)CID[i]);
                        }
                    }
                }
            }

            if (r == OutputReport.OLED)
            {

                foreach (XKLed led in xkd.XKControl.XKled)
                {
                    // Each selected LED sets one bit, and LEDs sharing a byte are combined by
                    // addition, e.g. bits 0 and 2 at offset 3 give 1 + 4 = 5 at key 3.
                    if (CID.Count() > 0 && CID.Contains(led.CID))
                    {
                        byte Byte = (byte)led.Byte;
                        byte Value = (byte)Math.Pow(2, led.Bit);

                        if (!LookupOutput.ContainsKey(Byte))
                        {
                            LookupOutput.Add(Byte, Value);
                        }
                        else
                        {
                            LookupOutput[Byte] = (byte)(LookupOutput[Byte] + Value);
                        }
                    }
                }
            }
            else if (r == OutputReport.Digital)
            {
                foreach (XKDigiOut digiout in xkd.XKControl.XKdigiout)
                {
                    if (CID.Count() > 0 && CID.Contains(digiout.CID))
                    {
                        byte Byte = (byte)digiout.Byte;
                        byte Value = (byte)Math.Pow(2, digiout.Bit);
                        if (!LookupOutput.ContainsKey(Byte))
                        {
                            LookupOutput.Add(Byte, Value);
                        }
                        else
                        {
                            LookupOutput[Byte] = (byte)(LookupOutput[Byte] + Value);
                        }
                    }
                }
            }
            else if (r == OutputReport.LCD)
            {

                // The config file at ConfigPath is read once when qs is built; Count and ElementAt
                // then walk the loaded tree again on every call. The i-th ControlBytes element, in
                // document order, gets CID[i] as its value, and an offset already present keeps
                // its earlier value.
                var qs =
                    from c in
                        (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c)
                    select c;

                for (int i = 0; i < qs.Count(); i++)
                {
                    byte Byte = Convert.ToByte(qs.ElementAt(i).Attribute("Byte").Value);
                    byte Value = (byte)CID[i];
                    if (!LookupOutput.ContainsKey(Byte))
                    {
                        LookupOutput.Add(Byte, Value);
                    }
                }
            }
            else if (r == OutputReport.Analog2)
            {
                // Same positional pairing as the LCD branch: the i-th ControlBytes element of the
                // Analog2 node takes CID[i].
                var qs =
                    from c in
                        (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c)
                    select c;

                for (int i = 0; i < qs.Count(); i++)
                {
                    byte Byte = Convert.ToByte(qs.ElementAt(i).Attribute("Byte").Value);
                    byte Value = (byte)CID[i];
                    if (!LookupOutput.ContainsKey(Byte))
                    {
                        LookupOutput.Add(Byte, Value);
                    }
                }
            }

            return LookupOutput;

        }


        /// <summary>
        /// Variant taking a state byte, for backlight, LED and DigitalLCD reports. For DigitalLCD
        /// each configured control byte whose Cid appears in CID is added with its fixed value; a
        /// CID listed twice reaches Add twice for the same offset and throws.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(XKDevice xkd, List<int> CID, byte state, OutputReport r)
        {
            //looks for byte offset for OutputReport ControlProperty

            var LookupOutput = new SortedList<byte, byte>();
            LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
            {
                if (ob.Key == r.ToString())
                {
                    foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                    {
                        if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                    }
                    if (r == OutputReport.DigitalLCD)
                    {
                        foreach (OutputControlBytes ocb in ob.Value.ControlBytes)
                        {
                            for (int i = 0; i < CID.Count(); i++)
                            {

                                if (ocb.Cid == CID[i])
                                {
                                    LookupOutput.Add((byte)ocb.Byte, (byte)ocb.Value);
                                }
                            }
                        }
                    }
                }
            }


            if (r == OutputReport.Blacklight)
            {
                if (CID.Count() > 0)
                {
                    // Backlight entries are walked in order. Entries with a CID of zero or less
                    // take the state byte at their offset. The first entry whose CID is in the
                    // list adds its own fixed Val, unless that offset is taken, and then ends the
                    // loop in both branches, so later entries are never visited.
                    foreach (XKBacklight xkbl in xkd.XKControl.XKbacklight)
                    {

                        if (xkbl.CID > 0 && CID.Contains(xkbl.CID))
                        {
                            byte Byte = (byte)xkbl.Byte;
                            byte Val = (byte)xkbl.Val;

                            if (LookupOutput.ContainsKey(Byte))
                            {
                                break;
                            }
                            else
                            {
                                LookupOutput.Add(Byte, Val);
                                break;
                            }


                        }
                        else if (xkbl.CID <= 0)
                        {
                            byte Byte = (byte)xkbl.Byte;
                            byte Val = (byte)state;
                            if (!LookupOutput.ContainsKey(Byte))
                            {
                                LookupOutput.Add(Byte, Val);
                            }
                        }
                    }
                }
                else
                {
                    // An empty CID list for Blacklight returns a list with no entries at all, not
                    // even the report ID byte, so a caller copying it gets an all-zero buffer.
                    LookupOutput = new SortedList<byte, byte>();
                }

            }
            else if (r == OutputReport.LED && CID.Count() > 0)
            {
                foreach (XKBacklight xkbl in xkd.XKControl.XKbacklight)
                {

                    // Same bit packing as OLED: each listed backlight adds 2^Bit to its byte, e.g.
                    // bit 7 adds 128.
                    if (xkbl.CID > 0 && CID.Contains(xkbl.CID))
                    {
                        byte Byte = (byte)xkbl.Byte;
                        byte Val = (byte)Math.Pow(2, xkbl.Bit);

                        if (!LookupOutput.ContainsKey(Byte))
                        {
                            LookupOutput.Add(Byte, Val);
                        }
                        else
                        {
                            LookupOutput[Byte] = (byte)(LookupOutput[Byte] + Val);
                        }
                    }
                }
            }
            return LookupOutput;
        }


        /// <summary>
        /// Variant for DigitalLCDAll, which sets every configured control at once. Only AllON
        /// values 1 and 0 add control bytes; any other value yields just the header and command
        /// bytes.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(XKDevice xkd, byte color, byte AllON, OutputReport r)
        {
            //looks for byte offset for OutputReport ControlProperty

            var LookupOutput = new SortedList<byte, byte>();
            LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
            {
                if (ob.Key == r.ToString())
                {
                    foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                    {
                        if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                    }
                }
            }
            if (r == OutputReport.DigitalLCDAll)
            {
                var qs =
                    from c in
                        (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c)
                    select c;
                if (AllON == 1)
                {
                    // With AllON 1 the element named Color takes the color argument and every
                    // other element adds 2^Bit to its byte, so elements sharing a byte accumulate,
                    // e.g. bits 1 and 4 give 2 + 16 = 18.
                    foreach (XElement el in qs)
                    {
                        if (el.Attribute("Name").Value == "Color")
                        {
                            byte Byte = Convert.ToByte(el.Attribute("Byte").Value);
                            if (!LookupOutput.ContainsKey(Byte))
                            {
                                LookupOutput.Add(Byte, color);
                            }
                        }
                        else
                        {
                            byte Byte = Convert.ToByte(el.Attribute("Byte").Value);
                            byte Value = Convert.ToByte(Math.Pow(2, Convert.ToDouble(el.Attribute("Bit").Value)));
                            if (!LookupOutput.ContainsKey(Byte))
                            {
                                LookupOutput.Add(Byte, Value);
                            }
                            else
                            {
                                LookupOutput[Byte] = (byte)(LookupOutput[Byte] + Value);
                            }
                        }
                    }
                }
                else if (AllON == 0)
                {
                    // With AllON 0 the Color element still takes color, while every other offset
                    // is written as 0; adding 0 leaves an already present value unchanged.
                    foreach (XElement el in qs)
                    {
                        if (el.Attribute("Name").Value == "Color")
                        {
                            byte Byte = Convert.ToByte(el.Attribute("Byte").Value);
                            if (!LookupOutput.ContainsKey(Byte))
                            {
                                LookupOutput.Add(Byte, color);
                            }
                        }
                        else
                        {
                            byte Byte = Convert.ToByte(el.Attribute("Byte").Value);
                            byte Value = 0;
                            if (!LookupOutput.ContainsKey(Byte))
                            {
                                LookupOutput.Add(Byte, Value);
                            }
                            else
                            {
                                LookupOutput[Byte] = (byte)(LookupOutput[Byte] + Value);
                            }
                        }
                    }
                }
            }
            return LookupOutput;
        }

        /// <summary>
        /// Variant taking a single option value, and the only internal overload here. Each report
        /// type places val, or a value chosen from val, at offsets found either in the parsed
        /// OutputType data or in the XML config file.
        /// </summary>
        internal static SortedList<byte, byte> LookupOutputReport(XKDevice xkd, byte val, OutputReport r)
        {
            //looks for byte offset for OutputReport ControlProperty

            var LookupOutput = new SortedList<byte, byte>();
            LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
            {
                if (ob.Key == r.ToString())
                {
                    foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                    {
                        if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                    }
                }
            }
            if (r == OutputReport.LEDOption)
            {
                byte option = 0;
                // The offset comes from the control byte named Option; if none exists the offset
                // stays 0 and val is added at key 0.
                foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
                {
                    if (ob.Key == r.ToString())
                    {
                        foreach (OutputControlBytes ocb in ob.Value.ControlBytes)
                        {
                            if (ocb.Name == "Option") option = (byte)ocb.Byte;
                        }
                    }
                }
                LookupOutput.Add(option, val);
            }
            else if (r == OutputReport.PollingRate)
            {
                var qs =
                    from c in
                        (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c)
                    select c;
                foreach (XElement el in qs)
                {
                    // val 1 writes each element's bit value, e.g. Bit 2 gives 4, and val 0 writes
                    // 0 at each offset. Any other val adds nothing beyond the header and command
                    // bytes.
                    if (val == 1)
                    {
                        LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), Convert.ToByte(Math.Pow(2, Convert.ToDouble(el.Attribute("Bit").Value))));
                    }
                    else if (val == 0)
                    {
                        LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), (byte)0);
                    }
                }
            }
            else if (r == OutputReport.JogOption)
            {
                foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
                {
                    if (ob.Key == r.ToString())
                    {
                        foreach (OutputControlBytes oc in ob.Value.ControlBytes)
                        {
                            // Only values from 0x31 to 0x3C inclusive are written; any other value
                            // leaves the Option byte absent. The indexer assigns rather than adds,
                            // so it replaces a command byte already at that offset instead of
                            // throwing.
                            if (oc.Name == "Option" && val >= 0x31 && val <= 0x3C) LookupOutput[(byte)oc.Byte] = val;
                        }
                    }
                }
            }
            else if (r == OutputReport.TrackballOption)
            {
                var qs =
                    from c in
                        (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c)
                    select c;
                // val is written unchanged at every ControlBytes offset of the TrackballOption
                // node.
                foreach (XElement el in qs)
                {
                    LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), val);
                }
            }
            else if (r == OutputReport.TrackballOnOff)
            {
                byte Value = 0;
                byte Byte = 0;
                String onoff = null;
                // val 1 selects the control byte named Enable; every other value, including 2,
                // selects Disable. Byte comes from the Option entry and Value from the selected
                // entry, and each stays 0 if its entry is missing.
                if (val == 1)
                {
                    onoff = "Enable";
                }
                else
                {
                    onoff = "Disable";
                }

                foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
                {
                    if (ob.Key == r.ToString())
                    {
                        foreach (OutputControlBytes oc in ob.Value.ControlBytes)
                        {
                            if (oc.Name == "Option") Byte = (byte)oc.Byte;
                            if (oc.Name == onoff) Value = (byte)oc.Value;
                        }
                    }
                }
                LookupOutput.Add(Byte, Value);
            }
            else if (r == OutputReport.Datetime)
            {
                var qs =
                    from c in
                        (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c)
                    select c;
                // The same val is copied to every configured Datetime offset, so one call writes
                // one value across all of them.
                foreach (XElement el in qs)
                {
                    LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), val);
                }
            }
            return LookupOutput;
        }




        /// <summary>
        /// Plain variant holding only the report ID byte and the fixed command bytes for r, for
        /// reports that carry no per-control data.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(XKDevice xkd, OutputReport r)
        {
            //looks for byte offset for OutputReport ControlProperty

            var LookupOutput = new SortedList<byte, byte>();
            LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
            {
                if (ob.Key == r.ToString())
                {
                    foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                    {
                        if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                    }
                }
            }
            return LookupOutput;
        }


        /// <summary>
        /// Builds a keyboard-style report for the first device in XKdevices with the given PID and
        /// a non-negative DevID. If none matches, the header is not added, modifierbyte stays -1
        /// and becomes key 255, and ByteArray stays empty, so any HID code makes indexing throw.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(int PID, List<string> HIDcodes, byte modifier, OutputReport r)
        {

            var LookupOutput = new SortedList<byte, byte>();
            var ByteArray = new List<string>();
            sbyte modifierbyte = -1;

            foreach (XKDevice xkd in XKdevices)
            {

                if (xkd.PID == PID && xkd.DevID >= 0)
                {
                    LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

                    foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
                    {
                        if (ob.Key == r.ToString())
                        {
                            foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                            {
                                if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                            }
                        }
                    }
                    //restrict to Boardwork Reflector Keyboard Output Report only
                    if (r == OutputReport.ReflectorKB)
                    {

                        var qs =
                                from c in (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c) select c;
                        // Elements whose Name contains HID become key slots in document order; any
                        // other element sets the modifier offset, and the last such element wins.
                        foreach (XElement el in qs)
                        {
                            if (el.Attribute("Name").Value.Contains("HID"))
                            {
                                ByteArray.Add(el.Attribute("Byte").Value);
                            }
                            else
                            {
                                modifierbyte = Convert.ToSByte(el.Attribute("Byte").Value);
                            }
                        }
                    }
                    break;
                }
            }


            LookupOutput.Add((byte)modifierbyte, modifier);

            // HIDcodes[i] is parsed as a decimal string and placed at the i-th HID slot. More
            // codes than slots throws; fewer leaves the remaining slots out of the map, so they
            // are 0 in the final buffer.
            for (int i = 0; i < HIDcodes.Count(); i++)
            {
                LookupOutput.Add(Convert.ToByte(ByteArray[i]), Convert.ToByte(HIDcodes[i]));

            }
            return LookupOutput;
        }

        /// <summary>
        /// Builds a joystick-style VirtualHID report for the first connected device with the given
        /// PID, from five signed axes, a hat byte and a list of pressed buttons numbered from 1.
        /// </summary>
        private static SortedList<byte, byte> LookupOutputReport(int PID, sbyte x, sbyte y, sbyte zr, sbyte z, sbyte slider, List<byte> buttons, byte hat, OutputReport r)
        {
            //looks for byte offset for OutputReport ControlProperty
            var LookupOutput = new SortedList<byte, byte>();
            var ByteArray = new List<byte>();
            var buttonBitArray = new List<byte>();


            foreach (var xkd in XKdevices)
            {
                if (xkd.PID == PID && xkd.DevID >= 0)
                {
                    LookupOutput.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

                    foreach (KeyValuePair<string, OutputBytes> ob in xkd.OutputType.OutputReport)
                    {
                        if (ob.Key == r.ToString())
                        {
                            foreach (OutputCommandBytes oc in ob.Value.CommandBytes)
                            {
                                if (oc.Byte > -1 && oc.Value > -1) LookupOutput.Add((byte)oc.Byte, (byte)oc.Value);
                            }
                        }
                    }

                    if (r == OutputReport.VirtualHID)
                    {

                        sbyte[] temp = { x, y, zr, z, slider };
                        var analogArray = new byte[temp.Length];
                        // BlockCopy reinterprets each sbyte as its two's-complement byte with no
                        // range check, e.g. -1 becomes 0xFF and -128 becomes 0x80, kept in the
                        // order X, Y, Z Rotation, Z, Slider.
                        Buffer.BlockCopy(temp, 0, analogArray, 0, temp.Length);

                        var qs =
                            from c in (from c in (XElement.Load(xkd.ConfigPath)).Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c) select c;

                        foreach (var el in qs)
                        {
                            if (el.Attribute("Name").Value == "X") LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), analogArray[0]);
                            else if (el.Attribute("Name").Value == "Y") LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), analogArray[1]);
                            else if (el.Attribute("Name").Value == "Z Rotation") LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), analogArray[2]);
                            else if (el.Attribute("Name").Value == "Z") LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), analogArray[3]);
                            else if (el.Attribute("Name").Value == "Slider") LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), analogArray[4]);
                            else if (el.Attribute("Name").Value.Contains("Button"))
                            {
                                // For Button elements, buttonBitArray collects the byte offsets
                                // and ByteArray the bit numbers, both in document order, so the
                                // n-th Button element describes button n.
                                buttonBitArray.Add((byte)Convert.ToSByte(el.Attribute("Byte").Value));
                                ByteArray.Add(Convert.ToByte(el.Attribute("Bit").Value));
                            }
                            else if (el.Attribute("Name").Value == "Hat") LookupOutput.Add(Convert.ToByte(el.Attribute("Byte").Value), hat);
                        }
                    }
                    break;
                }
            }
            //buttons
            foreach (byte s in buttons)
            {
                // Buttons are 1-based: button 1 reads index 0, and a button 0 or one beyond the
                // configured count throws. Example: buttons 1 and 2 at offset 6, bits 0 and 1,
                // give 1 and then 1 + 2 = 3 at key 6.
                byte buttonByte = buttonBitArray[s - 1];
                byte buttonValue = (byte)Math.Pow(2, ByteArray[s - 1]);
                if (LookupOutput.ContainsKey(buttonByte))
                {
                    byte sum = 0;
                    // The matching key's value is summed with the new bit, then the entry is
                    // removed and added again with the sum, which has the same effect as assigning
                    // through the indexer.
                    for (int i = 0; i < LookupOutput.Count; i++)
                    {
                        if (LookupOutput.Keys[i] == buttonByte)
                        {
                            sum = (byte)(buttonValue + LookupOutput.Values[i]);
                            LookupOutput.Remove(LookupOutput.Keys[i]);
                            LookupOutput.Add(buttonByte, sum);
                            break;
                        }
                    }
                }
                else LookupOutput.Add(buttonByte, buttonValue);
            }
            return LookupOutput;
        }
        /// <summary>
        /// Reads the current input report directly and, if the ProgSwitch bit is set, marks that
        /// button ON and records it in LastInputReport. ReadLast is polled until it returns 0, with
        /// at most about a thousand tries; if it never does, data keeps whatever the last attempt
        /// left, zeros at first.
        /// </summary>
        private static void InitializeProgSwitch(ref XKDevice xkd)
        {
            //initializes programming switch value
            //since InputReport callback not available

            int j = 0;
            int InDataLength = 1;
            var data = new byte[PIEdevices[xkd.DevID].ReadLength];
            while (InDataLength != 0)
            {
                InDataLength = PIEdevices[xkd.DevID].ReadLast(ref data);
                j++;
                if (j > 1000) break;
            }

            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.Name == "ProgSwitch" && (data[xkb.Byte] & (byte)Math.Pow(2, xkb.Bit)) != 0)
                {
                    xkb.BS = MWLib.ButtonState.ON;
                    // The stored byte is the switch bit plus 8, e.g. Bit 0 gives 1 + 8 = 9; it
                    // replaces the whole byte in LastInputReport rather than merging with it.
                    xkd.LastInputReport[(byte)xkb.Byte] = Convert.ToByte(Math.Pow(2, xkb.Bit) + Math.Pow(2, 3));
                }
            }
        }

        /// <summary>
        /// Returns -1 both when no device matches PID and UID with the given connection flag and
        /// when the match has no open PIE device.
        /// </summary>
        private static int GetDevIDbyUID(int PID, int UID, bool connected)
        {
            XKDevice xkd = MW.GetXKDevice(XKdevices, PID, UID, connected);

            if (xkd == null || xkd.DevID == -1) return -1;
            return xkd.DevID;
        }
        /// <summary>
        /// Clears Restricted on every button first, so a marker removed from the script no longer
        /// applies, then sets the flag again from the script lines.
        /// </summary>
        public static void InitializeRestrictedKeys(ref XKDevice xkd)
        {
            foreach (XKButton b in xkd.XKControl.XKbutton)
            {
                b.Restricted = false;
            }

            //puts all restricted keyblockers in provided list

            var list = new List<string>(Regex.Split(xkd.ScriptSource, Environment.NewLine));

            // ScriptSource is split on Environment.NewLine, so lines ending in a different newline
            // sequence stay joined. On a line with -restricted- and Case, the four characters
            // after Case are parsed as a decimal control code, e.g. Case 1002 gives 1002; fewer
            // than four characters, or non-digits, throw.
            foreach (string s in list)
            {
                if (Regex.IsMatch(s, "-restricted-"))
                {
                    int caseIndex = s.IndexOf("Case ");
                    if (caseIndex >= 0)
                    {
                        int ctrlcode = Convert.ToInt16(s.Substring(caseIndex + 5, 4));
                        XKButton xkb = MW.GetXKButton(xkd, (ushort)ctrlcode);
                        if (xkb != null)
                        {
                            xkb.Restricted = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same scan as InitializeRestrictedKeys with the -blocked- marker, setting Blocked instead
        /// of Restricted; control codes with no matching button are skipped.
        /// </summary>
        public static void InitializeKeyBlockers(ref XKDevice xkd)
        {
            //puts all keyblockers in provided list

            foreach (XKButton b in xkd.XKControl.XKbutton)
            {
                b.Blocked = false;
            }

            var list = new List<string>(Regex.Split(xkd.ScriptSource, Environment.NewLine));

            foreach (string s in list)
            {
                if (Regex.IsMatch(s, "-blocked-"))
                {
                    int caseIndex = s.IndexOf("Case ");
                    if (caseIndex >= 0)
                    {
                        int ctrlcode = Convert.ToInt16(s.Substring(caseIndex + 5, 4));
                        XKButton xkb = MW.GetXKButton(xkd, (ushort)ctrlcode);
                        if (xkb != null)
                        {
                            xkb.Blocked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets every MultiKey to empty, then stores the matched marker text on the button named
        /// by the line's Case code.
        /// </summary>
        public static void InitializeMultiKeys(ref XKDevice xkd)
        {

            //puts all multikeys in provided list
            foreach (XKButton xb in xkd.XKControl.XKbutton)
            {
                xb.MultiKey = "";
            }

            var list = new List<string>(Regex.Split(xkd.ScriptSource, Environment.NewLine));

            foreach (string s in list)
            {
                // Matches markers like -m12m-; the text kept is the whole marker, dashes included.
                if (Regex.IsMatch(s, "-m[0-9]+m-") && s.Contains("Case "))
                {
                    Match m = Regex.Match(s, "-m[0-9]+m-");
                    string matched = s.Substring(m.Index, m.Length);

                    int begInd = s.IndexOf("Case ");
                    int ctrlcode = Convert.ToInt16(s.Substring(begInd + 5, 4));

                    XKButton xkb = MW.GetXKButton(xkd, (ushort)ctrlcode);
                    if (xkb != null) xkb.MultiKey = matched;
                }

                // Matches markers like -m3-. A marker like -m12m- does not match here because m
                // follows the digits. Since this test runs second, a line holding both forms
                // leaves this one on the button.
                if (Regex.IsMatch(s, "-m[0-9]+-") && s.Contains("Case "))
                {
                    Match m = Regex.Match(s, "-m[0-9]+-");
                    string matched = s.Substring(m.Index, m.Length);

                    int begInd = s.IndexOf("Case ");
                    int ctrlcode = Convert.ToInt16(s.Substring(begInd + 5, 4));

                    XKButton xkb = MW.GetXKButton(xkd, (ushort)ctrlcode);
                    if (xkb != null) xkb.MultiKey = matched;
                }
            }
        }
        /// <summary>
        /// Reads the unit ID from an input report already received, at the offset taken from the
        /// first XKdevices entry with this PID. Returns -1 when no entry matches, since unitIDByte
        /// stays -1, and -2 when the byte is 0xFF.
        /// </summary>
        public static int GetUnitID(int PID, byte[] data)
        {
            int result = -1;
            sbyte unitIDByte = -1;

            foreach (XKDevice device in XKdevices)
            {
                if (device.PID == PID)
                {
                    unitIDByte = (sbyte)device.unitIDByte;
                    break;
                }
            }

            if (unitIDByte >= 0) result = data[unitIDByte];

            if (result == 0xff) result = -2;
            return result;
        }

        /// <summary>
        /// Queries the unit ID from the device itself. PSN mode gives -1 at once. Pro1 and Generic
        /// devices send an OLED report with no controls and read the reply, while MK3 asks the
        /// feature descriptor; other types, or a device with no DevID, return -1. A reply of 0xFF
        /// maps to -2.
        /// </summary>
        public static int GetUnitID(XKDevice xkd)
        {
            //get unitID from FeatureReport

            if (xkd.DeviceMode == DeviceMode.PSN) return -1;

            int j = 0;
            int InDataLength = 1;
            int result = -1;
            byte[] data = null;
            if (xkd.DevID >= 0)
                data = new byte[PIEdevices[xkd.DevID].ReadLength];

            //API 3.00 uses FeatureReport
            if (xkd.Type == (byte)DevType.Pro1 || xkd.Type == (byte)DevType.Generic)
            {
                if (xkd.DevID >= 0)
                {
                    //get single device; write output report to get unitID
                    var gcid = new List<int>();
                    var Control_LED = new byte[PIEdevices[xkd.DevID].WriteLength];
                    // An empty CID list makes the OLED lookup return only the header and command
                    // bytes, so the report carries no LED bits.
                    foreach (KeyValuePair<byte, byte> b in LookupOutputReport(xkd, gcid, OutputReport.OLED))
                    {
                        Control_LED[b.Key] = b.Value;
                    }

                    // WriteData is retried with no limit for as long as it returns 404.
                    int rc = 404;
                    while (rc == 404) rc = PIEdevices[xkd.DevID].WriteData(Control_LED);


                    if (rc != 0) result = -1;

                    if (PIEHIDerror == 408) result = -1;

                    // Keeps reading while ReadData returns nonzero or the report read is not of
                    // the Bit input type, so other report types are skipped; the loop gives up
                    // after 500000 tries.
                    while (InDataLength != 0)
                    {
                        InDataLength = PIEdevices[xkd.DevID].ReadData(ref data);
                        j++;
                        if (MW.GetInputReportType(xkd.InputType.InputReport, data) != InputReport.Bit) InDataLength = 1;
                        if (j > 500000) break;
                    }

                    // InDataLength equal to 1 here means no Bit report was read; otherwise the
                    // unit ID is taken from that report at unitIDByte, replacing any value set by
                    // the write checks above.
                    if (InDataLength == 1) result = -1;
                    else result = data[xkd.unitIDByte];
                }
            }

            //API 3.30 uses Feature Query
            if (xkd.Type == (byte)DevType.MK3)
            {
                result = GetDeviceDescriptor(xkd, "UnitID");
            }

            if (result == 0xff) result = -2;
            return result;
        }

        /// <summary>
        /// Finds dev by reference in PIEdevices and returns its index, the same index DevID uses
        /// elsewhere, or -1 when it is not in the list.
        /// </summary>
        public static int GetPIEdevicesIndex(PIEDevice dev)
        {
            for (int i = 0; i < PIEdevices.Count(); i++)
            {
                if (PIEdevices[i] == dev) return i;
            }
            return -1;
        }

        /// <summary>
        /// Sends one keyboard report to the device at devID. The byte layout is looked up by pid,
        /// independently of devID, and the buffer starts zeroed, so any offset not in the map is
        /// sent as 0. WriteData is retried with no limit while it returns 404.
        /// </summary>
        public static void SendReflectorKBReport(int pid, int devID, List<string> HIDcodes, byte modifier)
        {
            //这是模仿PC键盘输出的Output Report （Boardwork Reflector独有的）

            var kbReport = new byte[PIEdevices[devID].WriteLength];
            foreach (KeyValuePair<byte, byte> b in LookupOutputReport(pid, HIDcodes, modifier, OutputReport.ReflectorKB))
            {
                kbReport[b.Key] = b.Value;
            }

            int rc = 404;
            while (rc == 404) rc = PIEdevices[devID].WriteData(kbReport);
        }
    }
}
