using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using MWLib;

namespace MW3r
{
	/// <summary>
	/// The legend editor of one key (MainGUI's Labels view): up to 3 text lines, an image, background, border and key size.
	/// It edits MainGUI.currentpanellabel[0] and on OK stores it as the legend of MainGUI.keynum.
	/// </summary>
	public partial class LegendMaker : Form
	{
		public static LegendMaker _lm = null;

		public string scriptPath = "";
		public string PID = "";
		public string UID = "";
		public int maxkeys = 0;
		public int keycaptype = 0;
		public bool ignoreNextSizeChange = false;

		private static readonly ContentAlignment[] alignments = new ContentAlignment[] { ContentAlignment.TopLeft, ContentAlignment.TopCenter, ContentAlignment.TopRight, ContentAlignment.MiddleLeft, ContentAlignment.MiddleCenter, ContentAlignment.MiddleRight, ContentAlignment.BottomLeft, ContentAlignment.BottomCenter, ContentAlignment.BottomRight };
		private static readonly int[] borderwidths = new int[] { 0, 12, 25, 50 };
		private ImageMap printer = new ImageMap();
		private TextBox[] textLines;
		private ComboBox[] alignLines;
		private System.Windows.Forms.Button[] fontLines;
		private System.Windows.Forms.Button[] colorLines;
		private bool loading = false;

		public LegendMaker()
		{
			_lm = this;
			InitializeComponent();
			textLines = new TextBox[] { textBoxLine1, textBoxLine2, textBoxLine3 };
			alignLines = new ComboBox[] { comboBoxAlign1, comboBoxAlign2, comboBoxAlign3 };
			fontLines = new System.Windows.Forms.Button[] { buttonFont1, buttonFont2, buttonFont3 };
			colorLines = new System.Windows.Forms.Button[] { buttonColor1, buttonColor2, buttonColor3 };
			foreach (ComboBox cb in alignLines)
			{
				foreach (ContentAlignment ca in alignments)
					cb.Items.Add(ca.ToString());
			}
			comboBoxBorder.Items.AddRange(new object[] { "None", "Thin", "Medium", "Thick" });
			pbLogo.Image = DrawLogo();
		}

		// the logo printed at the top of a legend sheet: the product name
		private Bitmap DrawLogo()
		{
			Bitmap logo = new Bitmap(450, 162);
			using (Graphics g = Graphics.FromImage(logo))
			{
				g.Clear(Color.White);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				using (Font f = new Font("Arial", 40, FontStyle.Bold, GraphicsUnit.Pixel))
				{
					g.DrawString("X-keys", f, Brushes.Black, 10, 20);
				}
				using (Font f = new Font("Arial", 28, FontStyle.Regular, GraphicsUnit.Pixel))
				{
					g.DrawString(MW.APPNAME, f, Brushes.DimGray, 12, 90);
				}
			}
			return logo;
		}

		/// <summary>
		/// The legend being edited (MainGUI.currentpanellabel[0]) at print resolution.
		/// </summary>
		public Bitmap PrintKey()
		{
			return printer.PrintKey(MainGUI.LegendFromPanel(MainGUI.fm.currentpanellabel[0], 0, keycaptype));
		}

		private void LegendMaker_Shown(object sender, EventArgs e)
		{
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			loading = true;
			this.Text = "Legend - " + LblButton.Text + " (PID " + PID + ", Unit ID " + UID + ")";
			if (!cur.labelexisits[0])
			{
				cur.bkgcolor[0] = MainGUI.fm.lastselectedbackground;
				cur.bordercolor[0] = MainGUI.fm.lastselectedborder;
				cur.penwidth[0] = MainGUI.fm.lastselectedpenwidth;
				for (int j = 0; j < 3; j++)
				{
					cur.fonts[j, 0] = MainGUI.fm.lastselectedfont;
					cur.textcolors[j, 0] = MainGUI.fm.lastselectedfontcolor;
				}
			}
			for (int j = 0; j < 3; j++)
			{
				textLines[j].Text = cur.lines[j, 0];
				alignLines[j].SelectedIndex = Array.IndexOf(alignments, cur.alignments[j, 0]);
				fontLines[j].Text = FontText(cur.fonts[j, 0]);
				colorLines[j].BackColor = cur.textcolors[j, 0];
			}
			numericUpDownLines.Value = Math.Max(1, Math.Min(3, cur.numlines[0]));
			buttonBkgColor.BackColor = cur.bkgcolor[0].A == 0 ? SystemColors.Control : cur.bkgcolor[0];
			buttonBorderColor.BackColor = cur.bordercolor[0];
			comboBoxBorder.SelectedIndex = Math.Max(0, Array.IndexOf(borderwidths, cur.penwidth[0]));
			textBoxImage.Text = cur.imagepath[0];
			checkBoxApplyImage.Checked = cur.applyimage[0];
			checkBoxStretch.Checked = cur.stretch[0];
			checkBoxSquare.Checked = cur.square[0];
			numericUpDownCoverage.Value = Math.Max(0, Math.Min(100, cur.coverage[0]));
			loading = false;
			ShowPreview();
		}

