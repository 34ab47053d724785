/*
 * Keeps the per-key legend settings in panellabels[0] in step with the loaded device xd. These
 * settings cover text lines, colours, fonts, borders, images and key sizes. ClearOutLegends(-1)
 * allocates every per-key array at the size of the button list and fills in defaults;
 * ReadLegendFile and SetKeySizes2 then index those arrays by button position. ReadLegendFile
 * overlays settings from a text file of "key_Property=value" lines, using ColorFromRGB and
 * FontFromString to parse values. It then sizes the keys the file never named, from multi-key
 * groups through SetKeySize or from a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Globalization;
using MWLib;

namespace MW3r
{
    public partial class MainGUI : Form
    {
        /// <summary>
        /// Fills panellabels[0] from a legend file, then gives sizes to keys the file did not
        /// describe. An empty filename selects the default file next to the script. If the file is
        /// missing, reading is skipped without a message but the sizing pass still runs. Nothing
        /// happens when no device is loaded.
        /// </summary>
        void ReadLegendFile(string filename)
        {
            if (xd == null) return;

            string legendfilename;

            // Default name example: script path C:\S\job.txt gives C:\S\Legends_job.lgd.
            if (filename != "") legendfilename = filename;
            else legendfilename = Path.GetDirectoryName(xd.ScriptPath) + "\\Legends_" + Path.GetFileNameWithoutExtension(xd.ScriptPath) + ".lgd";

            if (File.Exists(legendfilename))
            {
                using StreamReader lgdread = File.OpenText(legendfilename);

                string lstring = "";

                // Each line has the form key_Property=value, where key is the button index; for
                // example, "3_Text1Text=Play" sets the first text line of button 3 to "Play".
                // Lines without an underscore are ignored.
                while ((lstring = lgdread.ReadLine()) != null)
                {
                    if (lstring.Contains("_") == true)
                    {
                        string keyvalue;
                        keyvalue = lstring.Substring(0, lstring.IndexOf("_"));
                        string varvalue;

                        int keynum = -1;
                        // A key that is not an integer shows a warning and leaves keynum at -1.
                        // The rest of that line is then skipped and reading continues with the
                        // next line.
                        try
                        {
                            keynum = Convert.ToInt32(keyvalue);
                        }
                        catch
                        {
                            MessageBox.Show("Not a valid integer in legend file: " + legendfilename, "Error in Legend File", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        if (keynum != -1)
                        {
                            // The key is marked as present before the property is applied. This
                            // mark later stops the sizing pass from touching any key the file
                            // mentions at all, whatever the property.
                            panellabels[0].labelexisits[keynum] = true;

                            // The property name is the text between the first underscore and the
                            // first '='. The value is everything after that '=', so it may itself
                            // contain '=' or '_'.
                            varvalue = lstring.Substring(lstring.IndexOf("_") + 1, lstring.IndexOf("=") - lstring.IndexOf("_") - 1);
                            string keyval = lstring.Substring(lstring.IndexOf("=") + 1);

                            // Property names are matched case-sensitively. An unknown name is
                            // ignored without a message, although the key has already been marked
                            // as present.
                            switch (varvalue)
                            {
                                case "ButtonName":
                                    panellabels[0].buttonname[keynum] = keyval;
                                    break;
                                case "Text1Text":
                                    // lines, textcolors, alignments and fonts are indexed [row,
                                    // key], with rows 0 to 2 for the three text lines of a legend.
                                    panellabels[0].lines[0, keynum] = keyval;
                                    break;
                                case "Text2Text":
                                    panellabels[0].lines[1, keynum] = keyval;
                                    break;
                                case "Text3Text":
                                    panellabels[0].lines[2, keynum] = keyval;
                                    break;
                                case "Text1Color":
                                    panellabels[0].textcolors[0, keynum] = ColorFromRGB(keyval);
                                    break;
                                case "Text2Color":
                                    panellabels[0].textcolors[1, keynum] = ColorFromRGB(keyval);
                                    break;
                                case "Text3Color":
                                    panellabels[0].textcolors[2, keynum] = ColorFromRGB(keyval);
                                    break;
                                case "Text1Align":
                                    // The alignment is the raw integer cast to ContentAlignment,
                                    // so the file holds the enum's numeric value, for example 32
                                    // for MiddleCenter.
                                    panellabels[0].alignments[0, keynum] = (ContentAlignment)Convert.ToInt32(keyval);
                                    break;
                                case "Text2Align":
                                    panellabels[0].alignments[1, keynum] = (ContentAlignment)Convert.ToInt32(keyval);
                                    break;
                                case "Text3Align":
                                    panellabels[0].alignments[2, keynum] = (ContentAlignment)Convert.ToInt32(keyval);
                                    break;
                                case "NumLines":
                                    panellabels[0].numlines[keynum] = Convert.ToInt32(keyval);
                                    break;
                                case "Text1Font":
                                    panellabels[0].fonts[0, keynum] = FontFromString(keyval);
                                    break;
                                case "Text2Font":
                                    panellabels[0].fonts[1, keynum] = FontFromString(keyval);
                                    break;
                                case "Text3Font":
                                    panellabels[0].fonts[2, keynum] = FontFromString(keyval);
                                    break;
                                case "BorderColor":
                                    panellabels[0].bordercolor[keynum] = ColorFromRGB(keyval);
                                    break;
                                case "BkgColor":
                                    panellabels[0].bkgcolor[keynum] = ColorFromRGB(keyval);
                                    break;
                                case "BorderWidth":
                                    // A value that does not parse is stored as -1. Three values
                                    // are remapped: 2 becomes 12, 4 becomes 25 and 8 becomes 50.
                                    // Any other number, such as 3 or 0, is stored unchanged.
                                    int borderwidthsv = -1;
                                    try
                                    {
                                        borderwidthsv = Convert.ToInt32(keyval);
                                    }
                                    catch { }
                                    panellabels[0].penwidth[keynum] = borderwidthsv;

                                    if (borderwidthsv == 2)
                                        panellabels[0].penwidth[keynum] = 12;
                                    if (borderwidthsv == 4)
                                        panellabels[0].penwidth[keynum] = 25;
                                    if (borderwidthsv == 8)
                                        panellabels[0].penwidth[keynum] = 50;
                                    break;
                                case "ImagePath":
                                    // A path without '*' is used as written. A path containing
                                    // "*\Legends" is redirected to the Legends folder under the
                                    // application's startup directory, keeping only the file name.
                                    if (keyval.IndexOf("*") == -1)
                                    {
                                        panellabels[0].imagepath[keynum] = keyval;
                                    }
                                    else
                                    {
                                        if (keyval.IndexOf("*\\Legends") != -1)
                                            panellabels[0].imagepath[keynum] = Application.StartupPath + "\\Legends\\" + Path.GetFileName(keyval);
                                        else
                                        {
                                            // Otherwise the last folder name of the stored path is
                                            // joined to the parent of the script's folder.
                                            // Example: script C:\Data\Scripts\s.txt with value
                                            // *\Images\pic.png gives C:\Data\Images\pic.png.
                                            string scriptsParentDir = Path.GetDirectoryName(xd.ScriptPath);
                                            scriptsParentDir = scriptsParentDir.Substring(0, scriptsParentDir.LastIndexOf("\\"));

                                            string locname = Path.GetDirectoryName(keyval);
                                            locname = locname.Substring(locname.LastIndexOf("\\") + 1);

                                            string imgname = scriptsParentDir + "\\" + locname + "\\" + Path.GetFileName(keyval);
                                            panellabels[0].imagepath[keynum] = imgname;

                                        }
                                    }

                                    if (File.Exists(panellabels[0].imagepath[keynum]))
                                    {
                                        using (System.Drawing.Image loadimage = System.Drawing.Image.FromFile(panellabels[0].imagepath[keynum]))
                                        {
                                            int imagedepth = System.Drawing.Image.GetPixelFormatSize(loadimage.PixelFormat);
                                            // The uncompressed size is estimated as width × height
                                            // × bits per pixel / 8 bytes, then compared in MiB
                                            // against a limit of 30.5.
                                            if (loadimage.Width * loadimage.Height * imagedepth / 8.0 / 1024.0 / 1024.0 > 30.5)
                                            {
                                                // Scaling both sides by the square root of
                                                // limit/size brings the estimated area down to about
                                                // the limit and keeps the aspect ratio. Example:
                                                // 8000×6000 at 32 bits is 192,000,000 bytes;
                                                // 31,981,568 / 192,000,000 ≈ 0.1666, whose root is ≈
                                                // 0.4081. With +0.5 rounding this gives 3265×2449.
                                                double resizefactor = (30.5 * 1024.0 * 1024.0) / (loadimage.Width * loadimage.Height * imagedepth / 8.0);
                                                resizefactor = Math.Sqrt(resizefactor);

                                                int newwidth = (int)((resizefactor) * loadimage.Width + .5);
                                                int newheight = (int)((resizefactor) * loadimage.Height + .5);

                                                Size newsize = new Size(newwidth, newheight);

                                                // The key's previous image is disposed only after
                                                // the new one is stored, so loading the same key
                                                // twice in one file releases the earlier bitmap.
                                                Image exist = panellabels[0].rawimage[keynum];
                                                panellabels[0].rawimage[keynum] = new Bitmap(loadimage, newsize);

                                                if (exist != null) exist.Dispose();
                                            }
                                            else
                                            {
                                                Image exist = panellabels[0].rawimage[keynum];
                                                // The image is loaded from the file a second time
                                                // rather than keeping loadimage, because loadimage
                                                // is disposed when the using block ends.
                                                panellabels[0].rawimage[keynum] = System.Drawing.Image.FromFile(panellabels[0].imagepath[keynum]);
                                                if (exist != null) exist.Dispose();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty path never exists, and the warning is
                                        // suppressed for it. A blank ImagePath therefore leaves
                                        // the current image and raises no message.
                                        if (panellabels[0].imagepath[keynum] != "")
                                            MessageBox.Show("Missing image file: " + panellabels[0].imagepath[keynum], "Error in Legend File", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    }
                                    break;
                                case "Square":
                                    // Only TRUE or FALSE, in any letter case, change the flag. Any
                                    // other value leaves the existing setting.
                                    if (keyval.ToUpper() == "TRUE") panellabels[0].square[keynum] = true;
                                    if (keyval.ToUpper() == "FALSE") panellabels[0].square[keynum] = false;
                                    break;
                                case "Stretch":
                                    if (keyval.ToUpper() == "TRUE") panellabels[0].stretch[keynum] = true;
                                    if (keyval.ToUpper() == "FALSE") panellabels[0].stretch[keynum] = false;
                                    break;
                                case "KeyWidth":
                                    // Invariant culture makes "12.5" parse as twelve and a half
                                    // whatever the system locale.
                                    panellabels[0].keywidth[keynum] = Convert.ToDouble(keyval, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case "KeyHeight":
                                    panellabels[0].keyheight[keynum] = Convert.ToDouble(keyval, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case "KeyName":
                                    panellabels[0].keyname[keynum] = keyval;
                                    break;
                                case "Coverage":
                                    // Coverage is accepted only from 0 to 100 inclusive. An
                                    // unparsable value becomes -1; like 101 or more, it keeps the
                                    // old value and shows a warning naming the file.
                                    int keycoverage = -1;
                                    try
                                    {
                                        keycoverage = Convert.ToInt32(keyval);
                                    }
                                    catch { }
                                    if (keycoverage < 101 && keycoverage > -1) panellabels[0].coverage[keynum] = keycoverage;
                                    else MessageBox.Show("Bad Coverage in the legend file: " + legendfilename, "Error in Legend File", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    break;
                                case "ApplyImage":
                                    if (keyval.ToUpper() == "TRUE") panellabels[0].applyimage[keynum] = true;
                                    if (keyval.ToUpper() == "FALSE") panellabels[0].applyimage[keynum] = false;
                                    break;

                            }
                        }
                    }
                }
                lgdread.Close();
            }



            // Devices other than PID 210 take their sizes from multi-key groups, while PID 210
            // uses a fixed per-index table instead.
            if (xd.PID != 210)
            {
                for (int i = 0; i < xd.XKControl.XKbutton.Count; i++)
                {
                    // Only keys the legend file never mentioned get a derived size. Keys it did
                    // mention keep their size from the file, and those named as large keys get
                    // their partner list rebuilt below.
                    if (panellabels[0].labelexisits[i] == false)
                    {
                        int positionkeynum = -1;
                        // The first "-m<digits>" in the MultiKey text is captured as a group tag
                        // such as "m3". A key with no tag is a single key, sized at its own index.
                        string pattern = @"-(m[0-9]+)";
                        Match match = Regex.Match(xd.XKControl.XKbutton[i].MultiKey, pattern);
                        string mykeysize = "Standard Single";

                        // For the Nev key cap, NevWear names replace the Standard ones so that
                        // SetKeySize finds the matching entry.
                        if (xd.KeyCap == (int)ControlLib.KeyCapType.Nev)
                            mykeysize = "NevWear Single";
                      
                        if (match.Success == true)
                        {
                            List<int> keymatches = new List<int>();
                            string mkeymatch = match.Groups[1].Value;

                            // Every button is scanned for the tag. A button containing "m3m-" is
                            // the group's position key, and the last such button wins. A button
                            // containing "m3-" is a plain member. Both kinds are added to
                            // keymatches in button order.
                            for (int j = 0; j < xd.XKControl.XKbutton.Count; j++)
                            {
                                if (Regex.IsMatch(xd.XKControl.XKbutton[j].MultiKey, mkeymatch + @"m-") == true) 
                                {
                                    positionkeynum = j;
                                    keymatches.Add(j);
                                }
                                else if (Regex.IsMatch(xd.XKControl.XKbutton[j].MultiKey, mkeymatch + "-") == true)
                                {
                                    keymatches.Add(j);
                                }
                            }

                            // A group with members but no position key is dissolved. Each member's
                            // MultiKey is cleared both here and in the script, the list is
                            // emptied, and positionkeynum stays -1, so this key gets no size.
                            if (positionkeynum == -1 && keymatches.Count > 0)
                            {
                                for (int j = 0; j < keymatches.Count; j++)
                                {
                                    xd.XKControl.XKbutton[keymatches[j]].MultiKey = "";
                                    ClearMultikeyFromScript(ref xd, xd.XKControl.XKbutton[keymatches[j]].CID);             
                                }
                                keymatches.Clear();
                            }

                            // The member count picks the shape. Four members give Quad. Two
                            // members give Tall if their indices are adjacent and Wide otherwise;
                            // for example, buttons 5 and 6 are Tall, while 5 and 13 are Wide. Any
                            // other count keeps the Single size.
                            if (keymatches.Count == 4)
                            {
                                mykeysize = "Standard Quad";
                                if (xd.KeyCap == (int)ControlLib.KeyCapType.Nev)
                                    mykeysize = "NevWear Quad";
                            }

                            if (keymatches.Count == 2)
                            {
                                if (Math.Abs(keymatches[1] - keymatches[0]) == 1)
                                {
                                    mykeysize = "Standard Tall";
                                    if (xd.KeyCap == (int)ControlLib.KeyCapType.Nev)
                                        mykeysize = "NevWear Tall";
                                        
                                }
                                else
                                {
                                    mykeysize = "Standard Wide";
                                    if (xd.KeyCap == (int)ControlLib.KeyCapType.Nev)
                                        mykeysize = "NevWear Wide";
                                }
                            }
           
                        }
                        else
                        {
		                    positionkeynum = i;
                        }

		                // The size goes to the group's position key, which need not be i, and only
		                // when that key was not itself described by the file.
		                if (positionkeynum != -1 && panellabels[0].labelexisits[positionkeynum] == false)
		                {
                            SetKeySize(mykeysize, positionkeynum);
		                }
                    }
                    else if (this.panellabels[0].keyname[i].Contains("Wide"))
                    {
                        panellabels[0].multikeycids[i] = FindLargeKeyMates(xd.XKControl.XKbutton[i].CID, 1);
                    }
                    else if (this.panellabels[0].keyname[i].Contains("Tall"))
                    {
                        panellabels[0].multikeycids[i] = FindLargeKeyMates(xd.XKControl.XKbutton[i].CID, 2);
                    }
                    else if (this.panellabels[0].keyname[i].Contains("Quad"))
                    {
                        panellabels[0].multikeycids[i] = FindLargeKeyMates(xd.XKControl.XKbutton[i].CID, 3);
                    }
                }

            }
            else
            {
                // For PID 210, keys without a legend get top, middle and bottom alignments, two
                // lines and three Arial 8 fonts, and then a size chosen by index.
                for (int i = 0; i < xd.XKControl.XKbutton.Count; i++)
                {
                    if (panellabels[0].labelexisits[i] == false)
                    {
                        panellabels[0].alignments[0, i] = ContentAlignment.TopCenter;
                        panellabels[0].alignments[1, i] = ContentAlignment.MiddleCenter;
                        panellabels[0].alignments[2, i] = ContentAlignment.BottomCenter;

                        panellabels[0].numlines[i] = 2;
                        panellabels[0].fonts[0, i] = new Font("Arial", 8);
                        panellabels[0].fonts[1, i] = new Font("Arial", 8);
                        panellabels[0].fonts[2, i] = new Font("Arial", 8);

                        // Index ranges: 0–27 are 18×8, 28–33 and 42–43 are -1×-1, 34–37 are 14×6,
                        // 38 and 41 are 13×13, 39 is 9×9 and 40 is 10×10. Indexes from 44 upward
                        // keep their current size.
                        if (i > -1 && i < 28)
                        {
                            panellabels[0].keywidth[i] = 18;
                            panellabels[0].keyheight[i] = 8;
                        }

                        if (i > 27 && i < 34)
                        {
                            panellabels[0].keywidth[i] = -1;
                            panellabels[0].keyheight[i] = -1;
                        }

                        if (i > 41 && i < 44)
                        {
                            panellabels[0].keywidth[i] = -1;
                            panellabels[0].keyheight[i] = -1;
                        }

                        if (i > 33 && i < 38)
                        {
                            panellabels[0].keywidth[i] = 14;
                            panellabels[0].keyheight[i] = 6;
                        }

                        switch (i)
                        {
                            case 38:
                                panellabels[0].keywidth[i] = 13;
                                panellabels[0].keyheight[i] = 13;
                                break;
                            case 39:
                                panellabels[0].keywidth[i] = 9;
                                panellabels[0].keyheight[i] = 9;
                                break;
                            case 40:
                                panellabels[0].keywidth[i] = 10;
                                panellabels[0].keyheight[i] = 10;
                                break;
                            case 41:
                                panellabels[0].keywidth[i] = 13;
                                panellabels[0].keyheight[i] = 13;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a size name in keynames and copies the width and height at the same position in
        /// keywidths and keyheights, so the three lists must stay parallel. The first matching name
        /// wins. An unknown name leaves the size untouched, and the key's keyname entry is never
        /// changed here.
        /// </summary>
        private void SetKeySize(string dsize, int keynum)
        {
            for (int i = 0; i < keynames.Count; i++)
            {
                if (keynames[i] == dsize)
                {
                    panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[i], System.Globalization.CultureInfo.InvariantCulture);
                    panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[i], System.Globalization.CultureInfo.InvariantCulture);
                    return;
                }
            }
        }

        /// <summary>
        /// Derives sizes for keys without a legend, using the same tag grouping as ReadLegendFile.
        /// Unlike that method, it always uses Standard names and leaves groups that lack a position
        /// key in place; such groups get no size. It also sets the position key's size without
        /// checking whether that key has a legend.
        /// </summary>
        void SetKeySizes2()
        {
            for (int i = 0; i < xd.XKControl.XKbutton.Count; i++)
            {
                if (panellabels[0].labelexisits[i] == false)
                {
                    int positionkeynum = -1;
                    string pattern = @"-(m[0-9]+)";
                    Match match = Regex.Match(xd.XKControl.XKbutton[i].MultiKey, pattern);
                    string mykeysize = "Standard Single";
                    if (match.Success == true)
                    {
                        List<int> keymatches = new List<int>();
                        string mkeymatch = match.Groups[1].Value;
                        for (int j = 0; j < xd.XKControl.XKbutton.Count; j++)
                        {
                            if (Regex.IsMatch(xd.XKControl.XKbutton[j].MultiKey, mkeymatch + @"m-") == true)
                            {
                                positionkeynum = j;
                                keymatches.Add(j);
                            }
                            else if (Regex.IsMatch(xd.XKControl.XKbutton[j].MultiKey, mkeymatch + "-") == true)
                            {
                                keymatches.Add(j);
                            }
                        }

                        if (keymatches.Count == 4)
                        {
                            mykeysize = "Standard Quad";
                        }

                        if (keymatches.Count == 2)
                        {
                            if (Math.Abs(keymatches[1] - keymatches[0]) == 1)
                            {
                                mykeysize = "Standard Tall";
                            }
                            else
                            {
                                mykeysize = "Standard Wide";
                            }
                        }
                    }
                    else
                    {
                        positionkeynum = i;
                    }

                    if (positionkeynum != -1) SetKeySize(mykeysize, positionkeynum);

                }
            }
        }

        /// <summary>
        /// Parses "r,g,b" into an opaque colour; for example, "255,128,0" gives red 255, green 128
        /// and blue 0. An empty string means Transparent. Each part must be an integer, and
        /// Color.FromArgb rejects values outside 0–255.
        /// </summary>
        Color ColorFromRGB(string rgb)
        {
            if (rgb == "")
            {
                return Color.Transparent;
            }
            int num = rgb.IndexOf(",");
            int red = Convert.ToInt32(rgb.Substring(0, num));
            rgb = rgb.Remove(0, num + 1);
            num = rgb.IndexOf(",");
            int green = Convert.ToInt32(rgb.Substring(0, num));
            rgb = rgb.Remove(0, num + 1);
            int blue = Convert.ToInt32(rgb);
            return Color.FromArgb(red, green, blue);
        }
        /// <summary>
        /// Builds a Font from "name,size,style" or "name,whole,fraction,style". Any other comma
        /// count returns the default Arial 8 regular.
        /// </summary>
        Font FontFromString(string keyval)
        {
            Font result = new Font("Arial", 8, FontStyle.Regular);
            float fontsize = 8;

            int iFound = 0;
            // Counts commas one character at a time by repeatedly dropping the first character of
            // a copy.
            for (string searchstr = keyval; searchstr != ""; searchstr = searchstr.Remove(0, 1))
            {
                if (searchstr.Substring(0, 1) == ",")
                    iFound++;
            }
            if (iFound == 2)
            {

                int keypos = keyval.IndexOf(",");
                string fontname = keyval.Substring(0, keypos);

                keyval = keyval.Remove(0, keypos + 1);
                keypos = keyval.IndexOf(",");
                string fontsizestr = keyval.Substring(0, keypos);

                keyval = keyval.Remove(0, keypos + 1);
                // A size with a dot is split into whole and fraction digits and rebuilt as whole +
                // digits / 10^length. For example, "8.05" becomes 8 + 5/100 = 8.05 without any
                // culture lookup. A size without a dot is parsed with invariant culture.
                keypos = fontsizestr.IndexOf(".");

                if (keypos != -1)
                {
                    int wholePart = Convert.ToInt32(fontsizestr.Substring(0, keypos));
                    fontsizestr = fontsizestr.Remove(0, keypos + 1);
                    int fractionDigits = Convert.ToInt32(fontsizestr);
                    int fractionLength = fontsizestr.Length;
                    double fraction = fractionDigits / Math.Pow(10, fractionLength);
                    fontsize = wholePart + (float)fraction;
                }
                else
                {
                    fontsize = (float)(Convert.ToDouble(fontsizestr, System.Globalization.CultureInfo.InvariantCulture));
                }

                keypos = keyval.IndexOf(",");
                // The style is the integer value of the FontStyle flags, for example 1 for Bold or
                // 3 for Bold with Italic.
                int intstyle = Convert.ToInt32(keyval);
                result = new Font(fontname, fontsize, (FontStyle)intstyle);
            }
            else if (iFound == 3)
            {
                // In the three-comma form the size is split across two fields. For example,
                // "Arial,10,5,1" gives size 10 + 5/10 = 10.5 and style 1, which is Bold.
                int keypos = keyval.IndexOf(",");
                string fontname = keyval.Substring(0, keypos);

                keyval = keyval.Remove(0, keypos + 1);
                keypos = keyval.IndexOf(",");

                int wholePart = Convert.ToInt32(keyval.Substring(0, keypos));
                keyval = keyval.Remove(0, keypos + 1);
                keypos = keyval.IndexOf(",");

                int fractionDigits = Convert.ToInt32(keyval.Substring(0, keypos));
                int fractionLength = keyval.Substring(0, keypos).Length;
                keyval = keyval.Remove(0, keypos + 1);

                double fraction = fractionDigits / Math.Pow(10, fractionLength);
                fontsize = wholePart + (float)fraction;

                keypos = keyval.IndexOf(",");
                int intstyle = Convert.ToInt32(keyval);

                result = new Font(fontname, fontsize, (FontStyle)intstyle);
            }
            return result;
        }





        /// <summary>
        /// Passes the current script's folder to StartProcess, or the folder holding
        /// MW.MyScriptsPath when no device is loaded.
        /// </summary>
        void OpenMyScriptstoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (xd == null)
                StartProcess(Path.GetDirectoryName(MW.MyScriptsPath));
            else
                StartProcess(Path.GetDirectoryName(xd.ScriptPath));
        }
        /// <summary>
        /// Resets legend data to defaults. An indx of -1 reallocates every per-key array at the
        /// current button count, plus the single-slot currentpanellabel, then resets them all. Any
        /// other index resets only that key, which must lie within the existing arrays.
        /// </summary>
        void ClearOutLegends(int indx)
        {
            if (xd == null) return;
            int keyCount = 1;
            // -1 means ALL of the keys
            int start = indx;
            // start and stop bound the reset loop to the half-open range [indx, indx+1) unless all
            // keys are being reset.
            int stop = indx + 1;
            if (indx == -1)
            {
                start = 0;
                keyCount = xd.XKControl.XKbutton.Count;
                stop = keyCount;

                printpanellayouts = new PANEL_LAYOUTS[1];
                printpanellayouts[0].height = new float[keyCount];
                printpanellayouts[0].width = new float[keyCount];
                printpanellayouts[0].top = new float[keyCount];
                printpanellayouts[0].left = new float[keyCount];
                printpanellayouts[0].landscape = false;

                panellabels = new PANEL_LABELS[1];

                panellabels[0].labelexisits = new bool[keyCount];
                panellabels[0].lines = new string[3, keyCount];
                panellabels[0].defaultcaption = new string[keyCount];
                panellabels[0].bordercolor = new Color[keyCount];
                panellabels[0].bkgcolor = new Color[keyCount];
                panellabels[0].penwidth = new int[keyCount];
                panellabels[0].fonts = new Font[3, keyCount];
                panellabels[0].textcolors = new Color[3, keyCount];
                panellabels[0].alignments = new ContentAlignment[3, keyCount];
                panellabels[0].numlines = new int[keyCount];
                panellabels[0].rawimage = new Image[keyCount];
                panellabels[0].imagepath = new string[keyCount];
                panellabels[0].stretch = new bool[keyCount];
                panellabels[0].square = new bool[keyCount];
                panellabels[0].coverage = new int[keyCount];
                panellabels[0].buttonname = new string[keyCount];
                panellabels[0].keywidth = new double[keyCount];
                panellabels[0].keyheight = new double[keyCount];
                panellabels[0].keyname = new string[keyCount];
                panellabels[0].defaultkeyname = new string[keyCount];
                panellabels[0].applyimage = new bool[keyCount];

                // Every key gets its own empty partner list, so later code can add to it directly.
                panellabels[0].multikeycids = new List<int>[keyCount];
                for (int j = 0; j < keyCount; j++)
                {
                    panellabels[0].multikeycids[j] = new List<int>();
                }

                currentpanellabel = new PANEL_LABELS[1];
                currentpanellabel[0].labelexisits = new bool[1];
                currentpanellabel[0].lines = new string[3, 1];
                currentpanellabel[0].defaultcaption = new string[1];
                currentpanellabel[0].bordercolor = new Color[1];
                currentpanellabel[0].bkgcolor = new Color[1];
                currentpanellabel[0].penwidth = new int[1];
                currentpanellabel[0].fonts = new Font[3, 1];
                currentpanellabel[0].textcolors = new Color[3, 1];
                currentpanellabel[0].alignments = new ContentAlignment[3, 1];

                currentpanellabel[0].rawimage = new Image[1];
                currentpanellabel[0].numlines = new int[1];
                currentpanellabel[0].imagepath = new string[1];
                currentpanellabel[0].stretch = new bool[1];
                currentpanellabel[0].square = new bool[1];
                currentpanellabel[0].coverage = new int[1];
                currentpanellabel[0].buttonname = new string[1];
                currentpanellabel[0].keywidth = new double[1];
                currentpanellabel[0].keyheight = new double[1];
                currentpanellabel[0].keyname = new string[1];
                currentpanellabel[0].defaultkeyname = new string[1];
                currentpanellabel[0].applyimage = new bool[1];
                currentpanellabel[0].multikeycids = new List<int>[1];
                currentpanellabel[0].multikeycids[0] = new List<int>();
            }
            for (int i = start; i < stop; i++)
            {
                // -1 is the reset value for each layout's height, width, top and left.
                printpanellayouts[0].height[i] = -1;
                printpanellayouts[0].width[i] = -1;
                printpanellayouts[0].top[i] = -1;
                printpanellayouts[0].left[i] = -1;


                panellabels[0].labelexisits[i] = false;
                panellabels[0].lines[0, i] = "";
                panellabels[0].lines[1, i] = "";
                panellabels[0].defaultcaption[i] = "";
                panellabels[0].lines[2, i] = "";

                // The defaults are as follows: black border with pen width 0 and a transparent
                // background; three black Arial 8 lines aligned top, middle and bottom, with two
                // shown; no image, stretch on and coverage 100; the button's own name; and the
                // first entry of keynames, keywidths and keyheights.
                panellabels[0].bordercolor[i] = Color.Black;
                panellabels[0].bkgcolor[i] = Color.Transparent;
                panellabels[0].penwidth[i] = 0;
                panellabels[0].fonts[0, i] = new System.Drawing.Font("Arial", 8);
                panellabels[0].fonts[1, i] = new System.Drawing.Font("Arial", 8);
                panellabels[0].fonts[2, i] = new System.Drawing.Font("Arial", 8);

                panellabels[0].textcolors[0, i] = Color.Black;
                panellabels[0].textcolors[1, i] = Color.Black;
                panellabels[0].textcolors[2, i] = Color.Black;

                panellabels[0].alignments[0, i] = ContentAlignment.TopCenter;
                panellabels[0].alignments[1, i] = ContentAlignment.MiddleCenter;
                panellabels[0].alignments[2, i] = ContentAlignment.BottomCenter;

                panellabels[0].numlines[i] = 2;

                panellabels[0].imagepath[i] = "";
                panellabels[0].rawimage[i] = null;

                panellabels[0].stretch[i] = true;
                panellabels[0].square[i] = false;

                panellabels[0].coverage[i] = 100;
                panellabels[0].buttonname[i] = xd.XKControl.XKbutton[i].Name;

                panellabels[0].keywidth[i] = Convert.ToDouble(keywidths[0], System.Globalization.CultureInfo.InvariantCulture);
                panellabels[0].keyheight[i] = Convert.ToDouble(keyheights[0], System.Globalization.CultureInfo.InvariantCulture);
                panellabels[0].keyname[i] = keynames[0];
                // defaultkeyname records the Single size name for the device's key cap, whereas
                // keyname takes the first list entry.
                if (xd.KeyCap == (int)ControlLib.KeyCapType.Nev)
                    panellabels[0].defaultkeyname[i] = "NevWear Single";
                else
                    panellabels[0].defaultkeyname[i] = "Standard Single";
                panellabels[0].applyimage[i] = true;

                panellabels[0].multikeycids[i] = new List<int>();

            }

            // The scratch label currentpanellabel has one slot and is reset on every call,
            // whatever indx is. It takes the name of button 0.
            for (int i = 0; i < 1; i++)
            {


                currentpanellabel[0].labelexisits[i] = false;
                currentpanellabel[0].lines[0, i] = "";
                currentpanellabel[0].lines[1, i] = "";
                currentpanellabel[0].lines[2, i] = "";
                currentpanellabel[0].defaultcaption[i] = "";
                currentpanellabel[0].bordercolor[i] = Color.Black;
                currentpanellabel[0].bkgcolor[i] = Color.Transparent;
                currentpanellabel[0].penwidth[i] = 0;

                currentpanellabel[0].fonts[0, i] = new System.Drawing.Font("Arial", 8);
                currentpanellabel[0].fonts[1, i] = new System.Drawing.Font("Arial", 8);
                currentpanellabel[0].fonts[2, i] = new System.Drawing.Font("Arial", 8);

                currentpanellabel[0].textcolors[0, i] = Color.Black;
                currentpanellabel[0].textcolors[1, i] = Color.Black;
                currentpanellabel[0].textcolors[2, i] = Color.Black;


                currentpanellabel[0].alignments[0, i] = ContentAlignment.TopCenter;
                currentpanellabel[0].alignments[1, i] = ContentAlignment.MiddleCenter;
                currentpanellabel[0].alignments[2, i] = ContentAlignment.BottomCenter;

                currentpanellabel[0].numlines[i] = 2;



                currentpanellabel[0].imagepath[i] = "";
                currentpanellabel[0].rawimage[i] = null;

                currentpanellabel[0].stretch[i] = true;
                currentpanellabel[0].square[i] = false;

                currentpanellabel[0].coverage[i] = 100;
                currentpanellabel[0].buttonname[i] = xd.XKControl.XKbutton[i].Name;

                currentpanellabel[0].keywidth[i] = Convert.ToDouble(keywidths[0], System.Globalization.CultureInfo.InvariantCulture);
                currentpanellabel[0].keyheight[i] = Convert.ToDouble(keyheights[0], System.Globalization.CultureInfo.InvariantCulture);
                currentpanellabel[0].keyname[i] = keynames[0];
                if (xd.KeyCap == (int)ControlLib.KeyCapType.Nev)
                    currentpanellabel[0].defaultkeyname[i] = "NevWear Single";
                else
                    currentpanellabel[0].defaultkeyname[i] = "Standard Single";
                currentpanellabel[0].applyimage[i] = true;

                // Its partner list array is created anew on each reset rather than cleared.
                currentpanellabel[0].multikeycids = new List<int>[1];
                currentpanellabel[0].multikeycids[0] = new List<int>();
            }
            // The last-selected style values fall back to the same defaults as a cleared key.
            lastselectedbackground = Color.Transparent;
            lastselectedborder = Color.Black;
            lastselectedpenwidth = 0;
            lastselectedfont = new System.Drawing.Font("Arial", 8);
            lastselectedfontcolor = Color.Black;
        }

        /// <summary>
        /// Builds a legend path from the device's PID and UID, or returns "" when no device is
        /// loaded. For example, script path C:\S with PID 210 and UID 3 gives
        /// C:\S\Legends_210_3.lgd.
        /// </summary>
        string GetLegendFilename()
        {
            if (xd == null)
                return "";
            else
                return xd.ScriptPath + @"\Legends_" + xd.PID.ToString() + "_" + xd.UID.ToString() + ".lgd";
        }
    }
}
