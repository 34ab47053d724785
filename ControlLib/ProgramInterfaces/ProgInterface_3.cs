using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EminentSoftware.KeyboardHook;
using MWLib;
using MWLib.XML;

namespace ControlLib.ProgramInterfaces
{
    /// <summary>
    /// Window in which the user programs the macro of one key for the current layer and application:
    /// the press and release macros as two grids, edited on the Keystrokes, Text, Shortcut and Function tabs.
    /// MainGUI creates it by reflection from ControlLib.dll, hooks MacroSavedEvent and reads Mac_press/Mac_release.
    /// </summary>
    public partial class ProgInterface_3 : Form, iProgram
    {
        /// <summary>
        /// Raised when the user saves: the receiver reads Mac_press and Mac_release (sender is the iProgram).
        /// </summary>
        public event EventHandler MacroSavedEvent;

        private string buttonName;
        private string devName;
        private Font p_Font;
        private Macro mac_press;
        private Macro mac_release;
        private GUIMode guiMode;
        private RecordingMode startRecordMode;

        private List<Macro> Mac_button;
        private Macro Mac_press_;
        private Macro Mac_release_;
        private DataGridView gridActive;
        private MacroElement KeyCaptureSplitMoved;
        private MacroElement MLTimeDelay;
        private List<Scriplet> scriplets = new List<Scriplet>();

        private bool MakeBreakSepActive;
        private bool RecordTimeDelays;
        private bool textfirsttime = true;
        private bool ignoreAlt;
        private bool ignoreWin;

        private int MouseXCellLast;
        private int SelStartLast;
        private int SelLenLast;
        private int keyRecorded;
        private int lastcode;
        private int keystrokerecordstate = -1;
        private int rowIndexFromMouseDown = -1;
        private int rowIndexOfItemUnderMouseToDrop = -1;

        private OnScreenKeyboard OSKeyboard;
        private Form frmAddInput;
        private globalKeyboardHook gkh;

        /// <summary>Name of the scriplet method that waits (the "Delay" function; recorded between keys).</summary>
        private const string DELAY_FUNCTION = "insertDelay";

        public ProgInterface_3(string devName, string buttonName, Layer layer, App app, List<Macro> macroList,
                               Macro macPress, Macro macRelease, GUIMode guimode, RecordingMode lastRecMode)
        {
            InitializeComponent();

            this.devName = devName;
            this.buttonName = buttonName;
            P_Layer = layer;
            P_App = app;
            Mac_button = macroList;
            // the window edits copies: the key keeps its macros until they are saved (as RefreshProgWndInfo passes them)
            mac_press = ObjectCopier.Clone(macPress);
            mac_release = ObjectCopier.Clone(macRelease);
            GuiMode = guimode;
            RecordMode = lastRecMode;
            startRecordMode = lastRecMode;

            // index 0: the system's default browser (no specific browser)
            Browser defaultBrowser = new Browser();
            defaultBrowser.Name = "Default browser";
            defaultBrowser.Path = getDefaultBrowser();
            comboBoxBrowsers.Items.Add(defaultBrowser);
            comboBoxBrowsers.Items.AddRange(GetInstalledWebBrowsers().ToArray());
            labelDefBrowser.Tag = defaultBrowser;
            labelDefBrowser.Text = defaultBrowser.Path;

            LoadScriplets();
            LoadDefaultTabPages();
            LoadMacros();
            RefreshTitle();
            gridActive = gridPress;
        }

        #region iProgram

        public string ButtonName
        {
            get { return buttonName; }
            set { buttonName = value; }
        }

        public string DevName
        {
            get { return devName; }
            set { devName = value; }
        }

        public Font P_Font
        {
            get { return p_Font; }
            set
            {
                p_Font = value;
                gridPress.DefaultCellStyle.Font = value;
                gridRelease.DefaultCellStyle.Font = value;
            }
        }

        public Layer P_Layer { get; set; }

        public App P_App { get; set; }

        public Macro Mac_press
        {
            get { return mac_press; }
            set { mac_press = value; }
        }

        public Macro Mac_release
        {
            get { return mac_release; }
            set { mac_release = value; }
        }

        public Point P_Location
        {
            get { return Location; }
        }

        public Size P_Size
        {
            get { return Size; }
        }

