namespace ControlLib.ProgramInterfaces
{
    partial class ProgInterface_3
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.columnPressType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnPressMacro = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnReleaseType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnReleaseMacro = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelPress = new System.Windows.Forms.Label();
            this.labelRelease = new System.Windows.Forms.Label();
            this.gridPress = new ControlLib.ProgramInterfaces.MacroGrid();
            this.gridRelease = new ControlLib.ProgramInterfaces.MacroGrid();
            this.tabControlMacroType = new System.Windows.Forms.TabControl();
            this.tabPageKeystrokes = new System.Windows.Forms.TabPage();
            this.tabPageText = new System.Windows.Forms.TabPage();
            this.tabPageShortcut = new System.Windows.Forms.TabPage();
            this.tabPageFunction = new System.Windows.Forms.TabPage();
            this.btnRecord = new System.Windows.Forms.Button();
            this.labelRecordstatus = new System.Windows.Forms.Label();
            this.buttonOSK = new System.Windows.Forms.Button();
            this.rbRecordKeys = new System.Windows.Forms.RadioButton();
            this.rbRecordDelays = new System.Windows.Forms.RadioButton();
            this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
            this.labelDelayUnit = new System.Windows.Forms.Label();
            this.checkBoxMakeBreak = new System.Windows.Forms.CheckBox();
            this.labelKeysHelp = new System.Windows.Forms.Label();
            this.textBoxTextMode = new System.Windows.Forms.TextBox();
            this.labelShortcut = new System.Windows.Forms.Label();
            this.textBoxShortcut = new System.Windows.Forms.TextBox();
            this.buttonBrowseFile = new System.Windows.Forms.Button();
            this.buttonBrowseDir = new System.Windows.Forms.Button();
            this.groupBoxURL = new System.Windows.Forms.GroupBox();
            this.radioButtonDefaultBrowser = new System.Windows.Forms.RadioButton();
            this.labelDefBrowser = new System.Windows.Forms.Label();
            this.radioButtonSpecificBrowser = new System.Windows.Forms.RadioButton();
            this.comboBoxBrowsers = new System.Windows.Forms.ComboBox();
            this.labelFunctions = new System.Windows.Forms.Label();
            this.comboBoxFunctions = new System.Windows.Forms.ComboBox();
            this.groupBoxFunction = new System.Windows.Forms.GroupBox();
            this.labelScrDesc = new System.Windows.Forms.Label();
            this.panelScriptlet = new System.Windows.Forms.Panel();
            this.lbltitle1 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.labelUnit1 = new System.Windows.Forms.Label();
            this.lbltitle2 = new System.Windows.Forms.Label();
            this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.labelUnit2 = new System.Windows.Forms.Label();
            this.lbltitle3 = new System.Windows.Forms.Label();
            this.numericUpDown3 = new System.Windows.Forms.NumericUpDown();
            this.labelUnit3 = new System.Windows.Forms.Label();
            this.lbltitle4 = new System.Windows.Forms.Label();
            this.numericUpDown4 = new System.Windows.Forms.NumericUpDown();
            this.labelUnit4 = new System.Windows.Forms.Label();
            this.lbltitle5 = new System.Windows.Forms.Label();
            this.numericUpDown5 = new System.Windows.Forms.NumericUpDown();
            this.labelUnit5 = new System.Windows.Forms.Label();
            this.lbltitle6 = new System.Windows.Forms.Label();
            this.numericUpDown6 = new System.Windows.Forms.NumericUpDown();
            this.labelUnit6 = new System.Windows.Forms.Label();
            this.txtFunctionText = new System.Windows.Forms.TextBox();
            this.txtFunctionText2 = new System.Windows.Forms.TextBox();
            this.btnPaste = new System.Windows.Forms.Button();
            this.buttonDelSelected = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.gridPress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRelease)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
            this.tabControlMacroType.SuspendLayout();
            this.tabPageKeystrokes.SuspendLayout();
            this.tabPageText.SuspendLayout();
            this.tabPageShortcut.SuspendLayout();
            this.tabPageFunction.SuspendLayout();
            this.groupBoxURL.SuspendLayout();
            this.groupBoxFunction.SuspendLayout();
            this.panelScriptlet.SuspendLayout();
            this.SuspendLayout();
            // 
            // columnPressType
            // 
            this.columnPressType.HeaderText = "Type";
            this.columnPressType.Name = "columnPressType";
            this.columnPressType.ReadOnly = true;
            this.columnPressType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.columnPressType.Width = 48;
            // 
            // columnPressMacro
            // 
            this.columnPressMacro.HeaderText = "Press Macro";
            this.columnPressMacro.Name = "columnPressMacro";
            this.columnPressMacro.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnPressMacro.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnReleaseType
            // 
            this.columnReleaseType.HeaderText = "Type";
            this.columnReleaseType.Name = "columnReleaseType";
            this.columnReleaseType.ReadOnly = true;
            this.columnReleaseType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.columnReleaseType.Width = 48;
            // 
            // columnReleaseMacro
            // 
            this.columnReleaseMacro.HeaderText = "Release Macro";
            this.columnReleaseMacro.Name = "columnReleaseMacro";
            this.columnReleaseMacro.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnReleaseMacro.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // labelPress
            // 
            this.labelPress.AutoSize = true;
            this.labelPress.Location = new System.Drawing.Point(8, 8);
            this.labelPress.Name = "labelPress";
            this.labelPress.Size = new System.Drawing.Size(88, 14);
            this.labelPress.TabIndex = 1;
            this.labelPress.Text = "On key press:";
            // 
            // labelRelease
            // 
            this.labelRelease.AutoSize = true;
            this.labelRelease.Location = new System.Drawing.Point(287, 8);
            this.labelRelease.Name = "labelRelease";
            this.labelRelease.Size = new System.Drawing.Size(96, 14);
            this.labelRelease.TabIndex = 2;
            this.labelRelease.Text = "On key release:";
            // 
            // gridPress
            // 
            this.gridPress.AllowUserToAddRows = false;
            this.gridPress.AllowUserToDeleteRows = false;
            this.gridPress.AllowUserToResizeRows = false;
            this.gridPress.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridPress.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridPress.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnPressType,
            this.columnPressMacro});
            this.gridPress.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridPress.Location = new System.Drawing.Point(8, 26);
            this.gridPress.MultiSelect = false;
            this.gridPress.Name = "gridPress";
            this.gridPress.ReadOnly = true;
            this.gridPress.RowHeadersVisible = false;
            this.gridPress.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridPress.Size = new System.Drawing.Size(270, 170);
            this.gridPress.TabIndex = 3;
            this.gridPress.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.gridPress.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
            this.gridPress.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.gridPress.CurrentCellChanged += new System.EventHandler(this.dataGridView_CurrentCellChanged);
            this.gridPress.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            this.gridPress.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseWheel);
            // 
            // gridRelease
            // 
            this.gridRelease.AllowUserToAddRows = false;
            this.gridRelease.AllowUserToDeleteRows = false;
            this.gridRelease.AllowUserToResizeRows = false;
            this.gridRelease.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridRelease.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridRelease.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnReleaseType,
            this.columnReleaseMacro});
            this.gridRelease.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridRelease.Location = new System.Drawing.Point(287, 26);
            this.gridRelease.MultiSelect = false;
            this.gridRelease.Name = "gridRelease";
            this.gridRelease.ReadOnly = true;
            this.gridRelease.RowHeadersVisible = false;
            this.gridRelease.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridRelease.Size = new System.Drawing.Size(270, 170);
            this.gridRelease.TabIndex = 4;
            this.gridRelease.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.gridRelease.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
            this.gridRelease.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.gridRelease.CurrentCellChanged += new System.EventHandler(this.dataGridView_CurrentCellChanged);
            this.gridRelease.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            this.gridRelease.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseWheel);
            // 
            // tabControlMacroType
            // 
            this.tabControlMacroType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlMacroType.Controls.Add(this.tabPageKeystrokes);
            this.tabControlMacroType.Controls.Add(this.tabPageText);
            this.tabControlMacroType.Controls.Add(this.tabPageShortcut);
            this.tabControlMacroType.Controls.Add(this.tabPageFunction);
            this.tabControlMacroType.Location = new System.Drawing.Point(8, 204);
            this.tabControlMacroType.Name = "tabControlMacroType";
            this.tabControlMacroType.SelectedIndex = 0;
            this.tabControlMacroType.Size = new System.Drawing.Size(549, 206);
            this.tabControlMacroType.TabIndex = 5;
            this.tabControlMacroType.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControlMacroType_Selecting);
            this.tabControlMacroType.SelectedIndexChanged += new System.EventHandler(this.tabControlMacroType_SelectedIndexChanged);
            // 
            // tabPageKeystrokes
            // 
            this.tabPageKeystrokes.Controls.Add(this.btnRecord);
            this.tabPageKeystrokes.Controls.Add(this.labelRecordstatus);
            this.tabPageKeystrokes.Controls.Add(this.buttonOSK);
            this.tabPageKeystrokes.Controls.Add(this.rbRecordKeys);
            this.tabPageKeystrokes.Controls.Add(this.rbRecordDelays);
            this.tabPageKeystrokes.Controls.Add(this.numericUpDownDelay);
            this.tabPageKeystrokes.Controls.Add(this.labelDelayUnit);
            this.tabPageKeystrokes.Controls.Add(this.checkBoxMakeBreak);
            this.tabPageKeystrokes.Controls.Add(this.labelKeysHelp);
            this.tabPageKeystrokes.Location = new System.Drawing.Point(4, 23);
            this.tabPageKeystrokes.Name = "tabPageKeystrokes";
            this.tabPageKeystrokes.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageKeystrokes.Size = new System.Drawing.Size(541, 179);
            this.tabPageKeystrokes.TabIndex = 6;
            this.tabPageKeystrokes.Text = "Keystrokes";
            this.tabPageKeystrokes.UseVisualStyleBackColor = true;
            // 
            // tabPageText
            // 
            this.tabPageText.Controls.Add(this.textBoxTextMode);
            this.tabPageText.Location = new System.Drawing.Point(4, 23);
            this.tabPageText.Name = "tabPageText";
            this.tabPageText.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageText.Size = new System.Drawing.Size(541, 179);
            this.tabPageText.TabIndex = 7;
            this.tabPageText.Text = "Text";
            this.tabPageText.UseVisualStyleBackColor = true;
            // 
            // tabPageShortcut
            // 
            this.tabPageShortcut.Controls.Add(this.labelShortcut);
            this.tabPageShortcut.Controls.Add(this.textBoxShortcut);
            this.tabPageShortcut.Controls.Add(this.buttonBrowseFile);
            this.tabPageShortcut.Controls.Add(this.buttonBrowseDir);
            this.tabPageShortcut.Controls.Add(this.groupBoxURL);
            this.tabPageShortcut.Location = new System.Drawing.Point(4, 23);
            this.tabPageShortcut.Name = "tabPageShortcut";
            this.tabPageShortcut.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageShortcut.Size = new System.Drawing.Size(541, 179);
            this.tabPageShortcut.TabIndex = 8;
            this.tabPageShortcut.Text = "Shortcut";
            this.tabPageShortcut.UseVisualStyleBackColor = true;
            // 
            // tabPageFunction
            // 
            this.tabPageFunction.Controls.Add(this.labelFunctions);
            this.tabPageFunction.Controls.Add(this.comboBoxFunctions);
            this.tabPageFunction.Controls.Add(this.groupBoxFunction);
            this.tabPageFunction.Location = new System.Drawing.Point(4, 23);
            this.tabPageFunction.Name = "tabPageFunction";
            this.tabPageFunction.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageFunction.Size = new System.Drawing.Size(541, 179);
            this.tabPageFunction.TabIndex = 9;
            this.tabPageFunction.Text = "Function";
            this.tabPageFunction.UseVisualStyleBackColor = true;
            // 
            // btnRecord
            // 
            this.btnRecord.Location = new System.Drawing.Point(8, 10);
            this.btnRecord.Name = "btnRecord";
            this.btnRecord.Size = new System.Drawing.Size(90, 27);
            this.btnRecord.TabIndex = 10;
            this.btnRecord.Text = "Record";
            this.btnRecord.UseVisualStyleBackColor = true;
            this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
            // 
            // labelRecordstatus
            // 
            this.labelRecordstatus.AutoSize = true;
            this.labelRecordstatus.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelRecordstatus.ForeColor = System.Drawing.Color.Blue;
            this.labelRecordstatus.Location = new System.Drawing.Point(108, 17);
            this.labelRecordstatus.Name = "labelRecordstatus";
            this.labelRecordstatus.Size = new System.Drawing.Size(100, 14);
            this.labelRecordstatus.TabIndex = 11;
            this.labelRecordstatus.Text = "Paused-Editable";
            // 
            // buttonOSK
            // 
            this.buttonOSK.Location = new System.Drawing.Point(393, 10);
            this.buttonOSK.Name = "buttonOSK";
            this.buttonOSK.Size = new System.Drawing.Size(140, 27);
            this.buttonOSK.TabIndex = 12;
            this.buttonOSK.Text = "On-screen &keyboard";
            this.buttonOSK.UseVisualStyleBackColor = true;
            this.buttonOSK.Click += new System.EventHandler(this.buttonOSK_Click);
            // 
            // rbRecordKeys
            // 
            this.rbRecordKeys.AutoSize = true;
            this.rbRecordKeys.Checked = true;
            this.rbRecordKeys.Location = new System.Drawing.Point(8, 48);
            this.rbRecordKeys.Name = "rbRecordKeys";
            this.rbRecordKeys.Size = new System.Drawing.Size(90, 18);
            this.rbRecordKeys.TabIndex = 13;
            this.rbRecordKeys.TabStop = true;
            this.rbRecordKeys.Text = "Record keys only";
            this.rbRecordKeys.UseVisualStyleBackColor = true;
            this.rbRecordKeys.CheckedChanged += new System.EventHandler(this.rbRecord_CheckedChanged);
            // 
            // rbRecordDelays
            // 
            this.rbRecordDelays.AutoSize = true;
            this.rbRecordDelays.Location = new System.Drawing.Point(8, 72);
            this.rbRecordDelays.Name = "rbRecordDelays";
            this.rbRecordDelays.Size = new System.Drawing.Size(170, 18);
            this.rbRecordDelays.TabIndex = 14;
            this.rbRecordDelays.Text = "Record keys with a delay of";
            this.rbRecordDelays.UseVisualStyleBackColor = true;
            this.rbRecordDelays.CheckedChanged += new System.EventHandler(this.rbRecord_CheckedChanged);
            // 
            // numericUpDownDelay
            // 
            this.numericUpDownDelay.Location = new System.Drawing.Point(190, 70);
            this.numericUpDownDelay.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownDelay.Name = "numericUpDownDelay";
            this.numericUpDownDelay.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownDelay.TabIndex = 15;
            this.numericUpDownDelay.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // labelDelayUnit
            // 
            this.labelDelayUnit.AutoSize = true;
            this.labelDelayUnit.Location = new System.Drawing.Point(266, 74);
            this.labelDelayUnit.Name = "labelDelayUnit";
            this.labelDelayUnit.Size = new System.Drawing.Size(80, 14);
            this.labelDelayUnit.TabIndex = 16;
            this.labelDelayUnit.Text = "ms between keys";
            // 
            // checkBoxMakeBreak
            // 
            this.checkBoxMakeBreak.AutoSize = true;
            this.checkBoxMakeBreak.Location = new System.Drawing.Point(8, 102);
            this.checkBoxMakeBreak.Name = "checkBoxMakeBreak";
            this.checkBoxMakeBreak.Size = new System.Drawing.Size(300, 18);
            this.checkBoxMakeBreak.TabIndex = 17;
            this.checkBoxMakeBreak.Text = "Put the release of the last key into the release macro";
            this.checkBoxMakeBreak.UseVisualStyleBackColor = true;
            this.checkBoxMakeBreak.CheckedChanged += new System.EventHandler(this.checkBoxMakeBreak_CheckedChanged);
            // 
            // labelKeysHelp
            // 
            this.labelKeysHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelKeysHelp.Location = new System.Drawing.Point(8, 132);
            this.labelKeysHelp.Name = "labelKeysHelp";
            this.labelKeysHelp.Size = new System.Drawing.Size(525, 40);
            this.labelKeysHelp.TabIndex = 18;
            this.labelKeysHelp.Text = "Click Record, then type the keys of the macro (↓ press, ↑ release). Pause to edit: select keys in the macro and press Delete.";
            // 
            // textBoxTextMode
            // 
            this.textBoxTextMode.AcceptsReturn = true;
            this.textBoxTextMode.AcceptsTab = true;
            this.textBoxTextMode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTextMode.Location = new System.Drawing.Point(8, 8);
            this.textBoxTextMode.Multiline = true;
            this.textBoxTextMode.Name = "textBoxTextMode";
            this.textBoxTextMode.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxTextMode.Size = new System.Drawing.Size(525, 163);
            this.textBoxTextMode.TabIndex = 19;
            this.textBoxTextMode.TextChanged += new System.EventHandler(this.textBoxTextMode_TextChanged);
            this.textBoxTextMode.Enter += new System.EventHandler(this.textBoxTextMode_Enter);
            this.textBoxTextMode.Leave += new System.EventHandler(this.textBoxTextMode_Leave);
            this.textBoxTextMode.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textBoxTextMode_MouseClick);
            // 
            // labelShortcut
            // 
            this.labelShortcut.AutoSize = true;
            this.labelShortcut.Location = new System.Drawing.Point(8, 10);
            this.labelShortcut.Name = "labelShortcut";
            this.labelShortcut.Size = new System.Drawing.Size(200, 14);
            this.labelShortcut.TabIndex = 20;
            this.labelShortcut.Text = "File, folder or web address to open:";
            // 
            // textBoxShortcut
            // 
            this.textBoxShortcut.AllowDrop = true;
            this.textBoxShortcut.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxShortcut.Location = new System.Drawing.Point(8, 28);
            this.textBoxShortcut.Name = "textBoxShortcut";
            this.textBoxShortcut.Size = new System.Drawing.Size(525, 20);
            this.textBoxShortcut.TabIndex = 21;
            this.textBoxShortcut.TextChanged += new System.EventHandler(this.textBoxShortcut_TextChanged);
            this.textBoxShortcut.DragDrop += new System.Windows.Forms.DragEventHandler(this.textBoxShortcut_DragDrop);
            this.textBoxShortcut.DragOver += new System.Windows.Forms.DragEventHandler(this.textBoxShortcut_DragOver);
            this.textBoxShortcut.Enter += new System.EventHandler(this.textBoxShortcut_Enter);
            this.textBoxShortcut.Leave += new System.EventHandler(this.textBoxShortcut_Leave);
            this.textBoxShortcut.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textBoxShortcut_MouseClick);
            // 
            // buttonBrowseFile
            // 
            this.buttonBrowseFile.Location = new System.Drawing.Point(8, 54);
            this.buttonBrowseFile.Name = "buttonBrowseFile";
            this.buttonBrowseFile.Size = new System.Drawing.Size(110, 25);
            this.buttonBrowseFile.TabIndex = 22;
            this.buttonBrowseFile.Text = "Browse &File...";
            this.buttonBrowseFile.UseVisualStyleBackColor = true;
            this.buttonBrowseFile.Click += new System.EventHandler(this.buttonBrowseFile_Click);
            // 
            // buttonBrowseDir
            // 
            this.buttonBrowseDir.Location = new System.Drawing.Point(124, 54);
            this.buttonBrowseDir.Name = "buttonBrowseDir";
            this.buttonBrowseDir.Size = new System.Drawing.Size(110, 25);
            this.buttonBrowseDir.TabIndex = 23;
            this.buttonBrowseDir.Text = "Browse F&older...";
            this.buttonBrowseDir.UseVisualStyleBackColor = true;
            this.buttonBrowseDir.Click += new System.EventHandler(this.buttonBrowseDir_Click);
            // 
            // groupBoxURL
            // 
            this.groupBoxURL.Controls.Add(this.radioButtonDefaultBrowser);
            this.groupBoxURL.Controls.Add(this.labelDefBrowser);
            this.groupBoxURL.Controls.Add(this.radioButtonSpecificBrowser);
            this.groupBoxURL.Controls.Add(this.comboBoxBrowsers);
            this.groupBoxURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxURL.Location = new System.Drawing.Point(8, 86);
            this.groupBoxURL.Name = "groupBoxURL";
            this.groupBoxURL.Size = new System.Drawing.Size(525, 80);
            this.groupBoxURL.TabIndex = 24;
            this.groupBoxURL.TabStop = false;
            this.groupBoxURL.Text = "Open the web address with";
            // 
            // radioButtonDefaultBrowser
            // 
            this.radioButtonDefaultBrowser.AutoSize = true;
            this.radioButtonDefaultBrowser.Checked = true;
            this.radioButtonDefaultBrowser.Enabled = false;
            this.radioButtonDefaultBrowser.Location = new System.Drawing.Point(10, 20);
            this.radioButtonDefaultBrowser.Name = "radioButtonDefaultBrowser";
            this.radioButtonDefaultBrowser.Size = new System.Drawing.Size(110, 18);
            this.radioButtonDefaultBrowser.TabIndex = 25;
            this.radioButtonDefaultBrowser.TabStop = true;
            this.radioButtonDefaultBrowser.Text = "Default browser";
            this.radioButtonDefaultBrowser.UseVisualStyleBackColor = true;
            this.radioButtonDefaultBrowser.CheckedChanged += new System.EventHandler(this.radioButtonDefaultBrowser_CheckedChanged);
            // 
            // labelDefBrowser
            // 
            this.labelDefBrowser.AutoSize = true;
            this.labelDefBrowser.Enabled = false;
            this.labelDefBrowser.Location = new System.Drawing.Point(140, 22);
            this.labelDefBrowser.Name = "labelDefBrowser";
            this.labelDefBrowser.Size = new System.Drawing.Size(0, 14);
            this.labelDefBrowser.TabIndex = 26;
            // 
            // radioButtonSpecificBrowser
            // 
            this.radioButtonSpecificBrowser.AutoSize = true;
            this.radioButtonSpecificBrowser.Enabled = false;
            this.radioButtonSpecificBrowser.Location = new System.Drawing.Point(10, 46);
            this.radioButtonSpecificBrowser.Name = "radioButtonSpecificBrowser";
            this.radioButtonSpecificBrowser.Size = new System.Drawing.Size(70, 18);
            this.radioButtonSpecificBrowser.TabIndex = 27;
            this.radioButtonSpecificBrowser.Text = "Browser:";
            this.radioButtonSpecificBrowser.UseVisualStyleBackColor = true;
            this.radioButtonSpecificBrowser.CheckedChanged += new System.EventHandler(this.radioButtonSpecificBrowser_CheckedChanged);
            // 
            // comboBoxBrowsers
            // 
            this.comboBoxBrowsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBrowsers.Enabled = false;
            this.comboBoxBrowsers.FormattingEnabled = true;
            this.comboBoxBrowsers.Location = new System.Drawing.Point(140, 44);
            this.comboBoxBrowsers.Name = "comboBoxBrowsers";
            this.comboBoxBrowsers.Size = new System.Drawing.Size(250, 22);
            this.comboBoxBrowsers.TabIndex = 28;
            this.comboBoxBrowsers.SelectedValueChanged += new System.EventHandler(this.comboBoxBrowsers_SelectedValueChanged);
            // 
            // labelFunctions
            // 
            this.labelFunctions.AutoSize = true;
            this.labelFunctions.Location = new System.Drawing.Point(8, 10);
            this.labelFunctions.Name = "labelFunctions";
            this.labelFunctions.Size = new System.Drawing.Size(55, 14);
            this.labelFunctions.TabIndex = 29;
            this.labelFunctions.Text = "Function:";
            // 
            // comboBoxFunctions
            // 
            this.comboBoxFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFunctions.FormattingEnabled = true;
            this.comboBoxFunctions.Location = new System.Drawing.Point(70, 7);
            this.comboBoxFunctions.Name = "comboBoxFunctions";
            this.comboBoxFunctions.Size = new System.Drawing.Size(300, 22);
            this.comboBoxFunctions.TabIndex = 30;
            this.comboBoxFunctions.SelectionChangeCommitted += new System.EventHandler(this.comboBoxFunctions_SelectionChangeCommitted);
            // 
            // groupBoxFunction
            // 
            this.groupBoxFunction.Controls.Add(this.labelScrDesc);
            this.groupBoxFunction.Controls.Add(this.panelScriptlet);
            this.groupBoxFunction.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFunction.Location = new System.Drawing.Point(8, 34);
            this.groupBoxFunction.Name = "groupBoxFunction";
            this.groupBoxFunction.Size = new System.Drawing.Size(525, 140);
            this.groupBoxFunction.TabIndex = 31;
            this.groupBoxFunction.TabStop = false;
            this.groupBoxFunction.Text = "Add Function";
            // 
            // labelScrDesc
            // 
            this.labelScrDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelScrDesc.Location = new System.Drawing.Point(8, 16);
            this.labelScrDesc.Name = "labelScrDesc";
            this.labelScrDesc.Size = new System.Drawing.Size(509, 28);
            this.labelScrDesc.TabIndex = 32;
            // 
            // panelScriptlet
            // 
            this.panelScriptlet.Controls.Add(this.lbltitle1);
            this.panelScriptlet.Controls.Add(this.numericUpDown1);
            this.panelScriptlet.Controls.Add(this.labelUnit1);
            this.panelScriptlet.Controls.Add(this.lbltitle2);
            this.panelScriptlet.Controls.Add(this.numericUpDown2);
            this.panelScriptlet.Controls.Add(this.labelUnit2);
            this.panelScriptlet.Controls.Add(this.lbltitle3);
            this.panelScriptlet.Controls.Add(this.numericUpDown3);
            this.panelScriptlet.Controls.Add(this.labelUnit3);
            this.panelScriptlet.Controls.Add(this.lbltitle4);
            this.panelScriptlet.Controls.Add(this.numericUpDown4);
            this.panelScriptlet.Controls.Add(this.labelUnit4);
            this.panelScriptlet.Controls.Add(this.lbltitle5);
            this.panelScriptlet.Controls.Add(this.numericUpDown5);
            this.panelScriptlet.Controls.Add(this.labelUnit5);
            this.panelScriptlet.Controls.Add(this.lbltitle6);
            this.panelScriptlet.Controls.Add(this.numericUpDown6);
            this.panelScriptlet.Controls.Add(this.labelUnit6);
            this.panelScriptlet.Controls.Add(this.txtFunctionText);
            this.panelScriptlet.Controls.Add(this.txtFunctionText2);
            this.panelScriptlet.Controls.Add(this.btnPaste);
            this.panelScriptlet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelScriptlet.Location = new System.Drawing.Point(6, 46);
            this.panelScriptlet.Name = "panelScriptlet";
            this.panelScriptlet.Size = new System.Drawing.Size(513, 88);
            this.panelScriptlet.TabIndex = 33;
            // 
            // lbltitle1
            // 
            this.lbltitle1.AutoSize = true;
            this.lbltitle1.Location = new System.Drawing.Point(4, 8);
            this.lbltitle1.Name = "lbltitle1";
            this.lbltitle1.Size = new System.Drawing.Size(40, 14);
            this.lbltitle1.TabIndex = 34;
            this.lbltitle1.Text = "Value 1";
            this.lbltitle1.Visible = false;
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(94, 6);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown1.TabIndex = 35;
            this.numericUpDown1.Visible = false;
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.FuncNumericUpDown_ValueChanged);
            this.numericUpDown1.Enter += new System.EventHandler(this.numericUpDown_Enter);
            this.numericUpDown1.Leave += new System.EventHandler(this.numericUpDown_Leave);
            // 
            // labelUnit1
            // 
            this.labelUnit1.AutoSize = true;
            this.labelUnit1.Location = new System.Drawing.Point(179, 8);
            this.labelUnit1.Name = "labelUnit1";
            this.labelUnit1.Size = new System.Drawing.Size(0, 14);
            this.labelUnit1.TabIndex = 36;
            this.labelUnit1.Visible = false;
            // 
            // lbltitle2
            // 
            this.lbltitle2.AutoSize = true;
            this.lbltitle2.Location = new System.Drawing.Point(4, 35);
            this.lbltitle2.Name = "lbltitle2";
            this.lbltitle2.Size = new System.Drawing.Size(40, 14);
            this.lbltitle2.TabIndex = 37;
            this.lbltitle2.Text = "Value 2";
            this.lbltitle2.Visible = false;
            // 
            // numericUpDown2
            // 
            this.numericUpDown2.Location = new System.Drawing.Point(94, 33);
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown2.TabIndex = 38;
            this.numericUpDown2.Visible = false;
            this.numericUpDown2.ValueChanged += new System.EventHandler(this.FuncNumericUpDown_ValueChanged);
            this.numericUpDown2.Enter += new System.EventHandler(this.numericUpDown_Enter);
            this.numericUpDown2.Leave += new System.EventHandler(this.numericUpDown_Leave);
            // 
            // labelUnit2
            // 
            this.labelUnit2.AutoSize = true;
            this.labelUnit2.Location = new System.Drawing.Point(179, 35);
            this.labelUnit2.Name = "labelUnit2";
            this.labelUnit2.Size = new System.Drawing.Size(0, 14);
            this.labelUnit2.TabIndex = 39;
            this.labelUnit2.Visible = false;
            // 
            // lbltitle3
            // 
            this.lbltitle3.AutoSize = true;
            this.lbltitle3.Location = new System.Drawing.Point(4, 62);
            this.lbltitle3.Name = "lbltitle3";
            this.lbltitle3.Size = new System.Drawing.Size(40, 14);
            this.lbltitle3.TabIndex = 40;
            this.lbltitle3.Text = "Value 3";
            this.lbltitle3.Visible = false;
            // 
            // numericUpDown3
            // 
            this.numericUpDown3.Location = new System.Drawing.Point(94, 60);
            this.numericUpDown3.Name = "numericUpDown3";
            this.numericUpDown3.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown3.TabIndex = 41;
            this.numericUpDown3.Visible = false;
            this.numericUpDown3.ValueChanged += new System.EventHandler(this.FuncNumericUpDown_ValueChanged);
            this.numericUpDown3.Enter += new System.EventHandler(this.numericUpDown_Enter);
            this.numericUpDown3.Leave += new System.EventHandler(this.numericUpDown_Leave);
            // 
            // labelUnit3
            // 
            this.labelUnit3.AutoSize = true;
            this.labelUnit3.Location = new System.Drawing.Point(179, 62);
            this.labelUnit3.Name = "labelUnit3";
            this.labelUnit3.Size = new System.Drawing.Size(0, 14);
            this.labelUnit3.TabIndex = 42;
            this.labelUnit3.Visible = false;
            // 
            // lbltitle4
            // 
            this.lbltitle4.AutoSize = true;
            this.lbltitle4.Location = new System.Drawing.Point(270, 8);
            this.lbltitle4.Name = "lbltitle4";
            this.lbltitle4.Size = new System.Drawing.Size(40, 14);
            this.lbltitle4.TabIndex = 43;
            this.lbltitle4.Text = "Value 4";
            this.lbltitle4.Visible = false;
            // 
            // numericUpDown4
            // 
            this.numericUpDown4.Location = new System.Drawing.Point(360, 6);
            this.numericUpDown4.Name = "numericUpDown4";
            this.numericUpDown4.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown4.TabIndex = 44;
            this.numericUpDown4.Visible = false;
            this.numericUpDown4.ValueChanged += new System.EventHandler(this.FuncNumericUpDown_ValueChanged);
            this.numericUpDown4.Enter += new System.EventHandler(this.numericUpDown_Enter);
            this.numericUpDown4.Leave += new System.EventHandler(this.numericUpDown_Leave);
            // 
            // labelUnit4
            // 
            this.labelUnit4.AutoSize = true;
            this.labelUnit4.Location = new System.Drawing.Point(445, 8);
            this.labelUnit4.Name = "labelUnit4";
            this.labelUnit4.Size = new System.Drawing.Size(0, 14);
            this.labelUnit4.TabIndex = 45;
            this.labelUnit4.Visible = false;
            // 
            // lbltitle5
            // 
            this.lbltitle5.AutoSize = true;
            this.lbltitle5.Location = new System.Drawing.Point(270, 35);
            this.lbltitle5.Name = "lbltitle5";
            this.lbltitle5.Size = new System.Drawing.Size(40, 14);
            this.lbltitle5.TabIndex = 46;
            this.lbltitle5.Text = "Value 5";
            this.lbltitle5.Visible = false;
            // 
            // numericUpDown5
            // 
            this.numericUpDown5.Location = new System.Drawing.Point(360, 33);
            this.numericUpDown5.Name = "numericUpDown5";
            this.numericUpDown5.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown5.TabIndex = 47;
            this.numericUpDown5.Visible = false;
            this.numericUpDown5.ValueChanged += new System.EventHandler(this.FuncNumericUpDown_ValueChanged);
            this.numericUpDown5.Enter += new System.EventHandler(this.numericUpDown_Enter);
            this.numericUpDown5.Leave += new System.EventHandler(this.numericUpDown_Leave);
            // 
            // labelUnit5
            // 
            this.labelUnit5.AutoSize = true;
            this.labelUnit5.Location = new System.Drawing.Point(445, 35);
            this.labelUnit5.Name = "labelUnit5";
            this.labelUnit5.Size = new System.Drawing.Size(0, 14);
            this.labelUnit5.TabIndex = 48;
            this.labelUnit5.Visible = false;
            // 
            // lbltitle6
            // 
            this.lbltitle6.AutoSize = true;
            this.lbltitle6.Location = new System.Drawing.Point(270, 62);
            this.lbltitle6.Name = "lbltitle6";
            this.lbltitle6.Size = new System.Drawing.Size(40, 14);
            this.lbltitle6.TabIndex = 49;
            this.lbltitle6.Text = "Value 6";
            this.lbltitle6.Visible = false;
            // 
            // numericUpDown6
            // 
            this.numericUpDown6.Location = new System.Drawing.Point(360, 60);
            this.numericUpDown6.Name = "numericUpDown6";
            this.numericUpDown6.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown6.TabIndex = 50;
            this.numericUpDown6.Visible = false;
            this.numericUpDown6.ValueChanged += new System.EventHandler(this.FuncNumericUpDown_ValueChanged);
            this.numericUpDown6.Enter += new System.EventHandler(this.numericUpDown_Enter);
            this.numericUpDown6.Leave += new System.EventHandler(this.numericUpDown_Leave);
            // 
            // labelUnit6
            // 
            this.labelUnit6.AutoSize = true;
            this.labelUnit6.Location = new System.Drawing.Point(445, 62);
            this.labelUnit6.Name = "labelUnit6";
            this.labelUnit6.Size = new System.Drawing.Size(0, 14);
            this.labelUnit6.TabIndex = 51;
            this.labelUnit6.Visible = false;
            // 
            // txtFunctionText
            // 
            this.txtFunctionText.Location = new System.Drawing.Point(94, 6);
            this.txtFunctionText.Name = "txtFunctionText";
            this.txtFunctionText.Size = new System.Drawing.Size(250, 20);
            this.txtFunctionText.TabIndex = 52;
            this.txtFunctionText.Visible = false;
            this.txtFunctionText.TextChanged += new System.EventHandler(this.FuncTextBox_TextChanged);
            // 
            // txtFunctionText2
            // 
            this.txtFunctionText2.Location = new System.Drawing.Point(94, 33);
            this.txtFunctionText2.Name = "txtFunctionText2";
            this.txtFunctionText2.Size = new System.Drawing.Size(250, 20);
            this.txtFunctionText2.TabIndex = 53;
            this.txtFunctionText2.Visible = false;
            this.txtFunctionText2.TextChanged += new System.EventHandler(this.FuncTextBox_TextChanged);
            // 
            // btnPaste
            // 
            this.btnPaste.Location = new System.Drawing.Point(4, 60);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(160, 23);
            this.btnPaste.TabIndex = 54;
            this.btnPaste.Text = "&Paste X,Y from clipboard";
            this.btnPaste.UseVisualStyleBackColor = true;
            this.btnPaste.Visible = false;
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // buttonDelSelected
            // 
            this.buttonDelSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelSelected.Location = new System.Drawing.Point(8, 418);
            this.buttonDelSelected.Name = "buttonDelSelected";
            this.buttonDelSelected.Size = new System.Drawing.Size(110, 25);
            this.buttonDelSelected.TabIndex = 55;
            this.buttonDelSelected.Text = "&Delete Selected";
            this.buttonDelSelected.UseVisualStyleBackColor = true;
            this.buttonDelSelected.Click += new System.EventHandler(this.buttonDelSelected_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Enabled = false;
            this.buttonSave.Location = new System.Drawing.Point(366, 418);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(90, 25);
            this.buttonSave.TabIndex = 56;
            this.buttonSave.Text = "&Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(467, 418);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 25);
            this.buttonCancel.TabIndex = 57;
            this.buttonCancel.Text = "&Close";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ProgInterface_3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(565, 452);
            this.Controls.Add(this.labelPress);
            this.Controls.Add(this.labelRelease);
            this.Controls.Add(this.gridPress);
            this.Controls.Add(this.gridRelease);
            this.Controls.Add(this.tabControlMacroType);
            this.Controls.Add(this.buttonDelSelected);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.MinimumSize = new System.Drawing.Size(581, 491);
            this.Name = "ProgInterface_3";
            this.ShowInTaskbar = false;
            this.Text = "Program Key";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgInterface_3_FormClosing);
            this.Load += new System.EventHandler(this.ProgInterface_3_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridPress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRelease)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
            this.tabControlMacroType.ResumeLayout(false);
            this.tabControlMacroType.PerformLayout();
            this.tabPageKeystrokes.ResumeLayout(false);
            this.tabPageKeystrokes.PerformLayout();
            this.tabPageText.ResumeLayout(false);
            this.tabPageText.PerformLayout();
            this.tabPageShortcut.ResumeLayout(false);
            this.tabPageShortcut.PerformLayout();
            this.tabPageFunction.ResumeLayout(false);
            this.tabPageFunction.PerformLayout();
            this.groupBoxURL.ResumeLayout(false);
            this.groupBoxURL.PerformLayout();
            this.groupBoxFunction.ResumeLayout(false);
            this.groupBoxFunction.PerformLayout();
            this.panelScriptlet.ResumeLayout(false);
            this.panelScriptlet.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridViewTextBoxColumn columnPressType;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnPressMacro;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnReleaseType;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnReleaseMacro;
        private System.Windows.Forms.Label labelPress;
        private System.Windows.Forms.Label labelRelease;
        private ControlLib.ProgramInterfaces.MacroGrid gridPress;
        private ControlLib.ProgramInterfaces.MacroGrid gridRelease;
        private System.Windows.Forms.TabControl tabControlMacroType;
        private System.Windows.Forms.TabPage tabPageKeystrokes;
        private System.Windows.Forms.TabPage tabPageText;
        private System.Windows.Forms.TabPage tabPageShortcut;
        private System.Windows.Forms.TabPage tabPageFunction;
        private System.Windows.Forms.Button btnRecord;
        private System.Windows.Forms.Label labelRecordstatus;
        private System.Windows.Forms.Button buttonOSK;
        private System.Windows.Forms.RadioButton rbRecordKeys;
        private System.Windows.Forms.RadioButton rbRecordDelays;
        private System.Windows.Forms.NumericUpDown numericUpDownDelay;
        private System.Windows.Forms.Label labelDelayUnit;
        private System.Windows.Forms.CheckBox checkBoxMakeBreak;
        private System.Windows.Forms.Label labelKeysHelp;
        private System.Windows.Forms.TextBox textBoxTextMode;
        private System.Windows.Forms.Label labelShortcut;
        private System.Windows.Forms.TextBox textBoxShortcut;
        private System.Windows.Forms.Button buttonBrowseFile;
        private System.Windows.Forms.Button buttonBrowseDir;
        private System.Windows.Forms.GroupBox groupBoxURL;
        private System.Windows.Forms.RadioButton radioButtonDefaultBrowser;
        private System.Windows.Forms.Label labelDefBrowser;
        private System.Windows.Forms.RadioButton radioButtonSpecificBrowser;
        private System.Windows.Forms.ComboBox comboBoxBrowsers;
        private System.Windows.Forms.Label labelFunctions;
        private System.Windows.Forms.ComboBox comboBoxFunctions;
        private System.Windows.Forms.GroupBox groupBoxFunction;
        private System.Windows.Forms.Label labelScrDesc;
        private System.Windows.Forms.Panel panelScriptlet;
        private System.Windows.Forms.Label lbltitle1;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label labelUnit1;
        private System.Windows.Forms.Label lbltitle2;
        private System.Windows.Forms.NumericUpDown numericUpDown2;
        private System.Windows.Forms.Label labelUnit2;
        private System.Windows.Forms.Label lbltitle3;
        private System.Windows.Forms.NumericUpDown numericUpDown3;
        private System.Windows.Forms.Label labelUnit3;
        private System.Windows.Forms.Label lbltitle4;
        private System.Windows.Forms.NumericUpDown numericUpDown4;
        private System.Windows.Forms.Label labelUnit4;
        private System.Windows.Forms.Label lbltitle5;
        private System.Windows.Forms.NumericUpDown numericUpDown5;
        private System.Windows.Forms.Label labelUnit5;
        private System.Windows.Forms.Label lbltitle6;
        private System.Windows.Forms.NumericUpDown numericUpDown6;
        private System.Windows.Forms.Label labelUnit6;
        private System.Windows.Forms.TextBox txtFunctionText;
        private System.Windows.Forms.TextBox txtFunctionText2;
        private System.Windows.Forms.Button btnPaste;
        private System.Windows.Forms.Button buttonDelSelected;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Timer timer1;
    }
}
