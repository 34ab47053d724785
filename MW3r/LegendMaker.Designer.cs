namespace MW3r
{
	partial class LegendMaker
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.LblDeviceName = new System.Windows.Forms.Label();
			this.LblButton = new System.Windows.Forms.Label();
			this.labelSize = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.labelLine1 = new System.Windows.Forms.Label();
			this.textBoxLine1 = new System.Windows.Forms.TextBox();
			this.comboBoxAlign1 = new System.Windows.Forms.ComboBox();
			this.buttonFont1 = new System.Windows.Forms.Button();
			this.buttonColor1 = new System.Windows.Forms.Button();
			this.labelLine2 = new System.Windows.Forms.Label();
			this.textBoxLine2 = new System.Windows.Forms.TextBox();
			this.comboBoxAlign2 = new System.Windows.Forms.ComboBox();
			this.buttonFont2 = new System.Windows.Forms.Button();
			this.buttonColor2 = new System.Windows.Forms.Button();
			this.labelLine3 = new System.Windows.Forms.Label();
			this.textBoxLine3 = new System.Windows.Forms.TextBox();
			this.comboBoxAlign3 = new System.Windows.Forms.ComboBox();
			this.buttonFont3 = new System.Windows.Forms.Button();
			this.buttonColor3 = new System.Windows.Forms.Button();
			this.labelLines = new System.Windows.Forms.Label();
			this.numericUpDownLines = new System.Windows.Forms.NumericUpDown();
			this.labelBkg = new System.Windows.Forms.Label();
			this.buttonBkgColor = new System.Windows.Forms.Button();
			this.labelBorder = new System.Windows.Forms.Label();
			this.buttonBorderColor = new System.Windows.Forms.Button();
			this.comboBoxBorder = new System.Windows.Forms.ComboBox();
			this.labelImage = new System.Windows.Forms.Label();
			this.textBoxImage = new System.Windows.Forms.TextBox();
			this.buttonImage = new System.Windows.Forms.Button();
			this.buttonNoImage = new System.Windows.Forms.Button();
			this.checkBoxApplyImage = new System.Windows.Forms.CheckBox();
			this.checkBoxStretch = new System.Windows.Forms.CheckBox();
			this.checkBoxSquare = new System.Windows.Forms.CheckBox();
			this.labelCoverage = new System.Windows.Forms.Label();
			this.numericUpDownCoverage = new System.Windows.Forms.NumericUpDown();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// LblDeviceName
			// 
			this.LblDeviceName.Location = new System.Drawing.Point(12, 9);
			this.LblDeviceName.Size = new System.Drawing.Size(460, 18);
			this.LblDeviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.LblDeviceName.Name = "LblDeviceName";
			this.LblDeviceName.TabIndex = 0;
			// 
			// LblButton
			// 
			this.LblButton.Location = new System.Drawing.Point(12, 30);
			this.LblButton.Size = new System.Drawing.Size(300, 18);
			this.LblButton.Name = "LblButton";
			this.LblButton.TabIndex = 1;
			// 
			// labelSize
			// 
			this.labelSize.Location = new System.Drawing.Point(12, 58);
			this.labelSize.AutoSize = true;
			this.labelSize.Text = "Key size:";
			this.labelSize.Name = "labelSize";
			this.labelSize.TabIndex = 2;
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new System.Drawing.Point(90, 55);
			this.comboBox1.Size = new System.Drawing.Size(180, 21);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.TabIndex = 3;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// labelLine1
			// 
			this.labelLine1.Location = new System.Drawing.Point(12, 91);
			this.labelLine1.AutoSize = true;
			this.labelLine1.Text = "Line 1:";
			this.labelLine1.Name = "labelLine1";
			this.labelLine1.TabIndex = 4;
			// 
			// textBoxLine1
			// 
			this.textBoxLine1.Location = new System.Drawing.Point(90, 88);
			this.textBoxLine1.Size = new System.Drawing.Size(150, 20);
			this.textBoxLine1.Name = "textBoxLine1";
			this.textBoxLine1.TabIndex = 5;
			this.textBoxLine1.TextChanged += new System.EventHandler(this.LegendChanged);
			// 
			// comboBoxAlign1
			// 
			this.comboBoxAlign1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAlign1.Location = new System.Drawing.Point(246, 88);
			this.comboBoxAlign1.Size = new System.Drawing.Size(100, 21);
			this.comboBoxAlign1.Name = "comboBoxAlign1";
			this.comboBoxAlign1.TabIndex = 6;
			this.comboBoxAlign1.SelectedIndexChanged += new System.EventHandler(this.LegendChanged);
			// 
			// buttonFont1
			// 
			this.buttonFont1.Location = new System.Drawing.Point(352, 87);
			this.buttonFont1.Size = new System.Drawing.Size(90, 23);
			this.buttonFont1.Text = "Font...";
			this.buttonFont1.Name = "buttonFont1";
			this.buttonFont1.TabIndex = 7;
			this.buttonFont1.Click += new System.EventHandler(this.buttonFont_Click);
			// 
			// buttonColor1
			// 
			this.buttonColor1.Location = new System.Drawing.Point(448, 87);
			this.buttonColor1.Size = new System.Drawing.Size(24, 23);
			this.buttonColor1.Name = "buttonColor1";
			this.buttonColor1.TabIndex = 8;
			this.buttonColor1.Click += new System.EventHandler(this.buttonColor_Click);
			// 
			// labelLine2
			// 
			this.labelLine2.Location = new System.Drawing.Point(12, 121);
			this.labelLine2.AutoSize = true;
			this.labelLine2.Text = "Line 2:";
			this.labelLine2.Name = "labelLine2";
			this.labelLine2.TabIndex = 9;
			// 
			// textBoxLine2
			// 
			this.textBoxLine2.Location = new System.Drawing.Point(90, 118);
			this.textBoxLine2.Size = new System.Drawing.Size(150, 20);
			this.textBoxLine2.Name = "textBoxLine2";
			this.textBoxLine2.TabIndex = 10;
			this.textBoxLine2.TextChanged += new System.EventHandler(this.LegendChanged);
			// 
			// comboBoxAlign2
			// 
			this.comboBoxAlign2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAlign2.Location = new System.Drawing.Point(246, 118);
			this.comboBoxAlign2.Size = new System.Drawing.Size(100, 21);
			this.comboBoxAlign2.Name = "comboBoxAlign2";
			this.comboBoxAlign2.TabIndex = 11;
			this.comboBoxAlign2.SelectedIndexChanged += new System.EventHandler(this.LegendChanged);
			// 
			// buttonFont2
			// 
			this.buttonFont2.Location = new System.Drawing.Point(352, 117);
			this.buttonFont2.Size = new System.Drawing.Size(90, 23);
			this.buttonFont2.Text = "Font...";
			this.buttonFont2.Name = "buttonFont2";
			this.buttonFont2.TabIndex = 12;
			this.buttonFont2.Click += new System.EventHandler(this.buttonFont_Click);
			// 
			// buttonColor2
			// 
			this.buttonColor2.Location = new System.Drawing.Point(448, 117);
			this.buttonColor2.Size = new System.Drawing.Size(24, 23);
			this.buttonColor2.Name = "buttonColor2";
			this.buttonColor2.TabIndex = 13;
			this.buttonColor2.Click += new System.EventHandler(this.buttonColor_Click);
			// 
			// labelLine3
			// 
			this.labelLine3.Location = new System.Drawing.Point(12, 151);
			this.labelLine3.AutoSize = true;
			this.labelLine3.Text = "Line 3:";
			this.labelLine3.Name = "labelLine3";
			this.labelLine3.TabIndex = 14;
			// 
			// textBoxLine3
			// 
			this.textBoxLine3.Location = new System.Drawing.Point(90, 148);
			this.textBoxLine3.Size = new System.Drawing.Size(150, 20);
			this.textBoxLine3.Name = "textBoxLine3";
			this.textBoxLine3.TabIndex = 15;
			this.textBoxLine3.TextChanged += new System.EventHandler(this.LegendChanged);
			// 
			// comboBoxAlign3
			// 
			this.comboBoxAlign3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAlign3.Location = new System.Drawing.Point(246, 148);
			this.comboBoxAlign3.Size = new System.Drawing.Size(100, 21);
			this.comboBoxAlign3.Name = "comboBoxAlign3";
			this.comboBoxAlign3.TabIndex = 16;
			this.comboBoxAlign3.SelectedIndexChanged += new System.EventHandler(this.LegendChanged);
			// 
			// buttonFont3
			// 
			this.buttonFont3.Location = new System.Drawing.Point(352, 147);
			this.buttonFont3.Size = new System.Drawing.Size(90, 23);
			this.buttonFont3.Text = "Font...";
			this.buttonFont3.Name = "buttonFont3";
			this.buttonFont3.TabIndex = 17;
			this.buttonFont3.Click += new System.EventHandler(this.buttonFont_Click);
			// 
			// buttonColor3
			// 
			this.buttonColor3.Location = new System.Drawing.Point(448, 147);
			this.buttonColor3.Size = new System.Drawing.Size(24, 23);
			this.buttonColor3.Name = "buttonColor3";
			this.buttonColor3.TabIndex = 18;
			this.buttonColor3.Click += new System.EventHandler(this.buttonColor_Click);
			// 
			// labelLines
			// 
			this.labelLines.Location = new System.Drawing.Point(12, 181);
			this.labelLines.AutoSize = true;
			this.labelLines.Text = "Lines:";
			this.labelLines.Name = "labelLines";
			this.labelLines.TabIndex = 19;
			// 
			// numericUpDownLines
			// 
			this.numericUpDownLines.Location = new System.Drawing.Point(90, 179);
			this.numericUpDownLines.Size = new System.Drawing.Size(50, 20);
			this.numericUpDownLines.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDownLines.Maximum = new decimal(new int[] { 3, 0, 0, 0 });
			this.numericUpDownLines.Value = new decimal(new int[] { 2, 0, 0, 0 });
			this.numericUpDownLines.Name = "numericUpDownLines";
			this.numericUpDownLines.TabIndex = 20;
			this.numericUpDownLines.ValueChanged += new System.EventHandler(this.LegendChanged);
			// 
			// labelBkg
			// 
			this.labelBkg.Location = new System.Drawing.Point(12, 213);
			this.labelBkg.AutoSize = true;
			this.labelBkg.Text = "Background:";
			this.labelBkg.Name = "labelBkg";
			this.labelBkg.TabIndex = 21;
			// 
			// buttonBkgColor
			// 
			this.buttonBkgColor.Location = new System.Drawing.Point(90, 208);
			this.buttonBkgColor.Size = new System.Drawing.Size(50, 23);
			this.buttonBkgColor.Name = "buttonBkgColor";
			this.buttonBkgColor.TabIndex = 22;
			this.buttonBkgColor.Click += new System.EventHandler(this.buttonBkgColor_Click);
			// 
			// labelBorder
			// 
			this.labelBorder.Location = new System.Drawing.Point(160, 213);
			this.labelBorder.AutoSize = true;
			this.labelBorder.Text = "Border:";
			this.labelBorder.Name = "labelBorder";
			this.labelBorder.TabIndex = 23;
			// 
			// buttonBorderColor
			// 
			this.buttonBorderColor.Location = new System.Drawing.Point(210, 208);
			this.buttonBorderColor.Size = new System.Drawing.Size(50, 23);
			this.buttonBorderColor.Name = "buttonBorderColor";
			this.buttonBorderColor.TabIndex = 24;
			this.buttonBorderColor.Click += new System.EventHandler(this.buttonBorderColor_Click);
			// 
			// comboBoxBorder
			// 
			this.comboBoxBorder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBorder.Location = new System.Drawing.Point(266, 209);
			this.comboBoxBorder.Size = new System.Drawing.Size(80, 21);
			this.comboBoxBorder.Name = "comboBoxBorder";
			this.comboBoxBorder.TabIndex = 25;
			this.comboBoxBorder.SelectedIndexChanged += new System.EventHandler(this.LegendChanged);
			// 
			// labelImage
			// 
			this.labelImage.Location = new System.Drawing.Point(12, 245);
			this.labelImage.AutoSize = true;
			this.labelImage.Text = "Image:";
			this.labelImage.Name = "labelImage";
			this.labelImage.TabIndex = 26;
			// 
			// textBoxImage
			// 
			this.textBoxImage.Location = new System.Drawing.Point(90, 242);
			this.textBoxImage.Size = new System.Drawing.Size(256, 20);
			this.textBoxImage.ReadOnly = true;
			this.textBoxImage.Name = "textBoxImage";
			this.textBoxImage.TabIndex = 27;
			// 
			// buttonImage
			// 
			this.buttonImage.Location = new System.Drawing.Point(352, 240);
			this.buttonImage.Size = new System.Drawing.Size(60, 23);
			this.buttonImage.Text = "Browse...";
			this.buttonImage.Name = "buttonImage";
			this.buttonImage.TabIndex = 28;
			this.buttonImage.Click += new System.EventHandler(this.buttonImage_Click);
			// 
			// buttonNoImage
			// 
			this.buttonNoImage.Location = new System.Drawing.Point(418, 240);
			this.buttonNoImage.Size = new System.Drawing.Size(54, 23);
			this.buttonNoImage.Text = "None";
			this.buttonNoImage.Name = "buttonNoImage";
			this.buttonNoImage.TabIndex = 29;
			this.buttonNoImage.Click += new System.EventHandler(this.buttonNoImage_Click);
			// 
			// checkBoxApplyImage
			// 
			this.checkBoxApplyImage.Location = new System.Drawing.Point(90, 270);
			this.checkBoxApplyImage.AutoSize = true;
			this.checkBoxApplyImage.Text = "Show image";
			this.checkBoxApplyImage.Name = "checkBoxApplyImage";
			this.checkBoxApplyImage.TabIndex = 30;
			this.checkBoxApplyImage.CheckedChanged += new System.EventHandler(this.LegendChanged);
			// 
			// checkBoxStretch
			// 
			this.checkBoxStretch.Location = new System.Drawing.Point(190, 270);
			this.checkBoxStretch.AutoSize = true;
			this.checkBoxStretch.Text = "Stretch";
			this.checkBoxStretch.Name = "checkBoxStretch";
			this.checkBoxStretch.TabIndex = 31;
			this.checkBoxStretch.CheckedChanged += new System.EventHandler(this.LegendChanged);
			// 
			// checkBoxSquare
			// 
			this.checkBoxSquare.Location = new System.Drawing.Point(270, 270);
			this.checkBoxSquare.AutoSize = true;
			this.checkBoxSquare.Text = "Square";
			this.checkBoxSquare.Name = "checkBoxSquare";
			this.checkBoxSquare.TabIndex = 32;
			this.checkBoxSquare.CheckedChanged += new System.EventHandler(this.LegendChanged);
			// 
			// labelCoverage
			// 
			this.labelCoverage.Location = new System.Drawing.Point(350, 271);
			this.labelCoverage.AutoSize = true;
			this.labelCoverage.Text = "Cover %:";
			this.labelCoverage.Name = "labelCoverage";
			this.labelCoverage.TabIndex = 33;
			// 
			// numericUpDownCoverage
			// 
			this.numericUpDownCoverage.Location = new System.Drawing.Point(412, 269);
			this.numericUpDownCoverage.Size = new System.Drawing.Size(60, 20);
			this.numericUpDownCoverage.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			this.numericUpDownCoverage.Name = "numericUpDownCoverage";
			this.numericUpDownCoverage.TabIndex = 34;
			this.numericUpDownCoverage.ValueChanged += new System.EventHandler(this.LegendChanged);
			// 
			// pbPreview
			// 
			this.pbPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbPreview.Location = new System.Drawing.Point(12, 300);
			this.pbPreview.Size = new System.Drawing.Size(200, 120);
			this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.TabIndex = 35;
			// 
			// pbLogo
			// 
			this.pbLogo.Location = new System.Drawing.Point(372, 9);
			this.pbLogo.Size = new System.Drawing.Size(100, 36);
			this.pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.TabIndex = 36;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(316, 397);
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.Text = "&OK";
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 37;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(397, 397);
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 38;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// LegendMaker
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(484, 432);
			this.Controls.Add(this.LblDeviceName);
			this.Controls.Add(this.LblButton);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.labelLine1);
			this.Controls.Add(this.textBoxLine1);
			this.Controls.Add(this.comboBoxAlign1);
			this.Controls.Add(this.buttonFont1);
			this.Controls.Add(this.buttonColor1);
			this.Controls.Add(this.labelLine2);
			this.Controls.Add(this.textBoxLine2);
			this.Controls.Add(this.comboBoxAlign2);
			this.Controls.Add(this.buttonFont2);
			this.Controls.Add(this.buttonColor2);
			this.Controls.Add(this.labelLine3);
			this.Controls.Add(this.textBoxLine3);
			this.Controls.Add(this.comboBoxAlign3);
			this.Controls.Add(this.buttonFont3);
			this.Controls.Add(this.buttonColor3);
			this.Controls.Add(this.labelLines);
			this.Controls.Add(this.numericUpDownLines);
			this.Controls.Add(this.labelBkg);
			this.Controls.Add(this.buttonBkgColor);
			this.Controls.Add(this.labelBorder);
			this.Controls.Add(this.buttonBorderColor);
			this.Controls.Add(this.comboBoxBorder);
			this.Controls.Add(this.labelImage);
			this.Controls.Add(this.textBoxImage);
			this.Controls.Add(this.buttonImage);
			this.Controls.Add(this.buttonNoImage);
			this.Controls.Add(this.checkBoxApplyImage);
			this.Controls.Add(this.checkBoxStretch);
			this.Controls.Add(this.checkBoxSquare);
			this.Controls.Add(this.labelCoverage);
			this.Controls.Add(this.numericUpDownCoverage);
			this.Controls.Add(this.pbPreview);
			this.Controls.Add(this.pbLogo);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LegendMaker";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Legend";
			this.Shown += new System.EventHandler(this.LegendMaker_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public System.Windows.Forms.Label LblDeviceName;
		public System.Windows.Forms.Label LblButton;
		private System.Windows.Forms.Label labelSize;
		public System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label labelLine1;
		private System.Windows.Forms.TextBox textBoxLine1;
		private System.Windows.Forms.ComboBox comboBoxAlign1;
		private System.Windows.Forms.Button buttonFont1;
		private System.Windows.Forms.Button buttonColor1;
		private System.Windows.Forms.Label labelLine2;
		private System.Windows.Forms.TextBox textBoxLine2;
		private System.Windows.Forms.ComboBox comboBoxAlign2;
		private System.Windows.Forms.Button buttonFont2;
		private System.Windows.Forms.Button buttonColor2;
		private System.Windows.Forms.Label labelLine3;
		private System.Windows.Forms.TextBox textBoxLine3;
		private System.Windows.Forms.ComboBox comboBoxAlign3;
		private System.Windows.Forms.Button buttonFont3;
		private System.Windows.Forms.Button buttonColor3;
		private System.Windows.Forms.Label labelLines;
		private System.Windows.Forms.NumericUpDown numericUpDownLines;
		private System.Windows.Forms.Label labelBkg;
		private System.Windows.Forms.Button buttonBkgColor;
		private System.Windows.Forms.Label labelBorder;
		private System.Windows.Forms.Button buttonBorderColor;
		private System.Windows.Forms.ComboBox comboBoxBorder;
		private System.Windows.Forms.Label labelImage;
		private System.Windows.Forms.TextBox textBoxImage;
		private System.Windows.Forms.Button buttonImage;
		private System.Windows.Forms.Button buttonNoImage;
		private System.Windows.Forms.CheckBox checkBoxApplyImage;
		private System.Windows.Forms.CheckBox checkBoxStretch;
		private System.Windows.Forms.CheckBox checkBoxSquare;
		private System.Windows.Forms.Label labelCoverage;
		private System.Windows.Forms.NumericUpDown numericUpDownCoverage;
		private System.Windows.Forms.PictureBox pbPreview;
		public System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
	}
}
