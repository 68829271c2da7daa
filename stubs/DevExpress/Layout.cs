// Working replacement of the DevExpress layout control: a panel that keeps its children where the designer put them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout.Utils
{
    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public bool AllowHotTrack { get; set; }
        public Utils.Padding Padding { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
    }

    /// <summary>
    /// Places each child by the bounds it had when initialisation ended, moved or stretched with
    /// the control by its anchors; a child without anchors is sized with the control.
    /// </summary>
    public class LayoutControl : Panel, ISupportInitialize, IStyleController
    {
        readonly Dictionary<Control, Rectangle> _design = new Dictionary<Control, Rectangle>();
        Size _designSize;

        public bool AllowCustomization { get; set; }
        public LayoutControlGroup Root { get; set; }
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            _designSize = Size;
            _design.Clear();
            foreach (Control c in Controls)
                _design[c] = c.Bounds;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            if (_designSize.IsEmpty)
                return;
            int dx = Width - _designSize.Width, dy = Height - _designSize.Height;
            foreach (var pair in _design)
            {
                var r = pair.Value;
                var a = pair.Key.Anchor == AnchorStyles.None ? AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right : pair.Key.Anchor;
                int x = r.X, y = r.Y, w = r.Width, h = r.Height;
                if ((a & AnchorStyles.Right) != 0)
                {
                    if ((a & AnchorStyles.Left) != 0)
                        w += dx;
                    else
                        x += dx;
                }
                if ((a & AnchorStyles.Bottom) != 0)
                {
                    if ((a & AnchorStyles.Top) != 0)
                        h += dy;
                    else
                        y += dy;
                }
                pair.Key.SetBounds(x, y, Math.Max(0, w), Math.Max(0, h));
            }
        }
    }
}
