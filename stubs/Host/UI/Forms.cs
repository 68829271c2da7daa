// Stand-in for the host program's general UI helpers, progress and wait dialogs.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garnetra.SmartClient.Foundational.UI
{
    // Base of the host's simulation views; IsRunning is true while the view's calculation runs.
    public class AcceptCancelUserControl : UserControl
    {
        public bool IsRunning { get; set; }
    }

    public static class DpiHandler
    {
        // Scales a length designed at 96 DPI to the screen's DPI.
        public static int ScaleX(int x)
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)Math.Round(x * g.DpiX / 96f);
            }
        }
    }
}

namespace Garnetra.SmartClient.Foundational.UI.Forms
{
    using Garnetra.SmartClient.Infrastructure.Framework.ApplicationEvents;

    // Shared layout of the two progress dialogs: a text, a bar and one button.
    public class ProgressDialogBase : Form
    {
        protected readonly Label TextLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        protected readonly ProgressBar Bar = new ProgressBar { Dock = DockStyle.Bottom, Height = 20 };
        protected readonly Button Button = new Button { Dock = DockStyle.Bottom, Height = 26 };
        bool hideRequested, inModal, disposeRequested;

        public ProgressDialogBase(string buttonText)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 110);
            Padding = new Padding(8);
            Button.Text = buttonText;
            Button.Click += (s, e) =>
            {
                Aborted = true;
                Button.Enabled = false;
                OnAbort();
            };
            Controls.Add(TextLabel);
            Controls.Add(Bar);
            Controls.Add(Button);
        }

        public bool Aborted { get; private set; }

        protected virtual void OnAbort()
        {
        }

        // Closes the dialog from any thread; a dialog not shown yet closes as soon as it shows.
        public void HideProgressForm()
        {
            hideRequested = true;
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(new Action(Close));
            else if (Visible)
                Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (hideRequested)
                Close();
        }

        // Mono's modal loop never ends for a form disposed inside it, so such a Dispose waits until the loop returns.
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            inModal = true;
            var result = base.ShowDialog(owner);
            inModal = false;
            if (disposeRequested)
                Dispose();
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && inModal)
                disposeRequested = true;
            else
                base.Dispose(disposing);
        }
    }

    public class ProgressForm : ProgressDialogBase
    {
        public ProgressForm() : base("Abort")
        {
            Text = "Progress";
            Button.Visible = false;
            Current = this;
            // The handle exists from the start, so a worker thread can always marshal to it.
            CreateHandle();
        }

        // The latest progress form; the upgrade service stops when it is aborted.
        public static ProgressForm Current { get; private set; }

        public bool CloseOn100Progress { get; set; }

        public bool AllowAbort
        {
            get { return Button.Visible; }
            set { Button.Visible = value; }
        }

        protected override void OnAbort()
        {
            TextLabel.Text = "Aborting...";
        }

        public void UpdateProgressBar(ProgressEventArgs e)
        {
            Bar.Value = Math.Max(0, Math.Min(100, e.Progress));
            if (!string.IsNullOrEmpty(e.Text) && !Aborted)
                TextLabel.Text = e.Text;
            if (CloseOn100Progress && e.Progress >= 100)
                HideProgressForm();
        }
    }

    // Wait dialog with a Stop button; shown from a worker thread, it runs on the owner's thread.
    public class WaitFormWithButton : ProgressDialogBase
    {
        readonly Form owner;

        public WaitFormWithButton(Form owner) : base("Stop")
        {
            this.owner = owner;
            Text = "Please wait";
            Bar.Style = ProgressBarStyle.Marquee;
        }

        public string SetLabel
        {
            set { TextLabel.Text = value; }
        }

        protected override void OnAbort()
        {
            Close();
        }

        // Modal: returns when the dialog closes (Stop or HideProgressForm).
        public void ShowProgressForm(bool modal)
        {
            if (owner != null && owner.InvokeRequired)
            {
                owner.Invoke(new Action(() => ShowProgressForm(modal)));
                return;
            }
            if (modal)
                ShowDialog(owner);
            else
                Show(owner);
        }
    }

    // Read-only window showing a text.
    public class FormattedTextXtraForm : Form
    {
        public FormattedTextXtraForm(string text)
        {
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(500, 320);
            var box = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill,
                BackColor = SystemColors.Window,
                Text = (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine)
            };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(box);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
            ActiveControl = ok;
        }
    }
}

namespace Garnetra.SmartClient.Foundational.UI.Factory
{
    using DevExpress.XtraSplashScreen;

    public static class SplashScreenManagerFactory
    {
        // A wait form centred on the active window, shown and closed without fading.
        public static SplashScreenManager CreateNonFadingWaitForm()
        {
            return new SplashScreenManager(Form.ActiveForm);
        }
    }
}
