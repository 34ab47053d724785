/*
 * Drives the macro-type tabs of the macro editor (Text, Keystrokes, Shortcut and Function) and
 * keeps each tab's input controls in sync with the active macro grid, `gridActive`. Typing in the
 * text or shortcut box either updates the `MacroElement` held in the current cell's Tag or builds
 * a new one and adds it with `AddToMacroList`; each path then calls `MacroUpdateTrigger`. For
 * function macros, `ResetControlsFunctionPanel` hides and zeroes the panel. `DisplayFuncControls`
 * then shows one spinner or text box per `Parameter` and `ArrangeFunctionControls` aligns them.
 * `FuncNumericUpDown_ValueChanged` writes spinner changes back into the macro's `FuncParam` list,
 * using each control's Tag as the parameter name. Browser discovery from the registry and
 * drag-and-drop into the shortcut box feed the shortcut tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Win32;

using System.Windows.Forms;

using MWLib;
using Application = System.Windows.Forms.Application;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using DataGridViewTextBoxColumn = System.Windows.Forms.DataGridViewTextBoxColumn;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Timer = System.Windows.Forms.Timer;
using Util = MWLib.Util;

namespace ControlLib.ProgramInterfaces
{
    public partial class ProgInterface_3 : Form, iProgram
    {
        /// <summary>
        /// Shows the panel slot named by `pp.GUIControl` ("Spin1" to "Spin6", "Text" or "Text2")
        /// and fills it from `paramVal` when that is given, otherwise from the parameter's default
        /// `pp.val`. A `GUIControl` value matching none of these shows nothing, but the panel is
        /// still re-aligned.
        /// </summary>
        private void DisplayFuncControls(Parameter pp, string paramVal)
        {
            if (pp.GUIControl.Equals("Spin1"))
            {
                // The parameter name kept in Tag is how `FuncNumericUpDown_ValueChanged` later
                // finds which `Parameter` this spinner edits.
                numericUpDown1.Tag = pp.name;
                numericUpDown1.Visible = true;
                // Minimum and Maximum are set before Value because `ResetControlsFunctionPanel`
                // leaves every spinner at range 0..0, and `NumericUpDown` throws
                // `ArgumentOutOfRangeException` for a Value outside its range.
                numericUpDown1.Minimum = pp.min;
                numericUpDown1.Maximum = pp.max;
                if (paramVal != null) //if coming from a shortcut macro
                    numericUpDown1.Value = long.Parse(paramVal);                
                else
                {
                    // Focus is only moved to the spinner when it shows the parameter's default,
                    // not when it is filled from a shortcut macro.
                    numericUpDown1.Value = short.Parse(pp.val);
                    numericUpDown1.Focus();
                }
                lbltitle1.Visible = true;
                lbltitle1.Text = pp.title;
                labelUnit1.Visible = true;

                //set DateTime.Now based on display format
                if (pp.name == "datetimeformat" && pp.title == "Display Format")
                {
                    // `pp.unit` itself is overwritten, so the unit label shows the text returned
                    // by `DateTimeExample` for the current spinner value, and the `Parameter`
                    // keeps that text afterwards.
                    pp.unit = DateTimeExample((int)numericUpDown1.Value);
                }

                labelUnit1.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Spin2"))
            {
                numericUpDown2.Tag = pp.name;
                numericUpDown2.Visible = true;
                numericUpDown2.Minimum = pp.min;
                numericUpDown2.Maximum = pp.max;
                if (paramVal != null) //if coming from a shortcut macro
                    numericUpDown2.Value = short.Parse(paramVal);
                else
                {
                    numericUpDown2.Value = long.Parse(pp.val);
                    numericUpDown2.Focus();
                }
                lbltitle2.Visible = true;
                lbltitle2.Text = pp.title;
                labelUnit2.Visible = true;
                labelUnit2.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Spin3"))
            {
                numericUpDown3.Tag = pp.name;
                numericUpDown3.Visible = true;
                numericUpDown3.Minimum = pp.min;
                numericUpDown3.Maximum = pp.max;
                if (paramVal != null) //if coming from a shortcut macro
                    numericUpDown3.Value = short.Parse(paramVal);
                else
                {
                    numericUpDown3.Value = short.Parse(pp.val);
                    numericUpDown3.Focus();
                }
                lbltitle3.Visible = true;
                lbltitle3.Text = pp.title;
                labelUnit3.Visible = true;
                labelUnit3.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Spin4"))
            {
                numericUpDown4.Tag = pp.name;
                numericUpDown4.Visible = true;
                numericUpDown4.Minimum = pp.min;
                numericUpDown4.Maximum = pp.max;
                if (paramVal != null) //if coming from a shortcut macro
                    numericUpDown4.Value = short.Parse(paramVal);
                else
                {
                    numericUpDown4.Value = short.Parse(pp.val);
                    numericUpDown4.Focus();
                }
                lbltitle4.Visible = true;
                lbltitle4.Text = pp.title;
                labelUnit4.Visible = true;
                labelUnit4.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Spin5"))
            {
                numericUpDown5.Tag = pp.name;
                numericUpDown5.Visible = true;
                numericUpDown5.Minimum = pp.min;
                numericUpDown5.Maximum = pp.max;
                if (paramVal != null) //if coming from a shortcut macro
                    numericUpDown5.Value = short.Parse(paramVal);
                else
                {
                    numericUpDown5.Value = short.Parse(pp.val);
                    numericUpDown5.Focus();
                }
                lbltitle5.Visible = true;
                lbltitle5.Text = pp.title;
                labelUnit5.Visible = true;
                labelUnit5.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Spin6"))
            {
                numericUpDown6.Tag = pp.name;
                numericUpDown6.Visible = true;
                numericUpDown6.Minimum = pp.min;
                numericUpDown6.Maximum = pp.max;
                if (paramVal != null) //if coming from a shortcut macro
                    numericUpDown6.Value = short.Parse(paramVal);
                else
                {
                    numericUpDown6.Value = short.Parse(pp.val);
                    numericUpDown6.Focus();
                }
                lbltitle6.Visible = true;
                lbltitle6.Text = pp.title;
                labelUnit6.Visible = true;
                labelUnit6.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Text"))
            {
                // The "Text" slot shares `lbltitle1` and `labelUnit1` with "Spin1", so a parameter
                // set using both would have one overwrite the other's title and unit.
                txtFunctionText.Tag = pp.name;
                txtFunctionText.Visible = true;
                txtFunctionText.Text = "";
                if (paramVal != null) //if coming from a shortcut macro
                {
                    // One surrounding double quote is stripped from each end, for example
                    // "\"abc\"" becomes abc. A one-character value such as a lone quote is kept as
                    // it is because of the length check.
                    if (paramVal.Length > 1)
                    {
                        string dq = "\"";
                        if (paramVal.Substring(0, 1) == dq)
                            paramVal = paramVal.Remove(0, 1);

                        if (paramVal.Substring(paramVal.Length - 1, 1) == dq)
                            paramVal = paramVal.Remove(paramVal.Length - 1, 1);
                    }
                    txtFunctionText.Text = paramVal;
                }
                else
                {
                    string s = pp.val;
                    // Default values are only unquoted for string-typed parameters, whereas a
                    // value from a shortcut macro is always unquoted.
                    if (pp.DataType == "string")
                    {
                        if (s.Length > 1)
                        {
                            string dq = "\"";
                            if (s.Substring(0, 1) == dq)
                                s = s.Remove(0, 1);

                            if (s.Substring(s.Length - 1, 1) == dq)
                                s = s.Remove(s.Length - 1, 1);
                        }
                    }
                    txtFunctionText.Text = s;
                }
                lbltitle1.Visible = true;
                lbltitle1.Text = pp.title;
                labelUnit1.Visible = true;
                labelUnit1.Text = pp.unit;
            }
            else if (pp.GUIControl.Equals("Text2"))
            {
                // "Text2" shares `lbltitle2` and `labelUnit2` with "Spin2", in the same way that
                // "Text" shares slot 1.
                txtFunctionText2.Tag = pp.name;
                txtFunctionText2.Visible = true;
                txtFunctionText2.Text = "";
                if (paramVal != null) //if coming from a shortcut macro
                {
                    if (paramVal.Length > 1)
                    {
                        string dq = "\"";
                        if (paramVal.Substring(0, 1) == dq)
                            paramVal = paramVal.Remove(0, 1);

                        if (paramVal.Substring(paramVal.Length - 1, 1) == dq)
                            paramVal = paramVal.Remove(paramVal.Length - 1, 1);
                    }
                    txtFunctionText2.Text = paramVal;
                }
                else
                {
                    string s = pp.val;
                    if (pp.DataType == "string")
                    {
                        if (s.Length > 1)
                        {
                            string dq = "\"";
                            if (s.Substring(0, 1) == dq)
                                s = s.Remove(0, 1);

                            if (s.Substring(s.Length - 1, 1) == dq)
                                s = s.Remove(s.Length - 1, 1);
                        }
                    }
                    txtFunctionText2.Text = s;
                }
                lbltitle2.Visible = true;
                lbltitle2.Text = pp.title;
                labelUnit2.Visible = true;
                labelUnit2.Text = pp.unit;
            }
            // Run after every shown control, so each call re-measures all visible labels and the
            // layout reflects every parameter displayed so far.
            ArrangeFunctionControls();
        }

        /// <summary>
        /// Lays the panel out in two columns. The first pass finds the widest visible title label
        /// in each column: titles 1 to 3 belong to column 1 and titles 4 to 6 to column 2. The
        /// second pass places each visible input just right of its column's widest label, and then
        /// each unit label just right of its input.
        /// </summary>
        private void ArrangeFunctionControls()
        {
            int col1LblMaxWidth = 0;
            int col2LblMaxWidth = 0;

            //get max col1 lbl width
            for (int ctr = panelScriptlet.Controls.Count - 1; ctr >= 0; ctr--)
            {
                // Hidden labels are skipped, so the width comes only from titles that are
                // currently shown, and a column with nothing shown keeps width 0.
                if (panelScriptlet.Controls[ctr].Visible == true)
                {
                    if (panelScriptlet.Controls[ctr].Name.Contains("lbltitle1") || panelScriptlet.Controls[ctr].Name.Contains("lbltitle2") ||
                        panelScriptlet.Controls[ctr].Name.Contains("lbltitle3"))
                    {
                        if (panelScriptlet.Controls[ctr].Width > col1LblMaxWidth)
                            col1LblMaxWidth = panelScriptlet.Controls[ctr].Width;
                    }
                    else if (panelScriptlet.Controls[ctr].Name.Contains("lbltitle4") || panelScriptlet.Controls[ctr].Name.Contains("lbltitle5") ||
                            panelScriptlet.Controls[ctr].Name.Contains("lbltitle6"))
                    {
                        if (panelScriptlet.Controls[ctr].Width > col2LblMaxWidth)
                            col2LblMaxWidth = panelScriptlet.Controls[ctr].Width;
                    }
                }
            }

            //align all col1 controls
            for (int ctr = panelScriptlet.Controls.Count - 1; ctr >= 0; ctr--)
            {
                if (panelScriptlet.Controls[ctr].Visible == true)
                {
                    if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown1") || panelScriptlet.Controls[ctr].Name.Contains("numericUpDown2") ||
                        panelScriptlet.Controls[ctr].Name.Contains("numericUpDown3") || panelScriptlet.Controls[ctr].Name.Contains("txtFunctionText") ||
                        panelScriptlet.Controls[ctr].Name.Contains("txtFunctionText2"))
                    {
                        // Column 1 starts at x = 4 with a 5-pixel gap. For example, a widest
                        // visible column-1 title of 80 puts the input at Left = 89.
                        panelScriptlet.Controls[ctr].Left = 4 + col1LblMaxWidth + 5;

                        // The unit label goes 5 pixels past the input's right edge, for example 89
                        // + 60 + 5 = 154 for a 60-wide spinner. `txtFunctionText` is matched with
                        // Equals so that `txtFunctionText2` falls through to the branch that moves
                        // `labelUnit2`.
                        if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown1"))
                            labelUnit1.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                        else if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown2"))
                            labelUnit2.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                        else if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown3"))
                            labelUnit3.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                        else if (panelScriptlet.Controls[ctr].Name.Equals("txtFunctionText"))
                            labelUnit1.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                        else if (panelScriptlet.Controls[ctr].Name.Contains("txtFunctionText2"))
                            labelUnit2.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                    }
                    else if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown4") || panelScriptlet.Controls[ctr].Name.Contains("numericUpDown5") ||
                             panelScriptlet.Controls[ctr].Name.Contains("numericUpDown6"))
                    {
                        //label controls are staticly set in designer
                        panelScriptlet.Controls[ctr].Left = 270 + col2LblMaxWidth + 5;

                        // Column 2 starts at x = 270. For example, a widest visible column-2 title
                        // of 70 gives Left = 345, and the unit label again sits 5 pixels past the
                        // input.
                        if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown4"))
                            labelUnit4.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                        else if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown5"))
                            labelUnit5.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                        else if (panelScriptlet.Controls[ctr].Name.Contains("numericUpDown6"))
                            labelUnit6.Left = panelScriptlet.Controls[ctr].Left + panelScriptlet.Controls[ctr].Width + 5;
                    }
                }
            }
        }

        private void FuncTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBox func_tb = (TextBox)sender;
            if (!func_tb.Visible) return;
        }

        /// <summary>
        /// Writes a function spinner's new value into the current grid row's function macro. For
        /// each section it matches methods to the macro's `ScripletFunc`s by name, then finds the
        /// parameter whose name equals the spinner's Tag, then finds the `FuncParam` whose
        /// `ParamIndex` equals that parameter's order.
        /// </summary>
        private void FuncNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown fnc_nud = (NumericUpDown)sender;
            // `ResetControlsFunctionPanel` hides every control before zeroing the spinners, so
            // this guard keeps those resets from being written into the macro.
            if (!fnc_nud.Visible) return;

            bool updated = false;
            string funcdesc = "";

            if (gridActive != null)
            {
                DataGridViewCell cell = gridActive.CurrentCell;
                if (MW.GridRowHasMacro(cell))
                {
                    // The macro element is read from the current cell's Tag, which the text and
                    // shortcut handlers set on column 1, so the current cell is expected to be in
                    // that column.
                    MacroElement m = (MacroElement)cell.Tag;

                    if (m == null)
                        return;

                    if (m.isFunctionMacro)
                    {
                        decimal pvalue = fnc_nud.Value; 
                        string func_param = fnc_nud.Tag.ToString();
                        
                        foreach (Section ss in m.Scriplet.sections)
                        {
                            // BLOZE and HWMACRO modes search `ss.methods`; every other mode
                            // searches `ss.hwmethods`, and that branch does not refresh the
                            // date-time unit label.
                            if (guiMode == GUIMode.BLOZE || GuiMode == GUIMode.HWMACRO)
                            {
                                if ((ss.methods != null) && (ss.methods.Count > 0))
                                {
                                    //loop through all the methods
                                    foreach (Method mtd in ss.methods)
                                    {
                                        foreach (ScripletFunc sf in m.Functions)
                                        {
                                            if (mtd.name.Equals(sf.FuncName))
                                            {
                                                foreach (Parameter p in mtd.parameters)
                                                {
                                                    if (p.name.Equals(func_param))
                                                    {
                                                        foreach (FuncParam fp in sf.FuncParams)
                                                        {
                                                            // Only a differing value counts as an update. When
                                                            // `DisplayFuncControls` loads a spinner with the
                                                            // value already stored, this handler fires but
                                                            // leaves `updated` false, so the grid is not marked
                                                            // changed. For example, a spinner at 5 against a
                                                            // stored "5" does nothing.
                                                            if (fp.ParamIndex == p.order && fp.ParamVal != pvalue.ToString())
                                                            {
                                                                fp.ParamVal = pvalue.ToString();
                                                                updated = true;

                                                                //set format + unit of date time display
                                                                if (p.name == "datetimeformat" && p.title == "Display Format")
                                                                    labelUnit1.Text = DateTimeExample((int)pvalue);
                                                            }
                                                        }
                                                    }
                                                }
                                                // Only the first `ScripletFunc` whose name matches
                                                // this method is updated; later functions with the
                                                // same name are not visited for it.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ((ss.hwmethods != null) && (ss.hwmethods.Count > 0))
                                {
                                    //loop through all the methods
                                    foreach (Method mtd in ss.hwmethods)
                                    {
                                        foreach (ScripletFunc sf in m.Functions)
                                        {
                                            if (mtd.name.Equals(sf.FuncName))
                                            {
                                                foreach (Parameter p in mtd.parameters)
                                                {
                                                    if (p.name.Equals(func_param))
                                                    {
                                                        foreach (FuncParam fp in sf.FuncParams)
                                                        {
                                                            if (fp.ParamIndex == p.order && fp.ParamVal != pvalue.ToString())
                                                            {
                                                                fp.ParamVal = pvalue.ToString();
                                                                updated = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Runs for every function macro, even when no parameter changed, and the
                        // rebuilt Description is what the grid cell shows.
                        ModifyFunctionMacroElement(ref m);
                        funcdesc = m.Description;
                    }
                }

                // The grid text is only replaced and `MacroUpdateTrigger` only called when at
                // least one parameter value actually changed.
                if (updated)
                {
                    gridActive.CurrentCell.Value = funcdesc;
                    gridActive.Refresh();
                    MacroUpdateTrigger();
                }
            }
        }

        /// <summary>
        /// Returns the comma-separated arguments found after the method name in `rawCode`, each
        /// passed through `Util.CleanInput`. Returns null when there is no call or the parentheses
        /// are empty.
        /// </summary>
        string[] ExtractParamsForCode(string rawCode, string method)
        {
            //to extract the contents inside the parenthesis
            Regex rx = new Regex(method + @"\((.+)\)");
            // The capture is greedy, so it runs from the first "(" after the method name to the
            // last ")" in the string. For example, "press(10,20)" with method "press" gives
            // "10,20".
            string match = Regex.Match(rawCode, method + @"\((.+)\)").Groups[1].Value;

            string[] Params = null;
            if (!String.IsNullOrEmpty(match))
            {
                // The `sendUnicodeString` argument is kept whole, so commas inside its text are
                // not taken as separators.
                if (method != "sendUnicodeString")
                    Params = match.Split(',');
                else
                    Params = new string[] { match };
                
                for (int i = 0; i < Params.Count(); i++)
                    Params[i] = Util.CleanInput(Params[i]);
            }
            return Params;
        }

        /// <summary>
        /// Builds the starting parameter list for a newly added function: one `FuncParam` per
        /// parameter that has a GUI control, using its default value and order. Parameters without
        /// a control are left out, so the `ParamIndex` values can have gaps.
        /// </summary>
        private List<FuncParam> ExtractDefaultParams(Method mtd)
        {
            List<FuncParam> funcparams = new List<FuncParam>();

            foreach (Parameter p in mtd.parameters)
            {
                if (!String.IsNullOrEmpty(p.GUIControl))
                    funcparams.Add(new FuncParam(p.val, p.order));
            }
            return funcparams;
        }

        /// <summary>
        /// Returns the function panel to its empty state before `DisplayFuncControls` shows the
        /// controls for another function.
        /// </summary>
        private void ResetControlsFunctionPanel()
        {
            labelScrDesc.Text = "";
            groupBoxFunction.Text = "Add Function";
            // Controls are hidden before the spinner values change, which is what lets
            // `FuncNumericUpDown_ValueChanged` ignore the zeroing below.
            for (int ctr = panelScriptlet.Controls.Count - 1; ctr >= 0; ctr--)
                panelScriptlet.Controls[ctr].Visible = false;

            //reset values
            numericUpDown1.Tag = null;
            numericUpDown2.Tag = null;
            numericUpDown3.Tag = null;
            numericUpDown4.Tag = null;
            numericUpDown5.Tag = null;
            numericUpDown6.Tag = null;
           
            // Minimum is set to 0 before Maximum so the range ends at 0..0, and Value 0 then fits
            // inside it. Any later fill must therefore set the range before the value.
            numericUpDown1.Minimum = 0;
            numericUpDown2.Minimum = 0;
            numericUpDown3.Minimum = 0;
            numericUpDown4.Minimum = 0;
            numericUpDown5.Minimum = 0;
            numericUpDown6.Minimum = 0;

            numericUpDown1.Maximum = 0;
            numericUpDown2.Maximum = 0;
            numericUpDown3.Maximum = 0;
            numericUpDown4.Maximum = 0;
            numericUpDown5.Maximum = 0;
            numericUpDown6.Maximum = 0;

            numericUpDown1.Value = 0;
            numericUpDown2.Value = 0;
            numericUpDown3.Value = 0;
            numericUpDown4.Value = 0;
            numericUpDown5.Value = 0;
            numericUpDown6.Value = 0;
        }

        string getDefaultBrowser()
        {
            return string.Empty;
        }

        /// <summary>
        /// Linear scan comparing names with ordinal, case-sensitive string equality; the result is
        /// true on the first match.
        /// </summary>
        private static bool CheckForDuplicate(List<MWLib.Browser> Browserlist, string nameToCheck)
        {
            foreach (MWLib.Browser x in Browserlist)
            {
                if (x.Name == nameToCheck)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Lists browsers registered under StartMenuInternet in HKEY_LOCAL_MACHINE. Each subkey
        /// yields a Browser whose name is the key's default value, whose launch command comes from
        /// shell\open\command and whose icon comes from DefaultIcon.
        /// </summary>
        private List<MWLib.Browser> GetInstalledWebBrowsers()
        {
            List<MWLib.Browser> browserList = new List<MWLib.Browser>();
            try
            {
                // The WOW6432Node view is tried first, and the plain SOFTWARE path is only read
                // when that key does not exist.
                RegistryKey browserKeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet");
                if (browserKeys == null)
                    browserKeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet");

                if (browserKeys != null)
                {
                    string[] browserNames = browserKeys.GetSubKeyNames();
                    if (browserNames != null)
                    {
                        for (int i = 0; i < browserNames.Length; i++)
                        {
                            MWLib.Browser browser = new MWLib.Browser();
                            RegistryKey browserKey = browserKeys.OpenSubKey(browserNames[i]);

                            // `GetValue(null)` reads the key's default value; a subkey without one
                            // gets a null Name and is skipped further down.
                            browser.Name = (string)browserKey.GetValue(null);
                            RegistryKey browserKeyCommand = browserKey.OpenSubKey(@"shell\open\command");
                            if (browserKeyCommand != null)
                            {
                                // When there is no shell\open\command key, Path is set to the
                                // four-letter text "null" rather than to a null reference.
                                browser.Path = (string)browserKeyCommand.GetValue(null);
                            }
                            else browser.Path = "null";

                            //get the icon path
                            RegistryKey browserKeyIcon = browserKey.OpenSubKey(@"DefaultIcon");
                            if (browserKeyIcon != null)
                            {
                                browser.IconPath = (string)browserKeyIcon.GetValue(null);
                            }

                            // Only named entries are kept. For those, a path for which
                            // `Util.StringDoubleQuoted` reports false is wrapped in quotes, and
                            // the first browser with a given name wins while later entries with
                            // the same name are dropped.
                            if (!string.IsNullOrEmpty(browser.Name))
                            {
                                //check first if there are quotes in the path, if none, add one
                                if (!Util.StringDoubleQuoted(browser.Path))
                                {
                                    // For example, C:\b\x.exe becomes "C:\b\x.exe". Both quotes
                                    // are inserted separately, the closing one at the new length.
                                    browser.Path = browser.Path.Insert(0, "\"");//at the start
                                    browser.Path = browser.Path.Insert(browser.Path.Length, "\""); //at the end
                                }

                                //check for duplicates, if none..add it
                                if (!CheckForDuplicate(browserList, browser.Name))
                                    browserList.Add(browser);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception ends the scan, and the browsers gathered up to that point are
            // returned, so the list may be empty but is never null.
            return browserList;
        }

        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {

        }

        /// <summary>
        /// Clears the formatted cell's Tag and Value and the value of the cell to its left, so
        /// `e.ColumnIndex` must be at least 1.
        /// </summary>
        private void ResetGridRowDataBinding(DataGridView dgw, DataGridViewCellFormattingEventArgs e)
        {
            dgw[e.ColumnIndex, e.RowIndex].Tag = null;
            dgw[e.ColumnIndex, e.RowIndex].Value = null;
            dgw[e.ColumnIndex - 1, e.RowIndex].Value = null;
        }

        /// <summary>
        /// In CONSOLEAPP and CA_HWMACRO modes the Text and Shortcut tabs are removed; in other
        /// modes the tabs stay as designed.
        /// </summary>
        private void LoadDefaultTabPages()
        {
            //remove text and shortcut tabs at start
            if (GuiMode == GUIMode.CONSOLEAPP || GuiMode == GUIMode.CA_HWMACRO)
            {
                tabControlMacroType.TabPages.Remove(tabPageText);
                tabControlMacroType.TabPages.Remove(tabPageShortcut);
            }
        }

        private void tabControlMacroType_Selecting(object sender, TabControlCancelEventArgs e)
        {

        }

        /// <summary>
        /// Switches the recording mode to the newly selected tab. It first clears recording flags,
        /// stops `timer1` and turns the keyboard hook off, and then sets up only what the new tab
        /// needs.
        /// </summary>
        private void tabControlMacroType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A Tag of "ignore" suppresses exactly one tab change and is cleared here, so a tab
            // switch made in code can skip all of the steps below.
            if (tabControlMacroType.Tag != null && tabControlMacroType.Tag.ToString().Equals("ignore"))
            {
                tabControlMacroType.Tag = null;
                return;
            }
            DataGridViewCell cell;
            cell = gridActive.CurrentCell;
            ResetMacroRec(); //reset flags values

            timer1.Enabled = false;
            KeyboardHookSetState(false, false);//turn off keyboard hook

            // The switch uses the tab's caption, not its name, so changing a caption in the
            // designer changes which case runs.
            switch (tabControlMacroType.SelectedTab.Text)
            {
                case "Text":
                    RecordMode = RecordingMode.TEXT;
                    textBoxTextMode.Focus();
                    EnableOnScreen(false);
                    break;
                case "Keystrokes":
                    RecordMode = RecordingMode.KEY;
                    // The grid is put into edit mode and the status timer restarted only when the
                    // current row holds no macro yet.
                    if (!MW.GridRowHasMacro(cell)) //if does not contain macro, start edit
                    {
                        timer1.Enabled = true; //turn on keyboard hook for status
                        gridActive.ReadOnly = false;
                        gridActive.BeginEdit(false);
                    }

                    //record start/stop button clicked
                    if (keystrokerecordstate == -1)
                    {
                        // -1 marks the first visit to this tab. Recording is started by presetting
                        // the caption and calling `btnRecord_Click`, which then sees that caption.
                        // If the add-input form is open, a second call with "Pause" follows, and
                        // the state becomes 1.
                        btnRecord.Text = "Record";
                        btnRecord_Click(this, null);
                        keystrokerecordstate = 1;

                        if (frmAddInput != null && frmAddInput.Visible == true)
                        {
                            btnRecord.Text = "Pause";
                            btnRecord_Click(this, null);
                        }
                    }
                    else //status: started or paused
                    {
                        // On later visits the caption is flipped before calling `btnRecord_Click`:
                        // "Pause" becomes "Record" and any other caption becomes "Pause".
                        if (btnRecord.Text == "Pause")
                        {
                            btnRecord.Text = "Record";
                            btnRecord_Click(this, null);
                        }
                        else
                        {
                            btnRecord.Text = "Pause";
                            btnRecord_Click(this, null);
                        }
                    }

                    //always display the on-screen-keyboard
                    if (OSKeyboard != null)
                        EnableOnScreen(true);
                    break;
                case "Shortcut":
                    RecordMode = RecordingMode.SHORTCUT;
                    textBoxShortcut.Focus();
                    EnableOnScreen(false);
                    break;
                case "Function":
                    RecordMode = RecordingMode.FUNCTION;
                    bool hasmacro = MW.GridRowHasMacro(cell); 
                    tabPageFunction.Focus();
                    EnableOnScreen(false);
                    break;
                default:
                    break;
            }

            // When the current row already holds a macro, selection moves to column 1 of the last
            // row. For example, with 4 rows it moves to row index 3, so a new entry is not typed
            // over the existing one.
            if ((MW.GridRowHasMacro(cell) && gridActive.RowCount >= 1))
                gridActive.CurrentCell = gridActive[1, gridActive.RowCount - 1];
        }

        /// <summary>
        /// Puts a chosen file's full path into the shortcut box. Setting Text after focusing lets
        /// `textBoxShortcut_TextChanged` pass its focus check and turn the path into a shortcut
        /// macro.
        /// </summary>
        private void buttonBrowseFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            string filepath = "";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // `Path.GetFullPath` normalises the dialog's file name into an absolute path.
                filepath = Path.GetFullPath(dialog.FileName);
                if (!string.IsNullOrEmpty(filepath))
                {
                    textBoxShortcut.Focus(); //focus first to replace selection
                    textBoxShortcut.Text = filepath;

                    //move the caret to the end of the added text
                    textBoxShortcut.Select(textBoxShortcut.Text.Length, 0);
                }
            }
        }

        private void buttonBrowseDir_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            string filepath = "";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                filepath = dialog.SelectedPath;
                if (!string.IsNullOrEmpty(filepath))
                {
                    textBoxShortcut.Focus(); //focus first to replace selection
                    textBoxShortcut.Text = filepath;

                    //move the caret to the end of the added text
                    textBoxShortcut.Select(textBoxShortcut.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Turns what is typed in the text tab into a text macro on the current grid row, updating
        /// an existing text macro or adding a new one.
        /// </summary>
        private void textBoxTextMode_TextChanged(object sender, EventArgs e)
        {
            TextBox tbox = (TextBox)sender;
            // Only edits made while the box has focus are handled, so text set from code while
            // focus is elsewhere does not create or change a macro.
            if (this.ActiveControl != tbox) return;

            // A whole-key macro blocks text macros: the row gets an error and the box is cleared.
            if (ContainsWholeKeyMacro())
            {
                gridActive.CurrentCell.OwningRow.Cells[0].ErrorText = MW.ERR_WHOLEKEYMACRO_EXISTS;
                tbox.Text = "";
                // Clearing the box above raises this handler again before this line runs. That
                // nested call, with the flag true, shows the warning, sets the flag to false and
                // returns. This outer call then sees false and sets the flag back to true, so the
                // warning appears once per rejected keystroke.
                if (textfirsttime)
                {
                    MessageBox.Show(this, MW.ERR_WHOLEKEYMACRO_EXISTS, "Whole-key Macro", MessageBoxButtons.OK,
                                     MessageBoxIcon.Warning);
                    textfirsttime = false;
                }
                else
                    textfirsttime = true;
                return;
            }

            string tmtext = MW.FormatEscapeChars(textBoxTextMode.Text);
            if (gridActive != null)
            {
                DataGridViewCell cell = gridActive.CurrentCell;
                if (MW.GridRowHasMacro(cell))
                {
                    // An existing text macro is edited in place; a row holding another macro type
                    // is left unchanged.
                    MacroElement m = (MacroElement)cell.Tag;
                    if (m.isTextMacro)
                    {
                        m.Text = tmtext;
                        m.Description = "Text[" + m.Text + "]";
                        // The grid shows the macro text converted by `Util.DQwSQ`, while `m.Text`
                        // keeps the form returned by `MW.FormatEscapeChars`.
                        gridActive.Rows[cell.RowIndex].Cells[1].Value = Util.DQwSQ(m.Text);

                        gridActive.Refresh();
                        MacroUpdateTrigger();
                    }
                }
                else
                {
                    // -1 appends to the macro list; otherwise the current row is replaced. For
                    // example, with 5 rows and row 2 current, `replaceindex` is 2, while the last
                    // row (index 4) still appends.
                    int replaceindex = -1;
                    if (gridActive.RowCount > 2 && cell.RowIndex != gridActive.RowCount - 1)
                        replaceindex = cell.RowIndex;

                    MacroElement mel = new MacroElement();
                    mel.isTextMacro = true;
                    mel.Text = tmtext;
                    mel.Description = "Text[" + mel.Text + "]";
                    AddToMacroList(gridActive.Name, mel, replaceindex);
                    // Column 0 shows the macro type and column 1's Tag holds the element, which is
                    // what `MW.GridRowHasMacro` and the "existing macro" branches find on later
                    // edits.
                    gridActive.Rows[cell.RowIndex].Cells[0].Value = "Text";
                    gridActive.Rows[cell.RowIndex].Cells[1].Tag = mel;
                    gridActive.Rows[cell.RowIndex].Cells[1].Value = Util.DQwSQ(mel.Text);

                    // Marking the cell dirty keeps the grid treating the row as being edited while
                    // the text box has focus.
                    gridActive.NotifyCurrentCellDirty(true);
                    gridActive.Refresh();
                    MacroUpdateTrigger();
                }
            }
        }

        /// <summary>
        /// Clicking into a box that already has text marks the grid cell dirty again, matching the
        /// state set while typing.
        /// </summary>
        private void textBoxTextMode_MouseClick(object sender, MouseEventArgs e)
        {
            if (textBoxTextMode.Text != string.Empty)
                gridActive.NotifyCurrentCellDirty(true);
        }

        private void textBoxShortcut_MouseClick(object sender, MouseEventArgs e)
        {
            if (textBoxShortcut.Text != string.Empty)
                gridActive.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Leaving any of these editors tells the grid the current cell no longer has pending
        /// changes; the Enter handlers for the spinners set it back to true.
        /// </summary>
        private void textBoxTextMode_Leave(object sender, EventArgs e)
        {
            gridActive.NotifyCurrentCellDirty(false);
        }

        private void numericUpDown_Leave(object sender, EventArgs e)
        {
            gridActive.NotifyCurrentCellDirty(false);
        }

        private void numericUpDown_Enter(object sender, EventArgs e)
        {
            gridActive.NotifyCurrentCellDirty(true);
        }

        private void textBoxShortcut_Leave(object sender, EventArgs e)
        {
            gridActive.NotifyCurrentCellDirty(false);
        }

        private void textBoxTextMode_Enter(object sender, EventArgs e)
        {

        }

        private void textBoxShortcut_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the Browser held in `labelDefBrowser`'s Tag when the default option is checked,
        /// the combo box item when the specific option is checked, and null when neither is
        /// checked.
        /// </summary>
        private MWLib.Browser GetSelectedBrowser()
        {
            if (radioButtonDefaultBrowser.Checked)
                return (MWLib.Browser)labelDefBrowser.Tag;
            else if (radioButtonSpecificBrowser.Checked)
                return (MWLib.Browser)comboBoxBrowsers.SelectedItem;
            else return null;
        }

        /// <summary>
        /// Turns the shortcut box's content into a shortcut macro on the current row, either as a
        /// web page opened in a chosen browser or as a path to launch.
        /// </summary>
        private void textBoxShortcut_TextChanged(object sender, EventArgs e)
        {
            TextBox tbox = (TextBox)sender;
            bool OpenAsWebPage = false;
            // Changes are also accepted while a browse button is the active control, so paths set
            // by those buttons are handled too.
            if (this.ActiveControl != tbox &&
                this.ActiveControl != buttonBrowseDir && this.ActiveControl != buttonBrowseFile)
                return;

            if (ContainsWholeKeyMacro())
            {
                gridActive.CurrentCell.OwningRow.Cells[0].ErrorText = MW.ERR_WHOLEKEYMACRO_EXISTS;
                tbox.Text = "";
                if (textfirsttime)
                {
                    MessageBox.Show(this, MW.ERR_WHOLEKEYMACRO_EXISTS, "Whole-key Macro", MessageBoxButtons.OK,
                                     MessageBoxIcon.Warning);
                    textfirsttime = false;
                }
                else
                    textfirsttime = true;
                return;
            }

            if (IsValidHttpUri(textBoxShortcut.Text))
            {
                //enable the controls
                foreach (var control in groupBoxURL.Controls)
                {
                    ((Control)control).Enabled = true;
                }
            }
            else
            {
                foreach (var control in groupBoxURL.Controls)
                {
                    ((Control)control).Enabled = false;
                }
            }
            
            // The web-page path is chosen by the combo box index alone, not by the radio buttons:
            // index 0 means launch as an application path, and any later entry means open as a web
            // page.
            if (comboBoxBrowsers.SelectedIndex > 0)
                OpenAsWebPage = true;

            if (gridActive != null)
            {
                DataGridViewCell cell = gridActive.CurrentCell;
                // With no current cell there is no row to attach a macro to, so the box is emptied
                // instead.
                if (cell == null)
                {
                    textBoxShortcut.Text = "";
                    return;
                }

                if (MW.GridRowHasMacro(cell))
                {
                    MacroElement m = (MacroElement)cell.Tag;
                    if (m.isShortcutMacro)
                    {
                        // The browser's launch path and the unquoted URL are stored;
                        // `ShortcutPath`, `Text` and `URL` all hold the same URL.
                        if (OpenAsWebPage)
                        {
                            MWLib.Browser browser = GetSelectedBrowser();

                            m.WebBrowser = browser.Path;
                            m.URL = Util.StripDQ(textBoxShortcut.Text, true);
                            m.ShortcutPath = m.URL;
                            m.Text = m.URL;
                            m.Description = "Shortcut[" + browser.Name + "," + m.URL + "]";
                            gridActive.Rows[cell.RowIndex].Cells[1].Value = m.Text;

                        }
                        else //load specific application with path
                        {
                            m.ShortcutPath = Util.StripDQ(textBoxShortcut.Text, false);
                            m.Text = m.ShortcutPath;
                            m.Description = "Shortcut[" + m.ShortcutPath + "]";
                            gridActive.Rows[cell.RowIndex].Cells[1].Value = m.Text;
                        }
                        gridActive.Refresh();
                        MacroUpdateTrigger();
                    }
                }
                else //is new
                {
                    // A new shortcut is built the same way as an edit, but its description holds
                    // only the path or URL, with no browser name.
                    MacroElement mel = new MacroElement();
                    mel.isShortcutMacro = true;
                    if (OpenAsWebPage)
                    {
                        mel.ShortcutPath = Util.StripDQ(textBoxShortcut.Text, true);
                        mel.Description = "Shortcut[" + mel.ShortcutPath + "]";
                        mel.Text = mel.ShortcutPath;

                        MWLib.Browser browser = GetSelectedBrowser();
                        mel.WebBrowser = browser.Path;
                        mel.URL = mel.ShortcutPath;
                    }
                    else //load specific application with path
                    {
                        mel.ShortcutPath = Util.StripDQ(textBoxShortcut.Text, false);
                        mel.Description = "Shortcut[" + mel.ShortcutPath + "]";
                        mel.Text = mel.ShortcutPath;
                    }

                    // Same rule as the text tab: replace the current row unless there are 2 or
                    // fewer rows or the current row is the last one.
                    int replaceindex = -1;
                    if (gridActive.RowCount > 2 && cell.RowIndex != gridActive.RowCount - 1)
                        replaceindex = cell.RowIndex;

                    AddToMacroList(gridActive.Name, mel, replaceindex);
                    // "Short" marks the row type in column 0, and column 1's Tag holds the element
                    // used for later edits.
                    gridActive.Rows[cell.RowIndex].Cells[0].Value = "Short";
                    gridActive.Rows[cell.RowIndex].Cells[1].Tag = mel;
                    gridActive.Rows[cell.RowIndex].Cells[1].Value = mel.Text;

                    gridActive.NotifyCurrentCellDirty(true);
                    gridActive.Refresh();
                    MacroUpdateTrigger();
                }
            }
        }

        public static bool IsValidHttpUri(string uriString)
        {
            if (uriString.ToLower().StartsWith("www."))
            {
                uriString = "http://" + uriString;
            }
            return Uri.IsWellFormedUriString(uriString, UriKind.Absolute);
        }

        /// <summary>
        /// Puts a dropped file path or browser link into the shortcut box. The macro itself only
        /// changes through `textBoxShortcut_TextChanged`, and only if its focus check passes.
        /// </summary>
        private void textBoxShortcut_DragDrop(object sender, DragEventArgs e)
        {
            TextBox tbox = (TextBox)sender;
            if (e.Data.GetDataPresent("FileNameW", false))
            {
                Array a = (Array)e.Data.GetData("FileNameW", false);
                // Only a single dropped file is taken; a drop of several files leaves the box
                // unchanged.
                if (a.Length == 1)
                {
                    tbox.Text = (string)a.GetValue(0);
                    return;
                }
            }
            else if (e.Data.GetDataPresent("UniformResourceLocator"))
            {
                // A link drop arrives as a `MemoryStream`, and its bytes are decoded as ASCII
                // text.
                byte[] urlBytes = (e.Data.GetData("UniformResourceLocator") as MemoryStream).ToArray();
                string droppedUrl = Encoding.ASCII.GetString(urlBytes);
                if (droppedUrl.Length > 0)
                    tbox.Text = droppedUrl;
            }
        }

        /// <summary>
        /// Shows a copy cursor for dropped files and a link cursor for URLs, and refuses everything
        /// else. These are the same two formats that `textBoxShortcut_DragDrop` accepts.
        /// </summary>
        private void textBoxShortcut_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("FileNameW", false))
                e.Effect = DragDropEffects.Copy;
            else
            {
                if (e.Data.GetDataPresent("UniformResourceLocator"))
                    e.Effect = DragDropEffects.Link;
                else e.Effect = DragDropEffects.None;
            }
        }
    }
}
