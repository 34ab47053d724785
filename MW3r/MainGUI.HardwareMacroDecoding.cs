using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Forms;
using MWLib;

namespace MW3r
{
    public partial class MainGUI : Form
    {
        private List<string> AddHWMacro_Pi3(string rawmacro, KeyState keyState, bool forScript, ref bool blocker, ref List<byte> LargeKey)  //precondition rawmacro != null
        {
            if (string.IsNullOrEmpty(rawmacro))
                return null;

            List<string> Macros = new List<string>();

            string[] commands = Regex.Split(rawmacro, " ");
            StringBuilder HWMacroString = null;
            StringBuilder HW_KeyCode = null;
            string HWMacroExecString = null;

            Boolean KeyUp = false;
            Boolean autorepeat = false;

            string autoRepeatText = "";
            try
            {
                for (int i = 0; i < commands.Count(); i++)
                {
                    if (commands[i] == "FC")
                    {
                        if (HW_KeyCode != null)
                        {
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        }
                        byte numberofbytes = Util.HexToBin(commands[i + 1]);
                        List<string> bytePayload = new List<string>();
                        string z = "FC " + commands[i + 1];
                        for (int j = 0; j < numberofbytes; j++)
                        {
                            bytePayload.Add(commands[i + 2 + j]);
                            z += " " + commands[i + 2 + j];
                        }
                        Boolean isExtKey = false;
                        int pointer;

                        pointer = 0;
                        if (bytePayload[pointer] == "D5")
                        {
                            if (bytePayload[pointer + 1] == "00")  //Layer LCD Green
                            {
                                HWMacroString = new StringBuilder();
                                HWMacroString.Append("Device Layer_1");
                                HWMacroExecString = "HW.LayerToggle(\"green\")";
                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                                continue;

                            }
                            else if (bytePayload[pointer + 1] == "01")  //Layer Red
                            {
                                HWMacroString = new StringBuilder();
                                HWMacroString.Append("Device Layer_2");
                                HWMacroExecString = "HW.LayerToggle(\"red\")";
                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                                continue;
                            }
                        }
                        else if (bytePayload[pointer] == "AA")  //HID Codes
                        {
                            isExtKey = true;

                            byte b1 = Util.HexToBin(bytePayload[pointer + 1]);

                            if (b1 == 0x01 || b1 == 0x03)
                            {
                                switch (Util.HexToBin(bytePayload[pointer + 1]))
                                {
                                    case 0x1:   //HID Report
                                        {
                                            for (int j = 2; j < 4; j++)
                                            {
                                                LargeKey.Add(Util.HexToBin(bytePayload[j]));
                                            }
                                        }
                                        break;
                                    case 0x3:   //HID Report
                                        {
                                            for (int j = 2; j < 6; j++)
                                            {
                                                LargeKey.Add(Util.HexToBin(bytePayload[j]));
                                            }
                                        }
                                        break;
                                }
                                i += 1 + numberofbytes;

                                continue;
                            }
                            else if (Util.HexToBin(bytePayload[pointer + 1]) == 0x02)   //FC AA 02 macro semipasssthroug id break, ignore rest of macro
                            {
                                blocker = true;
                                break;
                            }
                        }
                        else if (bytePayload[pointer] == "A0")  //VK_ codes
                        {
                            isExtKey = true;
                            int bytecount = Util.HexToBin(bytePayload[pointer + 1]);
                            for (int j = 0; j < bytecount; j++)
                            {
                                if (!LargeKey.Contains(Util.HexToBin(bytePayload[pointer + 2 + j])))
                                {
                                    LargeKey.Add(Util.HexToBin(bytePayload[pointer + 2 + j]));
                                }
                            }

                            i += 1 + numberofbytes;

                            continue;
                        }
                        else if (bytePayload[pointer] == "BA")  //Activate LED
                        {
                            if (bytePayload[pointer + 1] == "40")
                            {
                                HWMacroString = new StringBuilder();
                                HWMacroString.Append("Device LED Green");
                                HWMacroExecString = "HW.SetLED(\"green\")";
                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                                continue;

                            }
                            else if (bytePayload[pointer + 1] == "80")
                            {
                                HWMacroString = new StringBuilder();
                                HWMacroString.Append("Device LED Red");
                                HWMacroExecString = "HW.SetLED(\"red\")";
                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                                continue;
                            }

                        }

                        else if (bytePayload[pointer] == "B3")  //Set indicator color
                        {
                            if (bytePayload[pointer + 1] == "06")
                            {
                                HWMacroString = new StringBuilder();
                                HWMacroString.Append("Set Green LED[" + bytePayload[pointer + 2] + "]");
                                HWMacroExecString = "HW.SetGreenLED(" + bytePayload[pointer + 2] + ")";
                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                                continue;

                            }
                            else if (bytePayload[pointer + 1] == "07")
                            {
                                HWMacroString = new StringBuilder();
                                HWMacroString.Append("Set Red LED[" + bytePayload[pointer + 2] + "]");
                                HWMacroExecString = "HW.SetRedLED(" + bytePayload[pointer + 2] + ")";
                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                                continue;
                            }
                        }
                        else if (bytePayload[pointer] == "CE")   //Write LCD
                        {
                            if (!(numberofbytes == 0x13))  // LCD report has 19 bytes
                            {
                                continue;
                            }
                            string text = "";
                            Boolean isEmptyLCD = true;

                            for (int j = 0; j < 16; j++)
                            {
                                if (bytePayload[j + 3] != "20")//" "
                                {
                                    isEmptyLCD = false;
                                }
                                Char c = Convert.ToChar(Util.HexToBin(bytePayload[j + 3]));
                                text = text + c.ToString();
                            }

                            byte LCDLine = Util.HexToBin(bytePayload[pointer + 1]);
                            byte LCDCol = Util.HexToBin(bytePayload[pointer + 2]);

                            HWMacroString = new StringBuilder();
                            string DQuote = "\"";
                            if (!isEmptyLCD)
                            {
                                HWMacroString.Append("Write LCD[" + DQuote + text + DQuote + "," + LCDLine.ToString() + "," + LCDCol.ToString() + "]");
                                HWMacroExecString = "HW.WriteLCD(" + DQuote + text + DQuote + "," + LCDLine.ToString() + "," + LCDCol.ToString() + ")";
                            }
                            else
                            {
                                HWMacroString.Append("Clear LCD[" + LCDLine.ToString() + "," + LCDCol.ToString() + "]");
                                HWMacroExecString = "HW.ClearLCD(" + LCDLine.ToString() + "," + LCDCol.ToString() + ")";
                            }
                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;

                            continue;
                        }
                        else if (bytePayload[pointer] == "F1")  //Add to HW Buffer
                        {
                            byte bufferlen = Util.HexToBin(bytePayload[pointer + 1]);

                            int bufferKeyInfo = 0;// offset for shifted keys
                            int lastKeyPressed = 0;

                            autoRepeatText = "";

                            if (bufferlen == 0x01 && bytePayload[pointer + 2] == "AB")
                            {
                                autoRepeatText = "";
                            }
                            else
                                for (int j = 0; j < bufferlen; j++)
                                {
                                    int KeyCode = Util.HexToBin(bytePayload[j + 2]);
                                    if (KeyCode < 0xe8)
                                    {
                                        if (KeyCode == 0xe1 || KeyCode == 0xe5)
                                        {
                                            bufferKeyInfo = 0xed;

                                            if (lastKeyPressed == 0xfe)
                                            {
                                                bufferKeyInfo = 0x00;
                                            }
                                        }
                                        else if (lastKeyPressed != 0xfe && lastKeyPressed != 0xfd)  //process regardless of shift state(non proc if 1st key shift)
                                        {
                                            int theascii = MWLib.Util.HidToAscii(bufferKeyInfo + KeyCode);
                                            string theChar = "■";
                                            if (theascii != -1)
                                            {
                                                theChar = Char.ConvertFromUtf32(MWLib.Util.HidToAscii(bufferKeyInfo + KeyCode));
                                            }
                                            autoRepeatText = autoRepeatText + theChar;
                                        }
                                    }
                                    lastKeyPressed = KeyCode;
                                }
                            isExtKey = true;
                            i += 1 + numberofbytes;
                        }
                        else if (bytePayload[pointer] == "F2")  //Save Buffer as Macro
                        {
                            byte buflen = Util.HexToBin(bytePayload[pointer + 1]);
                            byte mnum = Util.HexToBin(bytePayload[pointer + 3]);

                            string todisplay = "";
                            for (int j = 0; j < buflen - 2; j++)
                            {
                                if (bytePayload[pointer + 4 + j] != "AB")
                                {
                                    byte thebuf = Util.HexToBin(bytePayload[pointer + 4 + j]);
                                    todisplay += (char)thebuf;
                                }
                                else
                                    todisplay = "";
                            }
                            string DQuote = "\"";
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Save Buffer[" + DQuote + todisplay + DQuote + "," + DQuote + autoRepeatText + DQuote + "," + mnum.ToString() + "]");

                            HWMacroExecString = "HW.SaveBuffer(" + DQuote + todisplay + DQuote + "," + DQuote + autoRepeatText + DQuote + "," + mnum.ToString() + ")";

                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;

                            continue;

                        }
                        else if (bytePayload[pointer] == "D0")  //Backspace Buffer
                        {
                            int byteres = Util.HexToBin(bytePayload[pointer + 2]);
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Backspace Buffer[" + byteres.ToString() + "]");
                            HWMacroExecString = "HW.BackspaceBuffer(" + byteres.ToString() + ")";

                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;
                            continue;
                        }
                        else if (bytePayload[pointer] == "D1")  //Clear Buffer
                        {
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Clear Buffer[]");
                            HWMacroExecString = "HW.ClearBuffer()";

                            isExtKey = true;
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //ClearBuffer

                            i += 1 + numberofbytes;
                            continue;
                        }
                        else if (bytePayload[pointer] == "CF")   //Send Buffer
                        {
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Send Buffer[]");
                            HWMacroExecString = "HW.SendBuffer()";

                            isExtKey = true;
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //SendBuffer
                            i += 1 + numberofbytes;
                            continue;
                        }

                        else if (bytePayload[pointer] == "B4")   //Set LED Frequency
                        {
                            byte ledFreq = Util.HexToBin(bytePayload[pointer + 1]);

                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Set Flash Frequency[" + ledFreq.ToString() + "]");
                            HWMacroExecString = "HW.SetFlashFrequency(" + ledFreq.ToString() + ")";

                            isExtKey = true;
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //SetFlashFrequency
                            i += 1 + numberofbytes;
                            continue;
                        }

                        else if (bytePayload[pointer] == "B6")   //Backlight LED - step 1
                        {
                            if (numberofbytes == 3)  //report size check keeping it simple fc b6 ? ?
                            {
                                if (bytePayload[pointer + 1] == "00")  //All off
                                {

                                    if (bytePayload[pointer + 2] == "00")  //All off
                                    {
                                        HWMacroString = new StringBuilder();

                                        HWMacroString.Append("Set All Backlights[0, 0]");
                                        HWMacroExecString = "HW.SetAllBacklightLED(0, 0)";
                                        isExtKey = true;

                                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //SetAllBacklightLED

                                        i += 1 + numberofbytes;
                                        continue;
                                    }
                                    if (bytePayload[pointer + 2] == "FF")  //All off
                                    {
                                        HWMacroString = new StringBuilder();

                                        HWMacroString.Append("Set All Backlights[0, 1]");
                                        HWMacroExecString = "HW.SetAllBacklightLED(0, 1)";
                                        isExtKey = true;

                                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //SetAllBacklightLED
                                        i += 1 + numberofbytes;
                                        continue;
                                    }
                                    else
                                    {
                                        byte rowNum = Util.HexToBin(bytePayload[pointer + 2]);
                                        string rown = rowNum.ToString();
                                        HWMacroString = new StringBuilder();

                                        HWMacroString.Append("Set Rows Backlights[0, " + rown + "]");

                                        HWMacroExecString = "HW.SetRowsBacklightLED(0, " + rown + ")";

                                        isExtKey = true;

                                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                        i += 1 + numberofbytes;
                                        continue;
                                    }



                                }
                                else if (bytePayload[pointer + 1] == "01")  //All on
                                {
                                    if (bytePayload[pointer + 2] == "00")  //All off
                                    {
                                        HWMacroString = new StringBuilder();

                                        HWMacroString.Append("Set All Backlights[1, 0]");
                                        HWMacroExecString = "HW.SetAllBacklightLED(1, 0)";
                                        isExtKey = true;

                                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //SetAllBacklightLED

                                        i += 1 + numberofbytes;
                                        continue;
                                    }
                                    if (bytePayload[pointer + 2] == "FF")  //All on
                                    {
                                        HWMacroString = new StringBuilder();

                                        HWMacroString.Append("Set All Backlights[1, 1]");
                                        HWMacroExecString = "HW.SetAllBacklightLED(1, 1)";
                                        isExtKey = true;

                                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);   //SetAllBacklightLED

                                        i += 1 + numberofbytes;
                                        continue;
                                    }
                                    else
                                    {
                                        byte rowNum = Util.HexToBin(bytePayload[pointer + 2]);
                                        string rown = rowNum.ToString();

                                        HWMacroString = new StringBuilder();

                                        HWMacroString.Append("Set Rows Backlights[1, " + rown + "]");
                                        HWMacroExecString = "HW.SetRowsBacklightLED(1, " + rown + ")";

                                        isExtKey = true;

                                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros); //SetRowsBacklightLED

                                        i += 1 + numberofbytes;
                                        continue;
                                    }
                                }
                            }

                        }
                        else if (bytePayload[pointer] == "BB")   //Backlight LED - step 2
                        {
                            if (bytePayload.Count == 3)  //report size check keeping it simple fc bb ? ?
                            {
                                byte brightness = Util.HexToBin(bytePayload[pointer + 1]);
                                byte keyBrightness = Util.HexToBin(bytePayload[pointer + 2]);

                                HWMacroString = new StringBuilder();

                                HWMacroString.Append("Set Backlight Intensity[" + brightness.ToString() + ", " + keyBrightness.ToString() + "]");
                                HWMacroExecString = "HW.SetBacklightIntensity(" + brightness.ToString() + ", " + keyBrightness.ToString() + ")";

                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                            }
                        }

                        else if (bytePayload[pointer] == "AD")   //Backlight LED - step 3 incremental intensity ramp
                        {
                            if (bytePayload.Count == 4)  //report size check keeping it simple fc ad ? ? ?
                            {
                                byte time = Util.HexToBin(bytePayload[pointer + 1]);
                                byte startIntensity = Util.HexToBin(bytePayload[pointer + 2]);
                                byte endIntensity = Util.HexToBin(bytePayload[pointer + 3]);

                                HWMacroString = new StringBuilder();

                                HWMacroString.Append("Incremental Intensity[" + time.ToString() + ", " + startIntensity.ToString() + ", " + endIntensity.ToString() + "]");
                                HWMacroExecString = "HW.IncrementalIntensity(" + time.ToString() + ", " + startIntensity.ToString() + ", " + endIntensity.ToString() + ")";

                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;
                            }
                        }
                        else if (bytePayload[pointer] == "B5")   //Set single backlight intensity
                        {


                            byte blVal = Util.HexToBin(bytePayload[pointer + 1]);
                            byte intensity = Util.HexToBin(bytePayload[pointer + 2]);

                            int bl = -1;
                            int isCorner = -1;

                            if (lastSelectedDevice != null)
                                foreach (MWLib.XKBacklight XKBL in lastSelectedDevice.XKControl.XKbacklight)
                                {
                                    if (XKBL.Val == blVal)
                                    {
                                        if (XKBL.CID > 10999)
                                        {
                                            isCorner = 1;
                                            bl = XKBL.CID - 11000;
                                        }
                                        else
                                        {
                                            isCorner = 0;
                                            bl = XKBL.CID - 10000;
                                        }
                                        break;
                                    }
                                }

                            if (bl != -1)   // only when a backlight entry matched
                            {
                                HWMacroString = new StringBuilder();

                                HWMacroString.Append("Single Backlight[" + bl.ToString() + ", " + isCorner.ToString() + ", " + intensity.ToString() + "]");
                                HWMacroExecString = "HW.SetSingleBacklightLED(" + bl.ToString() + ", " + isCorner.ToString() + ", " + intensity.ToString() + ")";

                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;

                                continue;
                            }
                        }
                        else if (bytePayload[pointer] == "A5")   //SetSingleRGBBacklightLED
                        {
                            byte blVal = Util.HexToBin(bytePayload[pointer + 1]);
                            byte r = Util.HexToBin(bytePayload[pointer + 2]);
                            byte g = Util.HexToBin(bytePayload[pointer + 3]);
                            byte b = Util.HexToBin(bytePayload[pointer + 4]);
                            byte isCorner = Util.HexToBin(bytePayload[pointer + 5]);
                            byte rate = Util.HexToBin(bytePayload[pointer + 6]);
                            int bl;

                            bl = -1;
                            if (lastSelectedDevice != null)
                                foreach (MWLib.XKBacklight XKBL in lastSelectedDevice.XKControl.XKbacklight)
                                {
                                    if (XKBL.Val == blVal)
                                    {
                                        if (XKBL.CID > 10999)
                                        {
                                            bl = XKBL.CID - 11000;
                                        }
                                        else
                                        {
                                            bl = XKBL.CID - 10000;
                                        }
                                        break;
                                    }
                                }
                            if (bl != -1)   // only when a backlight entry matched
                            {
                                HWMacroString = new StringBuilder();

                                HWMacroString.Append("Single RGB Backlight[" + bl.ToString() + ", " + r.ToString() + ", " + g.ToString() + ", " + b.ToString() + ", " + isCorner.ToString() + ", " + rate.ToString() + "]");
                                HWMacroExecString = "HW.SetSingleRGBBacklightLED(" + bl.ToString() + ", " + r.ToString() + ", " + g.ToString() + ", " + b.ToString() + ", " + isCorner.ToString() + ", " + rate.ToString() + ")";

                                isExtKey = true;

                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                                i += 1 + numberofbytes;

                                continue;
                            }
                        }
                        else if (bytePayload[pointer] == "A4")   //Set RGB Backlight Intensity
                        {
                            byte brightness = Util.HexToBin(bytePayload[pointer + 1]);
                            byte backlightBrightness = Util.HexToBin(bytePayload[pointer + 2]);

                            HWMacroString = new StringBuilder();
                            HWMacroString.Append("Set RGB Backlight Intensity[" + brightness.ToString() + ", " + backlightBrightness.ToString() + "]");
                            HWMacroExecString = "HW.SetRGBBacklightIntensity(" + brightness.ToString() + ", " + backlightBrightness.ToString() + ")";

                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;
                        }
                        else if (bytePayload[pointer] == "A6")   //Set All RGB Backlights
                        {
                            byte r = Util.HexToBin(bytePayload[pointer + 1]);
                            byte g = Util.HexToBin(bytePayload[pointer + 2]);
                            byte b = Util.HexToBin(bytePayload[pointer + 3]);
                            byte isCorner = Util.HexToBin(bytePayload[pointer + 4]);

                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Set All RGB Backlights[" + r.ToString() + ", " + g.ToString() + ", " + b.ToString() + ", " + isCorner.ToString() + "]");
                            HWMacroExecString = "HW.SetAllRGBBacklightLED(" + r.ToString() + ", " + g.ToString() + ", " + b.ToString() + ", " + isCorner.ToString() + ")";

                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;
                        }

                        else if (bytePayload[pointer] == "E1")   //Multimedia reflector
                        {
                            byte extCode = Util.HexToBin(bytePayload[pointer + 1]);
                            byte extVal = Util.HexToBin(bytePayload[pointer + 2]);

                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("Multimedia Reflector[" + extCode.ToString() + ", " + extVal.ToString() + "]");
                            HWMacroExecString = "HW.sendReflectorMultimedia(" + extCode.ToString() + ", " + extVal.ToString() + ")";

                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;
                        }
                        else if (bytePayload[pointer] == "C8")   //Beep
                        //FC,05,[C8] [00/01] [lo hb]:[00]=none,[01]=none  [02]=[00]off:[01]on  [lo hb]frequency hz  [lo hb]:[00]=none,[01]=none  [02]=[00]off:frequency:duration  
                        {
                            byte onoff = Util.HexToBin(bytePayload[pointer + 1]);
                            byte beeplo = Util.HexToBin(bytePayload[pointer + 2]);
                            byte beephi = Util.HexToBin(bytePayload[pointer + 3]);
                            byte onepsec = Util.HexToBin(bytePayload[pointer + 4]);
                            int bp = 256 * beephi + beeplo;

                            HWMacroString = new StringBuilder();
                            if (onoff == 0x00)
                            {
                                HWMacroString.Append("Beep Off[" + onoff.ToString() + ", " + bp.ToString() + ", " + onepsec.ToString() + "]");
                                HWMacroExecString = "HW.SetAnnunciatorBeep(0, 0, 0)";
                            }
                            else
                            {
                                if (onepsec == 0x00)
                                {
                                    HWMacroString.Append("Beep On[" + onoff.ToString() + ", " + bp.ToString() + ", " + onepsec.ToString() + "]");
                                }
                                else
                                {
                                    HWMacroString.Append("Beep OnOff[" + onoff.ToString() + ", " + bp.ToString() + ", " + onepsec.ToString() + "]");
                                }
                                HWMacroExecString = "HW.SetAnnunciatorBeep(" + onoff.ToString() + ", " + bp.ToString() + ", " + onepsec.ToString() + ")";
                            }
                            isExtKey = true;

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                            i += 1 + numberofbytes;
                        }

                        if (isExtKey == false)
                        {
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("RawHWMacro(\"" + z + "\")");
                            HWMacroExecString = "HW.RawHWMacro(\"" + z + "\")";

                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                            i += 1 + numberofbytes;
                        }
                    }
                    else if (commands[i] == "FE")
                    {
                        KeyUp = true;
                    }
                    else if (commands[i] == "FB")
                    {
                        autorepeat = true;
                    }
                    else if (commands[i] == "FD")
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                        byte hwDelayNum = Util.HexToBin(commands[i + 1]);
                        if (forScript)
                        {
                            Macros.Add("<Delay[" + (hwDelayNum * 10).ToString() + "]>");
                            Macros.Add("HW.insertDelay(" + (hwDelayNum * 10).ToString() + ")");
                            Macros.Add("</Delay[" + (hwDelayNum * 10).ToString() + "]>");
                        }
                        else
                        {
                            Macros.Add("Delay[" + (hwDelayNum * 10).ToString() + "]");
                        }
                        i++;
                    }
                    else if (commands[i] == "F0")//mouse buttons
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                        if (commands[i + 1] == "00")
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            if (i > 0)
                            {
                                if (commands[i - 1] == "FE")
                                {
                                    HWMacroString.Append("Mouse Left Up");
                                    HWMacroExecString = "HW.sendMouseClick(\"Left\",false)";
                                }
                                else
                                {
                                    HWMacroString.Append("Mouse Left Down");
                                    HWMacroExecString = "HW.sendMouseClick(\"Left\",true)";
                                }
                            }
                            else
                            {
                                HWMacroString.Append("Mouse Left Down");
                                HWMacroExecString = "HW.sendMouseClick(\"Left\",true)";
                            }
                            i++;
                        }
                        else if (commands[i + 1] == "01")
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            if (i > 0)
                            {
                                if (commands[i - 1] == "FE")
                                {
                                    HWMacroString.Append("Mouse Right Up");
                                    HWMacroExecString = "HW.sendMouseClick(\"Right\",false)";
                                }
                                else
                                {
                                    HWMacroString.Append("Mouse Right Down");
                                    HWMacroExecString = "HW.sendMouseClick(\"Right\",true)";
                                }
                            }
                            else
                            {
                                HWMacroString.Append("Mouse Right Down");
                                HWMacroExecString = "HW.sendMouseClick(\"Right\",true)";
                            }
                            i++;
                        }
                        else if (commands[i + 1] == "02")
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            if (i > 0)
                            {
                                if (commands[i - 1] == "FE")
                                {
                                    HWMacroString.Append("Mouse Middle Up");
                                    HWMacroExecString = "HW.sendMouseClick(\"Middle\",false)";
                                }
                                else
                                {
                                    HWMacroString.Append("Mouse Middle Down");
                                    HWMacroExecString = "HW.sendMouseClick(\"Middle\",true)";
                                }
                            }
                            else
                            {
                                HWMacroString.Append("Mouse Middle Down");
                                HWMacroExecString = "HW.sendMouseClick(\"Middle\",true)";
                            }
                            i++;
                        }
                        else if (commands[i + 1] == "03")
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            if (i > 0)
                            {
                                if (commands[i - 1] == "FE")
                                {
                                    HWMacroString.Append("Mouse XButton1 Up");
                                    HWMacroExecString = "HW.sendMouseClick(\"XButton1\",false)";
                                }
                                else
                                {
                                    HWMacroString.Append("Mouse XButton1 Down");
                                    HWMacroExecString = "HW.sendMouseClick(\"XButton1\",true)";
                                }
                            }
                            else
                            {
                                HWMacroString.Append("Mouse XButton1 Down");
                                HWMacroExecString = "HW.sendMouseClick(\"XButton1\",true)";
                            }
                            i++;
                        }
                        else if (commands[i + 1] == "04")
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            if (i > 0)
                            {
                                if (commands[i - 1] == "FE")
                                {
                                    HWMacroString.Append("Mouse XButton2 Up");
                                    HWMacroExecString = "HW.sendMouseClick(\"XButton2\",false)";
                                }
                                else
                                {
                                    HWMacroString.Append("Mouse XButton2 Down");
                                    HWMacroExecString = "HW.sendMouseClick(\"XButton2\",true)";
                                }
                            }
                            else
                            {
                                HWMacroString.Append("Mouse XButton2 Down");
                                HWMacroExecString = "HW.sendMouseClick(\"XButton2\",true)";
                            }
                            i++;
                        }
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }
                    else if (commands[i] == "F3")//Absolute move
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }
                        byte startindex = Util.HexToBin(commands[i + 1]);
                        int xCoord = Util.HexToBin(commands[i + 7]) * 256 + Util.HexToBin(commands[i + 6]);
                        int yCoord = Util.HexToBin(commands[i + 9]) * 256 + Util.HexToBin(commands[i + 8]);
                        HWMacroString.Append("Mouse Move Absolute HW[" + xCoord.ToString() + ", " + yCoord.ToString() + "]");
                        HWMacroExecString = "HW.MouseMoveAbsoluteHW(" + xCoord.ToString() + ", " + yCoord.ToString() + ")";
                        i++;
                        i++;
                        i++;
                        i++;
                        i++;
                        i++;
                        i++;
                        i++;
                        i++;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "F4")//Relative move
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                        int cleanup = 0;
                        string pattern = "HW.MouseMoveRelative\\(0,(-[0-9]+|[0-9]+)\\)";

                        if (HWMacroString != null && HWMacroString.ToString().Length > 0)
                        {
                            if (forScript)
                            {
                                if (!string.IsNullOrEmpty(HWMacroExecString))
                                {
                                    if (Regex.IsMatch(HWMacroExecString, pattern))
                                    {
                                        cleanup = Convert.ToInt32(Regex.Match(HWMacroExecString, pattern).Groups[1].Value);
                                    }
                                    else
                                    {
                                        Macros.Add("<" + HWMacroString.ToString() + ">");
                                        Macros.Add(HWMacroExecString);
                                        Macros.Add("</" + HWMacroString.ToString() + ">");
                                    }
                                }
                            }
                            else
                            {
                                if (Regex.IsMatch(HWMacroExecString, pattern))
                                {
                                    cleanup = Convert.ToInt32(Regex.Match(HWMacroExecString, pattern).Groups[1].Value);
                                }
                                else
                                {
                                    Macros.Add(HWMacroString.ToString());
                                }
                            }
                            HW_KeyCode = null;
                            HWMacroString = null;
                            HWMacroExecString = null;
                        }

                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                            if (i + 2 < commands.Count())
                            {
                                if (commands[i + 2] == "F5")
                                {
                                    cleanup = (sbyte)Util.HexToBin(commands[i + 3]);

                                    sbyte xdelt = (sbyte)Util.HexToBin(commands[i + 1]);

                                    HWMacroString.Append("Mouse Move Relative[" + xdelt.ToString() + "," + cleanup.ToString() + "]");
                                    HWMacroExecString = "HW.MouseMoveRelative(" + xdelt.ToString() + "," + cleanup.ToString() + ")";
                                    i++;
                                    i++;
                                    i++;
                                    i++;
                                    i++;
                                    i++;
                                    i++;
                                }
                                else if (i + 1 < commands.Count())
                                {
                                    string hwcmd = "F4 " + commands[i + 1];
                                    HWMacroString = new StringBuilder();

                                    HWMacroString.Append("RawHWMacro(\"" + hwcmd + "\")");
                                    HWMacroExecString = "HW.RawHWMacro(\"" + hwcmd + "\")";
                                    AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                                    i++;
                                }
                            }
                            else if (i + 1 < commands.Count())
                            {
                                string hwcmd = "F4 " + commands[i + 1];
                                HWMacroString = new StringBuilder();

                                HWMacroString.Append("RawHWMacro(\"" + hwcmd + "\")");
                                HWMacroExecString = "HW.RawHWMacro(\"" + hwcmd + "\")";
                                AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                                i++;
                            }
                        }
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "F5")//relative move
                    {
                        //Reserved for future expansion
                        if (i + 1 < commands.Count())
                        {
                            string hwcmd = "F5 " + commands[i + 1];
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("RawHWMacro(\"" + hwcmd + "\")");
                            HWMacroExecString = "HW.RawHWMacro(\"" + hwcmd + "\")";
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                            i++;
                        }
                    }

                    else if (commands[i] == "F6")//Relative joystick HAT
                    {
                        //Reserved for future expansion
                        if (i + 1 < commands.Count())
                        {
                            string hwcmd = "F6 " + commands[i + 1];
                            HWMacroString = new StringBuilder();

                            HWMacroString.Append("RawHWMacro(\"" + hwcmd + "\")");
                            HWMacroExecString = "HW.RawHWMacro(\"" + hwcmd + "\")";
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                            i++;
                        }
                    }

                    else if (commands[i] == "F7")//scroll wheel
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }

                        sbyte displacement = (sbyte)Util.HexToBin(commands[i + 1]);
                        HWMacroString.Append("Mouse Scroll[" + displacement.ToString() + "]");

                        HWMacroExecString = "HW.sendMouseWheel(" + displacement.ToString() + ")";
                        i++;

                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "E8")//Button
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (Util.HexToBin(commands[i + 1]) < 128)
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            sbyte buttonNum = (sbyte)(Util.HexToBin(commands[i + 1]) + 1);
                            HWMacroString.Append("Game Button[" + buttonNum.ToString() + ", 1]");
                            HWMacroExecString = "HW.sendJoystickButton(" + buttonNum.ToString() + ", 1)";
                        }
                        else
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }
                            sbyte buttonNum = (sbyte)(Util.HexToBin(commands[i + 1]) - 128 + 1);
                            HWMacroString.Append("Game Button[" + buttonNum.ToString() + ", 0]");

                            HWMacroExecString = "HW.sendJoystickButton(" + buttonNum.ToString() + ", 0)";
                        }
                        i++;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "E9")//X and Y
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }
                        sbyte xpos = (sbyte)Util.HexToBin(commands[i + 1]);
                        sbyte ypos = (sbyte)Util.HexToBin(commands[i + 2]);
                        HWMacroString.Append("Joystick XY[" + xpos.ToString() + ", " + ypos.ToString() + "]");
                        HWMacroExecString = "HW.sendJoystickXY(" + xpos.ToString() + ", " + ypos.ToString() + ")";
                        i++;
                        i++;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "EA")//Zr
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }
                        sbyte zr = (sbyte)Util.HexToBin(commands[i + 1]);

                        HWMacroString.Append("Joystick Zr[" + zr.ToString() + "]");
                        HWMacroExecString = "HW.sendJoystickZr(" + zr.ToString() + ")";
                        i++;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "EB")//Hat
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }
                        sbyte hatnum = (sbyte)Util.HexToBin(commands[i + 1]);

                        if (hatnum == 8)
                        {
                            hatnum = 0;
                        }
                        else
                        {
                            hatnum++;

                        }

                        HWMacroString.Append("Hat[" + hatnum.ToString() + "]");

                        HWMacroExecString = "HW.sendJoystickHat(" + hatnum.ToString() + ")";
                        i++;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "EC")//Joystick delta X and Y OBSOLETE
                    {
                        sbyte dx = (sbyte)Util.HexToBin(commands[i + 1]);
                        sbyte dy = (sbyte)Util.HexToBin(commands[i + 2]);
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }

                        HWMacroString.Append("Joystick Delta XY[" + dx.ToString() + ", " + dy.ToString() + "]");
                        HWMacroExecString = "HW.sendJoystickDeltaXY(" + dx.ToString() + ", " + dy.ToString() + ")";
                        i = i + 2;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "ED")//Zr OBSOLETE
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }
                        sbyte zr = (sbyte)Util.HexToBin(commands[i + 1]);

                        HWMacroString.Append("Joystick Delta Z Rotation[" + zr.ToString() + "]");

                        HWMacroExecString = "HW.sendJoystickDeltaZr(" + zr.ToString() + ")";
                        i++;
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "EE")//Zx OBSOLETE
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }

                        sbyte zx = (sbyte)Util.HexToBin(commands[i + 1]);

                        HWMacroString.Append("Joystick Z[" + zx.ToString() + "]");

                        HWMacroExecString = "HW.sendJoystickZ(" + zx.ToString() + ")";
                        i++;

                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else if (commands[i] == "EF")//Slider	//OBSOLETE
                    {
                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                        if (HWMacroString == null)
                        {
                            HWMacroString = new StringBuilder();
                        }

                        sbyte slider = (sbyte)Util.HexToBin(commands[i + 1]);

                        HWMacroString.Append("Joystick Slider[" + slider.ToString() + "]");

                        HWMacroExecString = "HW.sendJoystickSlider(" + slider.ToString() + ")";
                        i++;

                        AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                    }

                    else
                    {
                        int keyCodeNum = MW.hidtoscan[Util.HexToBin(commands[i])];
                        if (keyCodeNum > 0)  //Key code found in list
                        {
                            if (HWMacroString == null)
                            {
                                HWMacroString = new StringBuilder();
                            }

                            string modKey = string.Empty;

                            modKey = MW.scantochar[keyCodeNum];

                            if (modKey.Length > 1)  //more than +1 key
                            {
                                if (modKey.Contains("Shift") || modKey.Contains("Alt") || modKey.Contains("Ctrl"))
                                {
                                    modKey = "[" + modKey + "]";
                                }
                                else
                                {
                                    modKey = "<" + modKey + ">";
                                }
                            }

                            if (!KeyUp)
                            {
                                HWMacroString.Append(modKey);
                                if (HW_KeyCode == null)
                                    HW_KeyCode = new StringBuilder();
                                HW_KeyCode.Append(keyCodeNum.ToString() + ":1,");  //a 1 denotes key down #HW_CODED#
                            }
                            else
                            {
                                KeyUp = false;
                                try
                                {
                                    if (!string.IsNullOrEmpty(HWMacroString.ToString()))
                                    {
                                        char c = HWMacroString.ToString()[HWMacroString.Length - 1];
                                        if (c.ToString() != modKey)
                                        {
                                            HWMacroString.Append(modKey);
                                        }
                                    }

                                    if (string.IsNullOrEmpty(HWMacroString.ToString()))
                                        HWMacroString.Append(modKey);
                                }
                                catch
                                {

                                }
                                if (HW_KeyCode == null)
                                    HW_KeyCode = new StringBuilder();
                                HW_KeyCode.Append(keyCodeNum.ToString() + ":0,");  //a 0 denotes key up #HW_CODED#
                            }
                        }
                        else  //Pass the whole report as a raw macro
                        {
                            int numitems = commands.Count();
                            string z = "";

                            for (int j = 0; j < numitems; j++)
                            {
                                z = z + commands[j] + " ";
                            }
                            z = z.Trim();
                            HWMacroString = new StringBuilder();
                            // the whole report stands instead of the entries parsed so far
                            Macros.Clear();
                            HW_KeyCode = null;

                            HWMacroString.Append("RawHWMacro(\"" + z + "\")");
                            HWMacroExecString = "HW.RawHWMacro(\"" + z + "\")";
                            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);
                            break;
                        }
                    }
                }
            }

            catch
            {
            }

            AddtoMacros(ref HWMacroString, ref HW_KeyCode, ref HWMacroExecString, forScript, ref Macros);

            if (autorepeat)
            {
                if (forScript)
                {
                    Macros.Add("<Auto Repeat>");
                    Macros.Add("HW.Repeat");
                    Macros.Add("</Auto Repeat>");
                }
                else
                {
                    Macros.Add("Auto Repeat");
                }
            }

            return Macros;
        }
    }
}
