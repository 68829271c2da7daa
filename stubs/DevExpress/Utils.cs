// Working replacement of the DevExpress utility types (tooltips, look and feel, wait form, error info) on Windows Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    /// <summary>
    /// Only None and WindLogo are defined in this stub. DevExpress's ToolTipIconType also lists
    /// kinds such as Information, Warning, Error and Question, so code naming those does not
    /// compile against this stub.
    /// </summary>
    public enum ToolTipIconType
    {
        None,
        WindLogo
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object @object, string text)
        {
            Object = @object;
            Text = text;
        }

        public object Object { get; set; }
        public string Text { get; set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point position)
        {
            SelectedControl = control;
            ControlMousePosition = position;
        }

        public Control SelectedControl { get; private set; }
        public Point ControlMousePosition { get; private set; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>
    /// Shows a tooltip when the mouse rests over an attached control. The text comes from
    /// GetActiveObjectInfo, else from the control's own tooltip text (IToolTipTextSource).
    /// </summary>
    public class ToolTipController : Component
    {
        static ToolTipController _default;
        readonly ToolTip _tip = new ToolTip();
        readonly Timer _timer = new Timer { Interval = 500 };
        Control _control;
        Point _position;
        object _shownObject;

        public ToolTipController()
        {
            _timer.Tick += (s, e) => ShowFor();
        }

        public ToolTipController(IContainer container) : this()
        {
            container.Add(this);
        }

        public static ToolTipController DefaultController
        {
            get { return _default ?? (_default = new ToolTipController()); }
        }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        public void Attach(Control control)
        {
            control.MouseMove += OnMouseMove;
            control.MouseLeave += OnMouseLeave;
            control.MouseDown += OnMouseLeave;
        }

        public void Detach(Control control)
        {
            control.MouseMove -= OnMouseMove;
            control.MouseLeave -= OnMouseLeave;
            control.MouseDown -= OnMouseLeave;
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_control == sender && _position == e.Location)
                return;
            _control = (Control)sender;
            _position = e.Location;
            if (_shownObject != null && !Equals(_shownObject, Query(out _)))
                HideTip();
            _timer.Stop();
            _timer.Start();
        }

        void OnMouseLeave(object sender, EventArgs e)
        {
            _timer.Stop();
            HideTip();
            _control = null;
        }

        object Query(out string text)
        {
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(_control, _position);
            GetActiveObjectInfo?.Invoke(this, args);
            if (args.Info != null && !string.IsNullOrEmpty(args.Info.Text))
            {
                text = args.Info.Text;
                return args.Info.Object ?? text;
            }
            text = (_control as IToolTipTextSource)?.ToolTip;
            return string.IsNullOrEmpty(text) ? null : _control;
        }

        void ShowFor()
        {
            _timer.Stop();
            if (_control == null || _control.IsDisposed || !_control.IsHandleCreated)
                return;
            _shownObject = Query(out string text);
            if (_shownObject != null)
                _tip.Show(text, _control, _position.X + 12, _position.Y + 18, 5000);
        }

        void HideTip()
        {
            if (_shownObject != null && _control != null && !_control.IsDisposed)
                _tip.Hide(_control);
            _shownObject = null;
        }
    }

    /// <summary>Controls that carry their own tooltip text.</summary>
    public interface IToolTipTextSource
    {
        string ToolTip { get; }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        /// <summary>
        /// Setting SkinName here only stores the string and changes nothing on screen. In
        /// DevExpress, setting SkinName on UserLookAndFeel.Default applies that skin to the
        /// controls that use the default look and feel.
        /// </summary>
        public string SkinName { get; set; }
    }
}

namespace DevExpress.XtraSplashScreen
{
    /// <summary>
    /// A small wait window with a changeable description. It runs on its own UI thread, so it
    /// keeps painting while the caller's thread is busy.
    /// </summary>
    public class SplashScreenManager
    {
        Form _form;
        Label _label;
        readonly Form _parent;

        public SplashScreenManager(Form parentForm = null)
        {
            _parent = parentForm;
        }

        public void ShowWaitForm()
        {
            if (_form != null)
                return;
            var bounds = _parent != null ? _parent.Bounds : Screen.PrimaryScreen.WorkingArea;
            var ready = new System.Threading.ManualResetEvent(false);
            var thread = new System.Threading.Thread(() =>
            {
                _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Loading..." };
                var form = new WaitForm
                {
                    FormBorderStyle = FormBorderStyle.FixedSingle,
                    ControlBox = false,
                    ShowInTaskbar = false,
                    TopMost = true,
                    StartPosition = FormStartPosition.Manual,
                    ClientSize = new Size(260, 80)
                };
                form.Location = new Point(bounds.Left + (bounds.Width - form.Width) / 2, bounds.Top + (bounds.Height - form.Height) / 2);
                form.Controls.Add(_label);
                form.Controls.Add(new Label { Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.BottomCenter, Text = "Please Wait", Font = new Font(Control.DefaultFont, FontStyle.Bold) });
                form.Shown += (s, e) => ready.Set();
                _form = form;
                Application.Run(form);
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne(3000);
        }

        class WaitForm : Form
        {
            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }
        }

        public void SetWaitFormDescription(string description)
        {
            var form = _form;
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new Action(() => _label.Text = description));
        }

        public void CloseWaitForm()
        {
            var form = _form;
            _form = null;
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new Action(form.Close));
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>
    /// Only Critical is defined in this stub, so it has the value 0. DevExpress's ErrorType also
    /// has None, Default, Information and Warning, and Critical comes after them there.
    /// </summary>
    public enum ErrorType
    {
        Critical
    }

    public interface IErrorInfoHandler
    {
        void AddErrorInfo(string errorText, ErrorType errorType);
    }

    public class ErrorInfo : IErrorInfoHandler
    {
        public string ErrorText { get; private set; } = string.Empty;

        /// <summary>
        /// Here errorType is ignored and no error type is kept: each text is just appended on a new
        /// line. DevExpress's ErrorInfo also records an ErrorType alongside the text.
        /// </summary>
        public void AddErrorInfo(string errorText, ErrorType errorType)
        {
            ErrorText = string.IsNullOrEmpty(ErrorText) ? errorText : ErrorText + Environment.NewLine + errorText;
        }
    }
}
