// Working replacement of the CABDevExpress kit: smart part info for dock panels and the docking workspace.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CABDevExpress.SmartPartInfos;
using DevExpress.XtraBars.Docking;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace CABDevExpress
{
    /// <summary>The shell's dock manager; the module casts StartDocking senders to it.</summary>
    public class CustomDockManager : DockManager
    {
        public CustomDockManager(Form form) : base(form)
        {
        }
    }
}

namespace CABDevExpress.SmartPartInfos
{
    public interface ISmartPartIdentifier
    {
        Guid ID { get; }
    }

    public class DockManagerSmartPartInfo : SmartPartInfo
    {
        public DockingStyle Dock { get; set; } = DockingStyle.Float;
        public DockVisibility Visibility { get; set; } = DockVisibility.Visible;
        public bool ShowCloseButton { get; set; } = true;
        public bool HideCaption { get; set; }
        public bool PreventResizeCursor { get; set; }
        public bool HideImmediatelyOnAutoHide { get; set; }
        public Point FloatLocation { get; set; } = new Point(100, 100);
        public Size FloatSize { get; set; }
    }
}

namespace CABDevExpress.Workspaces
{
    /// <summary>Shows each smart part in a ContainerControl inside its own DockPanel.</summary>
    public class DockManagerWorkspace : IWorkspace
    {
        readonly DockManager _manager;
        readonly Dictionary<object, DockPanel> _panels = new Dictionary<object, DockPanel>();

        public DockManagerWorkspace(DockManager manager)
        {
            _manager = manager;
        }

        public ReadOnlyCollection<object> SmartParts
        {
            get { return _panels.Keys.ToList().AsReadOnly(); }
        }

        public object ActiveSmartPart
        {
            get { return _panels.FirstOrDefault(p => p.Value == _manager.ActivePanel).Key; }
        }

        public void Show(object smartPart)
        {
            Show(smartPart, null);
        }

        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            if (_panels.ContainsKey(smartPart))
            {
                Activate(smartPart);
                return;
            }
            var view = (Control)smartPart;
            var size = view.Size;
            var info = smartPartInfo as DockManagerSmartPartInfo ?? new DockManagerSmartPartInfo { Title = smartPartInfo?.Title };
            var panel = _manager.AddPanel(DockingStyle.Top);
            panel.Visibility = DockVisibility.Hidden;
            panel.Text = info.Title ?? view.Text;
            panel.HideCaption = info.HideCaption;
            panel.PreventResizeCursor = info.PreventResizeCursor;
            panel.Options.ShowCloseButton = info.ShowCloseButton;
            panel.FloatLocation = info.FloatLocation;
            panel.FloatSize = info.FloatSize.IsEmpty ? size : info.FloatSize;
            view.Dock = DockStyle.Fill;
            panel.ControlContainer.Controls.Add(view);
            panel.Dock = info.Dock;
            if (info.Dock == DockingStyle.Top || info.Dock == DockingStyle.Bottom)
                panel.Height = size.Height + panel.Padding.Vertical;
            else if (info.Dock != DockingStyle.Float)
                panel.Width = size.Width + panel.Padding.Horizontal;
            panel.Visibility = info.Visibility;
            _panels.Add(smartPart, panel);
        }

        public void Hide(object smartPart)
        {
            if (_panels.TryGetValue(smartPart, out var panel))
                panel.HideImmediately();
        }

        public void Activate(object smartPart)
        {
            if (!_panels.TryGetValue(smartPart, out var panel))
                return;
            panel.Show();
            panel.BringToFront();
            _manager.ActivePanel = panel;
            ((Control)smartPart).Focus();
        }

        public void Close(object smartPart)
        {
            if (!_panels.TryGetValue(smartPart, out var panel))
                return;
            _panels.Remove(smartPart);
            panel.ControlContainer.Controls.Remove((Control)smartPart);
            _manager.RemovePanel(panel);
        }
    }
}
