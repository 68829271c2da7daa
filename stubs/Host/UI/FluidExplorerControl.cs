// Stand-in for the host program's fluid tree control and its fluid selection dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;

namespace Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls
{
    // The project's fluids as a tree: project node (Id 0), its top-level fluids and Common EoS
    // groups, below them sub-fluids and group members. Each node's Tag is its IBasicNode.
    public class FluidExplorerControl : TreeList
    {
        const string GuidField = "GuidColumn";
        static readonly string[] TypeNames = { "Database", "Common EoS", "Characterized", "Plus", "No-plus" };
        const string TypeLetters = "DGCPN";
        static readonly Color[] TypeColors = { Color.DimGray, Color.MediumPurple, Color.SeaGreen, Color.RoyalBlue, Color.DarkOrange };
        static readonly Guid[] TypeImageKeys = TypeNames.Select(n => Guid.NewGuid()).ToArray();
        static readonly Image[] TypeImages = TypeColors.Select((c, i) => WorkspaceImageList.LetterIcon(TypeLetters.Substring(i, 1), c)).ToArray();
        readonly TreeListColumn nameColumn, descriptionColumn;
        bool fitColumns;

        public FluidExplorerControl(IContainer container)
        {
            container?.Add(this);
            nameColumn = Columns.Add(new TreeListColumn { FieldName = "Name", Caption = "Name", VisibleIndex = 0, Width = 250 });
            descriptionColumn = Columns.Add(new TreeListColumn { FieldName = "Description", Caption = "Description", VisibleIndex = 1, Width = 300 });
            Columns.Add(new TreeListColumn { FieldName = GuidField });
            SelectImageList = WorkspaceImageList.ImageList16x16;
            OptionsSelection.MultiSelect = true;
        }

        public IProject Project { get; set; }

        public Guid ProjectGuid { get; set; }

        // When false, fluids written by an unsupported program version are left out.
        public bool ShowIllegalNodes { get; set; } = true;

        // When true, only the Common EoS groups (and their members) are shown.
        public bool ShowOnlyGroupNodes { get; set; }

        public bool AllowExpandOnDblClick
        {
            get { return OptionsBehavior.AllowExpandOnDblClick; }
            set { OptionsBehavior.AllowExpandOnDblClick = value; }
        }

        // The name and description columns are sized to their texts on every rebuild.
        public void AllowResizeForTextAndSample()
        {
            fitColumns = true;
        }

        // Rebuilds the tree from Project, keeping expanded and selected nodes; gives the project's fluids.
        public List<IFluidNode> UpdateView()
        {
            var oldRoot = Nodes.FirstNode;
            var expanded = new HashSet<Guid>(GetNodeList().Where(n => n.Expanded).Select(GetNodeGUID));
            var selected = new HashSet<Guid>(Selection.Select(GetNodeGUID));
            var focused = GetNodeGUID(FocusedNode);
            if (oldRoot == null || GetNodeGUID(oldRoot) != ProjectGuid)
                expanded = new HashSet<Guid> { ProjectGuid };

            if (Project == null)
            {
                ClearNodes();
                return null;
            }
            BeginUpdate();
            try
            {
                ClearNodes();
                var file = Project.DatabaseFileInfo;
                var root = AppendNode(new object[] { Project.Name, file == null ? "" : file.FullName, ProjectGuid }, null, Project);
                root.ImageIndex = root.SelectImageIndex = TypeImage(0);
                foreach (var node in Project.FluidCache.RootNodes.Where(n => !ShowOnlyGroupNodes || n is IGroupNode))
                    Append(node, root);
                foreach (var node in GetNodeList())
                {
                    var guid = GetNodeGUID(node);
                    if (expanded.Contains(guid) && node.HasChildren)
                        node.Expanded = true;
                    if (selected.Contains(guid))
                        node.Selected = true;
                    if (guid == focused)
                        FocusedNode = node;
                }
                if (fitColumns)
                {
                    nameColumn.Width = GetNodeList().Max(n => TextRenderer.MeasureText(n.GetDisplayText(0), Font).Width + (n.Level + 3) * 18);
                    descriptionColumn.Width = GetNodeList().Max(n => TextRenderer.MeasureText(n.GetDisplayText(1), Font).Width) + 10;
                }
                return Project.FluidCache.GetFluidList();
            }
            finally
            {
                EndUpdate();
            }
        }

