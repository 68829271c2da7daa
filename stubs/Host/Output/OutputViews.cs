// Stand-in for the host program's output windows (one per output, side by side) and workspace images.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CABDevExpress.SmartPartInfos;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.UI.PVTsim;

namespace Garnetra.SmartClient.Foundational.UI.PVTsim
{
    public interface IDualView
    {
        Guid View1Id { get; }
        Guid View2Id { get; }
    }

    public static class WorkspaceImageList
    {
        public static readonly ImageList ImageList16x16 = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };

        // The icon is stored under the id the first time; later calls give its index.
        public static int GetImageIndex(Guid id, Image icon)
        {
            var key = id.ToString();
            if (!ImageList16x16.Images.ContainsKey(key))
            {
                ImageList16x16.Images.Add(key, icon);
            }

            return ImageList16x16.Images.IndexOfKey(key);
        }

        // A 16x16 icon: the letter in white on a disc of the colour.
        internal static Image LetterIcon(string letter, Color color)
        {
            var image = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(image))
            using (var brush = new SolidBrush(color))
            using (var font = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold))
            {
                g.FillEllipse(brush, 1, 1, 14, 14);
                TextRenderer.DrawText(g, letter, font, new Rectangle(0, 0, 16, 16), Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            return image;
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Output.Interface.Services
{
    internal class OutputView : UserControl, ISmartPartIdentifier
    {
        public OutputView(Guid id, Control content)
        {
            ID = id;
            Size = new Size(600, 400);
            content.Dock = DockStyle.Fill;
            Controls.Add(content);
        }

        public Guid ID { get; private set; }
    }

    internal class DualOutputView : UserControl, IDualView, ISmartPartIdentifier
    {
        public DualOutputView(Guid id1, Control content1, Guid id2, Control content2, bool showVertically)
        {
            View1Id = id1;
            View2Id = id2;
            Size = new Size(800, 400);
            var split = new SplitContainer { Size = Size, Orientation = showVertically ? Orientation.Vertical : Orientation.Horizontal };
            split.SplitterDistance = (showVertically ? Width : Height) / 2;
            split.Dock = DockStyle.Fill;
            content1.Dock = DockStyle.Fill;
            content2.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(content1);
            split.Panel2.Controls.Add(content2);
            Controls.Add(split);
        }

        public Guid View1Id { get; private set; }
        public Guid View2Id { get; private set; }

        public Guid ID
        {
            get { return View1Id; }
        }
    }

    // Draws the plot's series as lines with markers, scaled to their points, with a legend if asked.
    internal class PlotPanel : Control
    {
        private static readonly Color[] Colors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal };
        private readonly Plot plot;

        public PlotPanel(Plot plot)
        {
            this.plot = plot;
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var area = new Rectangle(60, 30, Math.Max(10, Width - (plot.ShowLegend ? 170 : 80)), Math.Max(10, Height - 60));
            g.DrawString(plot.NodeTitle, Font, Brushes.Black, area.Left, 8);
            g.DrawRectangle(Pens.Black, area);
            var points = plot.Series.SelectMany(s => s.Points).ToList();
            if (points.Count == 0)
            {
                return;
            }

            float minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            float spanX = maxX > minX ? maxX - minX : 1, spanY = maxY > minY ? maxY - minY : 1;
            g.DrawString(minX + " .. " + maxX + "  " + plot.XAxisTitle, Font, Brushes.Black, area.Left, area.Bottom + 4);
            g.DrawString(plot.YAxisTitle, Font, Brushes.Black, 2, 8);
            g.DrawString(maxY.ToString(), Font, Brushes.Black, 2, area.Top);
            g.DrawString(minY.ToString(), Font, Brushes.Black, 2, area.Bottom - 12);
            for (int i = 0; i < plot.Series.Count; i++)
            {
                var series = plot.Series[i];
                using (var pen = new Pen(Colors[i % Colors.Length], 2))
                {
                    var screen = series.Points.OrderBy(p => p.X).Select(p => new PointF(area.Left + (p.X - minX) / spanX * area.Width, area.Bottom - (p.Y - minY) / spanY * area.Height)).ToArray();
                    if (screen.Length > 1)
                    {
                        g.DrawLines(pen, screen);
                    }

                    foreach (var p in screen)
                    {
                        g.FillEllipse(pen.Brush, p.X - 3, p.Y - 3, 6, 6);
                    }

                    if (plot.ShowLegend)
                    {
                        g.DrawString(series.Name, Font, pen.Brush, area.Right + 10, area.Top + i * 16);
                    }
                }
            }
        }
    }
}
