// Stand-in for the host program's output service, module library service and their setup.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CABDevExpress.SmartPartInfos;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.Basic;
using Garnetra.SmartClient.Foundational.Plots.Interface.Services;
using Garnetra.SmartClient.Foundational.Spreads.Interface.Model;
using Garnetra.SmartClient.Foundational.UI.PVTsim;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Garnetra.SmartClient.Foundational.Output.Interface.Services
{
    public static class OutputHostServices
    {
        public static void Setup(WorkItem root)
        {
            OutputServiceClient.Service = new OutputService(root);
            ModuleLibraryServiceClient.Service = new ModuleLibraryService();
            PlotsServiceClient.Service = new PlotsService();
        }
    }

    public static class OutputServiceClient
    {
        public static OutputService Service { get; set; }
    }

    public static class ModuleLibraryServiceClient
    {
        public static ModuleLibraryService Service { get; set; }
    }

    public class ModuleLibraryService
    {
        private readonly List<ModuleDescriptor> modules;

        public ModuleLibraryService()
        {
            modules = new List<ModuleDescriptor>
            {
                Module(ModuleGuids.DummyGuid, "User Output", null),
                Module(ModuleGuids.CharacterizationGuid, "Characterization", typeof(CharacterizationResult))
            };
        }

        public ModuleDescriptor GetModuleByGuid(Guid moduleGuid)
        {
            return modules.First(m => m.ID == moduleGuid);
        }

        public ModuleDescriptor GetModuleByResultType(Type resultType)
        {
            return modules.First(m => m.ResultType != null && m.ResultType.IsAssignableFrom(resultType));
        }

        // The icon is the module's initial on a colour taken from its name.
        private static ModuleDescriptor Module(Guid id, string name, Type resultType)
        {
            var hash = name.Aggregate(7, (h, c) => h * 31 + c);
            var icon = WorkspaceImageList.LetterIcon(name.Substring(0, 1), Color.FromArgb(255, 60 + (hash & 0x7F), 60 + ((hash >> 7) & 0x7F), 60 + ((hash >> 14) & 0x7F)));
            return new ModuleDescriptor { ID = id, Name = name, Icon = icon, ResultType = resultType };
        }
    }

    public class OutputService
    {
        private readonly WorkItem root;
        private readonly List<OutputItem> items = new List<OutputItem>();

        public OutputService(WorkItem root)
        {
            this.root = root;
        }

        private IWorkspace Workspace
        {
            get { return root.Workspaces["MdiWorkspace"]; }
        }

        // The module's output explorer view (the output service cannot name its type).
        private dynamic Explorer
        {
            get { return root.Items["OutputExplorer"]; }
        }

        public IEnumerable<IOutputItem> GetAllOutput()
        {
            return items.Cast<IOutputItem>().ToList();
        }

        // Finds an item by its id or by the id of one of its plots.
        public IOutputItem GetOutput(Guid id)
        {
            return Find(id);
        }

        public T GetOutputDescriptor<T>(Guid id) where T : class
        {
            var item = Find(id);
            return item == null ? null : item.Descriptor as T;
        }

        public void AddOutput(OutputContainer container)
        {
            var now = DateTime.Now;
            var simulation = Guid.Empty;
            var added = new List<OutputItem>();
            if (container.FluidNameAsCaption != null)
            {
                var sim = NewItem(container.ModuleGuid, Guid.Empty, now, OutputType.Simulation, container.FluidNameAsCaption.Properties.FluidName, added);
                simulation = sim.Id;
            }

            foreach (var plots in container.PlotDescriptors ?? new PlotDescriptor[0])
            {
                NewItem(container.ModuleGuid, simulation, now, OutputType.Plot, plots.Caption, added).Descriptor = plots;
            }

            if (container.WorksheetDescriptor != null)
            {
                var ws = container.WorksheetDescriptor;
                NewItem(container.ModuleGuid, simulation, now, OutputType.Worksheet, string.IsNullOrEmpty(ws.Caption) ? "Worksheet" : ws.Caption, added).Descriptor = ws;
            }

            foreach (var export in container.ExportDescriptors ?? new ExportDescriptor[0])
            {
                var text = export.Caption ?? (string.IsNullOrEmpty(export.ExportResult.FileName) ? "Export" : Path.GetFileName(export.ExportResult.FileName));
                NewItem(container.ModuleGuid, export.SimulationGuid ?? simulation, export.CreatedDate ?? now, OutputType.Export, text, added).Descriptor = export;
            }

            if (container.SpreadDescriptor != null)
            {
                NewItem(container.ModuleGuid, simulation, now, OutputType.Spread, container.SpreadDescriptor.Caption, added).Descriptor = container.SpreadDescriptor;
            }

            if (simulation != Guid.Empty)
            {
                added[0].Descriptor = added.Skip(1).ToList();
            }

            items.AddRange(added);
            // A plot summary of one plot is shown as that plot, so the window id is the plot node's id.
            var shown = added.FirstOrDefault(i => i.Id != simulation);
            if (shown != null)
            {
                var plots = shown.Descriptor as PlotDescriptor;
                Show(shown.Id, plots != null && plots.Plots.Length == 1 ? plots.Plots[0].Id : shown.Id, true);
            }
        }

        public void ShowOutput(Guid cacheId, Guid guid)
        {
            if (Find(cacheId) == null)
            {
                Explorer.DisplayDataRemovedInfo();
                return;
            }

            Show(cacheId, guid, false);
        }

        public void ShowDualOutput(Guid outputGuid1, Guid outputGuid2, bool showVertically)
        {
            var first = Find(outputGuid1);
            var second = Find(outputGuid2);
            if (first == null || second == null)
            {
                Explorer.DisplayDataRemovedInfo();
                return;
            }

            var view = new DualOutputView(outputGuid1, CreateContent(first, outputGuid1), outputGuid2, CreateContent(second, outputGuid2), showVertically);
            Workspace.Show(view, new SmartPartInfo(Caption(first, outputGuid1) + " | " + Caption(second, outputGuid2), string.Empty));
        }

        public void DeleteOutput(Guid cacheId)
        {
            var item = Find(cacheId);
            if (item == null)
            {
                return;
            }

            var removed = items.Where(i => i == item || i.SimulationGuid == item.Id).ToList();
            items.RemoveAll(removed.Contains);
            CloseWindows(id => removed.Any(r => Owns(r, id)));
            Explorer.RedrawTree(Guid.Empty);
        }

        public void ClearOutput()
        {
            items.Clear();
            CloseWindows(id => true);
            Explorer.RedrawTree(Guid.Empty);
        }

        // plotIndex >= 0 writes that plot of the item, a negative index all of its plots.
        public void ExportPlot(Guid cacheId, FileInfo fileInfo, int plotIndex)
        {
            var plots = GetOutputDescriptor<PlotDescriptor>(cacheId).Plots;
            File.WriteAllText(fileInfo.FullName, PlotText(plotIndex < 0 ? plots : new[] { plots[plotIndex] }));
        }

        public void ExportPlots(IEnumerable<Guid> cacheIds, FileInfo fileInfo)
        {
            File.WriteAllText(fileInfo.FullName, PlotText(cacheIds.SelectMany(id => GetOutputDescriptor<PlotDescriptor>(id).Plots)));
        }

        public void ExportSimulation(Guid simGuid, FileInfo fileInfo)
        {
            var simulation = Find(simGuid);
            File.WriteAllText(fileInfo.FullName, simulation.Description + "\r\n" + ItemText(simulation));
        }

        public MergePlotsResult MergePlots(Guid sourceCacheId, Guid sourcePlotId, Guid targetCacheGuid, Guid targetPlotId)
        {
            var source = FindPlot(sourceCacheId, sourcePlotId);
            var target = FindPlot(targetCacheGuid, targetPlotId);
            if (source == null || target == null)
            {
                return new MergePlotsResult(false, "Only existing plots can be merged.");
            }

            if (source == target)
            {
                return new MergePlotsResult(false, "A plot cannot be merged with itself.");
            }

            if (target.ReadOnly)
            {
                return new MergePlotsResult(false, string.Format("The plot '{0}' is read-only.", target.NodeTitle));
            }

            target.Series.AddRange(source.Series.Select(s => new PlotSeries(s.Name, s.Points)));
            foreach (Control view in Workspace.SmartParts.OfType<Control>())
            {
                view.Refresh();
            }

            Show(targetCacheGuid, targetPlotId, true);
            return new MergePlotsResult(true, string.Format("'{0}' was merged into '{1}'.", source.NodeTitle, target.NodeTitle));
        }

        private OutputItem NewItem(Guid module, Guid simulation, DateTime created, OutputType type, string text, List<OutputItem> added)
        {
            var item = new OutputItem { Id = Guid.NewGuid(), ModuleGuid = module, SimulationGuid = simulation, CreatedDate = created, OutputType = type, Description = text };
            added.Add(item);
            return item;
        }

        private OutputItem Find(Guid id)
        {
            return items.FirstOrDefault(i => Owns(i, id));
        }

        private static bool Owns(OutputItem item, Guid id)
        {
            var plots = item.Descriptor as PlotDescriptor;
            return item.Id == id || (plots != null && plots.Plots.Any(p => p.Id == id));
        }

        private Plot FindPlot(Guid cacheId, Guid plotId)
        {
            var plots = GetOutputDescriptor<PlotDescriptor>(cacheId);
            return plots == null ? null : plots.Plots.FirstOrDefault(p => p.Id == plotId || plotId == cacheId);
        }

        // Shows the item (or, when guid is one of its plots, that plot) in its own window.
        private void Show(Guid cacheId, Guid guid, bool newOrUpdated)
        {
            var open = Workspace.SmartParts.OfType<ISmartPartIdentifier>().FirstOrDefault(s => !(s is IDualView) && s.ID == guid);
            if (open != null)
            {
                Workspace.Activate(open);
            }
            else
            {
                var item = Find(cacheId);
                Workspace.Show(new OutputView(guid, CreateContent(item, guid)), new SmartPartInfo(Caption(item, guid), item.Description));
            }

            Fire("OutputShown", new OutputShownEventArgs(guid, newOrUpdated));
            Fire("SetOutputTabFocus", new EventArgs<Guid>(guid));
        }

        private void Fire(string topic, EventArgs args)
        {
            root.EventTopics[topic].Fire(this, args, root, PublicationScope.Global);
        }

        private void CloseWindows(Func<Guid, bool> shows)
        {
            foreach (var part in Workspace.SmartParts.ToList())
            {
                var dual = part as IDualView;
                if (dual != null ? shows(dual.View1Id) || shows(dual.View2Id) : shows(((ISmartPartIdentifier)part).ID))
                {
                    Workspace.Close(part);
                }
            }
        }

        private static string Caption(OutputItem item, Guid guid)
        {
            var plots = item.Descriptor as PlotDescriptor;
            var plot = plots == null ? null : plots.Plots.FirstOrDefault(p => p.Id == guid);
            return plot == null ? item.Description : plot.NodeTitle;
        }

        private Control CreateContent(OutputItem item, Guid guid)
        {
            var plots = item.Descriptor as PlotDescriptor;
            if (plots != null)
            {
                var shown = plots.Plots.Where(p => p.Id == guid || guid == item.Id).ToList();
                if (shown.Count == 1)
                {
                    return new PlotPanel(shown[0]);
                }

                var tabs = new TabControl();
                foreach (var plot in shown)
                {
                    var page = new TabPage(plot.NodeTitle);
                    page.Controls.Add(new PlotPanel(plot) { Dock = DockStyle.Fill });
                    tabs.TabPages.Add(page);
                }

                return tabs;
            }

            var spread = item.Descriptor as SpreadDescriptor;
            if (spread != null)
            {
                var table = new ListView { View = View.Details, FullRowSelect = true, GridLines = true };
                spread.Columns.ForEach(c => table.Columns.Add(c, 140));
                spread.Rows.ForEach(r => table.Items.Add(new ListViewItem(r)));
                return table;
            }

            return new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = ItemText(item), Font = new Font(FontFamily.GenericMonospace, 9f) };
        }

        // The item as text: what the export files and the text windows hold.
        private string ItemText(OutputItem item)
        {
            var ws = item.Descriptor as WorksheetDescriptor;
            var export = item.Descriptor as ExportDescriptor;
            var spread = item.Descriptor as SpreadDescriptor;
            var plots = item.Descriptor as PlotDescriptor;
            var children = item.Descriptor as List<OutputItem>;
            if (ws != null)
            {
                return string.Format("File: {0}\r\nSize: {1} bytes", string.IsNullOrEmpty(ws.FileName) ? "(new worksheet)" : ws.FileName, ws.Content == null ? 0 : ws.Content.Length);
            }

            if (export != null)
            {
                return export.ExportResult.Text;
            }

            if (spread != null)
            {
                return string.Join("\r\n", new[] { string.Join("\t", spread.Columns) }.Concat(spread.Rows.Select(r => string.Join("\t", r))));
            }

            if (plots != null)
            {
                return PlotText(plots.Plots);
            }

            return string.Join("\r\n", children.Where(items.Contains).Select(c => "[" + c.Description + "]\r\n" + ItemText(c)));
        }

        private static string PlotText(IEnumerable<Plot> plots)
        {
            var text = new StringBuilder();
            foreach (var plot in plots)
            {
                text.AppendLine("Plot: " + plot.NodeTitle);
                foreach (var series in plot.Series)
                {
                    text.AppendLine("Series: " + series.Name);
                    series.Points.ForEach(p => text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}", p.X, p.Y)));
                }
            }

            return text.ToString();
        }
    }
}