        void Append(IBasicNode node, TreeListNode parent)
        {
            var fluid = node as IFluidNode;
            if (fluid != null && !fluid.IsValidFluidversion && !ShowIllegalNodes)
                return;
            var name = node.Name + (fluid != null && fluid.TemporaryFluid ? " (temporary)" : "");
            var description = fluid == null ? "" : (fluid.IdentificationText.FluidDescriptionText ?? "").Split('\n')[0].Trim();
            var treeNode = AppendNode(new object[] { name, description, node.Guid }, parent, node);
            treeNode.ImageIndex = treeNode.SelectImageIndex = TypeImage(TypeIndex(node));
            foreach (var child in node.ChildNodes)
                Append(child, treeNode);
        }

        static int TypeIndex(IBasicNode node)
        {
            var fluid = node as IFluidNode;
            if (fluid == null)
                return 1;
            if (fluid.IdentificationText.IsCharacterized)
                return 2;
            return fluid.Fluid == null || !fluid.Fluid.HasOnlyDefinedComponents ? 3 : 4;
        }

        static int TypeImage(int type)
        {
            return WorkspaceImageList.GetImageIndex(TypeImageKeys[type], TypeImages[type]);
        }

        // The fluid type under the mouse ("Plus", "Characterized", ...); null off a fluid.
        public string GetFluidTypeTextFromNode(TreeListHitInfo hitInfo)
        {
            var fluid = hitInfo == null ? null : GetFluidNodeFromTreeListNode(hitInfo.Node);
            return fluid == null ? null : TypeNames[TypeIndex(fluid)];
        }

        public TreeListNode GetProjectNode(Guid projectGuid)
        {
            var root = Nodes.FirstNode;
            return root != null && GetNodeGUID(root) == projectGuid ? root : null;
        }

        public List<TreeListNode> GetSelection()
        {
            return Selection.ToList();
        }

        // One entry per selected row; null for a row that is neither fluid nor group.
        public List<IBasicNode> GetSelectedNodes()
        {
            return Selection.Select(GetBasicNodeFromTreeListNode).ToList();
        }

        // The nodes hidden below the given nodes' collapsed tree nodes that are not in the list.
        public IEnumerable<IBasicNode> FluidsInCollapsedNodes(List<IBasicNode> nodes)
        {
            var result = new List<IBasicNode>();
            foreach (var treeNode in nodes.Where(n => n != null).Select(n => FindNodeFromGUID(n.Guid)))
            {
                if (treeNode != null && !treeNode.Expanded)
                    AddDescendants(treeNode, result, nodes);
            }
            return result;
        }

        void AddDescendants(TreeListNode treeNode, List<IBasicNode> result, List<IBasicNode> skip)
        {
            foreach (var child in treeNode.Nodes)
            {
                var node = GetBasicNodeFromTreeListNode(child);
                if (node != null && !skip.Contains(node) && !result.Contains(node))
                    result.Add(node);
                AddDescendants(child, result, skip);
            }
        }

        public TreeListNode FindNodeFromGUID(Guid guid)
        {
            return guid == Guid.Empty ? null : FindNodeByFieldValue(GuidField, guid);
        }

        public Guid GetNodeGUID(TreeListNode node)
        {
            return node == null ? Guid.Empty : (Guid)node.GetValue(GuidField);
        }

        public IBasicNode GetBasicNodeFromTreeListNode(TreeListNode node)
        {
            return node == null ? null : node.Tag as IBasicNode;
        }

        public IFluidNode GetFluidNodeFromTreeListNode(TreeListNode node)
        {
            return GetBasicNodeFromTreeListNode(node) as IFluidNode;
        }

        public IGroupNode GetGroupNodeFromTreeListNode(TreeListNode node)
        {
            return GetBasicNodeFromTreeListNode(node) as IGroupNode;
        }

        public void SetFocusedAndSelectedNode(bool clearSelection, Guid guid)
        {
            if (clearSelection)
                Selection.Clear();
            var node = FindNodeFromGUID(guid);
            if (node == null)
                return;
            node.Selected = true;
            SetFocusedNode(node);
        }

