namespace Garnetra.SmartClient.Business.Navigation.Views.MDIChildsExplorer
{
    partial class MDIChildsExplorer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ListBox ChildsListBox;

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
            this.ChildsListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // ChildsListBox
            // 
            this.ChildsListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChildsListBox.IntegralHeight = false;
            this.ChildsListBox.Location = new System.Drawing.Point(0, 0);
            this.ChildsListBox.Name = "ChildsListBox";
            this.ChildsListBox.Size = new System.Drawing.Size(284, 201);
            this.ChildsListBox.TabIndex = 0;
            this.ChildsListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ChildsListBox_MouseDoubleClick);
            // 
            // MDIChildsExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 201);
            this.Controls.Add(this.ChildsListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MDIChildsExplorer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Windows";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
