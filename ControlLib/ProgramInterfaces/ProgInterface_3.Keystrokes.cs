/*
 * Records keystrokes into the press and release macro grids of a macro editing form and keeps each
 * grid row in step with a MacroElement in Mac_press or Mac_release. KeyboardHookSetState creates
 * or removes the global hook gkh. Key events reach SoftKeyboardGlobalHook_KeyEvent, which edits
 * the current cell's TextBox and the element's ScanCodes list together; new elements are added
 * through AddToMacroList. The text shows each scan code as its key name followed by ↓ for a make
 * or ↑ for a break, so counting arrows before the caret gives the index into ScanCodes. Mouse
 * handlers on the edit box snap selections to whole symbols. Saving stops the hook, merges
 * adjacent keystroke elements, raises MacroSavedEvent and clones both macros into Mac_press_ and
 * Mac_release_.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using EminentSoftware.KeyboardHook;
using MWLib;

namespace ControlLib.ProgramInterfaces
{
    public partial class ProgInterface_3 : Form, iProgram
    {
        /// <summary>
        /// Applies a browser choice to the shortcut macro in the current cell. Index 0 turns the
        /// macro into a plain shortcut built from textBoxShortcut. Any higher index stores that
        /// browser's Path and rebuilds the description as "Shortcut[name,url]". For example,
        /// choosing a browser named B for URL u gives "Shortcut[B,u]".
        /// </summary>
        private void comboBoxBrowsers_SelectedValueChanged(object sender, EventArgs e)
        {
            // The specific-browser radio button is checked on every selection change, before the
            // ignore test below, so it is set even when the change is suppressed.
            radioButtonSpecificBrowser.Checked = true;


            // A Tag of "ignore" suppresses exactly one change event. The tag is cleared here, so
            // the next selection is handled normally.
            if (comboBoxBrowsers.Tag != null
                &&
            comboBoxBrowsers.Tag.ToString().Equals("ignore"))
            {
                comboBoxBrowsers.Tag = null;
                return;
            }


            // Nothing is changed when no grid is active.
            if (gridActive != null)
            {
                DataGridViewCell cell = gridActive.CurrentCell;

                // Only rows that MW.GridRowHasMacro accepts are edited, and the cell Tag is then
                // cast to MacroElement.
                if (MW.GridRowHasMacro(cell))
                {
                    MacroElement me = (MacroElement)cell.Tag;

                    // A selected index above 0 is a browser from the list. Index 0 is handled in
                    // the else branch as the system browser.
                    if (comboBoxBrowsers.SelectedIndex > 0)
                    {
                        //change the config if an existing shortcut, but only if the shortcut already exists
                        if (me.isShortcutMacro && !string.IsNullOrEmpty(me.URL))
                        {
                            Browser selectedBrowser = (Browser)comboBoxBrowsers.SelectedItem;
                            me.WebBrowser = selectedBrowser.Path;
                            me.Description = "Shortcut[" + selectedBrowser.Name + "," + me.URL + "]";
                            // Column 1 of the grid row shows the element's Text, so it is
                            // refreshed after every change to the macro.
                            gridActive.Rows[cell.RowIndex].Cells[1].Value = me.Text;
                            gridActive.Refresh();
                            MacroUpdateTrigger();
                        }
                        else if (me.isShortcutMacro && string.IsNullOrEmpty(me.URL))
                        {
                            // The shortcut has no URL yet, so ShortcutPath becomes the URL before
                            // the browser and description are set.
                            Browser selectedBrowser = (Browser)comboBoxBrowsers.SelectedItem;

                            //this happens when you shortcut to a blank space, selecting the browser forces the shortcut action
                            me.URL = me.ShortcutPath;
                            me.WebBrowser = selectedBrowser.Path;
                            me.Description = "Shortcut[" + selectedBrowser.Name + "," + me.URL + "]";
                            gridActive.Rows[cell.RowIndex].Cells[1].Value = me.Text;
                            gridActive.Refresh();
                            MacroUpdateTrigger();
                        }

                    }
                    else if (comboBoxBrowsers.SelectedIndex == 0 && me.isShortcutMacro)
                    {
                        //the system browser is treated as a shortcut with a set link
                        me.ShortcutPath = Util.StripDQ(textBoxShortcut.Text, false);
                        // Text and description both become the stripped shortcut path. URL and
                        // WebBrowser are emptied, which puts this element on the URL-less path of
                        // the branch above the next time a browser is chosen.
                        me.Description = "Shortcut[" + me.ShortcutPath + "]";
                        me.Text = me.ShortcutPath;
                        me.URL = "";
                        me.WebBrowser = "";
                        gridActive.Rows[cell.RowIndex].Cells[1].Value = me.Text;
                    }
                }
            }
        }

        private void radioButtonDefaultBrowser_CheckedChanged(object sender, EventArgs e)
        {


        }

        private void radioButtonSpecificBrowser_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clears both grids and both macro lists. It also turns off the wholekey flag on every
        /// Scriplet held by Mac_button, mac_press and mac_release.
        /// </summary>
        private void DeleteAllMacros()
        {
            //remove all macros from the macro collections
            for (int i = gridPress.Rows.Count - 1; i >= 0; i--)
            {
                // Rows are removed from the last one down so that removal does not shift the
                // indices still to be visited. The grid's new-row placeholder is skipped because a
                // DataGridView does not allow it to be removed.
                if (!gridPress.Rows[i].IsNewRow)
                {
                    gridPress.Rows.RemoveAt(i);
                }
            }

            for (int i = gridRelease.Rows.Count - 1; i >= 0; i--)
            {
                if (!gridRelease.Rows[i].IsNewRow)
                {
                    gridRelease.Rows.RemoveAt(i);
                }
            }

            if (Mac_button != null)
            {
                // Each element of each macro in Mac_button is checked; elements without a Scriplet
                // are passed over.
                foreach (Macro macx in Mac_button)
                {
                    foreach (MacroElement mex in macx.MacroElements)
                    {
                        if (mex.Scriplet != null)
                        {
                            if (mex.Scriplet.wholekey == true)
                            {
                                mex.Scriplet.wholekey = false;
                            }
                        }
                    }
                }
            }

            if (mac_press != null)
            {
                foreach (MacroElement mex in mac_press.MacroElements)
                {
                    if (mex.Scriplet != null)
                    {
                        if (mex.Scriplet.wholekey == true)
                        {
                            mex.Scriplet.wholekey = false;
                        }
                    }
                }
            }
            if (mac_release != null)
            {
                foreach (MacroElement mex in mac_release.MacroElements)
                {
                    if (mex.Scriplet != null)
                    {
                        if (mex.Scriplet.wholekey == true)
                        {
                            mex.Scriplet.wholekey = false;
                        }
                    }
                }
            }

            // With both set to null, the next AddToMacroList call creates fresh Macro objects.
            Mac_press = null;
            Mac_release = null;
        }

        /// <summary>
        /// Deletes the selected rows of the active grid together with their macro elements. If
        /// ContainsWholeKeyMacro reports true, the only choice offered is to delete everything,
        /// after a Yes/No confirmation.
        /// </summary>
        private void buttonDelSelected_Click(object sender, EventArgs e)
        {
            if (ContainsWholeKeyMacro())
            {
                if (MessageBox.Show(this, MW.WARN_WHOLEKEYMACRO_DELETE, "Delete the Whole-key macro?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    DeleteAllMacros();
                    MacroUpdateTrigger();
                }
            }
            else
            {
                if (gridActive != null)
                {
                    foreach (DataGridViewRow r in gridActive.SelectedRows)
                    {

                        if (!r.IsNewRow)
                        {
                            // The index is read before removal, because a row that has been taken
                            // out of a grid no longer has a valid Index. Grid row i and
                            // MacroElements[i] are kept as the same item, so this index names the
                            // element to drop.
                            int ri = r.Index;

                            gridActive.Rows.Remove(r);

                            if (gridActive == gridPress)
                            {
                                // The range check skips the list removal when the grid row had no
                                // matching element, for example when the list is shorter than the
                                // grid.
                                if (ri >= 0 && ri < Mac_press.MacroElements.Count())
                                {
                                    Mac_press.MacroElements.RemoveAt(ri);
                                }
                            }
                            else if (gridActive == gridRelease)
                            {
                                if (ri >= 0 && ri < Mac_release.MacroElements.Count())
                                {
                                    Mac_release.MacroElements.RemoveAt(ri);
                                }
                            }

                            // Runs once for each deleted row.
                            MacroUpdateTrigger();

                        }
                    }
                }

            }
            }

        /// <summary>
        /// Adds ML to the press or release macro depending on whether the grid name ends with
        /// "Press" or "Release". Any other name adds nothing. An insert of -1 appends; any other
        /// value inserts at that index so the list order matches the grid row order.
        /// </summary>
        private void AddToMacroList(string dgvName, MacroElement ML, int insert)
        {
            if (dgvName.EndsWith("Press"))
            {
                //initialise once
                if (Mac_press == null)
                {
                    Mac_press = new Macro();
                }

                // MacroState, App and Layer are set again on every call, so the macro always
                // carries the form's current P_App and P_Layer.
                Mac_press.MacroState = MacroState.Press;

                if (insert == -1)
                {
                    Mac_press.MacroElements.Add(ML);
                }
                else
                {
                    Mac_press.MacroElements.Insert(insert, ML);
                }

                Mac_press.App = P_App;
                Mac_press.Layer = P_Layer;

            }
            else if (dgvName.EndsWith("Release"))
            {
                //initialise once
                if (Mac_release == null)
                {
                    Mac_release = new Macro();
                }

                Mac_release.MacroState = MacroState.Release;

                if (insert == -1)
                {
                    Mac_release.MacroElements.Add(ML);
                }
                else
                {
                    Mac_release.MacroElements.Insert(insert, ML);
                }

                Mac_release.App = P_App;
                Mac_release.Layer = P_Layer;
            }
        }

        /// <summary>
        /// In the two keyboard GUI modes, joins each run of adjacent key-capture elements into one
        /// element, in both the press and release lists. Only the macro lists change here; grid
        /// rows are not touched.
        /// </summary>
        private void MergeConsecutiveKeyStrokeMacros()
        {
            if (GuiMode == GUIMode.KeyBoardOnly || GuiMode == GUIMode.KeyboardMouse)
            {
                if (Mac_press != null && Mac_press.MacroElements != null)
                {
                    for (int i = 0; i < Mac_press.MacroElements.Count(); i++)
                    {
                        //if its not the last row and 2 regular keystrokes in succession
                        if ((i + 1) < Mac_press.MacroElements.Count())
                        {
                            // Both the current and the next element must be key captures; any
                            // other element type ends a run.
                            if (Mac_press.MacroElements[i].isKeycaptureMacro
                            && Mac_press.MacroElements[i + 1].isKeycaptureMacro)
                            {
                                MacroElement me1 = Mac_press.MacroElements[i];//current
                                MacroElement me2 = Mac_press.MacroElements[i + 1];//next
                                string m = me1.Text + me2.Text;
                                me1.Text = m;
                                // The next element's scan codes are appended in order, and its
                                // Text is concatenated, so the joined element plays back both in
                                // sequence.
                                me1.ScanCodes.AddRange(me2.ScanCodes);
                                me1.Description = "Keys[" + m + "]";
                                Mac_press.MacroElements.RemoveAt(i + 1);
                                // Stepping back one lets the loop test the same index against its
                                // new neighbour. For example, "a↓", "a↑", "b↓" first becomes
                                // "a↓a↑", "b↓" and then "a↓a↑b↓" at index 0.
                                i--;
                            }
                        }

                    }
                }

                if (Mac_release != null && Mac_release.MacroElements != null)
                {
                    for (int i = 0; i < Mac_release.MacroElements.Count(); i++)
                    {
                        //if its not the last row and 2 regular keystrokes in succession
                        if ((i + 1) < Mac_release.MacroElements.Count())
                        {
                            if (Mac_release.MacroElements[i].isKeycaptureMacro
                            && Mac_release.MacroElements[i + 1].isKeycaptureMacro)
                            {
                                MacroElement me1 = Mac_release.MacroElements[i];
                                MacroElement me2 = Mac_release.MacroElements[i + 1];
                                string m = me1.Text + me2.Text;
                                me1.Text = m;
                                me1.ScanCodes.AddRange(me2.ScanCodes);
                                me1.Description = "Keys[" + m + "]";
                                Mac_release.MacroElements.RemoveAt(i + 1);
                                i--;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Finishes a recording session. Order matters: the hook is stopped, then the lists are
        /// merged before cloning so the saved copies hold the merged elements. The saved event is
        /// raised before Mac_press_ and Mac_release_ are assigned.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            // Resetting keyRecorded means the first key of the next session gets no leading delay
            // element.
            keyRecorded = 0;

            //always turn off
            ignoreAlt = false;
            ignoreWin = false;

            // Marks the current cell as not dirty before the hook is stopped.
            gridActive.NotifyCurrentCellDirty(false);

            KeyboardHookSetState(false, false);

            MergeConsecutiveKeyStrokeMacros();

            OnMacroSaved(EventArgs.Empty);

            //this is now cloned and passed back to the parent for processing
            this.Mac_press_ = ObjectCopier.Clone(Mac_press);
            this.Mac_release_ = ObjectCopier.Clone(Mac_release);


            buttonSave.Enabled = false;

            buttonCancel.Text = "&Close";

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// This routine raises the MacroSaved event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnMacroSaved(EventArgs e)
        {
            //if there are subscribers then go ahead and raise the event
            if ((this.MacroSavedEvent != null))
            {
                this.MacroSavedEvent(this, e);
            }
        }

        #region CODING SCAN CODE TEXTBOX FUNCTIONS



        /// <summary>
        /// Turns a scan-code list into display text. Each entry is [scan code, flag]. The key name
        /// comes from MW.scantochar, and names longer than one character are wrapped in angle
        /// brackets. A flag of 1 adds ↓, 0 adds ↑, and any other value adds no arrow. Unlike
        /// BuildTextFromSC, single-character names keep their case and an empty list gives "".
        /// </summary>
        private string ConvertSCtoStr(List<int[]> scs)
        {
            string mm = "";

            foreach (int[] cc in scs)
            {
                int scanc = cc[0];

                string s = MW.scantochar[scanc];
                //format
                if (s.Length > 1)
                {
                    s = "<" + s + ">";
                }
                mm += s;

                if (cc[1] == 1)
                {
                    mm += "↓";
                }
                else if (cc[1] == 0)
                {
                    mm += "↑";
                }
            }

            return mm;
        }

        #endregion

        #region CLOSE FORM

        /// <summary>
        /// Releases the keyboard hook when the form closes. Handlers are detached before unhook, so
        /// no key event reaches this form once it is gone. Any exception is logged through
        /// MW.LogErrorText instead of stopping the close.
        /// </summary>
        private void ProgInterface_3_FormClosing(object sender, FormClosingEventArgs e)
        {

            try
            {
                if (gkh != null)
                {
                    gkh.KeyDown -= gkh_KeyDown;
                    gkh.KeyUp -= gkh_KeyUp;
                    gkh.unhook();
                    gkh = null;
                    GC.Collect();

                }
            }
            catch (Exception ep)
            {
                MW.LogErrorText(ep, true);
            }


        }

        #endregion

        private void SetKBHookState(bool rec)
        {

        }

        /// <summary>
        /// Shows the on-screen keyboard as recording or paused and enables or disables it to match.
        /// Its keyboardhookenabled flag reflects whether gkh exists at the moment of the call.
        /// KeyboardHookSetState calls this after creating or clearing gkh, so there the flag equals
        /// the enable argument.
        /// </summary>
        private void EnableOnScreen(bool enable)
        {
            bool osk_enablehook = false;

            if (gkh != null)
            {
                osk_enablehook = true;
            }

            if (enable)
            {
                //show the osk box
                if (OSKeyboard != null)
                {
                    OSKeyboard.keyboardhookenabled = osk_enablehook;
                    OSKeyboard.Text = "On Screen Keyboard Entry - Recording";
                    OSKeyboard.Enabled = true;
                }

            }
            else
            {
                if (OSKeyboard != null)
                {
                    OSKeyboard.keyboardhookenabled = osk_enablehook;
                    OSKeyboard.Text = "On Screen Keyboard Entry - Paused";
                    OSKeyboard.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Starts or stops key recording. On enable, any existing hook is torn down first, so at
        /// most one hook exists and gkh_KeyDown and gkh_KeyUp are attached only once. The status
        /// label text and colour follow the state: red "Recording Keys" or blue "Paused-Editable".
        /// </summary>
        private void KeyboardHookSetState(bool enabled, bool user)
        {

            if (enabled)
            {
                if (gkh != null)
                {
                    gkh.KeyDown -= gkh_KeyDown;
                    gkh.KeyUp -= gkh_KeyUp;
                    gkh.unhook();
                    gkh = null;
                    GC.Collect();

                }
                /////create the kb hook
                gkh = new globalKeyboardHook();
                gkh.KeyDown += gkh_KeyDown;
                gkh.KeyUp += gkh_KeyUp;

                EnableOnScreen(true);

                labelRecordstatus.Text = "Recording Keys";
                Font f = labelRecordstatus.Font;
                // Font.Style cannot be changed in place, so a new bold Font is built from the
                // current family and size.
                labelRecordstatus.Font = new Font(f.FontFamily, f.Size, FontStyle.Bold);
                labelRecordstatus.ForeColor = System.Drawing.Color.Red;

            }
            else
            {
                ////disable KB hook
                if (gkh != null)
                {
                    gkh.KeyDown -= gkh_KeyDown;
                    gkh.KeyUp -= gkh_KeyUp;
                    gkh.unhook();
                    gkh = null;
                    GC.Collect();

                }

                EnableOnScreen(false);

                labelRecordstatus.Text = "Paused-Editable";
                Font f = labelRecordstatus.Font;
                labelRecordstatus.Font = new Font(f.FontFamily, f.Size, FontStyle.Bold);
                labelRecordstatus.ForeColor = Color.Blue;
            }
        }

        /// <summary>
        /// user selects recording mode
        /// </summary>
        private void rbRecord_CheckedChanged(object sender, EventArgs e)
        {
            // RecordTimeDelays, which SoftKeyboardGlobalHook_KeyEvent reads, follows the delays
            // radio button.
            RecordTimeDelays = rbRecordDelays.Checked;
        }

        //raised by key hook
        public void SoftKeyboardGlobalHook_KeyEvent(int thisscancode, int pressrelease)
        {

            // Handles one key event given as a scan code and a flag (1 for a make, 0 for a break).
            // It may first add a delay element, then edits the current cell's edit box and the
            // element's ScanCodes at the caret. A flag other than 0 or 1 sets neither isMake nor
            // isBreak.
            bool isBreak = false;
            bool isMake = false;

            if (pressrelease == 1)
            {
                isMake = true;
            }
            else if (pressrelease == 0)
            {
                isBreak = true;
            }


            //does key event
            int SCinterpreted = thisscancode;
            // Each listed code gets 128 added, moving it above 255. For example, 203 becomes 331.
            // Other codes pass through unchanged.
            switch (SCinterpreted)
            {
                //extended codes (not done by hook, since were translating from virtual key codes)
                case 199: // Home: 
                    SCinterpreted += 128;
                    break;
                case 200: // Upd
                    SCinterpreted += 128;
                    break;
                case 201: // PgUp
                    SCinterpreted += 128;
                    break;
                case 203: // Left
                    SCinterpreted += 128;
                    break;
                case 205: // Right
                    SCinterpreted += 128;
                    break;
                case 207: //End
                    SCinterpreted += 128;
                    break;
                case 208: // Down
                    SCinterpreted += 128;
                    break;
                case 209: // PgDn
                    SCinterpreted += 128;
                    break;
                case 210: // Ins
                    SCinterpreted += 128;
                    break;
                case 211:
                    SCinterpreted += 128;
                    break;
            }


            //constrain if its game mode
            if (GuiMode == GUIMode.KeyBoardOnly || GuiMode == GUIMode.KeyboardMouse)
            {
                // In the keyboard modes, a code above 255 is kept only if its value minus 128 has
                // a non-zero MW.scantohid entry; otherwise a beep is played and the event is
                // dropped. For example, 331 checks scantohid[203]. The > 255 test comes first, so
                // scantohid is indexed only with values up to 255.
                if (SCinterpreted > 255)
                {
                    int hidsc = SCinterpreted - 128;
                    if (hidsc > 255 || MW.scantohid[hidsc] == 0)
                    {
                        //warn the user
                        SystemSounds.Beep.Play();
                        return;
                    }
                }
            }

            // A held key repeats makes with the same code. These repeats get no delay, while a new
            // code, or the break of the same code, does. keyRecorded is 1 only after an earlier
            // key in this session, so no delay is placed before the first key.
            if (RecordTimeDelays)
            {
                //dont add time delays for repeat events
                if ((lastcode != SCinterpreted || (lastcode == SCinterpreted && isBreak == true)))
                {
                    if (keyRecorded == 1)
                    {
                        //record a time delay
                        string sx = numericUpDownDelay.Value.ToString();

                        //we have ot use the clone here otherwise we are creating a new pointer and losing the original for the next time we clone
                        MacroElement mldynamic = ObjectCopier.Clone(MLTimeDelay);

                        mldynamic.Description = "Delay[" + sx + "]";
                        mldynamic.Text = "Delay[" + sx + "]";
                        mldynamic.Functions[0].FuncParams[0].ParamVal = sx;

                        // The delay element is appended to the list, matching the grid row that is
                        // added at the end next.
                        AddToMacroList(gridActive.CurrentCell.DataGridView.Name, mldynamic, -1);

                        gridActive.Rows.Add("Func", mldynamic.Description);

                        //change the colors
                        gridActive.Rows[gridActive.RowCount - 2].Cells[0].Style.BackColor = Color.Pink;
                        // RowCount - 2 is the row just added, because the last row is treated as
                        // the grid's empty new-row entry.
                        gridActive.Rows[gridActive.RowCount - 2].Cells[1].Style.BackColor = Color.Pink;

                        gridActive.Rows[gridActive.RowCount - 2].Cells[1].Tag = mldynamic;
                        gridActive.Rows[gridActive.RowCount - 2].Cells[1].Value = mldynamic.Description;

                        // Moving to the last row means the key that follows starts a new element
                        // after the delay.
                        gridActive.CurrentCell = gridActive[1, gridActive.RowCount - 1];

                    }
                }
            }

            //flag starter
            keyRecorded = 1;

            // lastcode is updated only after the delay test above, so that test compares against
            // the previous event.
            lastcode = SCinterpreted;

            //update the LIST key recording        
            DataGridViewCell cell = gridActive.CurrentCell;
            // EditingControl is null when the cell is not being edited. The key is then dropped,
            // but keyRecorded and lastcode have already been updated.
            TextBox tb = (TextBox)gridActive.EditingControl;
            //if the editing box is disabled we just ignore the macro
            if (tb == null)
            {
                return;
            }

            // for later use, specailly when the ScanCode List is edited after this mod
            bool overwrittenmode = false;
            // With text selected, the new symbol replaces the selection, and the matching scan
            // codes are removed further down.
            if (tb.SelectionLength > 0)
            {
                overwrittenmode = true;
            }
            //store for checking dense scans
            string currenttext = tb.Text;
            // The old text and caret are captured before Text is reassigned, because assigning
            // Text resets the selection.
            int sstart = tb.SelectionStart;

            //2. execute the appending to text
            //delete first hillighted

            //remove first
            tb.Text = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
            if (cell != null)
            {

                MacroElement ML = null;

                if (cell.Tag != null && cell.Tag is MacroElement)
                {
                    ML = (MacroElement)cell.Tag;
                }
                else
                {
                    //warn the user
                    if (ContainsWholeKeyMacro())
                    {
                        // A new element is refused while a whole-key macro exists. The message box
                        // appears only on the make, so a press and release pair shows it once.
                        gridActive.CurrentCell.OwningRow.Cells[0].ErrorText = MW.ERR_WHOLEKEYMACRO_EXISTS;

                        if (isMake)
                        {
                            MessageBox.Show(this, MW.ERR_WHOLEKEYMACRO_EXISTS, "Whole-key Macro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        return;
                    }
                    //add a new macro to the press grid
                    ML = new MacroElement();
                    ML.isKeycaptureMacro = true;

                    int insert = -1;

                    // When the grid has more than two rows and the cell is not the last row, the
                    // element is inserted at the cell's row index, keeping list order equal to
                    // grid order. Otherwise it is appended.
                    if ((gridActive.RowCount > 2) && (cell.RowIndex != (gridActive.RowCount - 1)))
                    {
                        insert = cell.RowIndex;
                    }

                    //write to - its saved on save
                    AddToMacroList(cell.DataGridView.Name, ML, insert);

                    //update the LIST ---------backup
                    cell.DataGridView.Rows[cell.RowIndex].Cells[0].Value = "Keys";
                    cell.DataGridView.Rows[cell.RowIndex].Cells[1].Tag = ML;
                    cell.DataGridView.Rows[cell.RowIndex].Cells[1].Value = ML.Description;
                }

                if (ML != null)
                {
                    //if by keyboard it should be 0 else from the event its enabled

                    //logic to determine make or break char in macro
                    int pressbreak = -1;
                    // The key name, wrapped in angle brackets when longer than one character, is
                    // inserted at the old caret with its arrow.
                    string tbappend = MW.scantochar[SCinterpreted];

                    FormatNonAlpaChars(ref tbappend);

                    if (isMake)
                    {
                        pressbreak = 1;
                        tb.Text = tb.Text.Insert(sstart, tbappend + "↓");
                    }
                    else if (isBreak)
                    {
                        pressbreak = 0;
                        tb.Text = tb.Text.Insert(sstart, tbappend + "↑");
                    }
                    //remove the selection highlight and place the caret at the selection end
                    tb.SelectionStart = ((sstart + tbappend.Length) + 1);
                    tb.SelectionLength = 0;

                    //2a. save the position in the string - this is the index to the structure list
                    int totalbreaks = currenttext.Substring(sstart).Split(new char[] { '↓', '↑' }).Length - 1;

                    // Each symbol ends in one arrow, so the arrows before the caret give the
                    // ScanCodes index. For example, old text "a↓a↑" with the caret at 2 and a make
                    // of b gives "a↓b↓a↑": 3 arrows in total minus 2 from the caret on gives index
                    // 1.
                    int totalmakes_new = (tb.Text.Split(new char[] { '↓', '↑' }).Length) - 1;
                    int totalbreaks_new = (tb.Text.Substring(sstart).Split(new char[] { '↓', '↑' }).Length) - 1;

                    //done after the chars are added
                    int structindex = totalmakes_new - totalbreaks_new;

                    // removesc counts the symbols that were selected. For example, "a↓b↓c↓" with
                    // "b↓" selected and x pressed: the old tail "b↓c↓" holds 2 arrows and the new
                    // tail "x↓c↓" holds 2, so 2 - 2 + 1 removes one code at index 1, where x then
                    // goes.
                    if (overwrittenmode)
                    {
                        int removesc = totalbreaks - totalbreaks_new + 1;
                        ML.ScanCodes.RemoveRange(structindex, removesc);
                    }
                    //2b. Edit the structure list

                    ML.ScanCodes.Insert(structindex, new int[] { SCinterpreted, pressbreak });

                    //2c. write the text u2191 - up, u2193 - down
                    ML.Text = BuildTextFromSC(ML.ScanCodes);
                    // ML.Text was rebuilt from ScanCodes with single characters in lower case, so
                    // it can differ in case from the edit box text. The description wraps that
                    // rebuilt text.
                    ML.Description = "Keys[" + ML.Text + "]";

                    //3. preset the new insertion point at the end of a keypress set otherwise it moves
                    if ((tb.SelectionStart == tb.Text.Length))
                    {
                        // The make/break split runs only when the caret is at the end of the text,
                        // that is, when the key was appended rather than inserted.
                        MakeBreakSeparate(ref ML, ref tb);

                    }

                    // must do after the text has passed thru
                    MacroUpdateTrigger();

                    //we dont wait for the save we put the data direct from the macro temp obect into the Mac_press or the Mac_release
                    //in the save we clone these userlist back into the User Macro after this routine we  just refresh the gui
                    gridActive.Refresh();

                }

            }

        }

        /// <summary>
        /// wraps key names longer than one character in angle brackets
        /// </summary>
        /// <param name="s"></param>
        private static void FormatNonAlpaChars(ref string s)
        {
            //format
            if (s.Length > 1)
            {
                s = "<" + s + ">";
            }
        }

        //build the plain text from the scancode list t(displays for the user the contents of the edit)
        public static string BuildTextFromSC(List<int[]> ScanCodes)
        {
            // Builds an element's display text from its scan codes, wrapping longer key names in
            // angle brackets and lowering single characters. It starts from null, so an empty list
            // returns null rather than "". Entries whose flag is neither 0 nor 1 add nothing.
            string rebuild = null;

            foreach (int[] h in ScanCodes)
            {
                string charx = MW.scantochar[h[0]];

                charx = charx.Length == 1 ? charx.ToLower() : charx;

                FormatNonAlpaChars(ref charx);

                if (h[1] == 1)
                {
                    rebuild += charx + "↓";
                }
                if (h[1] == 0)
                {
                    rebuild += charx + "↑";
                }
            }

            return rebuild;
        }

        /// <summary>
        /// used to split a Keydown press into a whole keyup (release event) when the user requests it.
        /// this deals with the case where Capslock goes straight to the release even without registering the keypress(and therefore being added to the press macrolist / grid)
        /// </summary>
        /// <param name="MLPRESS"></param>
        /// <param name="tb"></param>
        private void MakeBreakSeparate(ref MacroElement MLPRESS, ref TextBox tb)
        {
            // Splits keys between the press element and release row 0. All codes after the last
            // make go to the release row. For example, press "a↓b↓" with release "b↑" plus a new
            // "a↑" gives "a↓b↓b↑a↑", so press stays "a↓b↓" and release becomes "b↑a↑". A new make
            // instead folds the release codes back into press and clears the release row.
            if (MakeBreakSepActive)
            {
                if (checkBoxMakeBreak.Enabled)
                {
                    //get the last press key
                    int[] lastpress = MLPRESS.ScanCodes[MLPRESS.ScanCodes.Count - 1];

                    // Only the first row of the release grid takes part in the split.
                    DataGridViewCell cell = gridRelease[1, 0];
                    //insert into the last released macro

                    List<int[]> templist = new List<int[]>();

                    int lastPressIndex = -1;

                    templist.AddRange(MLPRESS.ScanCodes);
                    // The newest code is taken out here and re-added after the release codes, so
                    // it is always the last entry searched.
                    templist.RemoveAt(MLPRESS.ScanCodes.Count - 1);

                    if (MW.GridRowHasMacro(cell))
                    {
                        MacroElement ML = (MacroElement)cell.Tag;

                        //retieve the existing items
                        if (ML.ScanCodes != null)
                        {
                            if (ML.ScanCodes.Count() != 0)
                            {
                                templist.AddRange(ML.ScanCodes);
                            }
                        }
                    }

                    templist.Add(lastpress);

                    // The search runs backward for the last entry with flag 1, a make. If no make
                    // is found, nothing further is changed.
                    for (int i = templist.Count() - 1; i >= 0; i--)
                    {
                        //seek the last press
                        if (templist[i][1] == 1)
                        {
                            lastPressIndex = i;
                            break;
                        }
                    }


                    if (lastPressIndex >= 0)
                    {
                        MacroElement MLPress = null;
                        MacroElement MLRelease = null;

                        List<int[]> pressScanCodes = templist.ToList();
                        // The press part keeps entries 0 through lastPressIndex. The release part
                        // keeps everything after it.
                        pressScanCodes.RemoveRange(lastPressIndex + 1, pressScanCodes.Count() - (lastPressIndex + 1));


                        List<int[]> releaseScanCodes = templist.ToList();
                        releaseScanCodes.RemoveRange(0, (lastPressIndex + 1));

                        if (pressScanCodes.Count() > 0)
                        {
                            MLPress = new MacroElement();

                            MLPress.isKeycaptureMacro = true;
                            MLPress.ScanCodes = pressScanCodes;
                            MLPress.Text = BuildTextFromSC(MLPress.ScanCodes);
                            MLPress.Description = "Keys[" + MLPress.Text + "]";
                        }

                        if (releaseScanCodes.Count() > 0)
                        {
                            MLRelease = new MacroElement();
                            MLRelease.isKeycaptureMacro = true;
                            MLRelease.ScanCodes = releaseScanCodes;
                            MLRelease.Text = BuildTextFromSC(MLRelease.ScanCodes);
                            MLRelease.Description = "Keys[" + MLRelease.Text + "]";
                        }


                        if (MLPress != null)
                        {
                            // The press element and its edit box are rewritten only when the split
                            // changed the press text. The caret is then set at the end of the
                            // rebuilt text.
                            if (MLPRESS.Text != MLPress.Text)
                            {
                                //lose last release key from press
                                MLPRESS.ScanCodes = MLPress.ScanCodes;
                                MLPRESS.Text = MLPress.Text;
                                MLPRESS.Description = MLPress.Description;

                                tb.Text = ConvertSCtoStr(MLPRESS.ScanCodes);
                                tb.SelectionStart = tb.Text.Length;
                                tb.SelectionLength = 0;

                            }
                        }

                        //add the little press scancodes from the press to the release
                        if (MLRelease != null)
                        {
                            // With no element in release row 0, the new release element is
                            // appended to Mac_release and the release grid Tag is set to "ignore".
                            // A row is added when the grid has only one row.
                            if (cell.Tag == null)
                            {

                                AddToMacroList(cell.DataGridView.Name, MLRelease, -1);

                                gridRelease.Tag = "ignore";

                                //update the right tb with a new row and macro create if it doesnt exist
                                if (gridRelease.RowCount == 1)
                                {
                                    gridRelease.Rows.Add();
                                    gridRelease.ClearSelection();
                                }

                            }
                            else
                            {
                                if (cell.Tag != null && cell.Tag is MacroElement)
                                {
                                    cell.Tag = MLRelease;

                                    if (Mac_release != null && Mac_release.MacroElements != null)
                                    {
                                        // An existing release element in row 0 is replaced in both
                                        // the cell Tag and Mac_release.MacroElements[0], keeping
                                        // grid and list in step.
                                        Mac_release.MacroElements[0] = MLRelease;
                                    }
                                    else if (Mac_release == null)
                                    {
                                        AddToMacroList(cell.DataGridView.Name, MLRelease, -1);
                                    }


                                }
                            }

                            // Row 0 of the release grid shows the new release element.
                            gridRelease[0, 0].Value = "Keys";
                            gridRelease[1, 0].Tag = MLRelease;
                            gridRelease[1, 0].Value = MLRelease.Text;
                        }
                        else
                        {
                            // With no release codes left, row 0 is cleared and Mac_release is set
                            // to null. Any exception raised here is ignored.
                            try
                            {
                                //set for -1 to 0
                                gridRelease[0, 0].Value = null;
                                gridRelease[1, 0].Value = null;
                                gridRelease[1, 0].Tag = null;

                                //have to do this for backup to work
                                if (Mac_release != null && Mac_release.MacroElements != null)
                                {
                                    Mac_release = null;
                                }
                            }
                            catch
                            {

                            }

                        }


                        gridRelease.Refresh();

                    }
                }
            }
        }

        //force a refresh, so the CURSOR move and REFRESH is only in 1 place
        private void dataGridView_MouseWheel(object sender, MouseEventArgs e)
        {
            // Scrolling over a cell that MW.GridCellHasKeyMacro accepts calls ResetMacroRec.
            DataGridView DGV = (DataGridView)sender;

            if (MW.GridCellHasKeyMacro(DGV.CurrentCell))
            {
                ResetMacroRec();
            }

        }


        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridView DGV = (DataGridView)sender;
            DataGridViewCell c = DGV.CurrentCell;
            if (c != null)
            {
                if (e.Control is TextBox)
                {
                    TextBox tb = ((TextBox)e.Control);

                    // the grid may show the same edit box again: its handlers are attached once
                    tb.KeyDown -= new KeyEventHandler(dgw_keyDown);
                    tb.KeyPress -= new KeyPressEventHandler(dgw_keyPress);
                    tb.MouseDown -= new MouseEventHandler(dgw_MouseDown);
                    tb.MouseUp -= new MouseEventHandler(dgw_MouseUp);
                    tb.MouseMove -= new MouseEventHandler(dgw_MouseMove);
                    tb.PreviewKeyDown -= new PreviewKeyDownEventHandler(dgw_PreviewKeyDown);
                    tb.GotFocus -= new EventHandler(dgw_GotFocus);
                    tb.LostFocus -= new EventHandler(dgw_LostFocus);
                    tb.MouseWheel -= new MouseEventHandler(dgw_MouseWheel);
                    tb.KeyDown += new KeyEventHandler(dgw_keyDown);
                    tb.KeyPress += new KeyPressEventHandler(dgw_keyPress);
                    tb.MouseDown += new MouseEventHandler(dgw_MouseDown);
                    tb.MouseUp += new MouseEventHandler(dgw_MouseUp);
                    tb.MouseMove += new MouseEventHandler(dgw_MouseMove);
                    tb.PreviewKeyDown += new PreviewKeyDownEventHandler(dgw_PreviewKeyDown);
                    tb.GotFocus += new EventHandler(dgw_GotFocus);
                    tb.LostFocus += new EventHandler(dgw_LostFocus);
                    tb.MouseWheel += new MouseEventHandler(dgw_MouseWheel);

                    // The empty ContextMenu replaces the text box's built-in menu, so right-click
                    // offers no edit commands.
                    if (tb.ContextMenu == null)
                        tb.ContextMenu = new System.Windows.Forms.ContextMenu();

                    // Resets the caret memory that dgw_MouseMove reads for each new edit session.
                    // A value of -1 leaves the caret where it is.
                    this.SelStartLast = -1;
                    this.SelLenLast = 0;
                }
            }
        }

        private void dgw_MouseWheel(object sender, MouseEventArgs e)
        {
        }

        private void dgw_GotFocus(object sender, EventArgs e)
        {
        }

        private void dgw_PreviewKeyDown(object sender, EventArgs e)
        {
        }

        private void dgw_LostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles left-button drags in the edit box. While the hook is active, any selection is
        /// collapsed, and the caret is put back at SelStartLast when that is above 0. Otherwise a
        /// selection that does not end on an arrow is extended up to and including the next arrow.
        /// For example, in "&lt;Abc&gt;↓" selecting "&lt;Ab" grows the selection to the whole
        /// symbol.
        /// </summary>
        private void dgw_MouseMove(object sender, MouseEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            if (e.Button == MouseButtons.Left)
            {

                if (gkh != null)
                {
                    if (SelStartLast > 0)
                    {
                        tb.SelectionStart = SelStartLast;
                    }

                    tb.SelectionLength = 0;

                    return;
                }


                //actually all the scan codes could have separate make and breaks in them, so I cant track the logic..
                //its possible for start at the end of line break, on top of the make, or the movementcode
                //and extend up to another make on the first code, to another end of line break, or on top of the movement code
                int LeadLen = 0;
                int TailLen = 0;

                char[] c = tb.Text.ToCharArray();
                if (tb.SelectionLength > 0)
                {
                    char lastselch = tb.SelectedText.Substring(tb.SelectedText.Length - 1, 1).ToCharArray()[0];
                    switch (lastselch)
                    {
                        case '↑':
                        case '↓':
                            break;
                        default:
                            // TailLen counts characters from the selection end up to and including
                            // the first arrow. LeadLen stays 0 in this method.
                            for (int i = tb.SelectionStart + tb.SelectionLength; i < c.Count(); i++)
                            {
                                TailLen++;
                                if (c[i] == '↑' || c[i] == '↓')
                                {
                                    break;
                                }
                            }
                            break;
                    }

                    tb.SelectionStart = tb.SelectionStart - LeadLen;

                    //dont increase to beyond the len of the string
                    if ((tb.SelectionLength + LeadLen + TailLen) <= tb.Text.Length)
                    {
                        tb.SelectionLength = tb.SelectionLength + LeadLen + TailLen;
                    }
                }

            }

        }

        /// <summary>
        /// When the mouse is released, a selection whose start is not just after an arrow is moved
        /// back to the start of that symbol. While the hook is active, the selection is cleared
        /// instead. Either way MouseXCellLast returns to -1.
        /// </summary>
        private void dgw_MouseUp(object sender, MouseEventArgs e)
        {
            #region NEED TO LIVE WITH MOUSE UP DRAG ISSUE FOR THIS FUNCTION, THERE IS NO SOLUTION YET
            //overrides selection to ensure selection wraps around a symbol set
            TextBox tb = (TextBox)sender;

            if (gkh != null)
            {
                tb.SelectionLength = 0;

                MouseXCellLast = -1;
                return;
            }


            int lastDelim = -1;
            int LeadLen = 0;
            int TailLen = 0;

            char[] c = tb.Text.ToCharArray();
            if (tb.SelectionLength > 0)
            {
                if (tb.SelectionStart > 0)
                {
                    char lastc = tb.Text.Substring(tb.SelectionStart - 1, 1).ToCharArray()[0];
                    switch (lastc)
                    {
                        case '↑':
                        case '↓':
                            break;
                        default:
                            for (int i = 0; i < tb.SelectionStart; i++)
                            {
                                if (c[i] == '↑' || c[i] == '↓')
                                {
                                    lastDelim = i;
                                }
                            }

                            if (lastDelim != -1)
                            {
                                // For example, in "a↓<Abc>↑" a selection starting at 4 finds the
                                // last arrow at 1, so LeadLen = 4 - 1 - 1 = 2 and the start moves
                                // back to 2, the '<'.
                                LeadLen = Math.Abs(tb.SelectionStart - lastDelim) - 1;
                            }
                            else
                            {
                                // With no arrow before the selection, it is extended back to the
                                // start of the text.
                                LeadLen = tb.SelectionStart;
                            }

                            break;
                    }
                }

                tb.SelectionStart = tb.SelectionStart - LeadLen;

                //dont increase to beyond the len of the string
                if ((tb.SelectionLength + LeadLen + TailLen) <= tb.Text.Length)
                {
                    tb.SelectionLength = tb.SelectionLength + LeadLen + TailLen;
                }
            }

            #endregion
            MouseXCellLast = -1;
        }

        /// <summary>
        /// A click moves the caret out of a symbol to just past its end, as computed by
        /// positionCaret. A click with the caret already at the end of the text changes nothing.
        /// </summary>
        private void dgw_MouseDown(object sender, MouseEventArgs e)
        {
            //remove any selection block, startin at the symbol nearest the mouse (if the selectuion exists) otherwise the current place in the string
            //selection happens in a seperate function

            TextBox tb = (TextBox)sender;


            if (tb.SelectionStart == tb.Text.Length)
            {
                return;
            }

            //remove any selection
            tb.SelectionStart = positionCaret(ref tb, true);
        }




        /// <summary>
        /// Computes a caret position that does not fall inside a symbol. It starts from the
        /// selection end and steps past an arrow found there. If the caret is inside "&lt;name&gt;"
        /// and the name passes LegitKeyChar, it moves to indexright + 2, past '&gt;' and its arrow.
        /// With MoveCaret, SelectionStart is updated along the way, which moves the start of the
        /// bracket search. A SelectionStart of 0 returns 0.
        /// </summary>
        private int positionCaret(ref TextBox tb, bool MoveCaret)
        {
            int lastcaret = tb.SelectionStart + tb.SelectionLength;
            if (lastcaret < tb.Text.Length)
            {
                if (tb.Text[lastcaret] == '↑' || tb.Text[lastcaret] == '↓')
                {
                    lastcaret++;
                    if (MoveCaret)
                    {
                        tb.SelectionStart = lastcaret;
                    }
                }
            }

            if (tb.SelectionStart == 0)
            {
                return 0;
            }

            int indexright = tb.Text.IndexOf(">", tb.SelectionStart - 1);
            int indexleft = tb.Text.LastIndexOf("<", tb.SelectionStart - 1);

            if (indexleft >= 0 && indexright >= 0 && indexright > indexleft)
            {
                string sx = tb.Text.Substring(indexleft + 1, indexright - indexleft - 1);
                if (LegitKeyChar(sx))
                {
                    // For example, in "a↓<Abc>↑b↓" with the caret at 4, the brackets are found at
                    // 2 and 6, so the caret moves to 8, just after '↑'.
                    lastcaret = indexright + 2;

                    if (MoveCaret)
                    {
                        tb.SelectionStart = lastcaret;
                    }
                }
            }

            return lastcaret;
        }

        /// <summary>
        /// A name counts as a key if it contains '#', or if it equals one of the 256 entries
        /// MW.scantochar[0] through MW.scantochar[255]. The loop checks every entry even after a
        /// match.
        /// </summary>
        private bool LegitKeyChar(string s)
        {
            bool bfound = false;
            if (s.IndexOf("#") != -1)
            {
                return true;
            }
            else
            {
                for (int i = 0; i < 256; i++)
                {
                    if (MW.scantochar[i] == s)
                    {
                        bfound = true;
                    }
                }
            }
            return bfound;
        }

    }
}
