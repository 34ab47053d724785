namespace MW3r
{
	partial class FormMain
	{
		private System.Windows.Forms.Timer timerProgInterface;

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
			this.sysTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStripSysTray = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem_Header = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Version = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Exit = new System.Windows.Forms.ToolStripMenuItem();
			this.fsw_plugin = new System.IO.FileSystemWatcher();
			this.txtThreadSafe = new System.Windows.Forms.TextBox();
			this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
			this.timerProgInterface = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStripSysTray.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fsw_plugin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
			this.SuspendLayout();
			// 
			// sysTrayIcon
			// 
			this.sysTrayIcon.ContextMenuStrip = this.contextMenuStripSysTray;
			this.sysTrayIcon.Text = "MacroWorks 3.1";
			this.sysTrayIcon.Visible = true;
			this.sysTrayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.sysTrayIcon_MouseClick);
			this.sysTrayIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.sysTrayIcon_MouseDoubleClick);
			// 
			// contextMenuStripSysTray
			// 
			this.contextMenuStripSysTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItem_Header,
			this.toolStripSeparator1,
			this.toolStripSeparator2,
			this.toolStripMenuItem_About,
			this.toolStripSeparator3,
			this.toolStripMenuItem_Version,
			this.toolStripSeparator12,
			this.toolStripMenuItem_Exit});
			this.contextMenuStripSysTray.Name = "contextMenuStripSysTray";
			this.contextMenuStripSysTray.Size = new System.Drawing.Size(181, 132);
			// 
			// toolStripMenuItem_Header
			// 
			this.toolStripMenuItem_Header.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			this.toolStripMenuItem_Header.Name = "toolStripMenuItem_Header";
			this.toolStripMenuItem_Header.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItem_Header.Text = "MacroWorks 3.1";
			this.toolStripMenuItem_Header.Click += new System.EventHandler(this.toolStripMenuItem_Header_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(177, 6);
			// 
			// toolStripMenuItem_About
			// 
			this.toolStripMenuItem_About.Name = "toolStripMenuItem_About";
			this.toolStripMenuItem_About.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItem_About.Text = "About";
			this.toolStripMenuItem_About.Click += new System.EventHandler(this.toolStripMenuItem_About_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(177, 6);
			// 
			// toolStripMenuItem_Version
			// 
			this.toolStripMenuItem_Version.Enabled = false;
			this.toolStripMenuItem_Version.Name = "toolStripMenuItem_Version";
			this.toolStripMenuItem_Version.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItem_Version.Text = "Version";
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			this.toolStripSeparator12.Size = new System.Drawing.Size(177, 6);
			// 
			// toolStripMenuItem_Exit
			// 
			this.toolStripMenuItem_Exit.Name = "toolStripMenuItem_Exit";
			this.toolStripMenuItem_Exit.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItem_Exit.Text = "Exit";
			this.toolStripMenuItem_Exit.Click += new System.EventHandler(this.toolStripMenuItem_Exit_Click);
			// 
			// fsw_plugin
			// 
			this.fsw_plugin.EnableRaisingEvents = true;
			this.fsw_plugin.Filter = "*.dll";
			this.fsw_plugin.SynchronizingObject = this;
			this.fsw_plugin.Changed += new System.IO.FileSystemEventHandler(this.fsw_plugin_Changed);
			this.fsw_plugin.Created += new System.IO.FileSystemEventHandler(this.fsw_plugin_Created);
			this.fsw_plugin.Deleted += new System.IO.FileSystemEventHandler(this.fsw_plugin_Deleted);
			this.fsw_plugin.Renamed += new System.IO.RenamedEventHandler(this.fsw_plugin_Renamed);
			// 
			// txtThreadSafe
			// 
			this.txtThreadSafe.Location = new System.Drawing.Point(12, 12);
			this.txtThreadSafe.Name = "txtThreadSafe";
			this.txtThreadSafe.Size = new System.Drawing.Size(100, 20);
			this.txtThreadSafe.TabIndex = 0;
			this.txtThreadSafe.Visible = false;
			this.txtThreadSafe.TextChanged += new System.EventHandler(this.txtThreadSafe_TextChanged);
			// 
			// fileSystemWatcher1
			// 
			this.fileSystemWatcher1.EnableRaisingEvents = true;
			this.fileSystemWatcher1.Filter = "launch.ini";
			this.fileSystemWatcher1.NotifyFilter = ((System.IO.NotifyFilters)((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.LastWrite)));
			this.fileSystemWatcher1.SynchronizingObject = this;
			this.fileSystemWatcher1.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcher1_Changed);
			this.fileSystemWatcher1.Created += new System.IO.FileSystemEventHandler(this.fileSystemWatcher1_Changed);
			// 
			// timerProgInterface
			// 
			this.timerProgInterface.Enabled = true;
			this.timerProgInterface.Tick += new System.EventHandler(this.timerProgInterface_Tick);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(124, 44);
			this.Controls.Add(this.txtThreadSafe);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FormMain";
			this.ShowInTaskbar = false;
			this.Text = "MacroWorks 3.1";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.contextMenuStripSysTray.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fsw_plugin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