        // Incremental search looks in the name column.
        public void SetActiveSearchColumn()
        {
            FocusedColumn = nameColumn;
        }

        // Edits the focused group's or fluid's name in place; Enter or leaving the box stores it, Escape cancels.
        public void RenameGroup()
        {
            var node = FocusedNode;
            var basicNode = GetBasicNodeFromTreeListNode(node);
            if (basicNode == null || Project == null)
                return;
            MakeNodeVisible(node);
            var bounds = NameCellBounds(node);
            if (bounds.IsEmpty)
                return;
            var box = new NameEditBox { Bounds = bounds, Text = basicNode.Name, Font = Font };
            box.Finished = commit =>
            {
                // Focus goes back to the tree before the box goes, so it never leaves the control.
                if (box.Focused)
                    Focus();
                Controls.Remove(box);
                BeginInvoke(new Action(box.Dispose));
                var name = box.Text.Trim();
                if (commit && name.Length > 0 && name != basicNode.Name)
                {
                    node.SetValue(0, name);
                    var fluid = basicNode as IFluidNode;
                    if (fluid == null)
                        Project.FluidCache.RenameGroup((IGroupNode)basicNode, name);
                    else
                    {
                        fluid.Fluid.Properties.FluidName = name;
                        ((FluidCache)Project.FluidCache).FluidEdited(fluid.Fluid);
                    }
                }
            };
            Controls.Add(box);
            box.Focus();
            box.SelectAll();
        }

        // The visible part of the node's name cell, found through hit testing.
        Rectangle NameCellBounds(TreeListNode node)
        {
            for (int y = 0; y < ClientSize.Height; y++)
            {
                if (CalcHitInfo(new Point(ClientSize.Width / 2, y)).Node != node)
                    continue;
                int left = 0, right;
                while (left < ClientSize.Width && CalcHitInfo(new Point(left, y)).HitInfoType != HitInfoType.Cell)
                    left++;
                var column = CalcHitInfo(new Point(left, y)).Column;
                for (right = left; right < ClientSize.Width && CalcHitInfo(new Point(right, y)).Column == column; right++)
                {
                }
                return new Rectangle(left, y, Math.Max(right - left, 100), RowHeight);
            }
            return Rectangle.Empty;
        }

        class NameEditBox : TextBox
        {
            bool done;

            public Action<bool> Finished;

            void Finish(bool commit)
            {
                if (done)
                    return;
                done = true;
                Finished(commit);
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == Keys.Enter || keyData == Keys.Escape)
                {
                    Finish(keyData == Keys.Enter);
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                Finish(true);
            }
        }
    }
}

namespace Garnetra.SmartClient.Foundational.UI.PVTsim.Forms
{
    // OK/Cancel dialog for picking fluids of a project; the project row stands for all its fluids.
    public class FluidTreeSelectionForm : Form
    {
        readonly FluidExplorerControl tree = new FluidExplorerControl(null) { Dock = DockStyle.Fill };

        public FluidTreeSelectionForm(IProject project)
        {
            Text = "Select fluids to import from " + project.Name;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 420);
            tree.Project = project;
            tree.ProjectGuid = project.ID;
            tree.OptionsView.ShowIndicator = false;
            tree.AllowResizeForTextAndSample();
            tree.UpdateView();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            tree.SelectionChanged += (s, e) => ok.Enabled = tree.Selection.Count > 0;
            tree.MouseDoubleClick += (s, e) =>
            {
                if (tree.GetFluidNodeFromTreeListNode(tree.CalcHitInfo(e.Location).Node) != null)
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(tree);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public List<IBasicNode> GetSelectedNodes()
        {
            if (tree.GetProjectNode(tree.ProjectGuid)?.Selected == true)
                return tree.GetNodeList().Select(tree.GetFluidNodeFromTreeListNode).Where(n => n != null).Cast<IBasicNode>().ToList();
            return tree.GetSelectedNodes().Where(n => n != null).ToList();
        }

        public IEnumerable<IBasicNode> GetFluidsInCollapsedNodes(List<IBasicNode> nodes)
        {
            return tree.FluidsInCollapsedNodes(nodes);
        }
    }
}
