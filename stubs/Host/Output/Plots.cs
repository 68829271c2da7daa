// Stand-in for the host program's plot model and plots service (with its create-series dialog).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.Model.UnitValues;

namespace Garnetra.SmartClient.Foundational.Plots.Interface.Model
{
    public interface IPlotSeries
    {
        string Name { get; }
        List<PointF> Points { get; }
    }

    public interface IDynamicPlotSeries : IPlotSeries
    {
    }

    public class PlotSeries : IDynamicPlotSeries
    {
        public PlotSeries(string name, IEnumerable<PointF> points)
        {
            Name = name;
            Points = points.ToList();
        }

        public string Name { get; private set; }
        public List<PointF> Points { get; private set; }
    }

    public class Plot
    {
        public Plot()
        {
            Id = Guid.NewGuid();
            ReadOnly = true;
            Series = new List<IPlotSeries>();
        }

        public Guid Id { get; private set; }
        public string NodeTitle { get; set; }
        public string XAxisTitle { get; set; }
        public string YAxisTitle { get; set; }
        public bool ShowLegend { get; set; }
        public bool ReadOnly { get; set; }
        public List<IPlotSeries> Series { get; private set; }
    }

    public class PlotDescriptor
    {
        public string Caption { get; set; }
        public Plot[] Plots { get; set; }
    }

    public static class PlotDescriptorFactory
    {
        public static PlotDescriptor CreatePlotDescriptorWithOnePlot(IPlotSeries[] series, UnitValueString title, UnitValueString xAxisTitle, UnitValueString yAxisTitle, bool showLegend)
        {
            var plot = new Plot
            {
                NodeTitle = Text(title),
                XAxisTitle = Text(xAxisTitle),
                YAxisTitle = Text(yAxisTitle),
                ShowLegend = showLegend
            };
            plot.Series.AddRange(series);
            return new PlotDescriptor { Caption = plot.NodeTitle, Plots = new[] { plot } };
        }

        private static string Text(UnitValueString value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Plots.Interface.Services
{
    public static class PlotsServiceClient
    {
        public static PlotsService Service { get; set; }
    }

    public class PlotsService
    {
        // The user names a series and types its points (x y per line); OK adds the series to the list.
        public void ShowCreateNewSeriesView(List<IPlotSeries> seriesList, out IDynamicPlotSeries newSeries)
        {
            newSeries = null;
            using (var form = new CreateSeriesForm())
            {
                if (form.ShowDialog(Form.ActiveForm) == DialogResult.OK)
                {
                    newSeries = form.Series;
                    seriesList.Add(newSeries);
                }
            }
        }
    }

    internal class CreateSeriesForm : Form
    {
        private readonly TextBox nameBox = new TextBox { Dock = DockStyle.Top, Name = "SeriesName", TabIndex = 0 };
        private readonly TextBox pointsBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Name = "SeriesPoints", TabIndex = 1 };

        public CreateSeriesForm()
        {
            Text = "Create New Series";
            ClientSize = new Size(320, 360);
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            ok.Click += OkClick;
            Controls.Add(pointsBox);
            Controls.Add(new Label { Text = "Points (x y per line):", Dock = DockStyle.Top });
            Controls.Add(nameBox);
            Controls.Add(new Label { Text = "Series name:", Dock = DockStyle.Top });
            Controls.Add(buttons);
            AcceptButton = ok;
            ActiveControl = nameBox;
            CancelButton = cancel;
        }

        public PlotSeries Series { get; private set; }

        private void OkClick(object sender, EventArgs e)
        {
            var points = new List<PointF>();
            var lines = pointsBox.Lines.Where(l => l.Trim().Length > 0).ToList();
            foreach (var line in lines)
            {
                var parts = line.Split(new[] { ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries);
                float x, y;
                if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    GarnetraMessageBox.Show(string.Format("Not a point (x y): {0}", line));
                    return;
                }

                points.Add(new PointF(x, y));
            }

            if (nameBox.Text.Trim().Length == 0 || points.Count == 0)
            {
                GarnetraMessageBox.Show("Please give the series a name and at least one point.");
                return;
            }

            Series = new PlotSeries(nameBox.Text.Trim(), points);
            DialogResult = DialogResult.OK;
        }
    }
}
