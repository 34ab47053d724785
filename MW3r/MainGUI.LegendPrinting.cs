/*
 * Reads and rewrites fields in a device script's header block, and lays out and prints key legends
 * across pages. The header block is the comment lines (starting with an apostrophe) between an
 * [MWTAG1] line and an [/MWTAG1] line; rotation, default mode and show-select mode are stored
 * there as "Name: value" lines. Printing starts with Doc_PrintPage, which runs once per page. On
 * the first page it calls FillPrintPanelLayout, which writes each key's size and position in
 * inches into printpanellayouts[0]. It then draws keys in order, driven by printthiskey. Keys too
 * wide for the page shift later keys left via ShiftPrintPanelLeft. Keys too tall are queued in
 * tootall and printed on later pages after ShiftPrintPanelUp. The fields printthiskey,
 * nofillprintpanel, tootall and tootallflag carry this state from one page to the next.
 */
using MWLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Text.RegularExpressions;
using ControlLib;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace MW3r
{
    public partial class MainGUI : System.Windows.Forms.Form
    {
        /// <summary>
        /// Sets the "Image Rotation:" header line to rotationDegree and stores the rebuilt script
        /// back in xd.ScriptSource. If the script has no complete [MWTAG1] block, nothing changes.
        /// If a rotation line exists it is replaced; otherwise a new one is inserted inside the
        /// block.
        /// </summary>
        private void UpdateScriptRotation(int rotationDegree)
        {
            bool imagerotationexists = false;
            // The split pattern is a literal CR LF pair, so a line ending in a bare LF stays
            // joined to the next line.
            List<string> ScriptLines = new List<string>(Regex.Split(xd.ScriptSource, "\r\n"));
            int startline = -1;
            int stopline = -1;
            for (int i = 0; i < ScriptLines.Count(); i++)
            {
                // There is no break, so if a tag appears more than once the last occurrence wins
                // for both startline and stopline.
                if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("[MWTAG1]"))
                {
                    startline = i;
                }
                if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("[/MWTAG1]"))
                {
                    stopline = i;
                }
            }

            if (startline >= 0 && stopline >= 0)
            {
                for (int i = startline; i <= stopline; i++)
                {
                    if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("Image Rotation:"))
                    {
                        imagerotationexists = true;
                        // The whole line is replaced, so any other text on that line is lost. The
                        // script is rebuilt and stored once for each matching line in the block.
                        ScriptLines[i] = "' Image Rotation: " + rotationDegree.ToString();
                        string script = "";
                        // The rebuilt text comes back through the ref parameter.
                        MWLib.MW.ScriptLinesToString(ScriptLines, ref script);
                        xd.ScriptSource = script;
                        // Runs only after ScriptSource holds the new text, so the refresh sees the
                        // updated rotation.
                        UpdateSelectedDevice(null, true);
                        UpdateScriptInfo();
                    }
                }

                if (!imagerotationexists)
                {
                    // Inserts just before the line preceding the closing tag, but never at or
                    // above the opening tag. Example: start 3, stop 10 gives index 9; start 3,
                    // stop 4 gives max(3, 4) = 4, directly before the closing tag.
                    ScriptLines.Insert(Math.Max(stopline - 1, startline + 1), "' Image Rotation: " + rotationDegree.ToString());
                    string script = "";
                    MWLib.MW.ScriptLinesToString(ScriptLines, ref script);
                    xd.ScriptSource = script;
                    UpdateSelectedDevice(null, true);
                    UpdateScriptInfo();
                }
            }
        }
        

        /// <summary>
        /// Rotates the selected device's key coordinates and then rebuilds the key size fields and
        /// the device view.
        /// </summary>
        private void RotatetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (xd != null)
            {
                RotateCoordinates(xd, false, IM.Width, IM.Height);
                // Tests the degree value read after RotateCoordinates returns. An odd multiple of
                // 90 means width and height trade places. Example: 90/90 = 1 and 1%2 = 1, so the
                // sizes swap; 180 gives 2%2 = 0, so they don't; 270 gives 3, so they swap.
                if (xd.RotationDegree / 90 % 2 != 0)
                {
                    // Swaps each key's width and height text entry in place.
                    for (int i = 0; i < keywidths.Count; i++)
                    {
                        string temp = keyheights[i];
                        keyheights[i] = keywidths[i];
                        keywidths[i] = temp;
                    }
                }
                // Runs after the swap so the size fields pick up the exchanged values.
                SetKeySizes2();
                LoadDeviceGUI(xd, false);
            }
        }

        private void labelApp_Click(object sender, EventArgs e)
        {

        }

        private void SetText(string text)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (this.c.InvokeRequired)
            {
                // The delegate wraps this same method, so the call through Invoke runs on the
                // control's thread and takes the else branch there.
                SetTextCallback d = new SetTextCallback(SetText);
                this.Invoke(d, new object[] { text });
            }
            else
            {
                this.c.Text = text;
            }
        }

        /// <summary>
        /// Returns the trimmed text after "Default Mode:" from the first matching header line. It
        /// returns "Software" when the device is null, when the block is missing or when no such
        /// line exists. Example: "' Default Mode: Hardware " gives "Hardware".
        /// </summary>
        private string GetScriptMode(MWLib.XKDevice xkd)
        {
            if (xkd == null)
                return "Software";
            // Scans for the block bounds the same way UpdateScriptRotation does, so reader and
            // writer agree on which block is meant.
            List<string> ScriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            int startline = -1;
            int stopline = -1;
            for (int i = 0; i < ScriptLines.Count(); i++)
            {
                if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("[MWTAG1]"))
                {
                    startline = i;
                }
                if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("[/MWTAG1]"))
                {
                    stopline = i;
                }
            }

            if (startline >= 0 && stopline >= 0)
            {
                for (int i = startline; i <= stopline; i++)
                {
                    if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("Default Mode:"))
                    {
                        int headerstart;
                        // 13 is the length of "Default Mode:", so the substring starts just past
                        // the colon.
                        headerstart = ScriptLines[i].IndexOf("Default Mode:") + 13;
                        return Util.TrimTrailingWhiteSpaces(Util.TrimLeadingWhiteSpaces(ScriptLines[i].Substring(headerstart)));
                    }
                }
            }
            return "Software";
        }

        /// <summary>
        /// Reads the "Show Select Mode:" header value, case-insensitively. Only "TRUE" after
        /// trimming gives true, so "true" gives true and "yes" gives false. A null device gives
        /// false, but a missing block or missing line gives true.
        /// </summary>
        private bool GetShowSelectMode(MWLib.XKDevice xkd)
        {
            if (xkd == null)
                return false;
            List<string> ScriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            int startline = -1;
            int stopline = -1;
            for (int i = 0; i < ScriptLines.Count(); i++)
            {
                if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("[MWTAG1]"))
                {
                    startline = i;
                }
                if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("[/MWTAG1]"))
                {
                    stopline = i;
                }
            }

            if (startline >= 0 && stopline >= 0)
            {
                for (int i = startline; i <= stopline; i++)
                {
                    if (ScriptLines[i].StartsWith("'") && ScriptLines[i].Contains("Show Select Mode:"))
                    {
                        int headerstart;
                        // 17 is the length of "Show Select Mode:".
                        headerstart = ScriptLines[i].IndexOf("Show Select Mode:") + 17;
                        if (Util.TrimTrailingWhiteSpaces(Util.TrimLeadingWhiteSpaces(ScriptLines[i].Substring(headerstart))).ToUpper() == "TRUE")
                            return true;
                        else
                            return false;
                    }
                }
            }
            return true;
        }

        private void printStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void pdBeginPrint(object sender, PrintEventArgs e)
        {

        }

        private void pdEndPrint(object sender, PrintEventArgs e)
        {

        }

        /// <summary>
        /// Prints one page of legends; the return value in e.HasMorePages makes the framework call
        /// it again for the next page. Coordinates are in inches once PageUnit is set. Positions
        /// come from printpanellayouts[0] plus the page margins.
        /// </summary>
        private void Doc_PrintPage(System.Object sender, PrintPageEventArgs e)
        {
            float lastx = e.MarginBounds.Left;

            float marginx = 0.51425f; // 1.305cm
            float marginy = 0.5775f; // 1.4662cm.

            // The graphics origin sits at the printer's hard margin, given in hundredths of an
            // inch. Subtracting it keeps keys at marginx from the paper edge. Example: HardMarginX
            // 25 gives 0.25 in, so o_marginx is 0.26425.
            float o_marginx = marginx - (float)(e.PageSettings.HardMarginX * 0.01);
            float o_marginy = marginy - (float)(e.PageSettings.HardMarginY * 0.01);

            float this_x = 0f;
            float this_y = 0f;

            e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Inch;
            float xzoomfactor = 1;
            float yzoomfactor = 1;
            float maxx, maxy;
            // PrintableArea is also in hundredths of an inch; dividing by 100 gives inches. For
            // landscape layouts the two sides swap.
            maxx = e.PageSettings.PrintableArea.Width / 100F;
            maxy = e.PageSettings.PrintableArea.Height / 100F;
            if (printpanellayouts[0].landscape)
            {
                maxx = e.PageSettings.PrintableArea.Height / 100F;
                maxy = e.PageSettings.PrintableArea.Width / 100F;
            }
            int MAXKEYS = panellabels[0].buttonname.Count();
            // The layout is built only on the first page of a job. Later pages reuse the positions
            // as shifted by the previous page, since nofillprintpanel stays true until the job
            // ends.
            if (!nofillprintpanel)
            {
                FillPrintPanelLayout(MAXKEYS);
                tootall.Clear();
                tootallflag = false;
            }


            using Pen p = new Pen(Color.LightGray);
            // A 1/64 in gridline, equal to gridwidth in FillPrintPanelLayout, so the line fills
            // the gap between neighbouring keys. With precut sheets, zero width also removes the
            // line's padding from the fit checks below.
            p.Width = 1.0F / 64.0F;
            if (precutsheets != 0)
            {
                p.Width = 0.0F;
            }

            System.Drawing.Bitmap myLogo;
            // A copy of the logo is drawn 1.5 x 0.54 in at the left margin, 0.25 in from the top,
            // and disposed straight away.
            myLogo = new System.Drawing.Bitmap(LegendMaker._lm.pbLogo.Image);
            //draw in the logo
            e.Graphics.DrawImage(myLogo, o_marginx, 0.25F, 1.5F, 0.54F);
            myLogo.Dispose();

            // The caption box is in inches (5 in across, 0.55 in down); the 12 pt font size is
            // unaffected by the inch page unit.
            RectangleF logorect = new RectangleF((float)5.0, (float)0.55, (float)(6.0), (float)(0.5));

            using Font cutFont = new Font("Arial", 12);
            e.Graphics.DrawString("Cut along grey gridline", cutFont, Brushes.Black, logorect);


            // The loop stops when every key has been consumed or when an over-wide key pushes
            // this_x past maxx to end the page.
            while (this_x < maxx && printthiskey < MAXKEYS)
            {
                int keynum = printthiskey;
                // Negative top or left marks an unused slot, which is skipped.
                if (printpanellayouts[0].top[keynum] > -1 && printpanellayouts[0].left[keynum] > -1)
                {
                    float fromLeft = printpanellayouts[0].left[keynum];
                    float fromTop = printpanellayouts[0].top[keynum];
                    // Both zoom factors are 1, so sizes stay in inches.
                    float kw = printpanellayouts[0].width[keynum] * xzoomfactor;
                    float kh = printpanellayouts[0].height[keynum] * yzoomfactor;

                    //increase whitespace around key for easier cutting

                    //hit the x margin, slap some margin on the side..
                    lastx = fromLeft * xzoomfactor + o_marginx;
                    //hit the y margin, slap some margin on the top...
                    float top_y = fromTop * yzoomfactor + o_marginy;

                    float rx = lastx;
                    float ry = top_y;
                    float rw = kw;
                    float rh = kh;

                    this_x = rx;
                    this_y = ry;

                    // Pads the box by half the pen width on each side, so the gridline's outer
                    // edge counts in the fit test. Example: with a 1/64 in pen, x moves left 1/128
                    // in and the width grows by 1/64 in.
                    this_x = this_x - p.Width / 2.0F;
                    this_y = this_y - p.Width / 2.0F;
                    float this_w = rw + p.Width;
                    float this_h = rh + p.Width;

                    bool overedge = false;
                    bool undertop = false;

                    if (this_x + this_w > maxx)
                    {
                        overedge = true;
                    }
                    if (this_y + this_h > maxy)
                    {
                        undertop = true;
                    }
                    // Over the right edge only: the page ends and printthiskey is left unchanged.
                    // This key and all later ones are shifted left so it starts the next page at
                    // the margin.
                    if (overedge && !undertop)
                    {
                        this_x = maxx + 1;
                        ShiftPrintPanelLeft(keynum, MAXKEYS);
                    }
                    else if (undertop && !overedge)
                    {
                        tootall.Add(printthiskey);
                        printthiskey++;
                    }
                    else if (undertop && overedge == true)
                    {
                        //too tall and too wide
                        tootall.Add(printthiskey);
                        printthiskey++;
                    }
                    else
                    {
                        // The key fits. During the deferred pass the printed key leaves tootall
                        // and the next deferred key is chosen. MAXKEYS + 1 ends both the loop and
                        // the check below once the queue is empty.
                        if (tootallflag)
                        {
                            tootall.Remove(printthiskey);
                            if (tootall.Count > 0)
                            {
                                printthiskey = tootall[0]; ;
                            }
                            else
                            {
                                printthiskey = MAXKEYS + 1;
                                tootallflag = false;
                            }
                        }
                        else
                        {
                            printthiskey++;
                        }

                        //current refs printpanellabel[0]          start panellabels 
                        currentpanellabel[0].labelexisits[0] = panellabels[0].labelexisits[keynum];
                        // Slot 0 of currentpanellabel[0] receives every attribute of key keynum
                        // just before PrintKey is called. An attribute missed here keeps the
                        // previous key's value in slot 0.
                        currentpanellabel[0].lines[0, 0] = panellabels[0].lines[0, keynum];
                        currentpanellabel[0].lines[1, 0] = panellabels[0].lines[1, keynum];
                        currentpanellabel[0].lines[2, 0] = panellabels[0].lines[2, keynum];
                        currentpanellabel[0].defaultcaption[0] = panellabels[0].defaultcaption[keynum];
                        currentpanellabel[0].alignments[0, 0] = panellabels[0].alignments[0, keynum];
                        currentpanellabel[0].alignments[1, 0] = panellabels[0].alignments[1, keynum];
                        currentpanellabel[0].alignments[2, 0] = panellabels[0].alignments[2, keynum];
                        currentpanellabel[0].numlines[0] = panellabels[0].numlines[keynum];
                        currentpanellabel[0].fonts[0, 0] = panellabels[0].fonts[0, keynum];
                        currentpanellabel[0].fonts[1, 0] = panellabels[0].fonts[1, keynum];
                        currentpanellabel[0].fonts[2, 0] = panellabels[0].fonts[2, keynum];
                        currentpanellabel[0].textcolors[0, 0] = panellabels[0].textcolors[0, keynum];
                        currentpanellabel[0].textcolors[1, 0] = panellabels[0].textcolors[1, keynum];
                        currentpanellabel[0].textcolors[2, 0] = panellabels[0].textcolors[2, keynum];
                        currentpanellabel[0].bkgcolor[0] = panellabels[0].bkgcolor[keynum];
                        currentpanellabel[0].bordercolor[0] = panellabels[0].bordercolor[keynum];
                        currentpanellabel[0].penwidth[0] = panellabels[0].penwidth[keynum];
                        currentpanellabel[0].rawimage[0] = panellabels[0].rawimage[keynum];
                        currentpanellabel[0].imagepath[0] = panellabels[0].imagepath[keynum];
                        currentpanellabel[0].stretch[0] = panellabels[0].stretch[keynum];
                        currentpanellabel[0].square[0] = panellabels[0].square[keynum];
                        currentpanellabel[0].coverage[0] = panellabels[0].coverage[keynum];
                        currentpanellabel[0].buttonname[0] = panellabels[0].buttonname[keynum];
                        currentpanellabel[0].keywidth[0] = panellabels[0].keywidth[keynum];
                        currentpanellabel[0].keyheight[0] = panellabels[0].keyheight[keynum];
                        currentpanellabel[0].keyname[0] = panellabels[0].keyname[keynum];
                        currentpanellabel[0].applyimage[0] = panellabels[0].applyimage[keynum];
                        // end panellabels

                        Bitmap bmp = LegendMaker._lm.PrintKey();

                        // The rendered bitmap is stretched to the key's size in inches at its page
                        // position.
                        e.Graphics.DrawImage(bmp, rx, ry, kw, kh);
                        //draw the tracelines
                        if (precutsheets == 0)
                            e.Graphics.DrawRectangle(p, rx - (p.Width / 2.0F), ry - (p.Width / 2.0F), rw + p.Width, rh + p.Width);
                    }
                }
                else
                {
                    printthiskey++;
                }
            }

            // More pages are needed while keys remain or tall keys are queued. When the normal
            // pass ends exactly at MAXKEYS, the deferred pass begins: it starts at the first
            // queued key and moves the queued keys to the top of the page.
            if (printthiskey < MAXKEYS || tootall.Count > 0)
            {
                nofillprintpanel = true;
                e.HasMorePages = true;
                if (printthiskey == MAXKEYS)
                {
                    printthiskey = tootall[0];
                    ShiftPrintPanelUp(printthiskey, MAXKEYS);
                    tootallflag = true;
                }
            }
            else
            {
                // Resets state so the next print job rebuilds the layout and starts at key 0.
                nofillprintpanel = false;
                e.HasMorePages = false;
                printthiskey = 0;
            }
        }

        /// <summary>
        /// Subtracts keynum's left offset from it and every later key, so keynum lands at 0.
        /// Example: left 7.2 becomes 0 and a key at 7.5 becomes 0.3. Unused -1 slots become more
        /// negative and stay skipped.
        /// </summary>
        private void ShiftPrintPanelLeft(int keynum, int MAXKEYS)
        {
            //shift the rest of the panel so this fits on the page
            float shiftby = printpanellayouts[0].left[keynum];
            for (int i = keynum; i < MAXKEYS; i++)
            {
                printpanellayouts[0].left[i] = printpanellayouts[0].left[i] - shiftby;
            }
        }

        /// <summary>
        /// Rebuilds the layout, which undoes any left shifts, then lifts all queued tall keys by
        /// the smallest top among them. Example: tops 9.1 and 9.6 become 0 and 0.5. The 10000 start
        /// is larger than any top, so the first queued key always sets shiftby.
        /// </summary>
        private void ShiftPrintPanelUp(int keynum, int MAXKEYS)
        {
            FillPrintPanelLayout(MAXKEYS);
            float shiftby = 10000;
            for (int i = 0; i < tootall.Count; i++)
            {
                int ti = tootall[i];
                if (printpanellayouts[0].top[ti] < shiftby)
                    shiftby = printpanellayouts[0].top[ti];
            }
            for (int i = 0; i < tootall.Count; i++)
            {
                int ti = tootall[i];
                printpanellayouts[0].top[ti] = printpanellayouts[0].top[ti] - shiftby;
            }
        }

        /// <summary>
        /// Fills width, height, left and top, in inches, in printpanellayouts[0]. The method of
        /// layout depends on the sheet type and device. Sheet 0 packs keys of equal size into rows,
        /// or uses a fixed 44-slot layout for PID 0xd2. Sheet 1 places 14 x 13 mm keys on a fixed
        /// grid. Any other value is handled by FillPrecutLayout.
        /// </summary>
        private void FillPrintPanelLayout(int MAXKEYS)
        {
            bool fillpanel = true;

            // The override to 28 applies only inside this method; the caller's MAXKEYS is
            // unchanged.
            if (xd != null && xd.PID == 0xd2)
            {
                MAXKEYS = 28;
                fillpanel = false;
            }
            float zoom;
            zoom = 96F;
            // zoom ends as 1, so each mm value times 0.0393700787 is plain inches. Example: 14 mm
            // gives 0.5512 in.
            zoom = 1;
            // The gap left between adjacent keys, matching the gridline width used when printing.
            float gridwidth = (1.0F / 64.0F);
            switch (precutsheets)
            {
                case 0:
                    if (fillpanel)
                    {
                        //two-pass to populate.. expensive.  ideally we'd just store this off when the key's clicked on.
                        List<float> widths = new List<float>();
                        List<float> heights = new List<float>();
                        int[] sizeGroup = new int[MAXKEYS];
                        //find some widths and heights to use for sorting purposes...
                        for (int i = 0; i < MAXKEYS; i++)
                        {
                            sizeGroup[i] = -1;
                        }
                        // Key 0 is always seeded as size group 0, even if it has no label.
                        double tdw = panellabels[0].keywidth[0];
                        double tdh = panellabels[0].keyheight[0];
                        double mydw = tdw * 0.0393700787 * zoom;
                        double mydh = tdh * 0.0393700787 * zoom;

                        printpanellayouts[0].width[0] = (float)mydw;
                        printpanellayouts[0].height[0] = (float)mydh;

                        widths.Add(printpanellayouts[0].width[0]);
                        heights.Add(printpanellayouts[0].height[0]);


                        //find the width and height of all the keys working in millimeters

                        for (int i = 0; i < MAXKEYS; i++)
                        {
                            // Keys without a label keep sizeGroup -1 and are never placed by the
                            // row loop below.
                            if (panellabels[0].labelexisits[i])
                            {
                                tdw = panellabels[0].keywidth[i];
                                tdh = panellabels[0].keyheight[i];

                                // write it out in inches.
                                mydw = tdw * 0.0393700787 * zoom;
                                mydh = tdh * 0.0393700787 * zoom;

                                printpanellayouts[0].width[i] = (float)mydw;
                                printpanellayouts[0].height[i] = (float)mydh;

                                bool foundone = false;
                                for (int j = 0; j < widths.Count; j++)
                                {
                                    // Exact float equality groups keys whose mm sizes are
                                    // identical, since the same input through the same formula
                                    // gives the same float. Example: 14x13, 14x13, 18x8 give
                                    // groups 0, 0, 1 when key 0 is 14x13.
                                    if (printpanellayouts[0].width[i] == widths[j] && printpanellayouts[0].height[i] == heights[j])
                                    {
                                        sizeGroup[i] = j;
                                        foundone = true;
                                        break;
                                    }
                                }
                                if (!foundone)
                                {
                                    widths.Add(printpanellayouts[0].width[i]);
                                    heights.Add(printpanellayouts[0].height[i]);
                                    sizeGroup[i] = widths.Count() - 1;
                                }
                            }
                        }

                        //start tally of space used 
                        float left = 0;
                        float top = 0;
                        printpanellayouts[0].left[0] = left;
                        printpanellayouts[0].top[0] = top;
                        int refkey = 0;
                        for (int i = 0; i < widths.Count; i++)
                        {
                            // Example: width 0.5512 gives 7/0.5512 = 12.7, truncated to 12 keys
                            // per row. The wrap test thiscol > maxcolsfound fires on the 13th key.
                            int maxcolsfound = FindMaxCols(widths[i]);
                            int thiscol = 0;
                            left = 0;
                            top = top + printpanellayouts[0].height[refkey] + gridwidth;
                            // For these product IDs, rows are forced to 16 keys whatever the key
                            // width.
                            if (xd.PID == 0x419 || xd.PID == 0x41a || xd.PID == 0x41b || xd.PID == 0x467 || xd.PID == 0x468 || xd.PID == 0x469 || xd.PID == 0x46a || xd.PID == 0x46b || xd.PID == 0x46c || xd.PID == 0x271 || xd.PID == 0x2b5 || xd.PID == 0x4bd || xd.PID == 0x4be || xd.PID == 0x4bf || xd.PID == 0x4c0)
                            {
                                maxcolsfound = 16;
                            }
                            for (int j = 0; j < MAXKEYS; j++)
                            {
                                if (sizeGroup[j] == i && panellabels[0].labelexisits[j])
                                {
                                    printpanellayouts[0].left[j] = left;
                                    left = left + printpanellayouts[0].width[j] + gridwidth;
                                    thiscol++;
                                    if (thiscol > maxcolsfound)
                                    {
                                        left = 0;
                                        printpanellayouts[0].left[j] = left;
                                        top = top + printpanellayouts[0].height[refkey] + gridwidth;
                                        left = left + printpanellayouts[0].width[j] + gridwidth;
                                        thiscol = 1;
                                        printpanellayouts[0].top[j] = top;
                                    }
                                    else
                                    {
                                        printpanellayouts[0].top[j] = top;
                                    }
                                    refkey = j;
                                }
                            }
                        }
                    }
                    else
                    {
                        //mod panel layout stuff..
                        printpanellayouts[0].landscape = true;
                        //programming keys
                        for (int i = 0; i < 28; i++)
                        {
                            panellabels[0].keywidth[i] = 18;
                            panellabels[0].keyheight[i] = 8;

                            double tdw, tdh, mydw, mydh;
                            tdw = panellabels[0].keywidth[i];
                            tdh = panellabels[0].keyheight[i];

                            // write it out in inches.
                            mydw = tdw * 0.0393700787 * zoom;
                            mydh = tdh * 0.0393700787 * zoom;

                            printpanellayouts[0].width[i] = (float)mydw;
                            printpanellayouts[0].height[i] = (float)mydh;
                        }
                        //set the unused ones to -1, -1
                        panellabels[0].keywidth[28] = -1;
                        panellabels[0].keyheight[28] = -1;
                        panellabels[0].keywidth[29] = -1;
                        panellabels[0].keyheight[29] = -1;
                        panellabels[0].keywidth[30] = -1;
                        panellabels[0].keyheight[30] = -1;
                        panellabels[0].keywidth[31] = -1;
                        panellabels[0].keyheight[31] = -1;
                        panellabels[0].keywidth[32] = -1;
                        panellabels[0].keyheight[32] = -1;
                        panellabels[0].keywidth[33] = -1;
                        panellabels[0].keyheight[33] = -1;

                        //twiddlers
                        panellabels[0].keywidth[34] = 14;
                        panellabels[0].keyheight[34] = 6;
                        panellabels[0].keywidth[35] = 14;
                        panellabels[0].keyheight[35] = 6;
                        panellabels[0].keywidth[36] = 14;
                        panellabels[0].keyheight[36] = 6;
                        panellabels[0].keywidth[37] = 14;
                        panellabels[0].keyheight[37] = 6;

                        //joystick
                        panellabels[0].keywidth[38] = 13;
                        panellabels[0].keyheight[38] = 13;
                        panellabels[0].keywidth[39] = 9;
                        panellabels[0].keyheight[39] = 9;
                        panellabels[0].keywidth[40] = 10;
                        panellabels[0].keyheight[40] = 10;
                        panellabels[0].keywidth[41] = 13;
                        panellabels[0].keyheight[41] = 13;

                        //set the unused ones to -1, -1
                        panellabels[0].keywidth[42] = -1;
                        panellabels[0].keyheight[42] = -1;
                        panellabels[0].keywidth[43] = -1;
                        panellabels[0].keyheight[43] = -1;

                        // Converts slots 28–43 to inches; unused -1 sizes become about -0.039 in.
                        for (int i = 28; i < 44; i++)
                        {

                            int tdw = (int)Math.Round(panellabels[0].keywidth[i]);
                            int tdh = (int)Math.Round(panellabels[0].keyheight[i]);

                            // write it out in inches.
                            var mydw = Convert.ToDouble(tdw, System.Globalization.CultureInfo.InvariantCulture) * 0.0393700787 * zoom;
                            var mydh = Convert.ToDouble(tdh, System.Globalization.CultureInfo.InvariantCulture) * 0.0393700787 * zoom;

                            printpanellayouts[0].width[i] = (float)mydw;
                            printpanellayouts[0].height[i] = (float)mydh;
                        }

                        //programmables
                        printpanellayouts[0].left[0] = 0;
                        printpanellayouts[0].top[0] = 0;
                        for (int i = 1; i < 14; i++)
                        {
                            // Adds the current key's width rather than the previous key's; both
                            // are 18 mm, so keys sit edge to edge with no gridwidth gap.
                            printpanellayouts[0].left[i] = printpanellayouts[0].left[i - 1] + printpanellayouts[0].width[i];
                            printpanellayouts[0].top[i] = 0;
                        }
                        printpanellayouts[0].left[14] = 0;
                        // The second row starts one inch plus a key height below the first.
                        printpanellayouts[0].top[14] = printpanellayouts[0].height[0] + 1;
                        for (int i = 15; i < 28; i++)
                        {
                            printpanellayouts[0].left[i] = printpanellayouts[0].left[i - 1] + printpanellayouts[0].width[i];
                            printpanellayouts[0].top[i] = printpanellayouts[0].top[14];
                        }

                        //set the unused ones to -1, -1
                        for (int i = 28; i < 44; i++)
                        {
                            printpanellayouts[0].left[i] = -1;
                            printpanellayouts[0].top[i] = -1;
                        }

                        //twiddlers
                        printpanellayouts[0].left[34] = 0;
                        // The last row sits gridwidth below the second programmable row, with its
                        // eight keys placed left to right with gridwidth gaps.
                        printpanellayouts[0].top[34] = printpanellayouts[0].top[14] + printpanellayouts[0].height[14] + gridwidth;
                        printpanellayouts[0].left[35] = printpanellayouts[0].left[34] + printpanellayouts[0].width[34] + gridwidth;
                        printpanellayouts[0].top[35] = printpanellayouts[0].top[34];
                        printpanellayouts[0].left[36] = printpanellayouts[0].left[35] + printpanellayouts[0].width[35] + gridwidth;
                        printpanellayouts[0].top[36] = printpanellayouts[0].top[34];
                        printpanellayouts[0].left[37] = printpanellayouts[0].left[36] + printpanellayouts[0].width[36] + gridwidth;
                        printpanellayouts[0].top[37] = printpanellayouts[0].top[34];

                        //joystick
                        printpanellayouts[0].left[38] = printpanellayouts[0].left[37] + printpanellayouts[0].width[37] + gridwidth;
                        printpanellayouts[0].top[38] = printpanellayouts[0].top[34];
                        printpanellayouts[0].left[39] = printpanellayouts[0].left[38] + printpanellayouts[0].width[38] + gridwidth;
                        printpanellayouts[0].top[39] = printpanellayouts[0].top[34];
                        printpanellayouts[0].left[40] = printpanellayouts[0].left[39] + printpanellayouts[0].width[39] + gridwidth;
                        printpanellayouts[0].top[40] = printpanellayouts[0].top[34];
                        printpanellayouts[0].left[41] = printpanellayouts[0].left[40] + printpanellayouts[0].width[40] + gridwidth;
                        printpanellayouts[0].top[41] = printpanellayouts[0].top[34];
                    }
                    break;
                // Only labelled keys of exactly 14 x 13 mm get a position; every other key is left
                // at -1 and is skipped when printing.
                case 1:
                    {
                        int maxhalfkeys = 0;
                        double hw, hh;

                        hw = 0.57086614115 * zoom;
                        hh = 0.53149606245 * zoom;
                        for (int i = 0; i < MAXKEYS; i++)
                        {
                            printpanellayouts[0].width[i] = -1;
                            printpanellayouts[0].height[i] = -1;
                            printpanellayouts[0].left[i] = -1;
                            printpanellayouts[0].top[i] = -1;

                            if (panellabels[0].keywidth[i] == 14 && panellabels[0].keyheight[i] == 13 && panellabels[0].labelexisits[i])
                            {
                                maxhalfkeys++;
                                printpanellayouts[0].width[i] = (float)hw;
                                printpanellayouts[0].height[i] = (float)hh;
                            }
                        }


                        float dx, dy;
                        int ordy;
                        int keysperrow = 12;
                        int rowcount = 0;
                        // Horizontal gap, narrower gap and row gap, in inches.
                        double mygw = 0.055511810966999996 * zoom;
                        double mygh = 0.033070866107999995 * zoom;
                        double mygh2 = 0.09842519675 * zoom;
                        int l, m;
                        l = 0;
                        m = 0;
                        dx = 0;
                        dy = 0;
                        ordy = 0;
                        float pageoffset = 1028;
                        for (int i = 0; i < MAXKEYS; i++)
                        {
                            if (panellabels[0].keywidth[i] == 14 && panellabels[0].keyheight[i] == 13 && panellabels[0].labelexisits[i])
                            {
                                // Rows hold 12 keys. The 13th key wraps to dx 0 on a new row,
                                // whose top adds the last key's height and the row gap.
                                if (rowcount == keysperrow)
                                {
                                    dx = 0;
                                    printpanellayouts[0].left[i] = dx;
                                    dy = dy + printpanellayouts[0].height[ordy] + (float)mygh2;
                                    dx = dx + printpanellayouts[0].width[i] + (float)mygw;
                                    rowcount = 0;
                                    printpanellayouts[0].top[i] = dy;
                                }
                                else if (rowcount == 9)
                                {
                                    printpanellayouts[0].top[i] = dy;
                                    printpanellayouts[0].left[i] = dx;
                                    dx = dx + printpanellayouts[0].width[i] + (float)mygh;
                                }
                                else
                                {
                                    printpanellayouts[0].top[i] = dy;
                                    printpanellayouts[0].left[i] = dx;
                                    dx = dx + printpanellayouts[0].width[i] + (float)mygw;
                                }
                                rowcount++;
                                ordy = i;
                                l++;
                                // After every 84 placed keys (seven rows of 12), dy jumps by
                                // pageoffset inches. Later keys therefore sit below any page, fail
                                // the height test and are printed from the tall-key queue.
                                if ((l / 84) != m)
                                {
                                    m = (l / 84);
                                    dy = dy + pageoffset;
                                }
                            }
                        }
                    }
                    break;
                default:
                    FillPrecutLayout(MAXKEYS);
                    break;
            }
        }

        /// <summary>
        /// Keys per row: 7 in divided by the key width, truncated toward zero.
        /// </summary>
        private int FindMaxCols(float width)
        {
            return (int)(7.0F / width);
        }
    }
}