        public RecordingMode RecordMode { get; set; }

        public GUIMode GuiMode
        {
            get { return guiMode; }
            set { guiMode = value; }
        }

        public void FormClose()
        {
            Close();
        }

        public void FormFocus()
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
        }

        /// <summary>
        /// Shows the key, scope and macros that were set (after ButtonName, P_Layer, P_App, Mac_press, Mac_release changed).
        /// </summary>
        public void RefreshInfo()
        {
            KeyboardHookSetState(false, false);
            btnRecord.Text = "Record";
            keystrokerecordstate = -1;
            ResetMacroRec();
            LoadMacros();
            RefreshTitle();
            buttonSave.Enabled = false;
            buttonCancel.Text = "&Close";
        }

        /// <summary>
        /// Makes the empty last row of the press grid the current cell.
        /// </summary>
        public void InitialSelectRow()
        {
            gridActive = gridPress;
            gridRelease.CurrentCell = null;
            gridPress.CurrentCell = gridPress[1, gridPress.RowCount - 1];
        }

        #endregion

        private void RefreshTitle()
        {
            string scope = "";
            if (P_Layer != null)
                scope = P_Layer.DisplayName;
            if (P_App != null)
                scope += ", " + P_App.DisplayName;
            Text = "Program Key: " + ButtonName + " (" + scope + ") - " + DevName;
        }

        private void ProgInterface_3_Load(object sender, EventArgs e)
        {
            // the mode of the last programming (selecting a loaded row may have changed it) chooses the first tab
            RecordMode = startRecordMode;
            InitialSelectRow();
        }

        private void ClearDGWs()
        {
            gridPress.Rows.Clear();
            gridRelease.Rows.Clear();
        }

