/*
 * Switches between open windows and panels from a small keyboard-driven list dialog.
 * RefreshMdiChilds fills the list and a parallel target list, so entry i always stands for
 * _targets[i]. Enter or a double-click chooses the selected entry. The dialog closes, and a short
 * timer then raises the chosen form, or shows the chosen control's dock panel and focuses the
 * control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;

namespace Garnetra.SmartClient.Business.Navigation.Views.MDIChildsExplorer
{
    /// <summary>
    /// Window switcher: lists the open windows and panels; the chosen one is brought forward and
    /// the dialog closes.
    /// </summary>
    public partial class MDIChildsExplorer : Form
    {
        // The Form or UserControlInfo behind each list entry.
        private readonly List<object> _targets = new List<object>();

        public MDIChildsExplorer()
        {
            InitializeComponent();
        }

        public void RefreshMdiChilds(IEnumerable<Form> activeWindows, List<UserControlInfo> items)
        {
            _targets.Clear();
            ChildsListBox.Items.Clear();
            foreach (Form window in activeWindows)
            {
                _targets.Add(window);
                ChildsListBox.Items.Add(window.Text);
            }
            // Entries without a control are skipped, so the two lists stay aligned with only
            // reachable targets.
            foreach (UserControlInfo item in items.Where(i => i.UserControl != null))
            {
                _targets.Add(item);
                ChildsListBox.Items.Add(item.Text);
            }
            if (ChildsListBox.Items.Count > 0)
            {
                ChildsListBox.SelectedIndex = 0;
            }
        }

        // Enter chooses, Escape closes, (Ctrl+)Tab and (Ctrl+)Shift+Tab step through the list.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Removing Control makes Ctrl+Tab and Tab behave the same, and likewise with Shift.
            Keys key = keyData & ~Keys.Control;
            switch (key)
            {
                case Keys.Enter:
                    ChooseSelected();
                    return true;
                case Keys.Escape:
                    Close();
                    return true;
                case Keys.Tab:
                case Keys.Tab | Keys.Shift:
                    int count = ChildsListBox.Items.Count;
                    if (count > 0)
                    {
                        // Adding count-1 steps backward without a negative remainder: with 3
                        // items, index 0 goes to 2 and index 2 goes forward to 0.
                        ChildsListBox.SelectedIndex = (ChildsListBox.SelectedIndex + (key == Keys.Tab ? 1 : count - 1)) % count;
                    }
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ChildsListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // IndexFromPoint is negative for empty space below the items, which is ignored.
            if (ChildsListBox.IndexFromPoint(e.Location) >= 0)
            {
                ChooseSelected();
            }
        }

        private void ChooseSelected()
        {
            // The index is read before Close, while the list still holds its selection.
            int index = ChildsListBox.SelectedIndex;
            Close();
            if (index < 0)
                return;

            // Only once the dialog has gone, or its owner would take the activation back.
            object target = _targets[index];
            // The timer fires once, because its tick disposes it before acting, and the 50 ms
            // delay lets the dialog close before the target is raised.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                BringForward(target);
            };
            timer.Start();
        }

        private static void BringForward(object target)
        {
            var window = target as Form;
            if (window != null)
            {
                window.Activate();
                window.BringToFront();
                return;
            }

            // A docked panel is shown (or its floating form raised) and its control focused.
            UserControl control = ((UserControlInfo)target).UserControl;
            // A docked control sits two levels below its DockPanel; any other parent chain leaves
            // panel null, and the control is then not focused.
            var panel = control.Parent != null ? control.Parent.Parent as DockPanel : null;
            if (panel != null)
            {
                if (panel.FloatForm != null)
                {
                    panel.FloatForm.BringToFront();
                    // A floating panel lives in its own form, which must be raised and shown
                    // instead of the panel.
                    panel.FloatForm.Show();
                }
                else
                {
                    panel.Show();
                }
            }
            if (control.ParentForm != null)
            {
                control.ParentForm.Activate();
                control.ParentForm.BringToFront();
            }
            if (panel != null)
            {
                control.Focus();
            }
        }
    }
}
