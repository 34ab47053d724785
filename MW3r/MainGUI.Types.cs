/*
 * Declares the main form's shared callback signatures, static settings and state, and the per-key
 * macro, label and layout tables, alongside a modal dialog that lists candidate file paths and
 * returns the one picked. A caller passes paths and a type code to ShowMe. ShowMe builds one radio
 * button and one "Show" link per path, blocks in ShowDialog, then maps the remembered path back to
 * an index in the caller's collection. The CheckedChanged handler carries the selection from the
 * buttons into the selectedRCpath field, and the OK button closes the dialog by its DialogResult
 * alone.
 */
using Microsoft.Win32;
using MWLib;
using PIEHid32Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using Image = System.Drawing.Image;

namespace MW3r
{
    public partial class MainGUI : Form
    {
        private delegate void SetTextCallback(string text);
        private delegate void SetProgressBarCallback(int min, int max, int val, bool visible);
        private delegate void LoadingLabelTextUpdateDelegate(string text);
        private delegate void DelegateAfterDownloading(bool downloaded, String filePath);
        private delegate bool DelegateAfterChecking(String foundNewVersion, string versionName);
        private delegate void LoadDataGridViewDelegate();
        /// <summary>
        /// Matches the parameter list of a System.Net download-progress event handler, so a handler
        /// method can be wrapped in it unchanged.
        /// </summary>
        private delegate void ProgressChangedCallback(object sender, DownloadProgressChangedEventArgs e);
        private delegate void SetControlTextDelegate(Control c, string text);
        private delegate void SetStripBarTextCallback(ToolStripLabel toolStripLabel, string text, string tooltiptext);
        private delegate void SetCursorCallback(Control c, Cursor cur);
        private delegate void ComboBoxSelectValueDelegate(ComboBox c, object value);
        private delegate void ComboBoxSelectIndexDelegate(ComboBox c, int index);

        public static string fontFamily = "Arial";
        public static bool HWModeEnabled = false;
        
        
        public static bool WizardsEnabled = true;
        public static bool AdvEditorEnabled = true;
        public static string ErrLogType = "1";

        /// <summary>
        /// Each identifier is fetched once, during type initialization, from its registered name,
        /// and then stays fixed for the process.
        /// </summary>
        private static readonly int WM_MW3r_MSG = RegisterWindowMessage("WM_MW3r_MSG");
        private static readonly int WM_MW3g_MSG = RegisterWindowMessage("WM_MW3g_MSG");
        public static readonly int WM_ACTIVATEAPP = RegisterWindowMessage("WM_ACTIVATEAPP");

        public static BindingList<DevItem> DevList = new BindingList<DevItem>();
        public static Scope scope_active = new Scope(new Layer(), new App());
        static MWLib.RecordingMode LastRecMode = RecordingMode.macro;
        private static GUIMode guimode = GUIMode.edit;
        static int progfrmwidth = 0;
        static int ComboBoxAppWidth = 155;
        static XKButton xkbCut = null, xkbCopy = null;
        private static int parentProcessID = -1;
        public static bool deviceBlinking = false;
        public static bool resized = false;
        public static int junky = 0;
        public static bool firsttime = false;
        public static bool selectviamwragain = false;
        public static double originalimagewidth = 0, originalimageheight = 0;
        public static bool overwriteblocklk = false;
        public static bool rcmultikey = true;
        public static bool GUIFocused = false;
        /// <summary>
        /// Static handle to a main form instance; it is null until something assigns it.
        /// </summary>
        public static MainGUI fm = null;

        public struct SCAN_TABLE
        {
            public int[,] macro;
        }
        public struct MACRO_TABLE
        {
            public int[,] macro;
            public String[] description;
            public int scanCode;
            public int[] modifierstate;
        }