        /// <summary>
        /// True if the key holds a whole-key macro (a scriplet that takes the whole key).
        /// </summary>
        private bool ContainsWholeKeyMacro()
        {
            List<Macro> macros = new List<Macro>();
            if (Mac_button != null)
                macros.AddRange(Mac_button);
            macros.Add(Mac_press);
            macros.Add(Mac_release);

            foreach (Macro m in macros)
            {
                if (m != null && m.WholeKeyMacro)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The macro was changed: it can be saved, and closing the window now cancels the change.
        /// </summary>
        private void MacroUpdateTrigger()
        {
            buttonSave.Enabled = true;
            buttonCancel.Text = "&Cancel";
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region keystroke recording

        private void btnRecord_Click(object sender, EventArgs e)
        {
            if (btnRecord.Text == "Record")
            {
                KeyboardHookSetState(true, true);
                btnRecord.Text = "Pause";
                BeginKeyEdit();
            }
            else
            {
                KeyboardHookSetState(false, true);
                btnRecord.Text = "Record";
            }
        }

        /// <summary>
        /// Puts the current cell of the active grid into edit mode, where the recorded keys are written,
        /// unless the row holds a macro other than keystrokes.
        /// </summary>
        private void BeginKeyEdit()
        {
            if (gridActive == null)
                return;
            DataGridViewCell cell = gridActive.CurrentCell;
            if (cell == null || cell.ColumnIndex != 1)
                return;
            if (MW.GridRowHasMacro(cell) && !MW.GridCellHasKeyMacro(cell))
                return;
            if (gridActive.EditingControl == null)
            {
                gridActive.ReadOnly = false;
                gridActive.BeginEdit(false);
            }
            if (gridActive.EditingControl != null)
            {
                ActiveControl = gridActive.EditingControl;
                // focus selects the recorded keys under Mono: new keys go after them
                ((TextBox)gridActive.EditingControl).Select(gridActive.EditingControl.Text.Length, 0);
            }
        }

        /// <summary>
        /// While the Keystrokes tab is shown, keeps the keystroke cell in edit mode so that recorded keys have their place.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (tabControlMacroType.SelectedTab != tabPageKeystrokes)
            {
                timer1.Enabled = false;
                return;
            }
            if (gkh != null && gridActive != null && gridActive.EditingControl == null)
                BeginKeyEdit();
        }

        private void buttonOSK_Click(object sender, EventArgs e)
        {
            if (OSKeyboard == null)
            {
                OSKeyboard = new OnScreenKeyboard(this);
                OSKeyboard.FormClosed += delegate { OSKeyboard = null; };
                OSKeyboard.Show(this);
            }
            EnableOnScreen(gkh != null);
            BeginKeyEdit();
        }

        private void checkBoxMakeBreak_CheckedChanged(object sender, EventArgs e)
        {
            MakeBreakSepActive = checkBoxMakeBreak.Checked;
        }

        private void gkh_KeyDown(object sender, KeyEventArgs e)
        {
            HookKeyEvent(e, 1);
        }

        private void gkh_KeyUp(object sender, KeyEventArgs e)
        {
            HookKeyEvent(e, 0);
        }

        /// <summary>
        /// A key from the keyboard hook: recorded as its scan code (make 1 / break 0) and kept from the window.
        /// </summary>
        private void HookKeyEvent(KeyEventArgs e, int pressrelease)
        {
            int scancode;
            if (!KeyScanCodes.TryGetValue(e.KeyCode, out scancode))
                return;

            e.Handled = true;
            SoftKeyboardGlobalHook_KeyEvent(scancode, pressrelease);
        }

        /// <summary>
        /// Editing of recorded keys while recording is paused: Delete and Backspace remove whole keys,
        /// the caret keys move; nothing can be typed.
        /// </summary>
        private void dgw_keyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                    return;
                case Keys.Delete:
                case Keys.Back:
                    DeleteRecordedKeys(tb, e.KeyCode == Keys.Back);
                    break;
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void dgw_keyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Removes the recorded keys (each "name↓" or "name↑") that the selection covers, or the one before
        /// (backspace) or after the caret, from the edit box and from the key macro of the current cell.
        /// </summary>
        private void DeleteRecordedKeys(TextBox tb, bool backspace)
        {
            DataGridViewCell cell = gridActive.CurrentCell;
            if (!MW.GridCellHasKeyMacro(cell))
                return;
            MacroElement ML = (MacroElement)cell.Tag;

            // end position (exclusive) of each key in the text
            List<int> ends = new List<int>();
            for (int i = 0; i < tb.Text.Length; i++)
            {
                if (tb.Text[i] == '↓' || tb.Text[i] == '↑')
                    ends.Add(i + 1);
            }

            int selStart = tb.SelectionStart;
            int selEnd = tb.SelectionStart + tb.SelectionLength;
            if (tb.SelectionLength == 0)
            {
                if (backspace)
                    selStart = Math.Max(0, selStart - 1);
                else
                    selEnd = Math.Min(tb.Text.Length, selEnd + 1);
            }

            int firstKey = -1;
            int lastKey = -1;
            for (int k = 0; k < ends.Count; k++)
            {
                int start = k == 0 ? 0 : ends[k - 1];
                if (start < selEnd && ends[k] > selStart)
                {
                    if (firstKey == -1)
                        firstKey = k;
                    lastKey = k;
                }
            }
            if (firstKey == -1 || lastKey >= ML.ScanCodes.Count)
                return;

            ML.ScanCodes.RemoveRange(firstKey, lastKey - firstKey + 1);
            ML.Text = BuildTextFromSC(ML.ScanCodes);
            ML.Description = "Keys[" + ML.Text + "]";
            tb.Text = ConvertSCtoStr(ML.ScanCodes);
            tb.SelectionStart = firstKey == 0 ? 0 : ends[firstKey - 1];
            tb.SelectionLength = 0;

            if (ML.ScanCodes.Count == 0)
            {
                // the row is empty now: remove its macro element
                Macro mac = gridActive == gridPress ? Mac_press : Mac_release;
                if (mac != null)
                    mac.MacroElements.Remove(ML);
                gridActive.EndEdit();
                dataGridViews_Validate();
            }
            MacroUpdateTrigger();
        }

        /// <summary>
        /// Scan codes (set 1) of the keys as the keyboard hook reports them; E0-extended keys as scan code + 128
        /// (the index convention of MW.scantochar/MW.scantohid).
        /// </summary>
        private static readonly Dictionary<Keys, int> KeyScanCodes = new Dictionary<Keys, int>
        {
            { Keys.Escape, 1 }, { Keys.D1, 2 }, { Keys.D2, 3 }, { Keys.D3, 4 }, { Keys.D4, 5 }, { Keys.D5, 6 },
            { Keys.D6, 7 }, { Keys.D7, 8 }, { Keys.D8, 9 }, { Keys.D9, 10 }, { Keys.D0, 11 }, { Keys.OemMinus, 12 },
            { Keys.Oemplus, 13 }, { Keys.Back, 14 }, { Keys.Tab, 15 }, { Keys.Q, 16 }, { Keys.W, 17 }, { Keys.E, 18 },
            { Keys.R, 19 }, { Keys.T, 20 }, { Keys.Y, 21 }, { Keys.U, 22 }, { Keys.I, 23 }, { Keys.O, 24 }, { Keys.P, 25 },
            { Keys.OemOpenBrackets, 26 }, { Keys.OemCloseBrackets, 27 }, { Keys.Return, 28 }, { Keys.LControlKey, 29 },
            { Keys.A, 30 }, { Keys.S, 31 }, { Keys.D, 32 }, { Keys.F, 33 }, { Keys.G, 34 }, { Keys.H, 35 }, { Keys.J, 36 },
            { Keys.K, 37 }, { Keys.L, 38 }, { Keys.OemSemicolon, 39 }, { Keys.OemQuotes, 40 }, { Keys.Oemtilde, 41 },
            { Keys.LShiftKey, 42 }, { Keys.OemPipe, 43 }, { Keys.Z, 44 }, { Keys.X, 45 }, { Keys.C, 46 }, { Keys.V, 47 },
            { Keys.B, 48 }, { Keys.N, 49 }, { Keys.M, 50 }, { Keys.Oemcomma, 51 }, { Keys.OemPeriod, 52 },
            { Keys.OemQuestion, 53 }, { Keys.RShiftKey, 54 }, { Keys.Multiply, 55 }, { Keys.LMenu, 56 }, { Keys.Space, 57 },
            { Keys.CapsLock, 58 }, { Keys.F1, 59 }, { Keys.F2, 60 }, { Keys.F3, 61 }, { Keys.F4, 62 }, { Keys.F5, 63 },
            { Keys.F6, 64 }, { Keys.F7, 65 }, { Keys.F8, 66 }, { Keys.F9, 67 }, { Keys.F10, 68 }, { Keys.NumLock, 69 },
            { Keys.Scroll, 70 }, { Keys.NumPad7, 71 }, { Keys.NumPad8, 72 }, { Keys.NumPad9, 73 }, { Keys.Subtract, 74 },
            { Keys.NumPad4, 75 }, { Keys.NumPad5, 76 }, { Keys.NumPad6, 77 }, { Keys.Add, 78 }, { Keys.NumPad1, 79 },
            { Keys.NumPad2, 80 }, { Keys.NumPad3, 81 }, { Keys.NumPad0, 82 }, { Keys.Decimal, 83 }, { Keys.OemBackslash, 86 },
            { Keys.F11, 87 }, { Keys.F12, 88 }, { Keys.F13, 100 }, { Keys.F14, 101 }, { Keys.F15, 102 }, { Keys.F16, 103 },
            { Keys.F17, 104 }, { Keys.F18, 105 }, { Keys.F19, 106 }, { Keys.F20, 107 }, { Keys.F21, 108 }, { Keys.F22, 109 },
            { Keys.F23, 110 }, { Keys.F24, 118 },
            { Keys.MediaPreviousTrack, 144 }, { Keys.MediaNextTrack, 153 }, { Keys.RControlKey, 157 }, { Keys.VolumeMute, 160 },
            { Keys.LaunchApplication2, 161 }, { Keys.MediaPlayPause, 162 }, { Keys.MediaStop, 164 }, { Keys.VolumeDown, 174 },
            { Keys.VolumeUp, 176 }, { Keys.BrowserHome, 178 }, { Keys.Divide, 181 }, { Keys.PrintScreen, 183 },
            { Keys.RMenu, 184 }, { Keys.Pause, 197 }, { Keys.Home, 199 }, { Keys.Up, 200 }, { Keys.PageUp, 201 },
            { Keys.Left, 203 }, { Keys.Right, 205 }, { Keys.End, 207 }, { Keys.Down, 208 }, { Keys.PageDown, 209 },
            { Keys.Insert, 210 }, { Keys.Delete, 211 }, { Keys.LWin, 219 }, { Keys.RWin, 220 }, { Keys.Apps, 221 },
            { Keys.BrowserSearch, 229 }, { Keys.BrowserFavorites, 230 }, { Keys.BrowserRefresh, 231 }, { Keys.BrowserStop, 232 },
            { Keys.BrowserForward, 233 }, { Keys.BrowserBack, 234 }, { Keys.LaunchApplication1, 235 }, { Keys.LaunchMail, 236 },
            { Keys.SelectMedia, 237 }
        };

        #endregion

        #region functions (scriplets)

        /// <summary>
        /// Reads the macro functions (one Scriplet XML file each) of the Macros folder beside the program and of the
        /// user's MyMacros folder into the function list, and builds the delay element recorded between keys.
        /// </summary>
        private void LoadScriplets()
        {
            string[] folders = { Path.Combine(MW.STARTDIR, MW.MACROS_FOLDER), Path.Combine(MW.LOCALAPPDATADIR, MW.MYMACROS_FOLDER) };
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                    continue;
                foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
                {
                    try
                    {
                        Scriplet s = ObjectXMLSerializer<Scriplet>.Load(file);
                        if (s != null && !String.IsNullOrEmpty(s.macroname))
                        {
                            scriplets.Add(s);
                            comboBoxFunctions.Items.Add(s.macroname);
                        }
                    }
                    catch (Exception ex)
                    {
                        MW.LogErrorText(ex, true);
                    }
                }
            }

            Scriplet delay = scriplets.FirstOrDefault(s => s.sections.Any(
                sc => sc.methods.Any(m => m.name == DELAY_FUNCTION) || sc.hwmethods.Any(m => m.name == DELAY_FUNCTION)));
            if (delay != null)
            {
                MacroElement ml = new MacroElement();
                ml.isFunctionMacro = true;
                ml.Scriplet = ObjectCopier.Clone(delay);
                List<String> subsections = new List<String>();
                LoadScriptletTimeDelay(ref ml, false, ref subsections);
                MLTimeDelay = ml;
            }
            // without a delay function no delays can be recorded
            rbRecordDelays.Enabled = MLTimeDelay != null;
        }

        /// <summary>
        /// The user picked a function: it is added to the active grid as a new row, with its default parameter values shown for editing.
        /// </summary>
        private void comboBoxFunctions_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBoxFunctions.SelectedIndex < 0 || gridActive == null)
                return;

