// Working replacement of the DevExpress editors used here (user control, button), on Windows Forms.
using System;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public interface IStyleController
    {
    }

    public class XtraUserControl : UserControl
    {
    }

    /// <summary>A push button whose ToolTip text shows on hover through its ToolTipController.</summary>
    public class SimpleButton : Button, IToolTipTextSource
    {
        ToolTipController _controller;

        public SimpleButton()
        {
            ToolTipController.DefaultController.Attach(this);
        }

        public string ToolTip { get; set; }
        public IStyleController StyleController { get; set; }

        public ToolTipController ToolTipController
        {
            get { return _controller; }
            set
            {
                (_controller ?? ToolTipController.DefaultController).Detach(this);
                _controller = value;
                (_controller ?? ToolTipController.DefaultController).Attach(this);
            }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class CustomDisplayTextEventArgs : EventArgs
    {
        public string DisplayText { get; set; }
    }
}
