using MWLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ControlLib.ProgramInterfaces
{
    public partial class ProgInterface_3 : System.Windows.Forms.Form, iProgram
    {
        private void LoadMacros()
        {
            ClearDGWs();
            if (Mac_press != null)
            {
                foreach (MacroElement me in Mac_press.MacroElements)
                {
                    int j = gridPress.Rows.Add();
                    if (me.isKeycaptureMacro)
                        gridPress.Rows[j].Cells[0].Value = "Keys";
                    else if (me.isTextMacro)
                        gridPress.Rows[j].Cells[0].Value = "Text";
                    else if (me.isShortcutMacro)
                        gridPress.Rows[j].Cells[0].Value = "Short";
                    else if (me.isFunctionMacro)
                        gridPress.Rows[j].Cells[0].Value = "Func";
                    gridPress.Rows[j].Cells[1].Tag = me;
                    gridPress.Rows[j].Cells[1].Value = me.Description;
                    if (me.isFunctionMacro)
                    {
                        gridPress[1, j].Value = me.Description;
                        if (me.Description.Contains("Delay"))
                        {
                            gridPress.Rows[j].Cells[0].Style.BackColor = System.Drawing.Color.Pink;
                            gridPress.Rows[j].Cells[1].Style.BackColor = System.Drawing.Color.Pink;
                        }
                    }
                    else if (me.isKeycaptureMacro)
                    {
                        if (!String.IsNullOrEmpty(me.Text))
                        {
                            gridPress[1, j].Value = (ConvertSCtoStr(me.ScanCodes));
                        }
                        else
                        {
                            gridPress[1, j].Tag = null;
                            gridPress[1, j].Value = null;
                            gridPress[0, j].Value = null;
                        }

                    }
                    else if (me.isShortcutMacro)
                    {
                        if (!String.IsNullOrEmpty(me.Text))
                            gridPress[1, j].Value = me.Text;
                        else
                        {
                            gridPress[1, j].Tag = null;
                            gridPress[1, j].Value = null;
                            gridPress[0, j].Value = null;
                        }
                    }
                    else if (me.isTextMacro)
                    {
                        if (!String.IsNullOrEmpty(me.Text))
                            gridPress[1, j].Value = Util.DQwSQ(me.Text);
                        else
                        {
                            gridPress[1, j].Tag = null;
                            gridPress[1, j].Value = null;
                            gridPress[0, j].Value = null;
                        }
                    }
                }
            }

            if (Mac_release != null)
            {
                foreach (MacroElement me in Mac_release.MacroElements)
                {
                    int j = gridRelease.Rows.Add();
                    if (me.isKeycaptureMacro)
                        gridRelease.Rows[j].Cells[0].Value = "Keys";
                    else if (me.isTextMacro)
                        gridRelease.Rows[j].Cells[0].Value = "Text";
                    else if (me.isShortcutMacro)
                        gridRelease.Rows[j].Cells[0].Value = "Short";
                    else if (me.isFunctionMacro)
                        gridRelease.Rows[j].Cells[0].Value = "Func";
                    gridRelease.Rows[j].Cells[1].Tag = me;
                    gridRelease.Rows[j].Cells[1].Value = me.Description;
                    if (me.isFunctionMacro)
                    {
                        gridRelease[1, j].Value = me.Description;
                        if (me.Description.Contains("Delay"))
                        {
                            gridRelease.Rows[j].Cells[0].Style.BackColor = System.Drawing.Color.Pink;
                            gridRelease.Rows[j].Cells[1].Style.BackColor = System.Drawing.Color.Pink;
                        }

                    }

                    else if (me.isKeycaptureMacro)
                    {
                        if (!String.IsNullOrEmpty(me.Text))
                        {
                            gridRelease[1, j].Value = (ConvertSCtoStr(me.ScanCodes));

                        }
                        else
                        {
                            gridRelease[1, j].Tag = null;
                            gridRelease[1, j].Value = null;
                            gridRelease[0, j].Value = null;
                        }

                    }
                    else if (me.isShortcutMacro)
                    {
                        if (!String.IsNullOrEmpty(me.Text))
                            gridRelease[1, j].Value = me.Text;
                        else
                        {
                            gridRelease[1, j].Tag = null;
                            gridRelease[1, j].Value = null;
                            gridRelease[0, j].Value = null;
                        }
                    }
                    else if (me.isTextMacro)
                    {
                        if (!String.IsNullOrEmpty(me.Text))
                            gridRelease[1, j].Value = Util.DQwSQ(me.Text);
                        else
                        {
                            gridRelease[1, j].Tag = null;
                            gridRelease[1, j].Value = null;
                            gridRelease[0, j].Value = null;
                        }
                    }
                }
            }
        }

        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            gridRelease.Tag = null;
            gridPress.Tag = null;
            if (dgv == gridPress)
            {
                gridRelease.Tag = "ignore";
                gridRelease.CurrentCell = null;
            }
            else if (dgv == gridRelease)
            {
                gridPress.Tag = "ignore";
                gridPress.CurrentCell = null;
            }
        }
        private void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (e.RowIndex < 0)
                return;     // a column header
            if (e.ColumnIndex == 0)
            {
                dgv.Tag = "ignore";
                dgv.CurrentCell = dgv[1, e.RowIndex];
            }
            if (dgv[1, e.RowIndex].Tag is MWLib.MacroElement && dgv[1, e.RowIndex].Tag != null)
            {
                MWLib.MacroElement me = (MWLib.MacroElement)dgv[1, e.RowIndex].Tag;
                if (me.isKeycaptureMacro)
                {
                    dgv.ReadOnly = false;
                    dgv.BeginEdit(false);
                }
                else if (me.isShortcutMacro)
                {
                    if (!String.IsNullOrEmpty(textBoxShortcut.Text))
                    {
                        textBoxShortcut.SelectionStart = textBoxShortcut.Text.Length;
                        textBoxShortcut.SelectionLength = 0;
                    }
                    this.ActiveControl = textBoxShortcut;
                }
                else if (me.isTextMacro)
                {
                    if (!String.IsNullOrEmpty(textBoxTextMode.Text))
                    {
                        textBoxTextMode.SelectionStart = textBoxTextMode.Text.Length;
                        textBoxTextMode.SelectionLength = 0;
                    }
                    this.ActiveControl = textBoxTextMode;
                }
                else if (me.isFunctionMacro)
                {
                    if (numericUpDown1.Visible)
                    {
                        this.ActiveControl = numericUpDown1;
                        numericUpDown1.Select(0, numericUpDown1.Text.Length);
                    }

                    if (numericUpDown2.Visible)
                    {
                        this.ActiveControl = numericUpDown2;
                        numericUpDown2.Select(0, numericUpDown2.Text.Length);
                    }

                    if (numericUpDown3.Visible)
                    {
                        this.ActiveControl = numericUpDown3;
                        numericUpDown3.Select(0, numericUpDown3.Text.Length);
                    }

                    if (numericUpDown4.Visible)
                    {
                        this.ActiveControl = numericUpDown4;
                        numericUpDown4.Select(0, numericUpDown4.Text.Length);
                    }
                }
                dgv.NotifyCurrentCellDirty(true);
            }
            else if (RecordMode != MWLib.RecordingMode.Switch)
            {
                if (RecordMode == RecordingMode.Text)
                    this.ActiveControl = textBoxTextMode;
                else if (RecordMode == RecordingMode.Shortcut)
                    this.ActiveControl = textBoxShortcut;
            }

        }
        private void dataGridViews_Validate()
        {
            for (int i = 0; i < gridPress.Rows.Count; i++)
            {
                DataGridViewCell dgc = gridPress[1, i];
                MacroElement me = (MacroElement)dgc.Tag;
                if (me != null && String.IsNullOrEmpty(me.Text))
                {

                    if (dgc.RowIndex + 1 == gridPress.Rows.Count)
                    {
                        gridPress.Rows[dgc.RowIndex].Cells[0].Value = null;
                        gridPress.Rows[dgc.RowIndex].Cells[1].Tag = null;
                        gridPress.Rows[dgc.RowIndex].Cells[1].Value = null;
                    }
                    else
                    {
                        gridPress.Tag = "ignore";
                        gridPress.Rows.RemoveAt(i);
                        i--;
                    }
                }
            }

            for (int i = 0; i < gridRelease.Rows.Count; i++)
            {
                DataGridViewCell dgc = gridRelease[1, i];
                MacroElement me = (MacroElement)dgc.Tag;
                if (me != null && String.IsNullOrEmpty(me.Text))
                {
                    if (dgc.RowIndex + 1 == gridRelease.Rows.Count)
                    {
                        gridRelease.Rows[dgc.RowIndex].Cells[0].Value = null;
                        gridRelease.Rows[dgc.RowIndex].Cells[1].Tag = null;
                        gridRelease.Rows[dgc.RowIndex].Cells[1].Value = null;
                    }
                    else
                    {
                        gridRelease.Tag = "ignore";
                        gridRelease.Rows.RemoveAt(i);
                        i--;
                    }
                }
            }

            gridRelease.Tag = null;
            gridPress.Tag = null;
            gridPress.Refresh();
            gridRelease.Refresh();
        }
        private void ResetMacroRec()
        {
            ResetControlsFunctionPanel();
            textBoxShortcut.Text = String.Empty;
            textBoxTextMode.Text = String.Empty;
            gridPress.ReadOnly = true;
            gridRelease.ReadOnly = true;
            gridPress.NotifyCurrentCellDirty(false);
            gridRelease.NotifyCurrentCellDirty(false);
            gridPress.EndEdit();
            gridRelease.EndEdit();
        }
        private void ClearErrorText()
        {
            for (int i = 0; i < gridPress.Rows.Count; i++)
                gridPress.Rows[i].Cells[0].ErrorText = String.Empty;
            for (int i = 0; i < gridRelease.Rows.Count; i++)
                gridRelease.Rows[i].Cells[0].ErrorText = String.Empty;
        }

        //The purpose of this will be to capture the particular row and column that are selected        
        private void dataGridView_CurrentCellChanged(object sender, EventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            DataGridViewCell dgc = dg.CurrentCell;

            //If != -1, then a drag is underway.
            if (rowIndexOfItemUnderMouseToDrop != -1 && rowIndexFromMouseDown != -1)
                return;
            // ignore is set when CurrentCell/CurrentCellChange events are unwanted.
            if (dg.Tag != null && dg.Tag.ToString().Equals("ignore"))
            {
                dg.Tag = null;
                return;
            }

            if (RecordMode == RecordingMode.Switch && dg.Name == "gridRelease" &&
                MakeBreakSepActive && dg.CurrentCell == null)
            {
                return;
            }

            gridActive = dg;
            dg.ReadOnly = true;
            ResetMacroRec();
            if (MW.GridRowHasMacro(ref dgc))
            {
                ClearErrorText();
                MWLib.MacroElement me = (MWLib.MacroElement)dgc.Tag;
                if (me.isTextMacro)
                {
                    RecordMode = MWLib.RecordingMode.Text;
                    SelectMacroTab(tabPageText);
                    String tm = me.Text;
                    tm = MWLib.MW.ReplaceEscapeCharsRev(tm);
                    tm = Util.DQwSQ(tm);
                    textBoxTextMode.Text = tm;
                    this.ActiveControl = dg;
                }
                else if (me.isShortcutMacro)
                {
                    RecordMode = MWLib.RecordingMode.Shortcut;
                    SelectMacroTab(tabPageShortcut);

                    if (!String.IsNullOrEmpty(me.URL))
                    {
                        textBoxShortcut.Text = me.URL;
                    }

                    if (!String.IsNullOrEmpty(me.WebBrowser))
                    {
                        for (Int32 i = 1; i < comboBoxBrowsers.Items.Count; i++)
                        {
                            MWLib.Browser b = (MWLib.Browser)comboBoxBrowsers.Items[i];
                            MWLib.Util.RemoveDoubleQuotes(b.Path);
                            if (b.Path == me.WebBrowser)
                            {
                                comboBoxBrowsers.Tag = "ignore";
                                comboBoxBrowsers.SelectedItem = b;
                                break;
                            }
                        }
                    }
                    else
                    {
                        textBoxShortcut.Text = me.ShortcutPath;
                        if (IsValidHttpUri(textBoxShortcut.Text))
                        {
                            comboBoxBrowsers.SelectedIndex = 0; 
                        }
                    }
                    this.ActiveControl = dg;
                }
                else if (me.isKeycaptureMacro)
                {
                    RecordMode = MWLib.RecordingMode.Switch;
                    SelectMacroTab(tabPageKeystrokes);
                    this.ActiveControl = dg;
                }
                else if (me.isFunctionMacro)
                {
                    RecordMode = MWLib.RecordingMode.Function;
                    SelectMacroTab(tabPageFunction);
                    LoadScriptlet(ref me, true);
                }


                dg.NotifyCurrentCellDirty(false);
            }
            else
            {
                //this else is for the KeyCapture situation
                if (dgc != null && dgc.Tag == null && dgc.ColumnIndex == 1)
                    RecMode(dgc);


            }

        }
        private void SelectMacroTab(TabPage tp)
        {
            if ((tabControlMacroType.Tag == null) && (tabControlMacroType.SelectedTab != tp))
            {
                tabControlMacroType.Tag = "ignore";
                tabControlMacroType.SelectedTab = tp;
                tabControlMacroType.Tag = null;
            }
        }

        private void RecMode(DataGridViewCell dc)
        {

            if (KeyCaptureSplitMoved != null && RecordMode == RecordingMode.Switch)
            {
                gridActive[0, gridActive.CurrentCell.RowIndex].Value = "Keys";
                gridActive[1, gridActive.CurrentCell.RowIndex].Tag = KeyCaptureSplitMoved;
                gridActive[1, gridActive.CurrentCell.RowIndex].Value = KeyCaptureSplitMoved.Text;
                AddToMacroList(gridActive.Name, KeyCaptureSplitMoved, -1);
                MacroUpdateTrigger();
                gridActive.NotifyCurrentCellDirty(true);
                return;
            }

            if (GuiMode == GUIMode.Press)
            {
                if (RecordMode == RecordingMode.Text || RecordMode == RecordingMode.Shortcut)
                    RecordMode = RecordingMode.Switch;
            }
            if (GuiMode == GUIMode.Break)
            {
                if (RecordMode == RecordingMode.Text || RecordMode == RecordingMode.Shortcut)
                    RecordMode = RecordingMode.Switch;
            }

            switch (RecordMode)
            {
                case RecordingMode.Function:
                    {
                        SelectMacroTab(tabPageFunction);
                        break;
                    }
                case RecordingMode.Switch:
                    {
                        SelectMacroTab(tabPageKeystrokes);
                        timer1.Enabled = true;

                        gridActive.ReadOnly = false;
                        gridActive.BeginEdit(false);
                        this.ActiveControl = gridActive.EditingControl;
                        break;
                    }
                case RecordingMode.Shortcut:
                    {
                        SelectMacroTab(tabPageShortcut);
                        this.ActiveControl = textBoxShortcut;
                        break;
                    }
                case RecordingMode.Text:
                    {
                        SelectMacroTab(tabPageText);
                        this.ActiveControl = textBoxTextMode;
                        break;
                    }
                default:
                    {
                        if (GuiMode == GUIMode.Both)
                        {
                            RecordMode = RecordingMode.Text;
                            SelectMacroTab(tabPageText);
                            this.ActiveControl = textBoxTextMode;
                        }
                        else if (GuiMode == GUIMode.FunctionOnly)
                        {
                            RecordMode = RecordingMode.Text;
                            SelectMacroTab(tabPageText);
                            this.ActiveControl = textBoxTextMode;
                        }
                        else if (GuiMode == GUIMode.Press)
                        {
                            RecordMode = RecordingMode.Switch;
                            SelectMacroTab(tabPageKeystrokes);

                            gridActive.ReadOnly = false;
                            gridActive.BeginEdit(false);
                        }
                        else if (GuiMode == GUIMode.Break)
                        {
                            RecordMode = RecordingMode.Switch;
                            SelectMacroTab(tabPageKeystrokes);

                            gridActive.ReadOnly = false;
                            gridActive.BeginEdit(false);
                        }
                        break;
                    }
            }
        }
        private void LoadScriptletTimeDelay(ref MacroElement mL, Boolean loadFromScript, ref List<String> subsections)
        {

            if (mL.Scriplet != null)
            {
                foreach (MWLib.Section s in mL.Scriplet.sections)
                {
                    if (GuiMode != GUIMode.Both || (!String.IsNullOrEmpty(s.Code)))
                    {
                        if (GuiMode != GUIMode.FunctionOnly || (!String.IsNullOrEmpty(s.Code)))
                        {
                            if (!String.IsNullOrEmpty(s.subsection))
                                subsections.Add(s.subsection);
                            if (s.userinput)
                            {
                                if (GuiMode == GUIMode.Both || GuiMode == GUIMode.FunctionOnly)
                                {
                                    if (s.methods != null && s.methods.Count > 0)
                                    {
                                        ScripletFunc sf = null;
                                        foreach (Method m in s.methods)
                                        {

                                            for (Int32 i = 0; i < m.parameters.Count; i++)
                                            {
                                                if (m.parameters[i].DataType == "string")
                                                {
                                                    String qt = "\"";
                                                    m.parameters[i].val = qt + m.parameters[i].val + qt;
                                                }
                                            }
                                            List<FuncParam> tmp = ExtractDefaultParams(m);
                                            if (tmp != null)
                                            {
                                                sf = new ScripletFunc(m.name, tmp);
                                                mL.Functions.Add(sf);
                                            }
                                        }
                                    }

                                }
                                else if (GuiMode == GUIMode.Press || GuiMode == GUIMode.Break)
                                {
                                    if (s.hwmethods != null && s.hwmethods.Count > 0)
                                    {
                                        ScripletFunc sf = null;
                                        foreach (Method m in s.hwmethods)
                                        {
                                            for (Int32 i = 0; i < m.parameters.Count; i++)
                                            {
                                                if (m.parameters[i].DataType == "string")
                                                {
                                                    String qt = "\"";
                                                    m.parameters[i].val = qt + m.parameters[i].val + qt;
                                                }
                                            }
                                            List<FuncParam> tmp = ExtractDefaultParams(m);
                                            if (tmp != null)
                                            {
                                                sf = new ScripletFunc(m.name, tmp);
                                                mL.Functions.Add(sf);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                if (!loadFromScript)
                    ModifyFunctionMacroElement(ref mL);
            }
        }
        private void LoadScriptlet(ref MacroElement mL, Boolean loadFromScript, ref List<String> subsections)
        {

            if (mL.Scriplet != null)
            {
                labelScrDesc.Text = mL.Scriplet.display;
                groupBoxFunction.Text = mL.Scriplet.macroname;

                btnPaste.Visible = false;
                if (groupBoxFunction.Text.Contains("Mouse Absolute") || groupBoxFunction.Text.Contains("Mouse Move Absolute"))
                {
                    btnPaste.Visible = true;
                }


                foreach (MWLib.Section s in mL.Scriplet.sections)
                {
                    if (GuiMode != GUIMode.Both || (!String.IsNullOrEmpty(s.Code)))
                    {
                        if (GuiMode != GUIMode.FunctionOnly || (!String.IsNullOrEmpty(s.Code)))
                        {
                            if (!String.IsNullOrEmpty(s.subsection))
                                subsections.Add(s.subsection);
                            if (s.userinput)
                            {
                                if (GuiMode == GUIMode.Both || GuiMode == GUIMode.FunctionOnly)
                                {
                                    if (s.methods != null && s.methods.Count > 0)
                                    {
                                        ScripletFunc sf = null;
                                        foreach (Method m in s.methods)
                                        {

                                            for (Int32 i = 0; i < m.parameters.Count; i++)
                                            {
                                                if (m.parameters[i].DataType == "string")
                                                {
                                                    String qt = "\"";
                                                    m.parameters[i].val = qt + m.parameters[i].val + qt;
                                                }
                                            }
                                            List<FuncParam> tmp = ExtractDefaultParams(m);
                                            if (tmp != null)
                                            {
                                                if (!loadFromScript)
                                                {
                                                    sf = new ScripletFunc(m.name, tmp);
                                                    mL.Functions.Add(sf);
                                                }

                                                foreach (Parameter p in m.parameters)
                                                {
                                                    if (!String.IsNullOrEmpty(p.GUIControl))
                                                    {

                                                        if (loadFromScript && mL.Functions != null && mL.Functions.Count() > 0)
                                                        {
                                                            foreach (ScripletFunc mlfunc in mL.Functions)
                                                            {
                                                                if (!mlfunc.FuncName.Equals(m.name))
                                                                    continue;
                                                                DisplayFuncControls(p, MW.GetFuncParamValFromIndex(mlfunc, p.order));
                                                                break;

                                                            }

                                                        }
                                                        else
                                                            DisplayFuncControls(p, null);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (GuiMode == GUIMode.Press || GuiMode == GUIMode.Break)
                                {
                                    if (s.hwmethods != null && s.hwmethods.Count > 0)
                                    {
                                        ScripletFunc sf = null;
                                        foreach (Method m in s.hwmethods)
                                        {
                                            for (Int32 i = 0; i < m.parameters.Count; i++)
                                            {
                                                if (m.parameters[i].DataType == "string")
                                                {
                                                    String qt = "\"";
                                                    m.parameters[i].val = qt + m.parameters[i].val + qt;
                                                }
                                            }
                                            List<FuncParam> tmp = ExtractDefaultParams(m);
                                            if (tmp != null)
                                            {
                                                if (!loadFromScript)
                                                {
                                                    sf = new ScripletFunc(m.name, tmp);
                                                    mL.Functions.Add(sf);
                                                }
                                                foreach (Parameter p in m.parameters)
                                                {
                                                    if (!String.IsNullOrEmpty(p.GUIControl))
                                                    {

                                                        if (loadFromScript && mL.Functions != null && mL.Functions.Count() > 0)
                                                        {
                                                            foreach (ScripletFunc mlfunc in mL.Functions)
                                                            {
                                                                if (!mlfunc.FuncName.Equals(m.name))
                                                                    continue;
                                                                DisplayFuncControls(p, MW.GetFuncParamValFromIndex(mlfunc, p.order));
                                                                break;

                                                            }

                                                        }
                                                        else
                                                            DisplayFuncControls(p, null);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                if (txtFunctionText.Visible)
                                    txtFunctionText.Focus();
                            }
                        }
                    }
                }


                if (!loadFromScript)
                    ModifyFunctionMacroElement(ref mL);
            }


        }
        private void LoadScriptlet(ref MacroElement mL, Boolean loadFromScript)
        {

            if (mL.Scriplet != null)
            {
                labelScrDesc.Text = mL.Scriplet.display;
                groupBoxFunction.Text = mL.Scriplet.macroname;

                btnPaste.Visible = false;
                if (groupBoxFunction.Text.Contains("Mouse Absolute") || groupBoxFunction.Text.Contains("Mouse Move Absolute"))
                {
                    btnPaste.Visible = true;
                }


                foreach (MWLib.Section s in mL.Scriplet.sections)
                {
                    if (s.userinput)
                    {
                        if (GuiMode == GUIMode.Both || GuiMode == GUIMode.FunctionOnly)
                        {
                            if (s.methods != null && s.methods.Count > 0)
                            {
                                ScripletFunc sf = null;
                                foreach (Method m in s.methods)
                                {
                                    List<FuncParam> tmp = ExtractDefaultParams(m);
                                    if (tmp != null)
                                    {
                                        if (!loadFromScript)
                                        {
                                            sf = new ScripletFunc(m.name, tmp);
                                            mL.Functions.Add(sf);
                                        }
                                        foreach (Parameter p in m.parameters)
                                        {
                                            if (!String.IsNullOrEmpty(p.GUIControl))
                                            {

                                                if (loadFromScript && mL.Functions != null && mL.Functions.Count() > 0)
                                                {
                                                    foreach (ScripletFunc mlfunc in mL.Functions)
                                                    {
                                                        if (!mlfunc.FuncName.Equals(m.name))
                                                            continue;
                                                        DisplayFuncControls(p, MW.GetFuncParamValFromIndex(mlfunc, p.order));
                                                        break;
                                                    }
                                                }
                                                else
                                                    DisplayFuncControls(p, null);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (GuiMode == GUIMode.Press || GuiMode == GUIMode.Break)
                        {
                            if (s.hwmethods != null && s.hwmethods.Count > 0)
                            {
                                ScripletFunc sf = null;
                                foreach (Method m in s.hwmethods)
                                {
                                    List<FuncParam> tmp = ExtractDefaultParams(m);
                                    if (tmp != null)
                                    {
                                        if (!loadFromScript)
                                        {
                                            sf = new ScripletFunc(m.name, tmp);
                                            mL.Functions.Add(sf);
                                        }
                                        foreach (Parameter p in m.parameters)
                                        {
                                            if (!String.IsNullOrEmpty(p.GUIControl))
                                            {
                                                if (loadFromScript && mL.Functions != null && mL.Functions.Count() > 0)
                                                {
                                                    foreach (ScripletFunc mlfunc in mL.Functions)
                                                    {
                                                        if (!mlfunc.FuncName.Equals(m.name))
                                                            continue;
                                                        DisplayFuncControls(p, MW.GetFuncParamValFromIndex(mlfunc, p.order));
                                                        break;
                                                    }
                                                }
                                                else
                                                    DisplayFuncControls(p, null);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                if (!loadFromScript)
                    ModifyFunctionMacroElement(ref mL);
                return;
            }
            else if (mL.Scriplet == null && mL.CustomMacro != null && mL.CustomMacro.Count() > 0)
            {
                labelScrDesc.Text = "This is a custom macro.";
                groupBoxFunction.Text = mL.Description;
            }


        }

        private void ModifyFunctionMacroElement(ref MacroElement ml)
        {
            String fp = "";

            foreach (ScripletFunc sf in ml.Functions)
            {
                foreach (FuncParam fVal in sf.FuncParams)
                {
                    fp += fVal.ParamVal + ",";
                }
            }
            fp = fp.TrimEnd(',');
            if (!String.IsNullOrEmpty(fp))
                ml.Description = ml.Scriplet.macroname + "[" + fp + "]";
            else
                ml.Description = ml.Scriplet.macroname;

            ml.Text = ml.Description;


        }
        private string DateTimeExample(int format)
        {
            string dt = "d"; //Will Default to this

            switch (format)
            {
                case 1: dt = "d"; break;
                case 2: dt = "D"; break;
                case 3: dt = "f"; break;
                case 4: dt = "F"; break;
                case 5: dt = "g"; break;
                case 6: dt = "G"; break;
                case 7: dt = "t"; break;
                case 8: dt = "T"; break;
                case 9: dt = "U"; break;
                case 10: dt = "u"; break;
                case 11: dt = "m"; break;
                case 12: dt = "o"; break;
                case 13: dt = "r"; break;
                case 14: dt = "s"; break;
                case 15: dt = "Y"; break;

            }

            return DateTime.Now.ToString(dt);

        }
    }
}
