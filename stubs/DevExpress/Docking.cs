// Working replacement of the DevExpress docking panels (docked, floating, hidden; sizing by the edge) on Windows Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    /// <summary>
    /// DevExpress's DockingStyle also has Left and Fill, but this stub has neither, and Place docks
    /// every style other than Float, Top and Bottom to the right.
    /// </summary>
    public enum DockingStyle
    {
        Float,
        Top,
        Bottom,
        Right
    }

    public enum DockVisibility
    {
        Visible,
        Hidden,
        /// <summary>
        /// In DevExpress an AutoHide panel collapses to a tab on the form's edge and slides out on
        /// demand, whereas here the Visibility setter shows the panel only for Visible, so AutoHide
        /// hides it just like Hidden.
        /// </summary>
        AutoHide
    }

    public class DockPanelCancelEventArgs : CancelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel)
        {
            Panel = panel;
        }

        public DockPanel Panel { get; private set; }
    }

    public class StartSizingEventArgs : DockPanelCancelEventArgs
    {
        public StartSizingEventArgs(DockPanel panel) : base(panel)
        {
        }
    }

    public class SizingEventArgs : DockPanelCancelEventArgs
    {
        public SizingEventArgs(DockPanel panel, Size newSize) : base(panel)
        {
            NewSize = newSize;
        }

        public Size NewSize { get; private set; }
    }

    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);
    public delegate void StartSizingEventHandler(object sender, StartSizingEventArgs e);
    public delegate void SizingEventHandler(object sender, SizingEventArgs e);

    /// <summary>
    /// Only AllowFloating and ShowCloseButton are read in this stub. The AllowDock and
    /// AllowDockAsTabbedDocument flags are stored but never consulted, unlike DevExpress, which
    /// uses them to limit where a panel may be docked.
    /// </summary>
    public class DockPanelOptions
    {
        public bool AllowFloating { get; set; } = true;
        public bool AllowDockAsTabbedDocument { get; set; } = true;
        public bool AllowDockBottom { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool AllowDockLeft { get; set; } = true;
        public bool AllowDockRight { get; set; } = true;
        public bool AllowDockTop { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
    }

    /// <summary>The control between a dock panel and the view it hosts.</summary>
    public class ContainerControl : Panel
    {
    }

    /// <summary>The window a floating panel lives in; closing it hides the panel.</summary>
    public class FloatForm : Form
    {
        internal FloatForm(DockPanel panel)
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = panel.Text;
            Owner = panel.DockManager.Form;
            Controls.Add(panel);
            LocationChanged += (s, e) => panel.RaiseLocationChanged();
            FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    panel.Visibility = DockVisibility.Hidden;
                }
            };
        }
    }

    /// <summary>
    /// A panel docked to one side of the manager's form or floating in its own FloatForm. It draws
    /// a caption (with a close button), can be dragged off by the caption when floating is
    /// allowed, and resized by its inner edge.
    /// </summary>
    public class DockPanel : Panel
    {
        const int CaptionHeight = 20, Grip = 5;
        DockingStyle _dock;
        DockVisibility _visibility = DockVisibility.Visible;
        Point _floatLocation;
        Size _floatSize = new Size(250, 300);
        Point _downPoint;
        bool _sizing, _dragging;
        Size _startSize;

        internal DockPanel(DockManager manager, DockingStyle dock)
        {
            DockManager = manager;
            ControlContainer = new ContainerControl { Dock = DockStyle.Fill };
            Controls.Add(ControlContainer);
            SetStyle(ControlStyles.ResizeRedraw, true);
            _dock = dock;
        }

        public DockManager DockManager { get; private set; }
        public ContainerControl ControlContainer { get; private set; }
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public FloatForm FloatForm { get; private set; }
        /// <summary>
        /// Index is only stored in this stub and setting it moves no panel, unlike DevExpress,
        /// where it changes the panel's position among its container's panels.
        /// </summary>
        public int Index { get; set; }
        public bool HideCaption { get; set; }
        public bool PreventResizeCursor { get; set; }

        /// <summary>The view the panel hosts.</summary>
        public Control ActiveControl
        {
            get { return ControlContainer.Controls.Count > 0 ? ControlContainer.Controls[0] : null; }
        }

        public new DockingStyle Dock
        {
            get { return _dock; }
            set
            {
                _dock = value;
                DockManager.Place(this);
            }
        }

        public DockVisibility Visibility
        {
            get { return FloatForm != null && FloatForm.Visible ? DockVisibility.Visible : _visibility; }
            set
            {
                _visibility = value;
                bool show = value == DockVisibility.Visible;
                if (FloatForm != null)
                {
                    Visible = true;
                    if (show)
                        FloatForm.Show();
                    else
                        FloatForm.Hide();
                }
                else
                {
                    Visible = show;
                }
            }
        }

        public Point FloatLocation
        {
            get { return FloatForm != null ? FloatForm.Location : _floatLocation; }
            set
            {
                _floatLocation = value;
                if (FloatForm != null)
                    FloatForm.Location = value;
            }
        }

        public Size FloatSize
        {
            get { return FloatForm != null ? FloatForm.ClientSize : _floatSize; }
            set
            {
                _floatSize = value;
                if (FloatForm != null)
                    FloatForm.ClientSize = value;
            }
        }

        public new void Show()
        {
            Visibility = DockVisibility.Visible;
        }

        public void HideImmediately()
        {
            Visibility = DockVisibility.Hidden;
        }

        public new void BringToFront()
        {
            if (FloatForm != null)
                FloatForm.BringToFront();
            else
                DockManager.Place(this);
        }

        internal void RaiseLocationChanged()
        {
            OnLocationChanged(EventArgs.Empty);
        }

        internal void MakeFloating()
        {
            if (FloatForm != null)
                return;
            Parent?.Controls.Remove(this);
            // A handle made while docked can keep its docked size: made anew, the panel fills the float form.
            DestroyHandle();
            base.Dock = DockStyle.Fill;
            FloatForm = new FloatForm(this) { Location = _floatLocation, ClientSize = _floatSize };
            UpdatePadding();
        }

        internal void MakeDocked()
        {
            if (FloatForm == null)
                return;
            _floatLocation = FloatForm.Location;
            _floatSize = FloatForm.ClientSize;
            var form = FloatForm;
            FloatForm = null;
            form.Controls.Remove(this);
            form.Dispose();
        }

        internal void UpdatePadding()
        {
            int caption = HideCaption || FloatForm != null ? 0 : CaptionHeight;
            int grip = FloatForm != null ? 0 : Grip;
            switch (_dock)
            {
                case DockingStyle.Top: Padding = new Padding(0, caption, 0, grip); break;
                case DockingStyle.Bottom: Padding = new Padding(0, caption + grip, 0, 0); break;
                case DockingStyle.Right: Padding = new Padding(grip, caption, 0, 0); break;
                default: Padding = new Padding(0, caption, 0, 0); break;
            }
        }

        Rectangle CaptionRect
        {
            get
            {
                return Padding.Top < CaptionHeight ? Rectangle.Empty
                    : new Rectangle(Padding.Left, Padding.Top - CaptionHeight, Width - Padding.Horizontal, CaptionHeight);
            }
        }

        Rectangle CloseRect
        {
            get
            {
                var c = CaptionRect;
                return c.IsEmpty || !Options.ShowCloseButton ? Rectangle.Empty : new Rectangle(c.Right - CaptionHeight, c.Top, CaptionHeight, CaptionHeight);
            }
        }

        bool OnGrip(Point p)
        {
            if (FloatForm != null)
                return false;
            switch (_dock)
            {
                case DockingStyle.Top: return p.Y >= Height - Grip;
                case DockingStyle.Bottom: return p.Y < Grip;
                case DockingStyle.Right: return p.X < Grip;
            }
            return false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var c = CaptionRect;
            if (c.IsEmpty)
                return;
            bool active = DockManager.ActivePanel == this;
            e.Graphics.FillRectangle(active ? SystemBrushes.ActiveCaption : SystemBrushes.InactiveCaption, c);
            var color = active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(c.X + 4, c.Y, c.Width - CaptionHeight - 4, c.Height), color, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            if (!CloseRect.IsEmpty)
                TextRenderer.DrawText(e.Graphics, "\u00D7", Font, CloseRect, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            DockManager.ActivePanel = this;
            _downPoint = e.Location;
            if (OnGrip(e.Location))
            {
                var args = new StartSizingEventArgs(this);
                DockManager.RaiseStartSizing(args);
                _sizing = !args.Cancel;
                _startSize = Size;
            }
            else
            {
                _dragging = CaptionRect.Contains(e.Location) && !CloseRect.Contains(e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_sizing)
            {
                int dx = e.X - _downPoint.X, dy = e.Y - _downPoint.Y;
                var size = _dock == DockingStyle.Top ? new Size(Width, _startSize.Height + dy)
                    : _dock == DockingStyle.Bottom ? new Size(Width, Height - dy)
                    : new Size(Width - dx, Height);
                var args = new SizingEventArgs(this, size);
                DockManager.RaiseSizing(args);
                if (!args.Cancel && size.Width > Padding.Horizontal && size.Height > Padding.Vertical)
                    Size = size;
                return;
            }
            if (_dragging && e.Button == MouseButtons.Left && (Math.Abs(e.X - _downPoint.X) > 8 || Math.Abs(e.Y - _downPoint.Y) > 8))
            {
                _dragging = false;
                var args = new DockPanelCancelEventArgs(this);
                DockManager.RaiseStartDocking(args);
                if (args.Cancel || !Options.AllowFloating)
                    return;
                _floatLocation = PointToScreen(new Point(e.X - 20, e.Y - 10));
                _floatSize = ClientSize;
                Dock = DockingStyle.Float;
                Capture = false;
            }
            Cursor = !PreventResizeCursor && OnGrip(e.Location)
                ? (_dock == DockingStyle.Top || _dock == DockingStyle.Bottom ? Cursors.HSplit : Cursors.VSplit)
                : Cursors.Default;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && CloseRect.Contains(e.Location) && CloseRect.Contains(_downPoint))
                HideImmediately();
            _sizing = _dragging = false;
        }
    }

    /// <summary>
    /// Owns the dock panels of one form. Docked panels sit between the form's other docked bars
    /// (ribbon, status bar) and its fill area (the MDI client); floating ones live in FloatForms.
    /// </summary>
    public class DockManager : Component
    {
        DockPanel _active;

        /// <summary>
        /// DevExpress's DockManager is created without a form and receives it through a settable
        /// Form property, whereas this stub takes the form only in the constructor and its Form
        /// cannot be set afterwards.
        /// </summary>
        public DockManager(Form form)
        {
            Form = form;
        }

        public Form Form { get; private set; }

        public DockPanel ActivePanel
        {
            get { return _active; }
            set
            {
                var old = _active;
                _active = value;
                old?.Invalidate();
                value?.Invalidate();
            }
        }

        public event DockPanelCancelEventHandler StartDocking;
        public event StartSizingEventHandler StartSizing;
        public event SizingEventHandler Sizing;

        internal void RaiseStartDocking(DockPanelCancelEventArgs e)
        {
            StartDocking?.Invoke(this, e);
        }

        internal void RaiseStartSizing(StartSizingEventArgs e)
        {
            StartSizing?.Invoke(this, e);
        }

        internal void RaiseSizing(SizingEventArgs e)
        {
            Sizing?.Invoke(this, e);
        }

        public void BeginUpdate()
        {
            Form.SuspendLayout();
        }

        public void EndUpdate()
        {
            Form.ResumeLayout(true);
        }

        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel(this, dock);
            panel.Enter += (s, e) => ActivePanel = panel;
            Place(panel);
            return panel;
        }

        public void RemovePanel(DockPanel panel)
        {
            if (_active == panel)
                ActivePanel = null;
            panel.MakeDocked();
            panel.Parent?.Controls.Remove(panel);
            panel.Dispose();
        }

        /// <summary>Puts the panel where its Dock says: into a FloatForm or onto the form.</summary>
        internal void Place(DockPanel panel)
        {
            if (panel.Dock == DockingStyle.Float)
            {
                panel.MakeFloating();
                panel.Visibility = panel.Visibility;
                return;
            }
            panel.MakeDocked();
            panel.UpdatePadding();
            switch (panel.Dock)
            {
                case DockingStyle.Top: ((Control)panel).Dock = DockStyle.Top; break;
                case DockingStyle.Bottom: ((Control)panel).Dock = DockStyle.Bottom; break;
                default: ((Control)panel).Dock = DockStyle.Right; break;
            }
            if (panel.Parent != Form)
                Form.Controls.Add(panel);
            // Docking runs from the last child to the first: keep the fill controls first, then
            // this panel, so it docks inside the bars placed before it and outside the fill area.
            int fills = Form.Controls.Cast<Control>().Count(c => c != panel && c.Dock == DockStyle.Fill);
            foreach (Control c in Form.Controls.Cast<Control>().Where(c => c != panel && c.Dock == DockStyle.Fill).ToList())
                c.BringToFront();
            Form.Controls.SetChildIndex(panel, fills);
            panel.Visibility = panel.Visibility;
        }
    }
}