        /// <summary>
        /// A struct of parallel arrays rather than an array of structs. One entry uses the same
        /// index in every one-dimensional array, and lines, fonts, textcolors and alignments add a
        /// second index beside numlines.
        /// </summary>
        public struct PANEL_LABELS
        {
            public bool[] labelexisits;
            public string[,] lines;
            public String[] defaultcaption;
            public Color[] bordercolor;
            public Color[] bkgcolor;
            public int[] penwidth;
            public Font[,] fonts;
            public Color[,] textcolors;
            public ContentAlignment[,] alignments;
            public int[] numlines;
            public Image[] rawimage;
            public String[] imagepath;
            public bool[] stretch;
            public bool[] square;
            public int[] coverage;
            public String[] buttonname;
            public double[] keywidth;
            public double[] keyheight;
            public String[] keyname;
            public String[] defaultkeyname;
            public bool[] applyimage;
            public List<int>[] multikeycids;
        }

        /// <summary>
        /// The four float arrays run in parallel per entry, while landscape is a single flag for
        /// the whole layout.
        /// </summary>
        public struct PANEL_LAYOUTS
        {
            public float[] width;
            public float[] height;
            public float[] left;
            public float[] top;
            public bool landscape;
        }

        /// <summary>
        /// Explicit values 0 to 3 let members be cast to and from plain integers.
        /// </summary>
        private enum TabView
        {
            layout = 0,
            labels = 1,
            macrolist = 2,
            unitdata = 3
        }
    }

    public class MultiDeviceSelecter : Form
    {
        /// <summary>
        /// Owner passed to ShowMe, kept alongside the owner given to ShowDialog.
        /// </summary>
        private FormMain parent;
        private MultiDeviceSelecter newSelector;
        /// <summary>
        /// Type 1 selects configuration-file wording. Any other value gets template-script wording
        /// in the message, and the title changes only for 1 or 2.
        /// </summary>
        private byte Type;
        /// <summary>
        /// Holds the full path from the checked radio button's Tag, which ShowMe looks up after the
        /// dialog closes. It starts empty.
        /// </summary>
        private string selectedRCpath = "";
        private IContainer components;
        private Label labelmsg;
        private System.Windows.Forms.Button buttonOK;
        private Panel panel1;

        public MultiDeviceSelecter()
        {
            this.InitializeComponent();
            if (this.Type == 1)
            {
                this.Text = "MacroWorks 3-Multiple Configuration File Detected";
                return;
            }
            if (this.Type == 2)
            {
                this.Text = "MacroWorks 3-Multiple Script Template Detected";
            }
        }

        /// <summary>
        /// Type must be set before DisplayRCs because the wording depends on it. The return value
        /// is the position of the chosen path in RCs, for example 0 when the default first entry is
        /// kept, or -1 when the stored path is not in the list.
        /// </summary>
        public int ShowMe(FormMain _parent, int DevPID, List<string> RCs, byte type)
        {
            this.Type = type;
            this.newSelector = new MultiDeviceSelecter();
            this.parent = _parent;
            this.DisplayRCs(RCs, DevPID);
            this.ShowDialog(_parent);
            return RCs.IndexOf(this.selectedRCpath);
        }

        /// <summary>
        /// Only the keys are displayed. A SortedList enumerates keys in sorted order, so the list
        /// built here has the same order as IndexOfKey, and the returned index lines up with both.
        /// </summary>
        public int ShowMe(FormMain _parent, int DevPID, SortedList<string, string> RCs, byte type)
        {
            this.Type = type;
            this.newSelector = new MultiDeviceSelecter();
            this.parent = _parent;
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> keyValuePair in RCs)
            {
                list.Add(keyValuePair.Key);
            }
            this.DisplayRCs(list, DevPID);
            this.ShowDialog(_parent);
            return RCs.IndexOfKey(this.selectedRCpath);
        }