		private string FontText(Font f)
		{
			return f == null ? "Font..." : f.Name + " " + f.SizeInPoints.ToString(CultureInfo.InvariantCulture);
		}

		private void ShowPreview()
		{
			Image old = pbPreview.Image;
			pbPreview.Image = PrintKey();
			if (old != null) old.Dispose();
		}

		// every edit goes into currentpanellabel[0] and the preview
		private void LegendChanged(object sender, EventArgs e)
		{
			if (loading) return;
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			cur.labelexisits[0] = true;
			for (int j = 0; j < 3; j++)
			{
				cur.lines[j, 0] = textLines[j].Text;
				if (alignLines[j].SelectedIndex >= 0)
					cur.alignments[j, 0] = alignments[alignLines[j].SelectedIndex];
			}
			cur.numlines[0] = (int)numericUpDownLines.Value;
			cur.penwidth[0] = borderwidths[Math.Max(0, comboBoxBorder.SelectedIndex)];
			cur.applyimage[0] = checkBoxApplyImage.Checked;
			cur.stretch[0] = checkBoxStretch.Checked;
			cur.square[0] = checkBoxSquare.Checked;
			cur.coverage[0] = (int)numericUpDownCoverage.Value;
			ShowPreview();
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreNextSizeChange)
			{
				ignoreNextSizeChange = false;
				return;
			}
			int i = comboBox1.SelectedIndex;
			if (i < 0) return;
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			cur.keyname[0] = MainGUI.fm.keynames[i];
			cur.keywidth[0] = Convert.ToDouble(MainGUI.fm.keywidths[i], CultureInfo.InvariantCulture);
			cur.keyheight[0] = Convert.ToDouble(MainGUI.fm.keyheights[i], CultureInfo.InvariantCulture);
			LegendChanged(sender, e);
		}

		private void buttonFont_Click(object sender, EventArgs e)
		{
			int j = Array.IndexOf(fontLines, sender);
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			using (FontDialog fd = new FontDialog())
			{
				fd.Font = cur.fonts[j, 0];
				if (fd.ShowDialog(this) != DialogResult.OK) return;
				cur.fonts[j, 0] = fd.Font;
				fontLines[j].Text = FontText(fd.Font);
			}
			LegendChanged(sender, e);
		}

		// the color dialog, starting at color; true when the user chose one (then in color)
		private bool PickColor(ref Color color)
		{
			using (ColorDialog cd = new ColorDialog())
			{
				cd.Color = color;
				if (cd.ShowDialog(this) != DialogResult.OK) return false;
				color = cd.Color;
				return true;
			}
		}

		private void buttonColor_Click(object sender, EventArgs e)
		{
			int j = Array.IndexOf(colorLines, sender);
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			if (!PickColor(ref cur.textcolors[j, 0])) return;
			colorLines[j].BackColor = cur.textcolors[j, 0];
			LegendChanged(sender, e);
		}

		private void buttonBkgColor_Click(object sender, EventArgs e)
		{
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			if (!PickColor(ref cur.bkgcolor[0])) return;
			buttonBkgColor.BackColor = cur.bkgcolor[0];
			LegendChanged(sender, e);
		}

