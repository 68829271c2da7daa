/*
 * Shows the output that the presenter lists as an unbound DevExpress tree. RedrawTree rebuilds the
 * tree from scratch on load, when the grouping changes and when the presenter asks, and each tree
 * node's Tag holds its IOutputNode. The object builder injects the presenter through the Presenter
 * property after construction, and it must be set before OnLoad, which tells the presenter that
 * the view is ready. Clicks, the context menu and drag-and-drop turn the selected nodes into
 * cache-item and node guids and pass them to the presenter for showing, deleting, exporting and
 * merging. The view keeps no output state of its own beyond the tree and the chosen grouping.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Model.OutputTree;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.UI.PVTsim;
using Garnetra.SmartClient.Infrastructure.Framework;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer
{
    /// <summary>
    /// Tree of the stored output, grouped by topic or by chronology; dropping a plot on another
    /// plot merges them.
    /// </summary>
    [SmartPart]
    public partial class OutputExplorer : XtraUserControl, IOutputExplorer
    {
        /// <summary>
        /// SaveFileDialog filter: each description is followed by its pattern, separated by bars,
        /// and the first pair is the default.
        /// </summary>
        private const string cExportFilter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";

        /// <summary>
        /// Every enum value, in declaration order. A combo index maps straight to an entry here, so
        /// the combo must be filled from this array and from nothing else.
        /// </summary>
        private readonly GroupOutputSelector[] _groupSelectors = (GroupOutputSelector[])Enum.GetValues(typeof(GroupOutputSelector));

        private OutputExplorerPresenter _presenter;

        /// <summary>
        /// The builder creates a new presenter and assigns it here, and the setter also hands this
        /// view to the presenter. Until then _presenter is null, so the constructor must not use
        /// it.
        /// </summary>
        [CreateNew]
        public OutputExplorerPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        public OutputExplorer()
        {
            InitializeComponent();

            // The ImageIndex values that RedrawTree gets from the presenter index into this shared
            // 16x16 list.
            OutputTreeList.SelectImageList = WorkspaceImageList.ImageList16x16;

            // The combo shows the Caption of each selector, in the order the enum declares them.
            foreach (GroupOutputSelector selector in _groupSelectors)
            {
                // A value whose field has no CaptionAttribute falls back to its enum name.
                var caption = (CaptionAttribute)Attribute.GetCustomAttribute(typeof(GroupOutputSelector).GetField(selector.ToString()), typeof(CaptionAttribute));
                GroupByComboBox.Items.Add(caption != null ? caption.Caption : selector.ToString());
            }
            // IndexOf gives -1 for a saved value that is not in the array, and Math.Max turns that
            // into the first entry.
            GroupByComboBox.SelectedIndex = Math.Max(0, Array.IndexOf(_groupSelectors, NavigationUserSettings.Instance.OutputExplorerGroupBy));
            // Wired only now: the presenter is injected after construction.
            GroupByComboBox.SelectedIndexChanged += GroupByComboBox_SelectedIndexChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            // OnViewReady runs before the first RedrawTree, which reads its nodes from the
            // presenter.
            _presenter.OnViewReady();
            base.OnLoad(e);
            RedrawTree();

            // ParentForm is known only once the control sits on a form. If it is null at load,
            // OnCloseView is never wired from here.
            if (ParentForm != null)
            {
                ParentForm.FormClosed += (sender, args) => _presenter.OnCloseView();
            }
        }

        private GroupOutputSelector GroupBy
        {
            // A SelectedIndex of -1 (nothing selected) falls back to the first selector.
            get { return _groupSelectors[Math.Max(0, GroupByComboBox.SelectedIndex)]; }
        }

        #region IOutputExplorer

        public void SelectNode(Guid id)
        {
            // An id that is in no node leaves the selection unchanged.
            TreeListNode node = FindNode(id);
            if (node == null)
                return;

            // Expands every ancestor so the node can be seen, then makes it the only selected node
            // and the focused node.
            for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
            {
                parent.Expanded = true;
            }
            OutputTreeList.Selection.Clear();
            node.Selected = true;
            OutputTreeList.SetFocusedNode(node);
        }

        public void DisplayDataRemovedInfo()
        {
            GarnetraMessageBox.Show("The output has been removed and can no longer be shown.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Rebuilds the tree so that it matches what the presenter now lists.
            RedrawTree();
        }

        // The presenter lists parents before their children, so a parent is always appended first.
        public void RedrawTree(Guid focusGuid = default(Guid))
        {
            // Maps each output node to the tree node made for it, so that a child can find its
            // parent's tree node. The indexer throws if a parent has not been added yet.
            var treeNodes = new Dictionary<IOutputNode, TreeListNode>();

            // BeginUnboundLoad and EndUnboundLoad batch the rebuild, so the tree is not updated
            // once per node.
            OutputTreeList.BeginUnboundLoad();
            OutputTreeList.ClearNodes();
            foreach (IOutputNode outputNode in _presenter.GetOutputNodes(GroupBy))
            {
                TreeListNode node = OutputTreeList.AppendNode(new object[] { outputNode.Text }, outputNode.HasParent ? treeNodes[outputNode.Parent] : null);
                node.Tag = outputNode;
                // A module node's CacheItemGuid is the module's guid.
                node.ImageIndex = outputNode.NodeType == OutputNodeType.ModuleNode ? _presenter.GetModuleIconIndex(outputNode.CacheItemGuid) : -1;
                node.SelectImageIndex = node.ImageIndex;
                treeNodes.Add(outputNode, node);
            }
            // Expansion is set in a second pass, once every node has its children.
            foreach (var pair in treeNodes)
            {
                pair.Value.Expanded = pair.Key.IsExpanded;
            }
            OutputTreeList.EndUnboundLoad();

            // Guid.Empty, the default, means that no node is focused after the redraw.
            if (focusGuid != Guid.Empty)
            {
                SelectNode(focusGuid);
            }
        }

        public bool OutputNodeExist(Guid guid)
        {
            return FindNode(guid) != null;
        }

        #endregion

        public void OpenOutput(Guid guid)
        {
            // A guid found in the tree shows that node's output, and a module node shows nothing.
            // Otherwise the presenter gets the guid both as cache item and as node id.
            TreeListNode node = FindNode(guid);
            if (node != null)
            {
                ShowNodeOutput(node);
            }
            else
            {
                _presenter.ShowOutput(guid, guid);
            }
        }

        private static IOutputNode OutputNodeOf(TreeListNode node)
        {
            return (IOutputNode)node.Tag;
        }

        // Module nodes and a Plots node over several summaries hold no output of their own.
        private static bool HasOutput(IOutputNode node)
        {
            return node.NodeType != OutputNodeType.ModuleNode && node.CacheItemGuid != Guid.Empty;
        }

        private static bool IsPlot(IOutputNode node)
        {
            // PlotNodeWithSummarySubNodes does not count as a plot here, so export accepts it
            // separately.
            return node.NodeType == OutputNodeType.PlotNode || node.NodeType == OutputNodeType.PlotSummaryNode;
        }

        // A node with that guid, else the first node showing part of the output with that id.
        private TreeListNode FindNode(Guid guid)
        {
            List<TreeListNode> nodes = OutputTreeList.GetNodeList();
            // The node-guid pass runs first, so an exact node match wins over a node that only
            // shows the same cache item.
            return nodes.FirstOrDefault(n => OutputNodeOf(n).Guid == guid)
                ?? nodes.FirstOrDefault(n => HasOutput(OutputNodeOf(n)) && OutputNodeOf(n).CacheItemGuid == guid);
        }

        private List<IOutputNode> SelectedOutputNodes()
        {
            return OutputTreeList.Selection.Cast<TreeListNode>().Select(OutputNodeOf).ToList();
        }

        private void ShowNodeOutput(TreeListNode node)
        {
            IOutputNode outputNode = OutputNodeOf(node);
            if (HasOutput(outputNode))
            {
                // Both guids are passed: the cache item to show and the node it was chosen from.
                _presenter.ShowOutput(outputNode.CacheItemGuid, outputNode.Guid);
            }
        }

        private void GroupByComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            NavigationUserSettings.Instance.OutputExplorerGroupBy = GroupBy;
            RedrawTree();
        }

        private void OutputTreeList_MouseClick(object sender, MouseEventArgs e)
        {
            var hitInfo = OutputTreeList.CalcHitInfo(e.Location);
            // Only a plain left click on a node opens it. Clicks with a modifier key are left to
            // multi-selection, and a click on the expand button only expands.
            if (e.Button != MouseButtons.Left || ModifierKeys != Keys.None || hitInfo.Node == null || hitInfo.HitInfoType == HitInfoType.Button)
                return;

            ShowNodeOutput(hitInfo.Node);
        }

        // A right click outside the selection selects the clicked node for the context menu.
        private void OutputTreeList_MouseDown(object sender, MouseEventArgs e)
        {
            var hitInfo = OutputTreeList.CalcHitInfo(e.Location);
            // A right click on a node that is already selected keeps the whole selection, so the
            // menu acts on all of it.
            if (e.Button != MouseButtons.Right || hitInfo.Node == null || hitInfo.Node.Selected)
                return;

            OutputTreeList.Selection.Clear();
            hitInfo.Node.Selected = true;
            OutputTreeList.SetFocusedNode(hitInfo.Node);
        }

        private void ContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Each item is enabled from the current selection, and the handlers rely on this. Side
            // by side needs exactly two nodes that hold output, Export simulation exactly one
            // simulation node, and Export plots a selection made only of plots or plot groups.
            List<IOutputNode> nodes = SelectedOutputNodes();
            DeleteMenuItem.Enabled = nodes.Any();
            ClearMenuItem.Enabled = OutputTreeList.Nodes.Count > 0;
            ExportPlotsMenuItem.Enabled = nodes.Any() && nodes.All(n => IsPlot(n) || n.NodeType == OutputNodeType.PlotNodeWithSummarySubNodes);
            ExportSimulationMenuItem.Enabled = nodes.Count == 1 && nodes[0].NodeType == OutputNodeType.SimulationNode;
            SideBySideMenuItem.Enabled = nodes.Count == 2 && nodes.All(HasOutput);
            CloseActiveMenuItem.Enabled = _presenter.ActiveOutputExists();
        }

        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            // Selected nodes are expanded through their Children, so selecting a group deletes
            // what it holds. Only nodes that hold output are passed on, by cache-item guid.
            var nodes = SelectedOutputNodes().Flatten(n => n.Children).Where(HasOutput).ToList();
            if (!nodes.Any())
                return;

            if (GarnetraMessageBox.Show("Delete the selected output?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            _presenter.DeleteNodes(nodes.Select(n => n.CacheItemGuid));
        }

        private void ClearMenuItem_Click(object sender, EventArgs e)
        {
            if (GarnetraMessageBox.Show("Delete all output?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                _presenter.ClearOutput();
            }
        }

        // One selected plot is exported by its index in its summary, otherwise whole summaries (-1).
        private void ExportPlotsMenuItem_Click(object sender, EventArgs e)
        {
            List<IOutputNode> selected = SelectedOutputNodes();
            var plots = selected.Flatten(n => n.Children).Where(IsPlot).ToList();
            if (!plots.Any())
                return;

            int plotIndex = -1;
            if (selected.Count == 1 && selected[0].NodeType == OutputNodeType.PlotNode)
            {
                IOutputNode plot = selected[0];
                // Example: the parent holds plots A1, B and A2, where A1 and A2 share a cache
                // item. Selecting A2 keeps A1 and A2 and gives index 1.
                plotIndex = plot.Parent.Children.Where(n => n.NodeType == OutputNodeType.PlotNode && n.CacheItemGuid == plot.CacheItemGuid).ToList().IndexOf(plot);
            }

            // The text of the first plot is proposed as the file name.
            FileInfo file = AskForFile("Export plots", plots[0].Text);
            if (file != null)
            {
                _presenter.ExportPlots(plots.Select(n => n.CacheItemGuid), file, plotIndex);
            }
        }

        private void ExportSimulationMenuItem_Click(object sender, EventArgs e)
        {
            IOutputNode simulation = SelectedOutputNodes().First();
            FileInfo file = AskForFile("Export simulation", simulation.Text);
            if (file != null)
            {
                _presenter.ExportSimulation(simulation.Guid, file);
            }
        }

        private FileInfo AskForFile(string title, string fileName)
        {
            // Characters that are not allowed in file names become underscores: splitting "P/T
            // plot" on them and joining gives "P_T plot".
            using (var dialog = new SaveFileDialog { Title = title, Filter = cExportFilter, FileName = string.Join("_", fileName.Split(Path.GetInvalidFileNameChars())) })
            {
                // null means the dialog was cancelled, and the callers then export nothing.
                return dialog.ShowDialog(this) == DialogResult.OK ? new FileInfo(dialog.FileName) : null;
            }
        }

        private void SideBySideMenuItem_Click(object sender, EventArgs e)
        {
            List<IOutputNode> nodes = SelectedOutputNodes();
            // Relies on Opening, which enables this item only when exactly two nodes are selected.
            _presenter.ShowDualOutput(nodes[0].Guid, nodes[1].Guid);
        }

        private void CloseActiveMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.CloseActiveOutputForm();
        }

        private void OutputTreeList_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            // Only single plots can be dragged. Summaries and all other nodes cannot.
            e.CanDrag = e.Node != null && OutputNodeOf(e.Node).NodeType == OutputNodeType.PlotNode;
        }

        /// <summary>
        /// Shared by DragOver and DragDrop, so a drop is accepted exactly where the cursor showed
        /// it would be. e.X and e.Y are screen coordinates, converted to the tree's client area.
        /// Returns null when the data is not a tree node, or when the cursor is over no node, over
        /// the dragged node itself, or over something that is not a plot.
        /// </summary>
        private TreeListNode DropTarget(DragEventArgs e)
        {
            var source = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
            var target = OutputTreeList.CalcHitInfo(OutputTreeList.PointToClient(new Point(e.X, e.Y))).Node;
            if (source == null || target == null || target == source || OutputNodeOf(target).NodeType != OutputNodeType.PlotNode)
                return null;

            return target;
        }

        private void OutputTreeList_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DropTarget(e) != null ? DragDropEffects.Move : DragDropEffects.None;
        }

        // The drop leaves the tree as is; the merged plot is shown, which redraws it.
        private void OutputTreeList_DragDrop(object sender, DragEventArgs e)
        {
            TreeListNode target = DropTarget(e);
            // None keeps the tree list from moving the dragged node itself.
            e.Effect = DragDropEffects.None;
            if (target == null)
                return;

            IOutputNode source = OutputNodeOf((TreeListNode)e.Data.GetData(typeof(TreeListNode)));
            IOutputNode plot = OutputNodeOf(target);
            // Source and target are each passed as cache-item guid and node guid. A failed merge
            // only reports the presenter's message.
            MergePlotsResult result = _presenter.MergePlots(source.CacheItemGuid, source.Guid, plot.CacheItemGuid, plot.Guid);
            if (!result.Success)
            {
                GarnetraMessageBox.Show("The plots could not be merged. " + result.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