        private void DisplayRCs(List<string> RCs, int pid)
        {
            if (this.Type == 1)
            {
                this.Text = "MacroWorks 3-Multiple Configuration File Detected";
            }
            else if (this.Type == 2)
            {
                this.Text = "MacroWorks 3-Multiple Script Template Detected";
            }
            string text = (this.Type == 1) ? " configuration files " : " template scripts ";
            this.labelmsg.Text = string.Concat(new string[]
            {
                "There are ",
                RCs.Count<string>().ToString(),
                text,
                "files detected matching the device with PID: ",
                pid.ToString(),
                Environment.NewLine,
                "Please select a file from the list below.",
                Environment.NewLine,
                Environment.NewLine,
                "Click the link to display the file in its folder."
            });
            // Rows are 17 px high with a 5 px gap, starting at x = 10, y = 5. The third row
            // therefore sits at y = 5 + 2 × 22 = 49.
            Size size = new Size(314, 17);
            int num = 10;
            int num2 = 5;
            int num3 = 5;
            using (List<string>.Enumerator enumerator = RCs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string text2 = enumerator.Current;
                    // Climbs three directory levels and removes that prefix to shorten the label.
                    // For example, C:\a\b\c\d\f.xml climbs to C:\a\b and is shown as
                    // ...\c\d\f.xml. Replace removes every occurrence of the prefix, not only the
                    // leading one.
                    string path = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(text2)));
                    string text3 = "..." + text2.Replace(path, "");
                    // The full path goes into Tag, so the selection handler recovers it no matter
                    // how the text was shortened.
                    RadioButton radioButton = new RadioButton
                    {
                        Tag = text2,
                        Text = text3,
                        Checked = false,
                        Location = new Point(num, num2),
                        Size = size,
                        AutoSize = false
                    };
                    radioButton.CheckedChanged += this.radioButton_CheckedChanged;
                    // Sits 20 px right of the 314 px radio button, at x = 344. The link carries
                    // the full path as its data, while its Tag holds the shortened text.
                    LinkLabel linkLabel = new LinkLabel
                    {
                        Tag = text3,
                        AutoSize = true,
                        Location = new Point(num + 20 + radioButton.Size.Width, num2),
                        Text = "Show"
                    };
                    // The whole four-character "Show" text forms one clickable region.
                    linkLabel.Links.Add(0, linkLabel.Text.ToString().Length, text2);
                    linkLabel.LinkClicked += this.LL_LinkClicked;
                    num2 += size.Height + num3;
                    this.panel1.Controls.Add(linkLabel);
                    this.panel1.Controls.Add(radioButton);
                }
            }
            // Radio buttons are gathered only after every row is added. Checking the first one
            // raises CheckedChanged, which enables OK and stores its path, so a non-empty list
            // always opens with a selection. With an empty list nothing is checked and OK stays
            // disabled.
            List<RadioButton> list = new List<RadioButton>();
            foreach (Control control in this.panel1.Controls)
            {
                if (control is RadioButton)
                {
                    RadioButton item = (RadioButton)control;
                    list.Add(item);
                }
            }
            if (list.Count<RadioButton>() > 0)
            {
                list[0].Checked = true;
            }
        }

        /// <summary>
        /// Marks the clicked link as visited, then hands the file's containing directory to
        /// Process.Start so the shell opens that folder.
        /// </summary>
        private void LL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel linkLabel = (LinkLabel)sender;
            linkLabel.Links[linkLabel.Links.IndexOf(e.Link)].Visited = true;
            Process.Start(Path.GetDirectoryName(e.Link.LinkData.ToString()));
        }

        /// <summary>
        /// Any checked-state change in the group enables OK, which the designer creates disabled,
        /// and records the Tag of the button that raised the event.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            this.buttonOK.Enabled = true;
            this.selectedRCpath = radioButton.Tag.ToString();
        }
        /// <summary>
        /// Clicking OK closes the dialog through the button's DialogResult of OK, so no code is
        /// needed here.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// An empty path makes ShowMe return -1 unless the caller's collection itself contains an
        /// empty string.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.selectedRCpath = "";
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel scrolls automatically once rows pass its 77 px height. ControlBox is false, so
        /// the title bar has no close box. The designer title shown here is replaced in DisplayRCs
        /// for types 1 and 2.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelmsg = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // labelmsg
            // 
            this.labelmsg.Location = new System.Drawing.Point(12, 12);
            this.labelmsg.Name = "labelmsg";
            this.labelmsg.Size = new System.Drawing.Size(394, 61);
            this.labelmsg.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(331, 167);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Location = new System.Drawing.Point(12, 81);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(394, 77);
            this.panel1.TabIndex = 4;
            // 
            // MultiDeviceSelecter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(418, 197);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelmsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "MultiDeviceSelecter";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Microsoft® Visual Studio® 2010 -Multiple Configuration File Detected";
            this.ResumeLayout(false);

        }
    }
}