		private void buttonBorderColor_Click(object sender, EventArgs e)
		{
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			if (!PickColor(ref cur.bordercolor[0])) return;
			buttonBorderColor.BackColor = cur.bordercolor[0];
			LegendChanged(sender, e);
		}

		private void buttonImage_Click(object sender, EventArgs e)
		{
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.Filter = "Images (*.png;*.jpg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files (*.*)|*.*";
				if (ofd.ShowDialog(this) != DialogResult.OK) return;
				Image picked;
				try
				{
					picked = Image.FromStream(new MemoryStream(File.ReadAllBytes(ofd.FileName)));
				}
				catch (Exception ex)
				{
					MessageBox.Show("Not a valid image file: " + ofd.FileName + Environment.NewLine + ex.Message, "Legend Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				cur.imagepath[0] = ofd.FileName;
				cur.rawimage[0] = picked;
				cur.applyimage[0] = true;
				textBoxImage.Text = ofd.FileName;
				checkBoxApplyImage.Checked = true;
			}
			LegendChanged(sender, e);
		}

		private void buttonNoImage_Click(object sender, EventArgs e)
		{
			MainGUI.PANEL_LABELS cur = MainGUI.fm.currentpanellabel[0];
			cur.imagepath[0] = "";
			cur.rawimage[0] = null;
			textBoxImage.Text = "";
			LegendChanged(sender, e);
		}

		// the edited legend becomes the legend of the key (and its large-key mates) and is saved beside the script
		private void buttonOK_Click(object sender, EventArgs e)
		{
			MainGUI gui = MainGUI.fm;
			int k = gui.keynum;
			if (k < 0 || k >= maxkeys) return;
			LegendChanged(sender, e);
			MainGUI.PANEL_LABELS cur = gui.currentpanellabel[0];
			MainGUI.PANEL_LABELS pl = gui.panellabels[0];
			pl.labelexisits[k] = true;
			for (int j = 0; j < 3; j++)
			{
				pl.lines[j, k] = cur.lines[j, 0];
				pl.alignments[j, k] = cur.alignments[j, 0];
				pl.fonts[j, k] = cur.fonts[j, 0];
				pl.textcolors[j, k] = cur.textcolors[j, 0];
			}
			pl.defaultcaption[k] = cur.defaultcaption[0];
			pl.numlines[k] = cur.numlines[0];
			pl.bkgcolor[k] = cur.bkgcolor[0];
			pl.bordercolor[k] = cur.bordercolor[0];
			pl.penwidth[k] = cur.penwidth[0];
			pl.rawimage[k] = cur.rawimage[0];
			pl.imagepath[k] = cur.imagepath[0];
			pl.stretch[k] = cur.stretch[0];
			pl.square[k] = cur.square[0];
			pl.coverage[k] = cur.coverage[0];
			pl.buttonname[k] = cur.buttonname[0];
			pl.keywidth[k] = cur.keywidth[0];
			pl.keyheight[k] = cur.keyheight[0];
			pl.keyname[k] = cur.keyname[0];
			pl.applyimage[k] = cur.applyimage[0];

			XKButton b = MainGUI.xd.XKControl.XKbutton[k];
			pl.multikeycids[k] = new List<int>();
			if (string.IsNullOrEmpty(b.MultiKey) && cur.keyname[0] != null)
			{
				if (cur.keyname[0].Contains("Wide"))
					pl.multikeycids[k] = gui.FindLargeKeyMates(b.CID, 1);
				else if (cur.keyname[0].Contains("Tall"))
					pl.multikeycids[k] = gui.FindLargeKeyMates(b.CID, 2);
				else if (cur.keyname[0].Contains("Quad"))
					pl.multikeycids[k] = gui.FindLargeKeyMates(b.CID, 3);
			}

			gui.lastkeyname = cur.keyname[0];
			gui.lastselectedbackground = cur.bkgcolor[0];
			gui.lastselectedborder = cur.bordercolor[0];
			gui.lastselectedpenwidth = cur.penwidth[0];
			gui.lastselectedfont = cur.fonts[0, 0];
			gui.lastselectedfontcolor = cur.textcolors[0, 0];

			gui.WriteLegendFile(MainGUI.LegendFileOfScript(scriptPath));
			gui.ImageMapsRefresh();
			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
