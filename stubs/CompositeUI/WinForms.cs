// Working replacement of CAB's WinForms workspaces: each smart part in its own MDI child or top-level form.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.CompositeUI.WinForms
{
    /// <summary>Shows every smart part (a Control) in a form of its own; closing the form removes the smart part.</summary>
    public abstract class FormWorkspace : IWorkspace
    {
        protected readonly Dictionary<object, Form> Forms = new Dictionary<object, Form>();

        public ReadOnlyCollection<object> SmartParts { get { return Forms.Keys.ToList().AsReadOnly(); } }

        public abstract object ActiveSmartPart { get; }

        protected abstract Form CreateForm();

        protected abstract void ShowForm(Form form);

        public void Show(object smartPart)
        {
            Show(smartPart, null);
        }

        /// <summary>
        /// Only the Title of the smart part info is used in this stub. CAB's form workspaces also
        /// take a WindowSmartPartInfo for location, size, control box and modal display, and all of
        /// that is ignored here.
        /// </summary>
        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            var control = (Control)smartPart;
            Form form;
            if (!Forms.TryGetValue(smartPart, out form))
            {
                form = CreateForm();
                form.ClientSize = control.Size.IsEmpty ? new Size(600, 400) : control.Size;
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.FormClosed += (s, e) => Forms.Remove(smartPart);
                Forms.Add(smartPart, form);
            }
            form.Text = smartPartInfo != null && !string.IsNullOrEmpty(smartPartInfo.Title) ? smartPartInfo.Title : control.Text;
            ShowForm(form);
            form.Activate();
        }

        public void Hide(object smartPart)
        {
            Form form;
            if (Forms.TryGetValue(smartPart, out form))
                form.Hide();
        }

        public void Activate(object smartPart)
        {
            Form form;
            if (Forms.TryGetValue(smartPart, out form))
            {
                ShowForm(form);
                form.BringToFront();
                form.Activate();
            }
        }

        public void Close(object smartPart)
        {
            Form form;
            if (Forms.TryGetValue(smartPart, out form))
                form.Close();
        }

        protected object SmartPartOf(Form form)
        {
            return Forms.Where(p => p.Value == form).Select(p => p.Key).FirstOrDefault();
        }
    }

    public class MdiWorkspace : FormWorkspace
    {
        readonly Form mdiParent;

        public MdiWorkspace(Form mdiParent)
        {
            this.mdiParent = mdiParent;
            mdiParent.IsMdiContainer = true;
        }

        public override object ActiveSmartPart { get { return SmartPartOf(mdiParent.ActiveMdiChild); } }

        protected override Form CreateForm()
        {
            return new Form { MdiParent = mdiParent };
        }

        protected override void ShowForm(Form form)
        {
            form.Show();
        }
    }

    public class WindowWorkspace : FormWorkspace
    {
        readonly IWin32Window owner;

        public WindowWorkspace(IWin32Window owner)
        {
            this.owner = owner;
        }

        public override object ActiveSmartPart { get { return SmartPartOf(Form.ActiveForm); } }

        protected override Form CreateForm()
        {
            return new Form { StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false };
        }

        protected override void ShowForm(Form form)
        {
            if (!form.Visible)
                form.Show(owner);
        }
    }
}
