using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace MW3r {
	public partial class MainGUI : System.Windows.Forms.Form {
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MW3r.MainGUI));
			this.menuStripTop = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ImporttoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AssignScrtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.ReadDevicetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.WriteTotoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
			this.LegendtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemPrintLegends = new System.Windows.Forms.ToolStripMenuItem();
			this.PrintPrecutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.singleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.singleprintWithPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.singleprintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wideprintWithPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wideprintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tallprintWithPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tallprintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quadprintWithPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quadprintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
			this.importLegendsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportLegendsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearAllLegendsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.CloseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.modeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.swModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hwResidentModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LargeKeyWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.keyBlankerWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unicodeHelperToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptAnalyzerConverterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenMyScriptstoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDeviceFinder = new System.Windows.Forms.ToolStripMenuItem();
			this.BlinkDevicetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.getDeviceFoldersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MouseUtilitytoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.absoluteMouseUtilityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.xkeysBacklightUtilityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CharacterMaptoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setFlashFrequencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportMacroListcsvToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unitIDChangerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.endpointsPIDChangerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hWMacrosToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disableSetLEDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disableLayerIndicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.installMIDIDriverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resetToFactoryDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyEntireLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteEntireLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.trackballSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.changeToKVMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LayoutViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LabelsViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MacroListViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.UnitDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.ScrCodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.RotatetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpMeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DeviceSpecificHelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.advancedHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.CheckUpdateStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutMacroworks3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.labelDevice = new System.Windows.Forms.Label();
			this.labeLayer = new System.Windows.Forms.Label();
			this.labelApp = new System.Windows.Forms.Label();
			this.tabControlDevice = new System.Windows.Forms.TabControl();
			this.tabPageLayout = new System.Windows.Forms.TabPage();
			this.IM = new ControlLib.ImageMap();
			this.tabPageLabels = new System.Windows.Forms.TabPage();
			this.panelLabelView = new System.Windows.Forms.Panel();
			this.IMFull = new ControlLib.ImageMap();
			this.tabPageMacroList = new System.Windows.Forms.TabPage();
			this.dgwList = new System.Windows.Forms.DataGridView();
			this.tabPageUnitData = new System.Windows.Forms.TabPage();
			this.groupBoxBacklight = new System.Windows.Forms.GroupBox();
			this.LblBacklights = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxBank2 = new System.Windows.Forms.CheckBox();
			this.checkBoxBank1 = new System.Windows.Forms.CheckBox();
			this.numericUpDownBank2 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownBank1 = new System.Windows.Forms.NumericUpDown();
			this.labelBank2 = new System.Windows.Forms.Label();
			this.labelBank1 = new System.Windows.Forms.Label();
			this.buttonSaveBacklighting = new System.Windows.Forms.Button();
			this.groupBoxScriptInfo = new System.Windows.Forms.GroupBox();
			this.labelScrDesc = new System.Windows.Forms.Label();
			this.labelstartdate = new System.Windows.Forms.Label();
			this.buttonScrInfoEdit = new System.Windows.Forms.Button();
			this.labellastupdated = new System.Windows.Forms.Label();
			this.labelScrName = new System.Windows.Forms.Label();
			this.groupBoxEndPoint = new System.Windows.Forms.GroupBox();
			this.labelEndpoint5 = new System.Windows.Forms.Label();
			this.labelEndpoint6 = new System.Windows.Forms.Label();
			this.labelEndpoint3 = new System.Windows.Forms.Label();
			this.labelEndpoint4 = new System.Windows.Forms.Label();
			this.labelEndpoint2 = new System.Windows.Forms.Label();
			this.labelEndpoint1 = new System.Windows.Forms.Label();
			this.buttonChangeEndpoint = new System.Windows.Forms.Button();
			this.labelEndPointDesc = new System.Windows.Forms.Label();
			this.GroupBoxDev = new System.Windows.Forms.GroupBox();
			this.labelSiliconID = new System.Windows.Forms.Label();
			this.buttonuidchange = new System.Windows.Forms.Button();
			this.labelUID = new System.Windows.Forms.Label();
			this.labelFirmware = new System.Windows.Forms.Label();
			this.labelPID = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabelError = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabelMode = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
			this.toolStripStatusLabelKeyboardLanguage = new System.Windows.Forms.ToolStripStatusLabel();
			this.timerMain = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStripIM = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripSeparator0 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemCut = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemRestrict = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemUnrestrict = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemRestrictAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemUnRestrictAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDelAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDelSW = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDelHW = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDelLabels = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemApplyLK = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemRemoveLK = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemBlocker = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemUnblocker = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.panelTop = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxDevice = new ControlLib.ComboBoxEx();
			this.comboBoxLayer = new ControlLib.ComboBoxEx();
			this.comboBoxApp = new ControlLib.ComboBoxEx();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.fileSystemWatcher2 = new System.IO.FileSystemWatcher();
			this.menuStripTop.SuspendLayout();
			this.tabControlDevice.SuspendLayout();
			this.tabPageLayout.SuspendLayout();
			this.tabPageLabels.SuspendLayout();
			this.panelLabelView.SuspendLayout();
			this.tabPageMacroList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgwList)).BeginInit();
			this.tabPageUnitData.SuspendLayout();
			this.groupBoxBacklight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBank2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBank1)).BeginInit();
			this.groupBoxScriptInfo.SuspendLayout();
			this.groupBoxEndPoint.SuspendLayout();
			this.GroupBoxDev.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.contextMenuStripIM.SuspendLayout();
			this.panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher2)).BeginInit();
			this.SuspendLayout();
			// 
			// menuStripTop
			// 
			this.menuStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.fileToolStripMenuItem, this.editToolStripMenuItem, this.modeToolStripMenuItem, this.toolsToolStripMenuItem, this.viewToolStripMenuItem, this.helpToolStripMenuItem });
			resources.ApplyResources(this.menuStripTop, "menuStripTop");
			this.menuStripTop.Name = "menuStripTop";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.newToolStripMenuItem, this.openToolStripMenuItem, this.ImporttoolStripMenuItem, this.toolStripSeparator, this.SaveToolStripMenuItem, this.saveAsToolStripMenuItem, this.AssignScrtoolStripMenuItem, this.toolStripSeparator9, this.ReadDevicetoolStripMenuItem, this.WriteTotoolStripMenuItem, this.toolStripSeparator13, this.LegendtoolStripMenuItem, this.toolStripSeparator4, this.CloseToolStripMenuItem, this.exitToolStripMenuItem });
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			// 
			// newToolStripMenuItem
			// 
			resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
			// 
			// openToolStripMenuItem
			// 
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// ImporttoolStripMenuItem
			// 
			this.ImporttoolStripMenuItem.Name = "ImporttoolStripMenuItem";
			resources.ApplyResources(this.ImporttoolStripMenuItem, "ImporttoolStripMenuItem");
			this.ImporttoolStripMenuItem.Click += new System.EventHandler(this.ImporttoolStripMenuItem_Click);
			// 
			// toolStripSeparator
			// 
			this.toolStripSeparator.Name = "toolStripSeparator";
			resources.ApplyResources(this.toolStripSeparator, "toolStripSeparator");
			// 
			// SaveToolStripMenuItem
			// 
			resources.ApplyResources(this.SaveToolStripMenuItem, "SaveToolStripMenuItem");
			this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
			this.SaveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
			// 
			// saveAsToolStripMenuItem
			// 
			resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
			// 
			// AssignScrtoolStripMenuItem
			// 
			resources.ApplyResources(this.AssignScrtoolStripMenuItem, "AssignScrtoolStripMenuItem");
			this.AssignScrtoolStripMenuItem.Name = "AssignScrtoolStripMenuItem";
			this.AssignScrtoolStripMenuItem.Click += new System.EventHandler(this.AssignScrtoolStripMenuItem_Click);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
			// 
			// ReadDevicetoolStripMenuItem
			// 
			resources.ApplyResources(this.ReadDevicetoolStripMenuItem, "ReadDevicetoolStripMenuItem");
			this.ReadDevicetoolStripMenuItem.Name = "ReadDevicetoolStripMenuItem";
			this.ReadDevicetoolStripMenuItem.Click += new System.EventHandler(this.ReadDevicetoolStripMenuItem_Click);
			// 
			// WriteTotoolStripMenuItem
			// 
			resources.ApplyResources(this.WriteTotoolStripMenuItem, "WriteTotoolStripMenuItem");
			this.WriteTotoolStripMenuItem.Name = "WriteTotoolStripMenuItem";
			this.WriteTotoolStripMenuItem.Click += new System.EventHandler(this.WriteTotoolStripMenuItem_Click);
			// 
			// toolStripSeparator13
			// 
			this.toolStripSeparator13.Name = "toolStripSeparator13";
			resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
			// 
			// LegendtoolStripMenuItem
			// 
			this.LegendtoolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripMenuItemPrintPreview, this.toolStripMenuItemPrintLegends, this.PrintPrecutToolStripMenuItem, this.toolStripSeparator14, this.importLegendsToolStripMenuItem, this.exportLegendsToolStripMenuItem, this.clearAllLegendsToolStripMenuItem });
			this.LegendtoolStripMenuItem.Name = "LegendtoolStripMenuItem";
			resources.ApplyResources(this.LegendtoolStripMenuItem, "LegendtoolStripMenuItem");
			// 
			// toolStripMenuItemPrintPreview
			// 
			this.toolStripMenuItemPrintPreview.Name = "toolStripMenuItemPrintPreview";
			resources.ApplyResources(this.toolStripMenuItemPrintPreview, "toolStripMenuItemPrintPreview");
			this.toolStripMenuItemPrintPreview.Click += new System.EventHandler(this.toolStripMenuItemPrintPreview_Click);
			// 
			// toolStripMenuItemPrintLegends
			// 
			this.toolStripMenuItemPrintLegends.Name = "toolStripMenuItemPrintLegends";
			resources.ApplyResources(this.toolStripMenuItemPrintLegends, "toolStripMenuItemPrintLegends");
			this.toolStripMenuItemPrintLegends.Click += new System.EventHandler(this.toolStripMenuItemPrintLegends_Click);
			// 
			// PrintPrecutToolStripMenuItem
			// 
			this.PrintPrecutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.singleToolStripMenuItem, this.wideToolStripMenuItem, this.tallToolStripMenuItem, this.quadToolStripMenuItem });
			this.PrintPrecutToolStripMenuItem.Name = "PrintPrecutToolStripMenuItem";
			resources.ApplyResources(this.PrintPrecutToolStripMenuItem, "PrintPrecutToolStripMenuItem");
			// 
			// singleToolStripMenuItem
			// 
			this.singleToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.singleprintWithPreviewToolStripMenuItem, this.singleprintToolStripMenuItem });
			this.singleToolStripMenuItem.Name = "singleToolStripMenuItem";
			resources.ApplyResources(this.singleToolStripMenuItem, "singleToolStripMenuItem");
			// 
			// singleprintWithPreviewToolStripMenuItem
			// 
			this.singleprintWithPreviewToolStripMenuItem.Name = "singleprintWithPreviewToolStripMenuItem";
			resources.ApplyResources(this.singleprintWithPreviewToolStripMenuItem, "singleprintWithPreviewToolStripMenuItem");
			this.singleprintWithPreviewToolStripMenuItem.Click += new System.EventHandler(this.singleprintWithPreviewToolStripMenuItem_Click);
			// 
			// singleprintToolStripMenuItem
			// 
			this.singleprintToolStripMenuItem.Name = "singleprintToolStripMenuItem";
			resources.ApplyResources(this.singleprintToolStripMenuItem, "singleprintToolStripMenuItem");
			this.singleprintToolStripMenuItem.Click += new System.EventHandler(this.singleprintToolStripMenuItem_Click);
			// 
			// wideToolStripMenuItem
			// 
			this.wideToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.wideprintWithPreviewToolStripMenuItem, this.wideprintToolStripMenuItem });
			resources.ApplyResources(this.wideToolStripMenuItem, "wideToolStripMenuItem");
			this.wideToolStripMenuItem.Name = "wideToolStripMenuItem";
			// 
			// wideprintWithPreviewToolStripMenuItem
			// 
			this.wideprintWithPreviewToolStripMenuItem.Name = "wideprintWithPreviewToolStripMenuItem";
			resources.ApplyResources(this.wideprintWithPreviewToolStripMenuItem, "wideprintWithPreviewToolStripMenuItem");
			this.wideprintWithPreviewToolStripMenuItem.Click += new System.EventHandler(this.wideprintWithPreviewToolStripMenuItem_Click);
			// 
			// wideprintToolStripMenuItem
			// 
			this.wideprintToolStripMenuItem.Name = "wideprintToolStripMenuItem";
			resources.ApplyResources(this.wideprintToolStripMenuItem, "wideprintToolStripMenuItem");
			this.wideprintToolStripMenuItem.Click += new System.EventHandler(this.wideprintToolStripMenuItem_Click);
			// 
			// tallToolStripMenuItem
			// 
			this.tallToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tallprintWithPreviewToolStripMenuItem, this.tallprintToolStripMenuItem });
			resources.ApplyResources(this.tallToolStripMenuItem, "tallToolStripMenuItem");
			this.tallToolStripMenuItem.Name = "tallToolStripMenuItem";
			// 
			// tallprintWithPreviewToolStripMenuItem
			// 
			this.tallprintWithPreviewToolStripMenuItem.Name = "tallprintWithPreviewToolStripMenuItem";
			resources.ApplyResources(this.tallprintWithPreviewToolStripMenuItem, "tallprintWithPreviewToolStripMenuItem");
			this.tallprintWithPreviewToolStripMenuItem.Click += new System.EventHandler(this.tallprintWithPreviewToolStripMenuItem_Click);
			// 
			// tallprintToolStripMenuItem
			// 
			this.tallprintToolStripMenuItem.Name = "tallprintToolStripMenuItem";
			resources.ApplyResources(this.tallprintToolStripMenuItem, "tallprintToolStripMenuItem");
			this.tallprintToolStripMenuItem.Click += new System.EventHandler(this.tallprintToolStripMenuItem_Click);
			// 
			// quadToolStripMenuItem
			// 
			this.quadToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.quadprintWithPreviewToolStripMenuItem, this.quadprintToolStripMenuItem });
			resources.ApplyResources(this.quadToolStripMenuItem, "quadToolStripMenuItem");
			this.quadToolStripMenuItem.Name = "quadToolStripMenuItem";
			// 
			// quadprintWithPreviewToolStripMenuItem
			// 
			this.quadprintWithPreviewToolStripMenuItem.Name = "quadprintWithPreviewToolStripMenuItem";
			resources.ApplyResources(this.quadprintWithPreviewToolStripMenuItem, "quadprintWithPreviewToolStripMenuItem");
			this.quadprintWithPreviewToolStripMenuItem.Click += new System.EventHandler(this.quadprintWithPreviewToolStripMenuItem_Click);
			// 
			// quadprintToolStripMenuItem
			// 
			this.quadprintToolStripMenuItem.Name = "quadprintToolStripMenuItem";
			resources.ApplyResources(this.quadprintToolStripMenuItem, "quadprintToolStripMenuItem");
			this.quadprintToolStripMenuItem.Click += new System.EventHandler(this.quadprintToolStripMenuItem_Click);
			// 
			// toolStripSeparator14
			// 
			this.toolStripSeparator14.Name = "toolStripSeparator14";
			resources.ApplyResources(this.toolStripSeparator14, "toolStripSeparator14");
			// 
			// importLegendsToolStripMenuItem
			// 
			this.importLegendsToolStripMenuItem.Name = "importLegendsToolStripMenuItem";
			resources.ApplyResources(this.importLegendsToolStripMenuItem, "importLegendsToolStripMenuItem");
			this.importLegendsToolStripMenuItem.Click += new System.EventHandler(this.importLegendsToolStripMenuItem_Click);
			// 
			// exportLegendsToolStripMenuItem
			// 
			this.exportLegendsToolStripMenuItem.Name = "exportLegendsToolStripMenuItem";
			resources.ApplyResources(this.exportLegendsToolStripMenuItem, "exportLegendsToolStripMenuItem");
			this.exportLegendsToolStripMenuItem.Click += new System.EventHandler(this.exportLegendsToolStripMenuItem_Click);
			// 
			// clearAllLegendsToolStripMenuItem
			// 
			this.clearAllLegendsToolStripMenuItem.Name = "clearAllLegendsToolStripMenuItem";
			resources.ApplyResources(this.clearAllLegendsToolStripMenuItem, "clearAllLegendsToolStripMenuItem");
			this.clearAllLegendsToolStripMenuItem.Click += new System.EventHandler(this.clearAllLegendsToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// CloseToolStripMenuItem
			// 
			this.CloseToolStripMenuItem.Name = "CloseToolStripMenuItem";
			resources.ApplyResources(this.CloseToolStripMenuItem, "CloseToolStripMenuItem");
			this.CloseToolStripMenuItem.Click += new System.EventHandler(this.CloseToolStripMenuItem_Click);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.undoToolStripMenuItem, this.redoToolStripMenuItem, this.toolStripSeparator6, this.cutToolStripMenuItem, this.copyToolStripMenuItem, this.pasteToolStripMenuItem, this.toolStripSeparator7, this.selectAllToolStripMenuItem });
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
			// 
			// undoToolStripMenuItem
			// 
			resources.ApplyResources(this.undoToolStripMenuItem, "undoToolStripMenuItem");
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			// 
			// redoToolStripMenuItem
			// 
			resources.ApplyResources(this.redoToolStripMenuItem, "redoToolStripMenuItem");
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// cutToolStripMenuItem
			// 
			resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItemCut_Click);
			// 
			// copyToolStripMenuItem
			// 
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItemCopy_Click);
			// 
			// pasteToolStripMenuItem
			// 
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItemPaste_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
			// 
			// selectAllToolStripMenuItem
			// 
			resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			// 
			// modeToolStripMenuItem
			// 
			this.modeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.swModeToolStripMenuItem, this.hwResidentModeToolStripMenuItem });
			this.modeToolStripMenuItem.Name = "modeToolStripMenuItem";
			resources.ApplyResources(this.modeToolStripMenuItem, "modeToolStripMenuItem");
			// 
			// swModeToolStripMenuItem
			// 
			this.swModeToolStripMenuItem.Checked = true;
			this.swModeToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.swModeToolStripMenuItem.Name = "swModeToolStripMenuItem";
			resources.ApplyResources(this.swModeToolStripMenuItem, "swModeToolStripMenuItem");
			this.swModeToolStripMenuItem.Click += new System.EventHandler(this.swModeToolStripMenuItem_Click);
			// 
			// hwResidentModeToolStripMenuItem
			// 
			this.hwResidentModeToolStripMenuItem.Name = "hwResidentModeToolStripMenuItem";
			resources.ApplyResources(this.hwResidentModeToolStripMenuItem, "hwResidentModeToolStripMenuItem");
			this.hwResidentModeToolStripMenuItem.Click += new System.EventHandler(this.hwResidentModeToolStripMenuItem_Click);
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.LargeKeyWizardToolStripMenuItem, this.keyBlankerWizardToolStripMenuItem, this.unicodeHelperToolStripMenuItem, this.scriptAnalyzerConverterToolStripMenuItem, this.OpenMyScriptstoolStripMenuItem, this.toolStripMenuItemDeviceFinder, this.BlinkDevicetoolStripMenuItem, this.getDeviceFoldersToolStripMenuItem, this.MouseUtilitytoolStripMenuItem, this.absoluteMouseUtilityToolStripMenuItem, this.xkeysBacklightUtilityToolStripMenuItem, this.CharacterMaptoolStripMenuItem, this.setFlashFrequencyToolStripMenuItem, this.exportMacroListcsvToolStripMenuItem, this.advancedToolStripMenuItem });
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
			// 
			// LargeKeyWizardToolStripMenuItem
			// 
			resources.ApplyResources(this.LargeKeyWizardToolStripMenuItem, "LargeKeyWizardToolStripMenuItem");
			this.LargeKeyWizardToolStripMenuItem.Name = "LargeKeyWizardToolStripMenuItem";
			// 
			// keyBlankerWizardToolStripMenuItem
			// 
			this.keyBlankerWizardToolStripMenuItem.Name = "keyBlankerWizardToolStripMenuItem";
			resources.ApplyResources(this.keyBlankerWizardToolStripMenuItem, "keyBlankerWizardToolStripMenuItem");
			// 
			// unicodeHelperToolStripMenuItem
			// 
			this.unicodeHelperToolStripMenuItem.Name = "unicodeHelperToolStripMenuItem";
			resources.ApplyResources(this.unicodeHelperToolStripMenuItem, "unicodeHelperToolStripMenuItem");
			// 
			// scriptAnalyzerConverterToolStripMenuItem
			// 
			this.scriptAnalyzerConverterToolStripMenuItem.Name = "scriptAnalyzerConverterToolStripMenuItem";
			resources.ApplyResources(this.scriptAnalyzerConverterToolStripMenuItem, "scriptAnalyzerConverterToolStripMenuItem");
			// 
			// OpenMyScriptstoolStripMenuItem
			// 
			this.OpenMyScriptstoolStripMenuItem.Name = "OpenMyScriptstoolStripMenuItem";
			resources.ApplyResources(this.OpenMyScriptstoolStripMenuItem, "OpenMyScriptstoolStripMenuItem");
			this.OpenMyScriptstoolStripMenuItem.Click += new System.EventHandler(this.OpenMyScriptstoolStripMenuItem_Click);
			// 
			// toolStripMenuItemDeviceFinder
			// 
			this.toolStripMenuItemDeviceFinder.Name = "toolStripMenuItemDeviceFinder";
			resources.ApplyResources(this.toolStripMenuItemDeviceFinder, "toolStripMenuItemDeviceFinder");
			this.toolStripMenuItemDeviceFinder.Click += new System.EventHandler(this.toolStripMenuItemDeviceFinder_Click);
			// 
			// BlinkDevicetoolStripMenuItem
			// 
			this.BlinkDevicetoolStripMenuItem.Name = "BlinkDevicetoolStripMenuItem";
			resources.ApplyResources(this.BlinkDevicetoolStripMenuItem, "BlinkDevicetoolStripMenuItem");
			this.BlinkDevicetoolStripMenuItem.Click += new System.EventHandler(this.BlinkDevicetoolStripMenuItem_Click);
			// 
			// getDeviceFoldersToolStripMenuItem
			// 
			this.getDeviceFoldersToolStripMenuItem.Name = "getDeviceFoldersToolStripMenuItem";
			resources.ApplyResources(this.getDeviceFoldersToolStripMenuItem, "getDeviceFoldersToolStripMenuItem");
			this.getDeviceFoldersToolStripMenuItem.Click += new System.EventHandler(this.getDeviceFoldersToolStripMenuItem_Click);
			// 
			// MouseUtilitytoolStripMenuItem
			// 
			this.MouseUtilitytoolStripMenuItem.Name = "MouseUtilitytoolStripMenuItem";
			resources.ApplyResources(this.MouseUtilitytoolStripMenuItem, "MouseUtilitytoolStripMenuItem");
			this.MouseUtilitytoolStripMenuItem.Click += new System.EventHandler(this.MouseUtilitytoolStripMenuItem_Click);
			// 
			// absoluteMouseUtilityToolStripMenuItem
			// 
			this.absoluteMouseUtilityToolStripMenuItem.Name = "absoluteMouseUtilityToolStripMenuItem";
			resources.ApplyResources(this.absoluteMouseUtilityToolStripMenuItem, "absoluteMouseUtilityToolStripMenuItem");
			this.absoluteMouseUtilityToolStripMenuItem.Click += new System.EventHandler(this.absoluteMouseUtilityToolStripMenuItem_Click);
			// 
			// xkeysBacklightUtilityToolStripMenuItem
			// 
			this.xkeysBacklightUtilityToolStripMenuItem.Name = "xkeysBacklightUtilityToolStripMenuItem";
			resources.ApplyResources(this.xkeysBacklightUtilityToolStripMenuItem, "xkeysBacklightUtilityToolStripMenuItem");
			this.xkeysBacklightUtilityToolStripMenuItem.Click += new System.EventHandler(this.xkeysBacklightUtilityToolStripMenuItem_Click);
			// 
			// CharacterMaptoolStripMenuItem
			// 
			this.CharacterMaptoolStripMenuItem.Name = "CharacterMaptoolStripMenuItem";
			resources.ApplyResources(this.CharacterMaptoolStripMenuItem, "CharacterMaptoolStripMenuItem");
			this.CharacterMaptoolStripMenuItem.Click += new System.EventHandler(this.CharacterMaptoolStripMenuItem_Click);
			// 
			// setFlashFrequencyToolStripMenuItem
			// 
			this.setFlashFrequencyToolStripMenuItem.Name = "setFlashFrequencyToolStripMenuItem";
			resources.ApplyResources(this.setFlashFrequencyToolStripMenuItem, "setFlashFrequencyToolStripMenuItem");
			this.setFlashFrequencyToolStripMenuItem.Click += new System.EventHandler(this.setFlashFrequencyToolStripMenuItem_Click);
			// 
			// exportMacroListcsvToolStripMenuItem
			// 
			this.exportMacroListcsvToolStripMenuItem.Name = "exportMacroListcsvToolStripMenuItem";
			resources.ApplyResources(this.exportMacroListcsvToolStripMenuItem, "exportMacroListcsvToolStripMenuItem");
			this.exportMacroListcsvToolStripMenuItem.Click += new System.EventHandler(this.exportMacroListcsvToolStripMenuItem_Click);
			// 
			// advancedToolStripMenuItem
			// 
			this.advancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.unitIDChangerToolStripMenuItem, this.endpointsPIDChangerToolStripMenuItem, this.hWMacrosToFileToolStripMenuItem, this.disableSetLEDToolStripMenuItem, this.disableLayerIndicationToolStripMenuItem, this.installMIDIDriverToolStripMenuItem, this.resetToFactoryDefaultsToolStripMenuItem, this.copyEntireLayerToolStripMenuItem, this.pasteEntireLayerToolStripMenuItem, this.trackballSettingsToolStripMenuItem, this.changeToKVMToolStripMenuItem });
			this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
			resources.ApplyResources(this.advancedToolStripMenuItem, "advancedToolStripMenuItem");
			// 
			// unitIDChangerToolStripMenuItem
			// 
			this.unitIDChangerToolStripMenuItem.Name = "unitIDChangerToolStripMenuItem";
			resources.ApplyResources(this.unitIDChangerToolStripMenuItem, "unitIDChangerToolStripMenuItem");
			this.unitIDChangerToolStripMenuItem.Click += new System.EventHandler(this.unitIDChangerToolStripMenuItem_Click);
			// 
			// endpointsPIDChangerToolStripMenuItem
			// 
			this.endpointsPIDChangerToolStripMenuItem.Name = "endpointsPIDChangerToolStripMenuItem";
			resources.ApplyResources(this.endpointsPIDChangerToolStripMenuItem, "endpointsPIDChangerToolStripMenuItem");
			this.endpointsPIDChangerToolStripMenuItem.Click += new System.EventHandler(this.endpointsPIDChangerToolStripMenuItem_Click);
			// 
			// hWMacrosToFileToolStripMenuItem
			// 
			this.hWMacrosToFileToolStripMenuItem.Name = "hWMacrosToFileToolStripMenuItem";
			resources.ApplyResources(this.hWMacrosToFileToolStripMenuItem, "hWMacrosToFileToolStripMenuItem");
			this.hWMacrosToFileToolStripMenuItem.Click += new System.EventHandler(this.hWMacrosToFileToolStripMenuItem_Click);
			// 
			// disableSetLEDToolStripMenuItem
			// 
			this.disableSetLEDToolStripMenuItem.Name = "disableSetLEDToolStripMenuItem";
			resources.ApplyResources(this.disableSetLEDToolStripMenuItem, "disableSetLEDToolStripMenuItem");
			this.disableSetLEDToolStripMenuItem.Click += new System.EventHandler(this.disableSetLEDToolStripMenuItem_Click);
			// 
			// disableLayerIndicationToolStripMenuItem
			// 
			this.disableLayerIndicationToolStripMenuItem.Name = "disableLayerIndicationToolStripMenuItem";
			resources.ApplyResources(this.disableLayerIndicationToolStripMenuItem, "disableLayerIndicationToolStripMenuItem");
			this.disableLayerIndicationToolStripMenuItem.Click += new System.EventHandler(this.disableLayerIndicationToolStripMenuItem_Click);
			// 
			// installMIDIDriverToolStripMenuItem
			// 
			this.installMIDIDriverToolStripMenuItem.Name = "installMIDIDriverToolStripMenuItem";
			resources.ApplyResources(this.installMIDIDriverToolStripMenuItem, "installMIDIDriverToolStripMenuItem");
			this.installMIDIDriverToolStripMenuItem.Click += new System.EventHandler(this.installMIDIDriverToolStripMenuItem_Click);
			// 
			// resetToFactoryDefaultsToolStripMenuItem
			// 
			this.resetToFactoryDefaultsToolStripMenuItem.Name = "resetToFactoryDefaultsToolStripMenuItem";
			resources.ApplyResources(this.resetToFactoryDefaultsToolStripMenuItem, "resetToFactoryDefaultsToolStripMenuItem");
			this.resetToFactoryDefaultsToolStripMenuItem.Click += new System.EventHandler(this.resetToFactoryDefaultsToolStripMenuItem_Click);
			// 
			// copyEntireLayerToolStripMenuItem
			// 
			this.copyEntireLayerToolStripMenuItem.Name = "copyEntireLayerToolStripMenuItem";
			resources.ApplyResources(this.copyEntireLayerToolStripMenuItem, "copyEntireLayerToolStripMenuItem");
			this.copyEntireLayerToolStripMenuItem.Click += new System.EventHandler(this.copyEntireLayerToolStripMenuItem_Click);
			// 
			// pasteEntireLayerToolStripMenuItem
			// 
			this.pasteEntireLayerToolStripMenuItem.Name = "pasteEntireLayerToolStripMenuItem";
			resources.ApplyResources(this.pasteEntireLayerToolStripMenuItem, "pasteEntireLayerToolStripMenuItem");
			this.pasteEntireLayerToolStripMenuItem.Click += new System.EventHandler(this.pasteEntireLayerToolStripMenuItem_Click);
			// 
			// trackballSettingsToolStripMenuItem
			// 
			this.trackballSettingsToolStripMenuItem.Name = "trackballSettingsToolStripMenuItem";
			resources.ApplyResources(this.trackballSettingsToolStripMenuItem, "trackballSettingsToolStripMenuItem");
			this.trackballSettingsToolStripMenuItem.Click += new System.EventHandler(this.trackballSettingsToolStripMenuItem_Click);
			// 
			// changeToKVMToolStripMenuItem
			// 
			resources.ApplyResources(this.changeToKVMToolStripMenuItem, "changeToKVMToolStripMenuItem");
			this.changeToKVMToolStripMenuItem.Name = "changeToKVMToolStripMenuItem";
			this.changeToKVMToolStripMenuItem.Click += new System.EventHandler(this.changeToKVMToolStripMenuItem_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.LayoutViewToolStripMenuItem, this.LabelsViewToolStripMenuItem, this.MacroListViewToolStripMenuItem, this.UnitDataToolStripMenuItem, this.toolStripSeparator5, this.ScrCodeToolStripMenuItem, this.toolStripSeparator8, this.RotatetoolStripMenuItem, this.toolStripMenuItem1 });
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
			// 
			// LayoutViewToolStripMenuItem
			// 
			this.LayoutViewToolStripMenuItem.Checked = true;
			this.LayoutViewToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.LayoutViewToolStripMenuItem.Name = "LayoutViewToolStripMenuItem";
			resources.ApplyResources(this.LayoutViewToolStripMenuItem, "LayoutViewToolStripMenuItem");
			this.LayoutViewToolStripMenuItem.Click += new System.EventHandler(this.LayoutViewToolStripMenuItem_Click);
			// 
			// LabelsViewToolStripMenuItem
			// 
			this.LabelsViewToolStripMenuItem.Name = "LabelsViewToolStripMenuItem";
			resources.ApplyResources(this.LabelsViewToolStripMenuItem, "LabelsViewToolStripMenuItem");
			this.LabelsViewToolStripMenuItem.Click += new System.EventHandler(this.LabelsViewToolStripMenuItem_Click);
			// 
			// MacroListViewToolStripMenuItem
			// 
			this.MacroListViewToolStripMenuItem.Name = "MacroListViewToolStripMenuItem";
			resources.ApplyResources(this.MacroListViewToolStripMenuItem, "MacroListViewToolStripMenuItem");
			this.MacroListViewToolStripMenuItem.Click += new System.EventHandler(this.MacroListViewToolStripMenuItem_Click);
			// 
			// UnitDataToolStripMenuItem
			// 
			this.UnitDataToolStripMenuItem.Name = "UnitDataToolStripMenuItem";
			resources.ApplyResources(this.UnitDataToolStripMenuItem, "UnitDataToolStripMenuItem");
			this.UnitDataToolStripMenuItem.Click += new System.EventHandler(this.UnitDataToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// ScrCodeToolStripMenuItem
			// 
			this.ScrCodeToolStripMenuItem.Name = "ScrCodeToolStripMenuItem";
			resources.ApplyResources(this.ScrCodeToolStripMenuItem, "ScrCodeToolStripMenuItem");
			this.ScrCodeToolStripMenuItem.Click += new System.EventHandler(this.ScrCodeToolStripMenuItem_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			// 
			// RotatetoolStripMenuItem
			// 
			this.RotatetoolStripMenuItem.Name = "RotatetoolStripMenuItem";
			resources.ApplyResources(this.RotatetoolStripMenuItem, "RotatetoolStripMenuItem");
			this.RotatetoolStripMenuItem.Click += new System.EventHandler(this.RotatetoolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripMenuItem2, this.toolStripMenuItem3 });
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			this.toolStripMenuItem2.Click += new System.EventHandler(this.showSelectionToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			this.toolStripMenuItem3.Click += new System.EventHandler(this.showSelectionToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.HelpMeToolStripMenuItem, this.DeviceSpecificHelpMenuItem, this.advancedHelpToolStripMenuItem, this.toolStripSeparator11, this.CheckUpdateStripMenuItem, this.toolStripSeparator10, this.aboutMacroworks3ToolStripMenuItem });
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			// 
			// HelpMeToolStripMenuItem
			// 
			this.HelpMeToolStripMenuItem.Name = "HelpMeToolStripMenuItem";
			resources.ApplyResources(this.HelpMeToolStripMenuItem, "HelpMeToolStripMenuItem");
			this.HelpMeToolStripMenuItem.Click += new System.EventHandler(this.HelpMeToolStripMenuItem_Click);
			// 
			// DeviceSpecificHelpMenuItem
			// 
			this.DeviceSpecificHelpMenuItem.Name = "DeviceSpecificHelpMenuItem";
			resources.ApplyResources(this.DeviceSpecificHelpMenuItem, "DeviceSpecificHelpMenuItem");
			// 
			// advancedHelpToolStripMenuItem
			// 
			this.advancedHelpToolStripMenuItem.Name = "advancedHelpToolStripMenuItem";
			resources.ApplyResources(this.advancedHelpToolStripMenuItem, "advancedHelpToolStripMenuItem");
			this.advancedHelpToolStripMenuItem.Click += new System.EventHandler(this.advancedHelpToolStripMenuItem_Click);
			// 
			// toolStripSeparator11
			// 
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
			// 
			// CheckUpdateStripMenuItem
			// 
			this.CheckUpdateStripMenuItem.Name = "CheckUpdateStripMenuItem";
			resources.ApplyResources(this.CheckUpdateStripMenuItem, "CheckUpdateStripMenuItem");
			this.CheckUpdateStripMenuItem.Click += new System.EventHandler(this.CheckUpdateStripMenuItem_Click);
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
			// 
			// aboutMacroworks3ToolStripMenuItem
			// 
			this.aboutMacroworks3ToolStripMenuItem.Name = "aboutMacroworks3ToolStripMenuItem";
			resources.ApplyResources(this.aboutMacroworks3ToolStripMenuItem, "aboutMacroworks3ToolStripMenuItem");
			this.aboutMacroworks3ToolStripMenuItem.Click += new System.EventHandler(this.aboutMacroworks3ToolStripMenuItem_Click);
			// 
			// labelDevice
			// 
			resources.ApplyResources(this.labelDevice, "labelDevice");
			this.labelDevice.Name = "labelDevice";
			this.labelDevice.Click += new System.EventHandler(this.labelDevice_Click);
			// 
			// labeLayer
			// 
			resources.ApplyResources(this.labeLayer, "labeLayer");
			this.labeLayer.Name = "labeLayer";
			// 
			// labelApp
			// 
			resources.ApplyResources(this.labelApp, "labelApp");
			this.labelApp.Name = "labelApp";
			this.labelApp.Click += new System.EventHandler(this.labelApp_Click);
			// 
			// tabControlDevice
			// 
			resources.ApplyResources(this.tabControlDevice, "tabControlDevice");
			this.tabControlDevice.Controls.Add(this.tabPageLayout);
			this.tabControlDevice.Controls.Add(this.tabPageLabels);
			this.tabControlDevice.Controls.Add(this.tabPageMacroList);
			this.tabControlDevice.Controls.Add(this.tabPageUnitData);
			this.tabControlDevice.Name = "tabControlDevice";
			this.tabControlDevice.SelectedIndex = 0;
			this.tabControlDevice.SelectedIndexChanged += new System.EventHandler(this.tabControlDevice_SelectedIndexChanged);
			// 
			// tabPageLayout
			// 
			resources.ApplyResources(this.tabPageLayout, "tabPageLayout");
			this.tabPageLayout.Controls.Add(this.IM);
			this.tabPageLayout.Name = "tabPageLayout";
			this.tabPageLayout.Tag = "layout";
			this.tabPageLayout.UseVisualStyleBackColor = true;
			// 
			// IM
			// 
			this.IM.AllowDrop = true;
			this.IM.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.IM, "IM");
			this.IM.Image = null;
			this.IM.Name = "IM";
			this.IM.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.IM.TabStop = false;
			this.IM.RegionDoubleClick += new ControlLib.ImageMap.RegionDoubleClickDelegate(this.IM_RegionDoubleClick);
			this.IM.RegionClick += new ControlLib.ImageMap.RegionClickDelegate(this.IM_RegionClick);
			this.IM.RegionDragDrop += new ControlLib.ImageMap.RegionDragDropDelegate(this.IM_RegionDragDrop);
			this.IM.RegionMouseMove += new ControlLib.ImageMap.RegionMouseMoveDelegate(this.IM_RegionMouseMove);
			this.IM.RegionPaint += new ControlLib.ImageMap.RegionPaintDelegate(this.IM_RegionPaint);
			// 
			// tabPageLabels
			// 
			resources.ApplyResources(this.tabPageLabels, "tabPageLabels");
			this.tabPageLabels.Controls.Add(this.panelLabelView);
			this.tabPageLabels.Name = "tabPageLabels";
			this.tabPageLabels.Tag = "labels";
			this.tabPageLabels.UseVisualStyleBackColor = true;
			// 
			// panelLabelView
			// 
			resources.ApplyResources(this.panelLabelView, "panelLabelView");
			this.panelLabelView.Controls.Add(this.IMFull);
			this.panelLabelView.Name = "panelLabelView";
			// 
			// IMFull
			// 
			this.IMFull.AllowDrop = true;
			this.IMFull.BackColor = System.Drawing.Color.Transparent;
			this.IMFull.Image = null;
			resources.ApplyResources(this.IMFull, "IMFull");
			this.IMFull.Name = "IMFull";
			this.IMFull.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			this.IMFull.TabStop = false;
			this.IMFull.RegionDoubleClick += new ControlLib.ImageMap.RegionDoubleClickDelegate(this.IMFull_RegionDoubleClick);
			this.IMFull.RegionClick += new ControlLib.ImageMap.RegionClickDelegate(this.IM_RegionClick);
			this.IMFull.RegionMouseMove += new ControlLib.ImageMap.RegionMouseMoveDelegate(this.IMFull_RegionMouseMove);
			this.IMFull.RegionPaint += new ControlLib.ImageMap.RegionPaintDelegate(this.IM_RegionPaint);
			// 
			// tabPageMacroList
			// 
			resources.ApplyResources(this.tabPageMacroList, "tabPageMacroList");
			this.tabPageMacroList.Controls.Add(this.dgwList);
			this.tabPageMacroList.Name = "tabPageMacroList";
			this.tabPageMacroList.Tag = "macrolist";
			this.tabPageMacroList.UseVisualStyleBackColor = true;
			// 
			// dgwList
			// 
			this.dgwList.AllowUserToAddRows = false;
			this.dgwList.AllowUserToDeleteRows = false;
			this.dgwList.AllowUserToOrderColumns = true;
			this.dgwList.AllowUserToResizeColumns = false;
			this.dgwList.AllowUserToResizeRows = false;
			this.dgwList.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Beige;
			this.dgwList.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgwList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dgwList.ColumnHeadersDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.dgwList.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			this.dgwList.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dgwList.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			this.dgwList.ColumnHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.dgwList.ColumnHeadersDefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			this.dgwList.ColumnHeadersDefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgwList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgwList.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.dgwList.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
			this.dgwList.DefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dgwList.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dgwList.DefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.dgwList.DefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			this.dgwList.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			resources.ApplyResources(this.dgwList, "dgwList");
			this.dgwList.MultiSelect = false;
			this.dgwList.Name = "dgwList";
			this.dgwList.ReadOnly = true;
			this.dgwList.RowHeadersDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.dgwList.RowHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			this.dgwList.RowHeadersDefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dgwList.RowHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			this.dgwList.RowHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.dgwList.RowHeadersDefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			this.dgwList.RowHeadersDefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgwList.RowsDefaultCellStyle.BackColor = System.Drawing.Color.Bisque;
			this.dgwList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgwList.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgwList_CellMouseDoubleClick);
			this.dgwList.CurrentCellChanged += new System.EventHandler(this.dgwList_CurrentCellChanged);
			this.dgwList.RowHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgwList_RowHeaderMouseDoubleClick);
			// 
			// tabPageUnitData
			// 
			resources.ApplyResources(this.tabPageUnitData, "tabPageUnitData");
			this.tabPageUnitData.Controls.Add(this.groupBoxBacklight);
			this.tabPageUnitData.Controls.Add(this.groupBoxScriptInfo);
			this.tabPageUnitData.Controls.Add(this.groupBoxEndPoint);
			this.tabPageUnitData.Controls.Add(this.GroupBoxDev);
			this.tabPageUnitData.Name = "tabPageUnitData";
			this.tabPageUnitData.Tag = "unitdata";
			this.tabPageUnitData.UseVisualStyleBackColor = true;
			// 
			// groupBoxBacklight
			// 
			this.groupBoxBacklight.Controls.Add(this.LblBacklights);
			this.groupBoxBacklight.Controls.Add(this.label3);
			this.groupBoxBacklight.Controls.Add(this.label2);
			this.groupBoxBacklight.Controls.Add(this.checkBoxBank2);
			this.groupBoxBacklight.Controls.Add(this.checkBoxBank1);
			this.groupBoxBacklight.Controls.Add(this.numericUpDownBank2);
			this.groupBoxBacklight.Controls.Add(this.numericUpDownBank1);
			this.groupBoxBacklight.Controls.Add(this.labelBank2);
			this.groupBoxBacklight.Controls.Add(this.labelBank1);
			this.groupBoxBacklight.Controls.Add(this.buttonSaveBacklighting);
			resources.ApplyResources(this.groupBoxBacklight, "groupBoxBacklight");
			this.groupBoxBacklight.Name = "groupBoxBacklight";
			this.groupBoxBacklight.TabStop = false;
			// 
			// LblBacklights
			// 
			resources.ApplyResources(this.LblBacklights, "LblBacklights");
			this.LblBacklights.Name = "LblBacklights";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// checkBoxBank2
			// 
			resources.ApplyResources(this.checkBoxBank2, "checkBoxBank2");
			this.checkBoxBank2.Name = "checkBoxBank2";
			this.checkBoxBank2.UseVisualStyleBackColor = true;
			this.checkBoxBank2.CheckedChanged += new System.EventHandler(this.checkBoxBank2_CheckedChanged);
			// 
			// checkBoxBank1
			// 
			resources.ApplyResources(this.checkBoxBank1, "checkBoxBank1");
			this.checkBoxBank1.Name = "checkBoxBank1";
			this.checkBoxBank1.UseVisualStyleBackColor = true;
			this.checkBoxBank1.CheckedChanged += new System.EventHandler(this.checkBoxBank1_CheckedChanged);
			// 
			// numericUpDownBank2
			// 
			resources.ApplyResources(this.numericUpDownBank2, "numericUpDownBank2");
			this.numericUpDownBank2.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numericUpDownBank2.Name = "numericUpDownBank2";
			this.numericUpDownBank2.Value = new decimal(new int[] { 255, 0, 0, 0 });
			this.numericUpDownBank2.ValueChanged += new System.EventHandler(this.numericUpDownBank_ValueChanged);
			// 
			// numericUpDownBank1
			// 
			resources.ApplyResources(this.numericUpDownBank1, "numericUpDownBank1");
			this.numericUpDownBank1.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numericUpDownBank1.Name = "numericUpDownBank1";
			this.numericUpDownBank1.Value = new decimal(new int[] { 255, 0, 0, 0 });
			this.numericUpDownBank1.ValueChanged += new System.EventHandler(this.numericUpDownBank_ValueChanged);
			// 
			// labelBank2
			// 
			resources.ApplyResources(this.labelBank2, "labelBank2");
			this.labelBank2.Name = "labelBank2";
			// 
			// labelBank1
			// 
			resources.ApplyResources(this.labelBank1, "labelBank1");
			this.labelBank1.Name = "labelBank1";
			// 
			// buttonSaveBacklighting
			// 
			resources.ApplyResources(this.buttonSaveBacklighting, "buttonSaveBacklighting");
			this.buttonSaveBacklighting.Name = "buttonSaveBacklighting";
			this.buttonSaveBacklighting.UseVisualStyleBackColor = true;
			this.buttonSaveBacklighting.Click += new System.EventHandler(this.buttonSaveBacklighting_Click);
			// 
			// groupBoxScriptInfo
			// 
			this.groupBoxScriptInfo.Controls.Add(this.labelScrDesc);
			this.groupBoxScriptInfo.Controls.Add(this.labelstartdate);
			this.groupBoxScriptInfo.Controls.Add(this.buttonScrInfoEdit);
			this.groupBoxScriptInfo.Controls.Add(this.labellastupdated);
			this.groupBoxScriptInfo.Controls.Add(this.labelScrName);
			resources.ApplyResources(this.groupBoxScriptInfo, "groupBoxScriptInfo");
			this.groupBoxScriptInfo.Name = "groupBoxScriptInfo";
			this.groupBoxScriptInfo.TabStop = false;
			// 
			// labelScrDesc
			// 
			resources.ApplyResources(this.labelScrDesc, "labelScrDesc");
			this.labelScrDesc.Name = "labelScrDesc";
			// 
			// labelstartdate
			// 
			resources.ApplyResources(this.labelstartdate, "labelstartdate");
			this.labelstartdate.Name = "labelstartdate";
			// 
			// buttonScrInfoEdit
			// 
			resources.ApplyResources(this.buttonScrInfoEdit, "buttonScrInfoEdit");
			this.buttonScrInfoEdit.Name = "buttonScrInfoEdit";
			this.buttonScrInfoEdit.UseVisualStyleBackColor = true;
			this.buttonScrInfoEdit.Click += new System.EventHandler(this.buttonScrInfoEdit_Click);
			// 
			// labellastupdated
			// 
			resources.ApplyResources(this.labellastupdated, "labellastupdated");
			this.labellastupdated.Name = "labellastupdated";
			// 
			// labelScrName
			// 
			resources.ApplyResources(this.labelScrName, "labelScrName");
			this.labelScrName.Name = "labelScrName";
			// 
			// groupBoxEndPoint
			// 
			this.groupBoxEndPoint.Controls.Add(this.labelEndpoint5);
			this.groupBoxEndPoint.Controls.Add(this.labelEndpoint6);
			this.groupBoxEndPoint.Controls.Add(this.labelEndpoint3);
			this.groupBoxEndPoint.Controls.Add(this.labelEndpoint4);
			this.groupBoxEndPoint.Controls.Add(this.labelEndpoint2);
			this.groupBoxEndPoint.Controls.Add(this.labelEndpoint1);
			this.groupBoxEndPoint.Controls.Add(this.buttonChangeEndpoint);
			this.groupBoxEndPoint.Controls.Add(this.labelEndPointDesc);
			resources.ApplyResources(this.groupBoxEndPoint, "groupBoxEndPoint");
			this.groupBoxEndPoint.Name = "groupBoxEndPoint";
			this.groupBoxEndPoint.TabStop = false;
			// 
			// labelEndpoint5
			// 
			resources.ApplyResources(this.labelEndpoint5, "labelEndpoint5");
			this.labelEndpoint5.Name = "labelEndpoint5";
			// 
			// labelEndpoint6
			// 
			resources.ApplyResources(this.labelEndpoint6, "labelEndpoint6");
			this.labelEndpoint6.Name = "labelEndpoint6";
			// 
			// labelEndpoint3
			// 
			resources.ApplyResources(this.labelEndpoint3, "labelEndpoint3");
			this.labelEndpoint3.Name = "labelEndpoint3";
			// 
			// labelEndpoint4
			// 
			resources.ApplyResources(this.labelEndpoint4, "labelEndpoint4");
			this.labelEndpoint4.Name = "labelEndpoint4";
			// 
			// labelEndpoint2
			// 
			resources.ApplyResources(this.labelEndpoint2, "labelEndpoint2");
			this.labelEndpoint2.Name = "labelEndpoint2";
			// 
			// labelEndpoint1
			// 
			resources.ApplyResources(this.labelEndpoint1, "labelEndpoint1");
			this.labelEndpoint1.Name = "labelEndpoint1";
			// 
			// buttonChangeEndpoint
			// 
			resources.ApplyResources(this.buttonChangeEndpoint, "buttonChangeEndpoint");
			this.buttonChangeEndpoint.Name = "buttonChangeEndpoint";
			this.buttonChangeEndpoint.UseVisualStyleBackColor = true;
			this.buttonChangeEndpoint.Click += new System.EventHandler(this.buttonChangeEndpoint_Click);
			// 
			// labelEndPointDesc
			// 
			resources.ApplyResources(this.labelEndPointDesc, "labelEndPointDesc");
			this.labelEndPointDesc.Name = "labelEndPointDesc";
			// 
			// GroupBoxDev
			// 
			this.GroupBoxDev.Controls.Add(this.labelSiliconID);
			this.GroupBoxDev.Controls.Add(this.buttonuidchange);
			this.GroupBoxDev.Controls.Add(this.labelUID);
			this.GroupBoxDev.Controls.Add(this.labelFirmware);
			this.GroupBoxDev.Controls.Add(this.labelPID);
			this.GroupBoxDev.Controls.Add(this.labelName);
			resources.ApplyResources(this.GroupBoxDev, "GroupBoxDev");
			this.GroupBoxDev.Name = "GroupBoxDev";
			this.GroupBoxDev.TabStop = false;
			// 
			// labelSiliconID
			// 
			resources.ApplyResources(this.labelSiliconID, "labelSiliconID");
			this.labelSiliconID.Name = "labelSiliconID";
			// 
			// buttonuidchange
			// 
			resources.ApplyResources(this.buttonuidchange, "buttonuidchange");
			this.buttonuidchange.Name = "buttonuidchange";
			this.buttonuidchange.UseVisualStyleBackColor = true;
			this.buttonuidchange.Click += new System.EventHandler(this.buttonuidchange_Click);
			// 
			// labelUID
			// 
			resources.ApplyResources(this.labelUID, "labelUID");
			this.labelUID.Name = "labelUID";
			// 
			// labelFirmware
			// 
			resources.ApplyResources(this.labelFirmware, "labelFirmware");
			this.labelFirmware.Name = "labelFirmware";
			// 
			// labelPID
			// 
			resources.ApplyResources(this.labelPID, "labelPID");
			this.labelPID.Name = "labelPID";
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// statusStrip1
			// 
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripStatusLabelError, this.toolStripStatusLabel1, this.toolStripStatusLabelMode, this.toolStripProgressBar1, this.toolStripStatusLabelKeyboardLanguage });
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.ShowItemToolTips = true;
			// 
			// toolStripStatusLabelError
			// 
			this.toolStripStatusLabelError.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabelError.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.toolStripStatusLabelError.Name = "toolStripStatusLabelError";
			resources.ApplyResources(this.toolStripStatusLabelError, "toolStripStatusLabelError");
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
			this.toolStripStatusLabel1.Spring = true;
			// 
			// toolStripStatusLabelMode
			// 
			this.toolStripStatusLabelMode.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabelMode.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.toolStripStatusLabelMode.Name = "toolStripStatusLabelMode";
			this.toolStripStatusLabelMode.Padding = new System.Windows.Forms.Padding(10, 0, 20, 0);
			resources.ApplyResources(this.toolStripStatusLabelMode, "toolStripStatusLabelMode");
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.Name = "toolStripProgressBar1";
			resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
			// 
			// toolStripStatusLabelKeyboardLanguage
			// 
			this.toolStripStatusLabelKeyboardLanguage.AutoToolTip = true;
			this.toolStripStatusLabelKeyboardLanguage.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabelKeyboardLanguage.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.toolStripStatusLabelKeyboardLanguage.DoubleClickEnabled = true;
			this.toolStripStatusLabelKeyboardLanguage.Name = "toolStripStatusLabelKeyboardLanguage";
			this.toolStripStatusLabelKeyboardLanguage.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
			resources.ApplyResources(this.toolStripStatusLabelKeyboardLanguage, "toolStripStatusLabelKeyboardLanguage");
			// 
			// timerMain
			// 
			this.timerMain.Enabled = true;
			this.timerMain.Interval = 50;
			this.timerMain.Tick += new System.EventHandler(this.timerMain_Tick);
			// 
			// contextMenuStripIM
			// 
			this.contextMenuStripIM.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripSeparator0, this.toolStripMenuItemCut, this.toolStripMenuItemCopy, this.toolStripMenuItemPaste, this.toolStripSeparator1, this.toolStripMenuItemRestrict, this.toolStripMenuItemUnrestrict, this.toolStripMenuItemRestrictAll, this.toolStripMenuItemUnRestrictAll, this.toolStripSeparator2, this.toolStripMenuItemDelete, this.toolStripSeparator3, this.toolStripMenuItemApplyLK, this.toolStripMenuItemRemoveLK, this.toolStripSeparator12, this.toolStripMenuItemBlocker, this.toolStripMenuItemUnblocker });
			this.contextMenuStripIM.Name = "contextMenuStripIM";
			resources.ApplyResources(this.contextMenuStripIM, "contextMenuStripIM");
			this.contextMenuStripIM.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuStripIM_Closing);
			this.contextMenuStripIM.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripIM_Opening);
			// 
			// toolStripSeparator0
			// 
			this.toolStripSeparator0.Name = "toolStripSeparator0";
			resources.ApplyResources(this.toolStripSeparator0, "toolStripSeparator0");
			this.toolStripSeparator0.Tag = "";
			// 
			// toolStripMenuItemCut
			// 
			this.toolStripMenuItemCut.Name = "toolStripMenuItemCut";
			resources.ApplyResources(this.toolStripMenuItemCut, "toolStripMenuItemCut");
			this.toolStripMenuItemCut.Click += new System.EventHandler(this.toolStripMenuItemCut_Click);
			// 
			// toolStripMenuItemCopy
			// 
			this.toolStripMenuItemCopy.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.toolStripMenuItemCopy, "toolStripMenuItemCopy");
			this.toolStripMenuItemCopy.Name = "toolStripMenuItemCopy";
			this.toolStripMenuItemCopy.Click += new System.EventHandler(this.toolStripMenuItemCopy_Click);
			// 
			// toolStripMenuItemPaste
			// 
			this.toolStripMenuItemPaste.Name = "toolStripMenuItemPaste";
			resources.ApplyResources(this.toolStripMenuItemPaste, "toolStripMenuItemPaste");
			this.toolStripMenuItemPaste.Click += new System.EventHandler(this.toolStripMenuItemPaste_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripMenuItemRestrict
			// 
			this.toolStripMenuItemRestrict.Name = "toolStripMenuItemRestrict";
			resources.ApplyResources(this.toolStripMenuItemRestrict, "toolStripMenuItemRestrict");
			this.toolStripMenuItemRestrict.Click += new System.EventHandler(this.toolStripMenuItemRestrict_Click);
			// 
			// toolStripMenuItemUnrestrict
			// 
			this.toolStripMenuItemUnrestrict.Name = "toolStripMenuItemUnrestrict";
			resources.ApplyResources(this.toolStripMenuItemUnrestrict, "toolStripMenuItemUnrestrict");
			this.toolStripMenuItemUnrestrict.Click += new System.EventHandler(this.toolStripMenuItemUnrestrict_Click);
			// 
			// toolStripMenuItemRestrictAll
			// 
			this.toolStripMenuItemRestrictAll.Name = "toolStripMenuItemRestrictAll";
			resources.ApplyResources(this.toolStripMenuItemRestrictAll, "toolStripMenuItemRestrictAll");
			this.toolStripMenuItemRestrictAll.Click += new System.EventHandler(this.toolStripMenuItemRestrictAll_Click);
			// 
			// toolStripMenuItemUnRestrictAll
			// 
			this.toolStripMenuItemUnRestrictAll.Name = "toolStripMenuItemUnRestrictAll";
			resources.ApplyResources(this.toolStripMenuItemUnRestrictAll, "toolStripMenuItemUnRestrictAll");
			this.toolStripMenuItemUnRestrictAll.Click += new System.EventHandler(this.toolStripMenuItemUnRestrictAll_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripMenuItemDelete
			// 
			this.toolStripMenuItemDelete.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripMenuItemDelAll, this.toolStripMenuItemDelSW, this.toolStripMenuItemDelHW, this.toolStripMenuItemDelLabels });
			this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
			resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
			this.toolStripMenuItemDelete.Click += new System.EventHandler(this.toolStripMenuItemDelete_Click);
			// 
			// toolStripMenuItemDelAll
			// 
			this.toolStripMenuItemDelAll.Name = "toolStripMenuItemDelAll";
			resources.ApplyResources(this.toolStripMenuItemDelAll, "toolStripMenuItemDelAll");
			this.toolStripMenuItemDelAll.Click += new System.EventHandler(this.toolStripMenuItemDelAll_Click);
			// 
			// toolStripMenuItemDelSW
			// 
			this.toolStripMenuItemDelSW.Name = "toolStripMenuItemDelSW";
			resources.ApplyResources(this.toolStripMenuItemDelSW, "toolStripMenuItemDelSW");
			this.toolStripMenuItemDelSW.Click += new System.EventHandler(this.toolStripMenuItemDelSW_Click);
			// 
			// toolStripMenuItemDelHW
			// 
			this.toolStripMenuItemDelHW.Name = "toolStripMenuItemDelHW";
			resources.ApplyResources(this.toolStripMenuItemDelHW, "toolStripMenuItemDelHW");
			this.toolStripMenuItemDelHW.Click += new System.EventHandler(this.toolStripMenuItemDelHW_Click);
			// 
			// toolStripMenuItemDelLabels
			// 
			this.toolStripMenuItemDelLabels.Name = "toolStripMenuItemDelLabels";
			resources.ApplyResources(this.toolStripMenuItemDelLabels, "toolStripMenuItemDelLabels");
			this.toolStripMenuItemDelLabels.Click += new System.EventHandler(this.toolStripMenuItemDelLabels_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// toolStripMenuItemApplyLK
			// 
			this.toolStripMenuItemApplyLK.Name = "toolStripMenuItemApplyLK";
			resources.ApplyResources(this.toolStripMenuItemApplyLK, "toolStripMenuItemApplyLK");
			this.toolStripMenuItemApplyLK.Click += new System.EventHandler(this.toolStripMenuItemApplyLK_Click);
			// 
			// toolStripMenuItemRemoveLK
			// 
			this.toolStripMenuItemRemoveLK.Name = "toolStripMenuItemRemoveLK";
			resources.ApplyResources(this.toolStripMenuItemRemoveLK, "toolStripMenuItemRemoveLK");
			this.toolStripMenuItemRemoveLK.Click += new System.EventHandler(this.toolStripMenuItemRemoveLK_Click);
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
			// 
			// toolStripMenuItemBlocker
			// 
			resources.ApplyResources(this.toolStripMenuItemBlocker, "toolStripMenuItemBlocker");
			this.toolStripMenuItemBlocker.Name = "toolStripMenuItemBlocker";
			this.toolStripMenuItemBlocker.Click += new System.EventHandler(this.toolStripMenuItemBlocker_Click);
			// 
			// toolStripMenuItemUnblocker
			// 
			this.toolStripMenuItemUnblocker.Name = "toolStripMenuItemUnblocker";
			resources.ApplyResources(this.toolStripMenuItemUnblocker, "toolStripMenuItemUnblocker");
			this.toolStripMenuItemUnblocker.Click += new System.EventHandler(this.toolStripMenuItemUnblocker_Click);
			// 
			// saveFileDialog1
			// 
			resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.label1);
			this.panelTop.Controls.Add(this.comboBoxDevice);
			this.panelTop.Controls.Add(this.labelDevice);
			this.panelTop.Controls.Add(this.comboBoxLayer);
			this.panelTop.Controls.Add(this.labeLayer);
			this.panelTop.Controls.Add(this.labelApp);
			this.panelTop.Controls.Add(this.comboBoxApp);
			resources.ApplyResources(this.panelTop, "panelTop");
			this.panelTop.Name = "panelTop";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxDevice
			// 
			this.comboBoxDevice.DisplayMember = "Display";
			this.comboBoxDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDevice.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxDevice, "comboBoxDevice");
			this.comboBoxDevice.Name = "comboBoxDevice";
			this.comboBoxDevice.ValueMember = "Value";
			this.comboBoxDevice.SelectedIndexChanging += new System.ComponentModel.CancelEventHandler(this.comboBoxDevice_SelectedIndexChanging);
			this.comboBoxDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxDevice_SelectedIndexChanged);
			// 
			// comboBoxLayer
			// 
			this.comboBoxLayer.DisplayMember = "DisplayName";
			this.comboBoxLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLayer.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxLayer, "comboBoxLayer");
			this.comboBoxLayer.Name = "comboBoxLayer";
			this.comboBoxLayer.ValueMember = "VarName";
			this.comboBoxLayer.SelectedIndexChanged += new System.EventHandler(this.comboBoxLayer_SelectedIndexChanged);
			// 
			// comboBoxApp
			// 
			this.comboBoxApp.DisplayMember = "DisplayName";
			this.comboBoxApp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxApp.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxApp, "comboBoxApp");
			this.comboBoxApp.Name = "comboBoxApp";
			this.comboBoxApp.ValueMember = "ProcessName";
			this.comboBoxApp.SelectedIndexChanging += new System.ComponentModel.CancelEventHandler(this.comboBoxApp_SelectedIndexChanging);
			this.comboBoxApp.DropDown += new System.EventHandler(this.comboBoxApp_DropDown);
			this.comboBoxApp.SelectedIndexChanged += new System.EventHandler(this.comboBoxApp_SelectedIndexChanged);
			this.comboBoxApp.DropDownClosed += new System.EventHandler(this.comboBoxApp_DropDownClosed);
			// 
			// printDialog1
			// 
			this.printDialog1.UseEXDialog = true;
			// 
			// printPreviewDialog1
			// 
			resources.ApplyResources(this.printPreviewDialog1, "printPreviewDialog1");
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			// 
			// fileSystemWatcher2
			// 
			this.fileSystemWatcher2.EnableRaisingEvents = true;
			this.fileSystemWatcher2.SynchronizingObject = this;
			// 
			// MainGUI
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.tabControlDevice);
			this.Controls.Add(this.menuStripTop);
			this.DoubleBuffered = true;
			this.Name = "MainGUI";
			this.Activated += new System.EventHandler(this.MainGUI_Activated);
			this.Deactivate += new System.EventHandler(this.MainGUI_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainGUI_FormClosing);
			this.Load += new System.EventHandler(this.MainGUI_Load);
			this.Shown += new System.EventHandler(this.MainGUI_Shown);
			this.SizeChanged += new System.EventHandler(this.MainGUI_SizeChanged);
			this.menuStripTop.ResumeLayout(false);
			this.menuStripTop.PerformLayout();
			this.tabControlDevice.ResumeLayout(false);
			this.tabPageLayout.ResumeLayout(false);
			this.tabPageLabels.ResumeLayout(false);
			this.panelLabelView.ResumeLayout(false);
			this.tabPageMacroList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgwList)).EndInit();
			this.tabPageUnitData.ResumeLayout(false);
			this.groupBoxBacklight.ResumeLayout(false);
			this.groupBoxBacklight.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBank2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBank1)).EndInit();
			this.groupBoxScriptInfo.ResumeLayout(false);
			this.groupBoxScriptInfo.PerformLayout();
			this.groupBoxEndPoint.ResumeLayout(false);
			this.groupBoxEndPoint.PerformLayout();
			this.GroupBoxDev.ResumeLayout(false);
			this.GroupBoxDev.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.contextMenuStripIM.ResumeLayout(false);
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