            if (ContainsWholeKeyMacro())
            {
                MessageBox.Show(this, MW.ERR_WHOLEKEYMACRO_EXISTS, "Whole-key Macro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // a new function goes into the empty last row
            if (gridActive.CurrentCell == null || MW.GridRowHasMacro(gridActive.CurrentCell))
                gridActive.CurrentCell = gridActive[1, gridActive.RowCount - 1];
            DataGridViewCell cell = gridActive.CurrentCell;

            MacroElement mel = new MacroElement();
            mel.isFunctionMacro = true;
            mel.Scriplet = ObjectCopier.Clone(scriplets[comboBoxFunctions.SelectedIndex]);
            List<String> subsections = new List<String>();
            ResetControlsFunctionPanel();
            LoadScriptlet(ref mel, false, ref subsections);

            AddToMacroList(gridActive.Name, mel, -1);
            gridActive.Rows[cell.RowIndex].Cells[0].Value = "Func";
            gridActive.Rows[cell.RowIndex].Cells[1].Tag = mel;
            gridActive.Rows[cell.RowIndex].Cells[1].Value = mel.Description;

            gridActive.NotifyCurrentCellDirty(true);
            gridActive.Refresh();
            MacroUpdateTrigger();
        }

        /// <summary>
        /// Fills the first two values (X, Y of a "Mouse Absolute" function) from "X,Y" on the clipboard.
        /// </summary>
        private void btnPaste_Click(object sender, EventArgs e)
        {
            string[] xy = Clipboard.GetText().Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
            decimal x, y;
            if (xy.Length >= 2 && decimal.TryParse(xy[0], out x) && decimal.TryParse(xy[1], out y))
            {
                numericUpDown1.Value = Math.Max(numericUpDown1.Minimum, Math.Min(numericUpDown1.Maximum, x));
                numericUpDown2.Value = Math.Max(numericUpDown2.Minimum, Math.Min(numericUpDown2.Maximum, y));
            }
        }

        #endregion
    }
}
