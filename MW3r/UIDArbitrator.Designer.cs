namespace MW3r
{
    partial class UIDArbitrator
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIDArbitrator));
            this.groupBoxConflict = new System.Windows.Forms.GroupBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeaderDevice = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderUID = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderRunning = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderConflicting = new System.Windows.Forms.ColumnHeader();
            this.labelmsg = new System.Windows.Forms.Label();
            this.textBoxUID = new System.Windows.Forms.TextBox();
            this.labelUID = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxConflict.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxConflict
            // 
            this.groupBoxConflict.Controls.Add(this.listView1);
            this.groupBoxConflict.Location = new System.Drawing.Point(12, 83);
            this.groupBoxConflict.Name = "groupBoxConflict";
            this.groupBoxConflict.Size = new System.Drawing.Size(375, 100);
            this.groupBoxConflict.TabIndex = 0;
            this.groupBoxConflict.TabStop = false;
            this.groupBoxConflict.Text = "Scripts";
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDevice,
            this.columnHeaderUID,
            this.columnHeaderRunning,
            this.columnHeaderConflicting});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.Location = new System.Drawing.Point(3, 16);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new System.Drawing.Size(369, 81);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnHeaderDevice
            // 
            this.columnHeaderDevice.Text = "Device";
            this.columnHeaderDevice.Width = 195;
            // 
            // columnHeaderUID
            // 
            this.columnHeaderUID.Text = "Unit ID";
            this.columnHeaderUID.Width = 50;
            // 
            // columnHeaderRunning
            // 
            this.columnHeaderRunning.Text = "Running";
            this.columnHeaderRunning.Width = 55;
            // 
            // columnHeaderConflicting
            // 
            this.columnHeaderConflicting.Text = "Conflict";
            this.columnHeaderConflicting.Width = 47;
            // 
            // labelmsg
            // 
            this.labelmsg.Location = new System.Drawing.Point(12, 9);
            this.labelmsg.Name = "labelmsg";
            this.labelmsg.Size = new System.Drawing.Size(372, 61);
            this.labelmsg.TabIndex = 1;
            this.labelmsg.Text = "label1";
            // 
            // textBoxUID
            // 
            this.textBoxUID.Location = new System.Drawing.Point(121, 189);
            this.textBoxUID.MaxLength = 3;
            this.textBoxUID.Name = "textBoxUID";
            this.textBoxUID.Size = new System.Drawing.Size(40, 20);
            this.textBoxUID.TabIndex = 43;
            this.textBoxUID.TextChanged += new System.EventHandler(this.textBoxUID_TextChanged);
            this.textBoxUID.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxUID_KeyPress);
            // 
            // labelUID
            // 
            this.labelUID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelUID.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUID.Location = new System.Drawing.Point(12, 191);
            this.labelUID.Name = "labelUID";
            this.labelUID.Size = new System.Drawing.Size(116, 17);
            this.labelUID.TabIndex = 42;
            this.labelUID.Text = "Selected Unit ID: ";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(231, 187);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 44;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(166, 191);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 16);
            this.label1.TabIndex = 45;
            this.label1.Text = "(1 - 255)";
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 0;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.ShowAlways = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(312, 187);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 46;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // UIDArbitrator
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 219);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxUID);
            this.Controls.Add(this.labelUID);
            this.Controls.Add(this.labelmsg);
            this.Controls.Add(this.groupBoxConflict);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UIDArbitrator";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Unit ID Conflict";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UIDArbitrator_FormClosing);
            this.groupBoxConflict.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBoxConflict;
        private System.Windows.Forms.Label labelmsg;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeaderDevice;
        private System.Windows.Forms.ColumnHeader columnHeaderUID;
        private System.Windows.Forms.ColumnHeader columnHeaderRunning;
        private System.Windows.Forms.ColumnHeader columnHeaderConflicting;
        private System.Windows.Forms.TextBox textBoxUID;
        private System.Windows.Forms.Label labelUID;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button buttonCancel;
    }
}
