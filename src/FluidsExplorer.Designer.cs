namespace Garnetra.SmartClient.Business.Navigation
{
    partial class FluidsExplorer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		#region Controls

		private DevExpress.XtraEditors.SimpleButton DeleteSimpleButton;
        private DevExpress.XtraEditors.SimpleButton SaveTemporaryButton;
        private DevExpress.XtraEditors.SimpleButton DuplicateSimpleButton;
        private DevExpress.XtraEditors.SimpleButton EditSimpleButton;
        private DevExpress.XtraEditors.SimpleButton ViewSimpleButton;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.SimpleButton ExportSimpleButton;
        private DevExpress.XtraEditors.SimpleButton ImportSimpleButton;
        private DevExpress.XtraEditors.SimpleButton historyButton;
        private DevExpress.XtraEditors.SimpleButton deleteTemporaryButton;
        private Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls.FluidExplorerControl FluidsTreeList;
        private DevExpress.XtraEditors.SimpleButton SaveAllTempButton;
		private System.Windows.Forms.HelpProvider theHelpProvider;
		private DevExpress.XtraLayout.LayoutControl layoutControl1;
		private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRename;

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
			this.DeleteSimpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
			this.FluidsTreeList = new Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls.FluidExplorerControl(this.components);
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemRename = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteTemporaryButton = new DevExpress.XtraEditors.SimpleButton();
			this.SaveAllTempButton = new DevExpress.XtraEditors.SimpleButton();
			this.historyButton = new DevExpress.XtraEditors.SimpleButton();
			this.DuplicateSimpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.SaveTemporaryButton = new DevExpress.XtraEditors.SimpleButton();
			this.ExportSimpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.ImportSimpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.ViewSimpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.EditSimpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
			this.theHelpProvider = new System.Windows.Forms.HelpProvider();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
			this.layoutControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.FluidsTreeList)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTipController1
			// 
			this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
			// 
			// DeleteSimpleButton
			// 
			this.DeleteSimpleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.DeleteSimpleButton.Location = new System.Drawing.Point(986, 507);
			this.DeleteSimpleButton.Name = "DeleteSimpleButton";
			this.DeleteSimpleButton.Size = new System.Drawing.Size(124, 22);
			this.DeleteSimpleButton.StyleController = this.layoutControl1;
			this.DeleteSimpleButton.TabIndex = 11;
			this.DeleteSimpleButton.Text = "&Delete";
			this.DeleteSimpleButton.ToolTip = "Permanently delete the higlighted fluids from the database. Does not change the c" +
    "alculation fluid.";
			this.DeleteSimpleButton.ToolTipController = this.toolTipController1;
			this.DeleteSimpleButton.Click += new System.EventHandler(this.DeleteSimpleButton_Click);
			this.DeleteSimpleButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// layoutControl1
			// 
			this.layoutControl1.AllowCustomization = false;
			this.layoutControl1.Controls.Add(this.FluidsTreeList);
			this.layoutControl1.Controls.Add(this.DeleteSimpleButton);
			this.layoutControl1.Controls.Add(this.deleteTemporaryButton);
			this.layoutControl1.Controls.Add(this.SaveAllTempButton);
			this.layoutControl1.Controls.Add(this.historyButton);
			this.layoutControl1.Controls.Add(this.DuplicateSimpleButton);
			this.layoutControl1.Controls.Add(this.SaveTemporaryButton);
			this.layoutControl1.Controls.Add(this.ExportSimpleButton);
			this.layoutControl1.Controls.Add(this.ImportSimpleButton);
			this.layoutControl1.Controls.Add(this.ViewSimpleButton);
			this.layoutControl1.Controls.Add(this.EditSimpleButton);
			this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl1.Location = new System.Drawing.Point(0, 0);
			this.layoutControl1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.layoutControl1.Name = "layoutControl1";
			this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(2027, 257, 250, 350);
			this.layoutControl1.Root = this.layoutControlGroup1;
			this.layoutControl1.Size = new System.Drawing.Size(1112, 531);
			this.layoutControl1.TabIndex = 12;
			this.layoutControl1.Text = "layoutControl1";
			// 
			// FluidsTreeList
			// 
			this.FluidsTreeList.AllowDrop = true;
			this.FluidsTreeList.AllowExpandOnDblClick = true;
			this.FluidsTreeList.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.FluidsTreeList.FixedLineWidth = 1;
			this.FluidsTreeList.KeyFieldName = "GuidColumn";
			this.FluidsTreeList.Location = new System.Drawing.Point(0, 0);
			this.FluidsTreeList.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.FluidsTreeList.Name = "FluidsTreeList";
			this.FluidsTreeList.OptionsBehavior.AllowIncrementalSearch = true;
			this.FluidsTreeList.OptionsBehavior.DragNodes = true;
			this.FluidsTreeList.OptionsBehavior.Editable = false;
			this.FluidsTreeList.OptionsBehavior.ImmediateEditor = false;
			this.FluidsTreeList.OptionsMenu.EnableColumnMenu = false;
			this.FluidsTreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.FluidsTreeList.OptionsSelection.MultiSelect = true;
			this.FluidsTreeList.OptionsView.AutoWidth = false;
			this.FluidsTreeList.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
			this.FluidsTreeList.OptionsView.ShowHorzLines = false;
			this.FluidsTreeList.OptionsView.ShowIndicator = false;
			this.FluidsTreeList.OptionsView.ShowRoot = false;
			this.FluidsTreeList.Project = null;
			this.FluidsTreeList.ProjectGuid = new System.Guid("00000000-0000-0000-0000-000000000000");
			this.FluidsTreeList.ShowIllegalNodes = true;
			this.FluidsTreeList.ShowOnlyGroupNodes = false;
			this.FluidsTreeList.Size = new System.Drawing.Size(1112, 505);
			this.FluidsTreeList.TabIndex = 1;
			this.FluidsTreeList.ToolTipController = this.toolTipController1;
			this.FluidsTreeList.BeforeDragNode += new DevExpress.XtraTreeList.BeforeDragNodeEventHandler(this.FluidsTreeList_BeforeDragNode);
			this.FluidsTreeList.SelectionChanged += new System.EventHandler(this.FluidsTreeList_SelectionChanged);
			this.FluidsTreeList.CalcNodeDragImageIndex += new DevExpress.XtraTreeList.CalcNodeDragImageIndexEventHandler(this.FluidsTreeList_CalcNodeDragImageIndex);
			this.FluidsTreeList.PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(this.FluidsTreeList_PopupMenuShowing);
			this.FluidsTreeList.DragDrop += new System.Windows.Forms.DragEventHandler(this.FluidsTreeList_DragDrop);
			this.FluidsTreeList.DragOver += new System.Windows.Forms.DragEventHandler(this.FluidsTreeList_DragOver);
			this.FluidsTreeList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FluidsTreeList_KeyDown);
			this.FluidsTreeList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.FluidsTreeList_MouseDoubleClick);
			this.FluidsTreeList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FluidsTreeList_MouseDown);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRename});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(118, 26);
			// 
			// toolStripMenuItemRename
			// 
			this.toolStripMenuItemRename.Name = "toolStripMenuItemRename";
			this.toolStripMenuItemRename.Size = new System.Drawing.Size(117, 22);
			this.toolStripMenuItemRename.Text = "Rename";
			this.toolStripMenuItemRename.Click += new System.EventHandler(this.toolStripMenuItemRename_Click);
			// 
			// deleteTemporaryButton
			// 
			this.deleteTemporaryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.deleteTemporaryButton.Location = new System.Drawing.Point(881, 507);
			this.deleteTemporaryButton.Name = "deleteTemporaryButton";
			this.deleteTemporaryButton.Size = new System.Drawing.Size(101, 22);
			this.deleteTemporaryButton.StyleController = this.layoutControl1;
			this.deleteTemporaryButton.TabIndex = 10;
			this.deleteTemporaryButton.Text = "Delete &Temp.";
			this.deleteTemporaryButton.ToolTip = "Delete temporary fluids and sub-fluids in selection. Does not change the calculat" +
    "ion fluid.";
			this.deleteTemporaryButton.Click += new System.EventHandler(this.deleteTemporaryButton_Click);
			this.deleteTemporaryButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// SaveAllTempButton
			// 
			this.SaveAllTempButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.SaveAllTempButton.Location = new System.Drawing.Point(775, 507);
			this.SaveAllTempButton.Name = "SaveAllTempButton";
			this.SaveAllTempButton.Size = new System.Drawing.Size(102, 22);
			this.SaveAllTempButton.StyleController = this.layoutControl1;
			this.SaveAllTempButton.TabIndex = 9;
			this.SaveAllTempButton.Text = "Save &All Temp";
			this.SaveAllTempButton.ToolTip = "Add all temporary fluids to database";
			this.SaveAllTempButton.Click += new System.EventHandler(this.SaveAllTempButton_Click);
			this.SaveAllTempButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// historyButton
			// 
			this.historyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.historyButton.Location = new System.Drawing.Point(214, 507);
			this.historyButton.Name = "historyButton";
			this.historyButton.Size = new System.Drawing.Size(101, 22);
			this.historyButton.StyleController = this.layoutControl1;
			this.historyButton.TabIndex = 4;
			this.historyButton.Text = "&Notes";
			this.historyButton.ToolTip = "Show description for the highlighted fluid.";
			this.historyButton.ToolTipController = this.toolTipController1;
			this.historyButton.Click += new System.EventHandler(this.historyButton_Click);
			// 
			// DuplicateSimpleButton
			// 
			this.DuplicateSimpleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.DuplicateSimpleButton.Location = new System.Drawing.Point(564, 507);
			this.DuplicateSimpleButton.Name = "DuplicateSimpleButton";
			this.DuplicateSimpleButton.Size = new System.Drawing.Size(102, 22);
			this.DuplicateSimpleButton.StyleController = this.layoutControl1;
			this.DuplicateSimpleButton.TabIndex = 7;
			this.DuplicateSimpleButton.Text = "D&uplicate";
			this.DuplicateSimpleButton.ToolTip = "Duplicate the highlighted fluids and append them to the database. Does not change" +
    " the fluid used for simulations.";
			this.DuplicateSimpleButton.ToolTipController = this.toolTipController1;
			this.DuplicateSimpleButton.Click += new System.EventHandler(this.DuplicateSimpleButton_Click);
			this.DuplicateSimpleButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// SaveTemporaryButton
			// 
			this.SaveTemporaryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.SaveTemporaryButton.Location = new System.Drawing.Point(670, 507);
			this.SaveTemporaryButton.Name = "SaveTemporaryButton";
			this.SaveTemporaryButton.Size = new System.Drawing.Size(101, 22);
			this.SaveTemporaryButton.StyleController = this.layoutControl1;
			this.SaveTemporaryButton.TabIndex = 8;
			this.SaveTemporaryButton.Text = "&Save Temp.";
			this.SaveTemporaryButton.ToolTip = "Add characterized fluid to database. Does not change the fluid used for simulatio" +
    "ns.";
			this.SaveTemporaryButton.ToolTipController = this.toolTipController1;
			this.SaveTemporaryButton.Click += new System.EventHandler(this.SaveTemporarySimpleButton_Click);
			this.SaveTemporaryButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// ExportSimpleButton
			// 
			this.ExportSimpleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ExportSimpleButton.Location = new System.Drawing.Point(456, 507);
			this.ExportSimpleButton.Name = "ExportSimpleButton";
			this.ExportSimpleButton.Size = new System.Drawing.Size(104, 22);
			this.ExportSimpleButton.StyleController = this.layoutControl1;
			this.ExportSimpleButton.TabIndex = 6;
			this.ExportSimpleButton.Text = "E&xport";
			this.ExportSimpleButton.ToolTip = "Export the highlighted fluids to a new or existing PVTsim fluid database. Does n" +
    "ot change the fluid used for simulations.";
			this.ExportSimpleButton.Click += new System.EventHandler(this.ExportSimpleButton_Click);
			// 
			// ImportSimpleButton
			// 
			this.ImportSimpleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ImportSimpleButton.Location = new System.Drawing.Point(350, 507);
			this.ImportSimpleButton.Name = "ImportSimpleButton";
			this.ImportSimpleButton.Size = new System.Drawing.Size(102, 22);
			this.ImportSimpleButton.StyleController = this.layoutControl1;
			this.ImportSimpleButton.TabIndex = 5;
			this.ImportSimpleButton.Text = "&Import";
			this.ImportSimpleButton.ToolTip = "Import fluids from another PVTsim fluid database. Does not change the  fluid used" +
    " for simulations.";
			this.ImportSimpleButton.Click += new System.EventHandler(this.ImportSimpleButton_Click);
			// 
			// ViewSimpleButton
			// 
			this.ViewSimpleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ViewSimpleButton.Location = new System.Drawing.Point(108, 507);
			this.ViewSimpleButton.Name = "ViewSimpleButton";
			this.ViewSimpleButton.Size = new System.Drawing.Size(102, 22);
			this.ViewSimpleButton.StyleController = this.layoutControl1;
			this.ViewSimpleButton.TabIndex = 3;
			this.ViewSimpleButton.Text = "&View";
			this.ViewSimpleButton.ToolTip = "Opens all highlighted fluids, one per read-only fluid view. Does not change the c" +
    "alculation fluid.";
			this.ViewSimpleButton.ToolTipController = this.toolTipController1;
			this.ViewSimpleButton.Click += new System.EventHandler(this.ViewSimpleButton_Click);
			this.ViewSimpleButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// EditSimpleButton
			// 
			this.EditSimpleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.EditSimpleButton.Location = new System.Drawing.Point(2, 507);
			this.EditSimpleButton.Name = "EditSimpleButton";
			this.EditSimpleButton.Size = new System.Drawing.Size(102, 22);
			this.EditSimpleButton.StyleController = this.layoutControl1;
			this.EditSimpleButton.TabIndex = 2;
			this.EditSimpleButton.Text = "Select/&Edit";
			this.EditSimpleButton.ToolTip = "Select/Edit the highlighted fluid.";
			this.EditSimpleButton.ToolTipController = this.toolTipController1;
			this.EditSimpleButton.Click += new System.EventHandler(this.EditSimpleButton_Click);
			this.EditSimpleButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Buttons_KeyPress);
			// 
			// layoutControlGroup1
			// 
			this.layoutControlGroup1.CustomizationFormText = "Root";
			this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.layoutControlGroup1.GroupBordersVisible = false;
			this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem4,
            this.emptySpaceItem1,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem7,
            this.layoutControlItem8,
            this.layoutControlItem9,
            this.layoutControlItem10,
            this.layoutControlItem11});
			this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlGroup1.Name = "Root";
			this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.layoutControlGroup1.Size = new System.Drawing.Size(1112, 531);
			this.layoutControlGroup1.TextVisible = false;
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.FluidsTreeList;
			this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.layoutControlItem1.Size = new System.Drawing.Size(1112, 505);
			this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.EditSimpleButton;
			this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
			this.layoutControlItem2.Location = new System.Drawing.Point(0, 505);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new System.Drawing.Size(106, 26);
			this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// layoutControlItem3
			// 
			this.layoutControlItem3.Control = this.ViewSimpleButton;
			this.layoutControlItem3.CustomizationFormText = "layoutControlItem3";
			this.layoutControlItem3.Location = new System.Drawing.Point(106, 505);
			this.layoutControlItem3.Name = "layoutControlItem3";
			this.layoutControlItem3.Size = new System.Drawing.Size(106, 26);
			this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem3.TextVisible = false;
			// 
			// layoutControlItem4
			// 
			this.layoutControlItem4.Control = this.historyButton;
			this.layoutControlItem4.CustomizationFormText = "layoutControlItem4";
			this.layoutControlItem4.Location = new System.Drawing.Point(212, 505);
			this.layoutControlItem4.Name = "layoutControlItem4";
			this.layoutControlItem4.Size = new System.Drawing.Size(105, 26);
			this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem4.TextVisible = false;
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
			this.emptySpaceItem1.Location = new System.Drawing.Point(317, 505);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Size = new System.Drawing.Size(31, 26);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem5
			// 
			this.layoutControlItem5.Control = this.ImportSimpleButton;
			this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
			this.layoutControlItem5.Location = new System.Drawing.Point(348, 505);
			this.layoutControlItem5.Name = "layoutControlItem5";
			this.layoutControlItem5.Size = new System.Drawing.Size(106, 26);
			this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem5.TextVisible = false;
			// 
			// layoutControlItem6
			// 
			this.layoutControlItem6.Control = this.ExportSimpleButton;
			this.layoutControlItem6.CustomizationFormText = "layoutControlItem6";
			this.layoutControlItem6.Location = new System.Drawing.Point(454, 505);
			this.layoutControlItem6.Name = "layoutControlItem6";
			this.layoutControlItem6.Size = new System.Drawing.Size(108, 26);
			this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem6.TextVisible = false;
			// 
			// layoutControlItem7
			// 
			this.layoutControlItem7.Control = this.DuplicateSimpleButton;
			this.layoutControlItem7.CustomizationFormText = "layoutControlItem7";
			this.layoutControlItem7.Location = new System.Drawing.Point(562, 505);
			this.layoutControlItem7.Name = "layoutControlItem7";
			this.layoutControlItem7.Size = new System.Drawing.Size(106, 26);
			this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem7.TextVisible = false;
			// 
			// layoutControlItem8
			// 
			this.layoutControlItem8.Control = this.SaveTemporaryButton;
			this.layoutControlItem8.CustomizationFormText = "layoutControlItem8";
			this.layoutControlItem8.Location = new System.Drawing.Point(668, 505);
			this.layoutControlItem8.Name = "layoutControlItem8";
			this.layoutControlItem8.Size = new System.Drawing.Size(105, 26);
			this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem8.TextVisible = false;
			// 
			// layoutControlItem9
			// 
			this.layoutControlItem9.Control = this.SaveAllTempButton;
			this.layoutControlItem9.CustomizationFormText = "layoutControlItem9";
			this.layoutControlItem9.Location = new System.Drawing.Point(773, 505);
			this.layoutControlItem9.Name = "layoutControlItem9";
			this.layoutControlItem9.Size = new System.Drawing.Size(106, 26);
			this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem9.TextVisible = false;
			// 
			// layoutControlItem10
			// 
			this.layoutControlItem10.Control = this.deleteTemporaryButton;
			this.layoutControlItem10.CustomizationFormText = "layoutControlItem10";
			this.layoutControlItem10.Location = new System.Drawing.Point(879, 505);
			this.layoutControlItem10.Name = "layoutControlItem10";
			this.layoutControlItem10.Size = new System.Drawing.Size(105, 26);
			this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem10.TextVisible = false;
			// 
			// layoutControlItem11
			// 
			this.layoutControlItem11.Control = this.DeleteSimpleButton;
			this.layoutControlItem11.CustomizationFormText = "layoutControlItem11";
			this.layoutControlItem11.Location = new System.Drawing.Point(984, 505);
			this.layoutControlItem11.Name = "layoutControlItem11";
			this.layoutControlItem11.Size = new System.Drawing.Size(128, 26);
			this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem11.TextVisible = false;
			// 
			// FluidsExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.layoutControl1);
			this.Name = "FluidsExplorer";
			this.Size = new System.Drawing.Size(1112, 531);
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
			this.layoutControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.FluidsTreeList)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion
    }
}
