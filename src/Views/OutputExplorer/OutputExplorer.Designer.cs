namespace Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer
{
    partial class OutputExplorer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Controls

        private System.Windows.Forms.Panel GroupByPanel;
        private System.Windows.Forms.Label GroupByLabel;
        private System.Windows.Forms.ComboBox GroupByComboBox;
        private DevExpress.XtraTreeList.TreeList OutputTreeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn TextColumn;
        private System.Windows.Forms.ContextMenuStrip OutputContextMenu;
        private System.Windows.Forms.ToolStripMenuItem DeleteMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ClearMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ExportPlotsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExportSimulationMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem SideBySideMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CloseActiveMenuItem;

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
            this.GroupByPanel = new System.Windows.Forms.Panel();
            this.GroupByLabel = new System.Windows.Forms.Label();
            this.GroupByComboBox = new System.Windows.Forms.ComboBox();
            this.OutputTreeList = new DevExpress.XtraTreeList.TreeList();
            this.TextColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.OutputContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ClearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ExportPlotsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExportSimulationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.SideBySideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CloseActiveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GroupByPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OutputTreeList)).BeginInit();
            this.OutputContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // GroupByPanel
            // 
            this.GroupByPanel.Controls.Add(this.GroupByComboBox);
            this.GroupByPanel.Controls.Add(this.GroupByLabel);
            this.GroupByPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.GroupByPanel.Location = new System.Drawing.Point(0, 0);
            this.GroupByPanel.Name = "GroupByPanel";
            this.GroupByPanel.Size = new System.Drawing.Size(250, 28);
            this.GroupByPanel.TabIndex = 0;
            // 
            // GroupByLabel
            // 
            this.GroupByLabel.AutoSize = true;
            this.GroupByLabel.Location = new System.Drawing.Point(3, 7);
            this.GroupByLabel.Name = "GroupByLabel";
            this.GroupByLabel.Size = new System.Drawing.Size(54, 13);
            this.GroupByLabel.TabIndex = 0;
            this.GroupByLabel.Text = "Group by:";
            // 
            // GroupByComboBox
            // 
            this.GroupByComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.GroupByComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GroupByComboBox.Location = new System.Drawing.Point(63, 4);
            this.GroupByComboBox.Name = "GroupByComboBox";
            this.GroupByComboBox.Size = new System.Drawing.Size(184, 21);
            this.GroupByComboBox.TabIndex = 1;
            // 
            // OutputTreeList
            // 
            this.OutputTreeList.AllowDrop = true;
            this.OutputTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.TextColumn});
            this.OutputTreeList.ContextMenuStrip = this.OutputContextMenu;
            this.OutputTreeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OutputTreeList.Location = new System.Drawing.Point(0, 28);
            this.OutputTreeList.Name = "OutputTreeList";
            this.OutputTreeList.OptionsBehavior.DragNodes = true;
            this.OutputTreeList.OptionsBehavior.Editable = false;
            this.OutputTreeList.OptionsSelection.MultiSelect = true;
            this.OutputTreeList.OptionsView.ShowColumns = false;
            this.OutputTreeList.OptionsView.ShowHorzLines = false;
            this.OutputTreeList.OptionsView.ShowIndicator = false;
            this.OutputTreeList.OptionsView.ShowVertLines = false;
            this.OutputTreeList.Size = new System.Drawing.Size(250, 372);
            this.OutputTreeList.TabIndex = 2;
            this.OutputTreeList.BeforeDragNode += new DevExpress.XtraTreeList.BeforeDragNodeEventHandler(this.OutputTreeList_BeforeDragNode);
            this.OutputTreeList.DragDrop += new System.Windows.Forms.DragEventHandler(this.OutputTreeList_DragDrop);
            this.OutputTreeList.DragOver += new System.Windows.Forms.DragEventHandler(this.OutputTreeList_DragOver);
            this.OutputTreeList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OutputTreeList_MouseClick);
            this.OutputTreeList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OutputTreeList_MouseDown);
            // 
            // TextColumn
            // 
            this.TextColumn.Caption = "Output";
            this.TextColumn.Name = "TextColumn";
            this.TextColumn.Visible = true;
            this.TextColumn.VisibleIndex = 0;
            // 
            // OutputContextMenu
            // 
            this.OutputContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DeleteMenuItem,
            this.ClearMenuItem,
            this.toolStripSeparator1,
            this.ExportPlotsMenuItem,
            this.ExportSimulationMenuItem,
            this.toolStripSeparator2,
            this.SideBySideMenuItem,
            this.CloseActiveMenuItem});
            this.OutputContextMenu.Name = "OutputContextMenu";
            this.OutputContextMenu.Size = new System.Drawing.Size(190, 148);
            this.OutputContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_Opening);
            // 
            // DeleteMenuItem
            // 
            this.DeleteMenuItem.Text = "Delete";
            this.DeleteMenuItem.Click += new System.EventHandler(this.DeleteMenuItem_Click);
            // 
            // ClearMenuItem
            // 
            this.ClearMenuItem.Text = "Clear All";
            this.ClearMenuItem.Click += new System.EventHandler(this.ClearMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            // 
            // ExportPlotsMenuItem
            // 
            this.ExportPlotsMenuItem.Text = "Export Plots...";
            this.ExportPlotsMenuItem.Click += new System.EventHandler(this.ExportPlotsMenuItem_Click);
            // 
            // ExportSimulationMenuItem
            // 
            this.ExportSimulationMenuItem.Text = "Export Simulation...";
            this.ExportSimulationMenuItem.Click += new System.EventHandler(this.ExportSimulationMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            // 
            // SideBySideMenuItem
            // 
            this.SideBySideMenuItem.Text = "Show Side by Side";
            this.SideBySideMenuItem.Click += new System.EventHandler(this.SideBySideMenuItem_Click);
            // 
            // CloseActiveMenuItem
            // 
            this.CloseActiveMenuItem.Text = "Close Active Output";
            this.CloseActiveMenuItem.Click += new System.EventHandler(this.CloseActiveMenuItem_Click);
            // 
            // OutputExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.OutputTreeList);
            this.Controls.Add(this.GroupByPanel);
            this.Name = "OutputExplorer";
            this.Size = new System.Drawing.Size(250, 400);
            this.GroupByPanel.ResumeLayout(false);
            this.GroupByPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OutputTreeList)).EndInit();
            this.OutputContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
