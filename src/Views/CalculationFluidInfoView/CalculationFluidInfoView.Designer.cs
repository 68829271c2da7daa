namespace Garnetra.SmartClient.Business.Navigation.CalculationFluidInfoView
{
    partial class CalculationFluidInfoView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Controls

        private System.Windows.Forms.FlowLayoutPanel InfoFlowPanel;
        private System.Windows.Forms.FlowLayoutPanel ButtonsFlowPanel;
        private System.Windows.Forms.ToolTip ErrorToolTip;
        private System.Windows.Forms.Label FluidLabel;
        private System.Windows.Forms.Label PositionLabel;
        private System.Windows.Forms.Label ComponentsLabel;
        private System.Windows.Forms.Label SavedLabel;
        private System.Windows.Forms.Label PVTTunedLabel;
        private System.Windows.Forms.Label ViscTunedLabel;
        private System.Windows.Forms.Label EOSLabel;
        private System.Windows.Forms.Label EOSErrorLabel;
        private System.Windows.Forms.Label PolarCompModelLabel;
        private System.Windows.Forms.Label PolarCompModelErrorLabel;
        private DevExpress.XtraEditors.SimpleButton ViewButton;
        private DevExpress.XtraEditors.SimpleButton EditButton;
        private DevExpress.XtraEditors.SimpleButton SaveButton;
        private DevExpress.XtraEditors.SimpleButton MakePermanentButton;
        private DevExpress.XtraEditors.SimpleButton FluidExplorerButton;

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
            this.InfoFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.ButtonsFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.ErrorToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.FluidLabel = new System.Windows.Forms.Label();
            this.PositionLabel = new System.Windows.Forms.Label();
            this.ComponentsLabel = new System.Windows.Forms.Label();
            this.SavedLabel = new System.Windows.Forms.Label();
            this.PVTTunedLabel = new System.Windows.Forms.Label();
            this.ViscTunedLabel = new System.Windows.Forms.Label();
            this.EOSLabel = new System.Windows.Forms.Label();
            this.EOSErrorLabel = new System.Windows.Forms.Label();
            this.PolarCompModelLabel = new System.Windows.Forms.Label();
            this.PolarCompModelErrorLabel = new System.Windows.Forms.Label();
            this.ViewButton = new DevExpress.XtraEditors.SimpleButton();
            this.EditButton = new DevExpress.XtraEditors.SimpleButton();
            this.SaveButton = new DevExpress.XtraEditors.SimpleButton();
            this.MakePermanentButton = new DevExpress.XtraEditors.SimpleButton();
            this.FluidExplorerButton = new DevExpress.XtraEditors.SimpleButton();
            this.InfoFlowPanel.SuspendLayout();
            this.ButtonsFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // InfoFlowPanel
            // 
            this.InfoFlowPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.FluidLabel,
            this.PositionLabel,
            this.ComponentsLabel,
            this.SavedLabel,
            this.PVTTunedLabel,
            this.ViscTunedLabel,
            this.EOSLabel,
            this.EOSErrorLabel,
            this.PolarCompModelLabel,
            this.PolarCompModelErrorLabel});
            this.InfoFlowPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InfoFlowPanel.Name = "InfoFlowPanel";
            this.InfoFlowPanel.Size = new System.Drawing.Size(1100, 30);
            this.InfoFlowPanel.TabIndex = 0;
            this.InfoFlowPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.InfoFlowPanel_Layout);
            // 
            // ButtonsFlowPanel
            // 
            this.ButtonsFlowPanel.AutoSize = true;
            this.ButtonsFlowPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.ViewButton,
            this.EditButton,
            this.SaveButton,
            this.MakePermanentButton,
            this.FluidExplorerButton});
            this.ButtonsFlowPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.ButtonsFlowPanel.Name = "ButtonsFlowPanel";
            this.ButtonsFlowPanel.TabIndex = 1;
            this.ButtonsFlowPanel.WrapContents = false;
            // 
            // FluidLabel
            // 
            this.FluidLabel.AutoSize = true;
            this.FluidLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.FluidLabel.Name = "FluidLabel";
            // 
            // PositionLabel
            // 
            this.PositionLabel.AutoSize = true;
            this.PositionLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.PositionLabel.Name = "PositionLabel";
            // 
            // ComponentsLabel
            // 
            this.ComponentsLabel.AutoSize = true;
            this.ComponentsLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.ComponentsLabel.Name = "ComponentsLabel";
            // 
            // SavedLabel
            // 
            this.SavedLabel.AutoSize = true;
            this.SavedLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.SavedLabel.Name = "SavedLabel";
            // 
            // PVTTunedLabel
            // 
            this.PVTTunedLabel.AutoSize = true;
            this.PVTTunedLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.PVTTunedLabel.Name = "PVTTunedLabel";
            // 
            // ViscTunedLabel
            // 
            this.ViscTunedLabel.AutoSize = true;
            this.ViscTunedLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.ViscTunedLabel.Name = "ViscTunedLabel";
            // 
            // EOSLabel
            // 
            this.EOSLabel.AutoSize = true;
            this.EOSLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.EOSLabel.Name = "EOSLabel";
            // 
            // EOSErrorLabel
            // 
            this.EOSErrorLabel.AutoSize = true;
            this.EOSErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.EOSErrorLabel.Margin = new System.Windows.Forms.Padding(0, 8, 9, 0);
            this.EOSErrorLabel.Name = "EOSErrorLabel";
            // 
            // PolarCompModelLabel
            // 
            this.PolarCompModelLabel.AutoSize = true;
            this.PolarCompModelLabel.Margin = new System.Windows.Forms.Padding(3, 8, 9, 0);
            this.PolarCompModelLabel.Name = "PolarCompModelLabel";
            // 
            // PolarCompModelErrorLabel
            // 
            this.PolarCompModelErrorLabel.AutoSize = true;
            this.PolarCompModelErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.PolarCompModelErrorLabel.Margin = new System.Windows.Forms.Padding(0, 8, 9, 0);
            this.PolarCompModelErrorLabel.Name = "PolarCompModelErrorLabel";
            // 
            // ViewButton
            // 
            this.ViewButton.Name = "ViewButton";
            this.ViewButton.Size = new System.Drawing.Size(100, 23);
            this.ViewButton.TabIndex = 10;
            this.ViewButton.Text = "&View";
            this.ViewButton.ToolTip = "View the calculation fluid.";
            this.ViewButton.Click += new System.EventHandler(this.ViewButton_Click);
            // 
            // EditButton
            // 
            this.EditButton.Name = "EditButton";
            this.EditButton.Size = new System.Drawing.Size(100, 23);
            this.EditButton.TabIndex = 11;
            this.EditButton.Text = "&Edit";
            this.EditButton.ToolTip = "Edit the calculation fluid.";
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(100, 23);
            this.SaveButton.TabIndex = 12;
            this.SaveButton.Text = "&Save";
            this.SaveButton.ToolTip = "Save the calculation fluid in the database.";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // MakePermanentButton
            // 
            this.MakePermanentButton.Name = "MakePermanentButton";
            this.MakePermanentButton.Size = new System.Drawing.Size(100, 23);
            this.MakePermanentButton.TabIndex = 13;
            this.MakePermanentButton.Text = "Make &Permanent";
            this.MakePermanentButton.ToolTip = "Make the temporary fluid permanent.";
            this.MakePermanentButton.Click += new System.EventHandler(this.MakePermanentButton_Click);
            // 
            // FluidExplorerButton
            // 
            this.FluidExplorerButton.Name = "FluidExplorerButton";
            this.FluidExplorerButton.Size = new System.Drawing.Size(100, 23);
            this.FluidExplorerButton.TabIndex = 14;
            this.FluidExplorerButton.Text = "Fluid E&xplorer";
            this.FluidExplorerButton.ToolTip = "Show the fluid explorer (Ctrl+D).";
            this.FluidExplorerButton.Click += new System.EventHandler(this.FluidExplorerButton_Click);
            // 
            // CalculationFluidInfoView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.InfoFlowPanel);
            this.Controls.Add(this.ButtonsFlowPanel);
            this.Name = "CalculationFluidInfoView";
            this.Size = new System.Drawing.Size(1100, 30);
            this.InfoFlowPanel.ResumeLayout(false);
            this.InfoFlowPanel.PerformLayout();
            this.ButtonsFlowPanel.ResumeLayout(false);
            this.ButtonsFlowPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
