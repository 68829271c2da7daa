/*
 * Implements the fluids explorer view: a tree of the current project's fluids and Common EoS
 * groups, with buttons to edit, view, show notes, import, export, duplicate, make temporary fluids
 * permanent and delete. Button, keyboard, mouse, context-menu and drag-drop handlers read the
 * selection through FluidsTreeList and run validity checks and confirmation dialogs. They then
 * hand the actual work to FluidsExplorerPresenter, mostly while a wait form is shown. The
 * presenter arrives through the Presenter setter and must be set before OnLoad and OnEnter, which
 * both use it. EnableButtons recomputes every button's state from the selection and runs on load,
 * on selection change and after UpdateView.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Services;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.Extensions;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Repository.Interface.Enumerations;
using Garnetra.SmartClient.Foundational.Repository.Interface.Model;
using Garnetra.SmartClient.Foundational.Spreads.Interface.Model;
using Garnetra.SmartClient.Foundational.UI;
using Garnetra.SmartClient.Foundational.UI.Factory;
using Garnetra.SmartClient.Foundational.UI.PVTsim.Forms;
using Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls;
using Garnetra.SmartClient.Foundational.UI.PVTsim;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

#endregion

namespace Garnetra.SmartClient.Business.Navigation
{
    [SmartPart]
    internal partial class FluidsExplorer : XtraUserControl, IFluidsExplorerView
    {
        /// <summary>
        /// Base width in unscaled pixels; the constructor passes it through DpiHandler.ScaleX to
        /// get RecommendedFormWidth, so the host sees a width adjusted to the screen DPI.
        /// </summary>
        private const int cDBManagerAndFLExplorerWidth = 1205;

        /// <summary>
        /// Set once by the Presenter setter. It is used by nearly every handler and is disposed in
        /// Dispose, so this control owns its lifetime.
        /// </summary>
        private FluidsExplorerPresenter _presenter;

        /// <summary>
        /// The CAB ObjectBuilder [CreateNew] attribute makes the container build a new presenter
        /// and inject it here when the view is built.
        /// </summary>
        [CreateNew]
        public FluidsExplorerPresenter Presenter
        {
            set
            {
                // The presenter is stored before View is assigned. Code run while the presenter
                // attaches to the view can therefore already find _presenter set.
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// Passed as the extra argument to GarnetraMessageBox.Show with the warning that deleting
        /// makes temporary child fluids permanent. The same value must be kept so that the dialog's
        /// stored choice stays linked to this warning.
        /// </summary>
        private readonly Guid _deleteMakesTempPermanentNeverShowAgainGuid =
            new Guid("8BE56083-EAE2-4C4C-B6CA-4C0F01729E4D");

        /// <summary>
        /// Passed with the warning that all fluids of a Common EoS group will be deleted; it plays
        /// the same role as the field above, for that dialog.
        /// </summary>
        private readonly Guid _deleteAllNodesInGroupNeverShowAgainGuid =
            new Guid("7FD08952-48DB-4789-B7B6-2401BFE9C63D");

        /// <summary>
        /// Time of the last left or right click that left a single non-zero-Id node selected.
        /// FluidsTreeList_MouseDown compares against it to skip refocusing on rapid repeat clicks.
        /// </summary>
        private DateTime _lastMouseDown = DateTime.Now;

        public FluidsExplorer()
        {
            InitializeComponent();

            // RecommendedFormWidth has a private setter and is assigned only here, so its value is
            // fixed for the life of the control.
            RecommendedFormWidth = DpiHandler.ScaleX(cDBManagerAndFLExplorerWidth);

            FluidsTreeList.SelectImageList = WorkspaceImageList.ImageList16x16;
            FluidsTreeList.StateImageList = WorkspaceImageList.ImageList16x16;

            // The designer sets this to true. Turning it off leaves double-clicks to
            // FluidsTreeList_MouseDoubleClick, which opens fluids or renames groups instead of
            // expanding and collapsing nodes.
            FluidsTreeList.AllowExpandOnDblClick = false;
            FluidsTreeList.AllowResizeForTextAndSample();

            // Pressing F1 on this control opens the module help file at the topic set up on the
            // next line.
            theHelpProvider.HelpNamespace = Module.HelpFile;
            SetupHelpTopicIDNavigation(356);
        }

        /// <summary>
        /// Handles updating the view when the simulation settings are updated
        /// </summary>
        [EventSubscription("SimulationSettingsChanged", ThreadOption.UserInterface)]
        public void OnSimulationSettingsChanged(object sender, EventArgs eventArgs)
        {
            // The event broker runs this on the UI thread (ThreadOption.UserInterface), so the
            // tree can be repainted directly without marshalling.
            FluidsTreeList.Refresh();
        }

        

        /// <summary>
        /// Registers this control with the HelpProvider so that help opens by topic id. The id is
        /// turned into its string form because HelpKeyword takes a string.
        /// </summary>
        private void SetupHelpTopicIDNavigation(int id)
        {
            theHelpProvider.SetShowHelp(this, true);
            theHelpProvider.SetHelpNavigator(this, HelpNavigator.TopicId);
            theHelpProvider.SetHelpKeyword(this, id.ToString());
        }

        public int RecommendedFormWidth { get; private set; }

        /// <summary>
        /// When focus enters the explorer, this selects and focuses the current project's node and
        /// scrolls to the top, so that incremental search and the keyboard act on that project at
        /// once.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            TreeListNode projectNode = FluidsTreeList.GetProjectNode(_presenter.CurrentProjectGuid);
            // With no tree node for the current project, the method returns before base.OnEnter,
            // and the selection is left as it is.
            if (projectNode == null)
                return;

            // An empty project node is left unselected, so the button states from the last
            // EnableButtons call are kept.
            if (projectNode.Nodes.Count > 0)
            {
                FluidsTreeList.Selection.Clear();

                projectNode.Selected = true;
                FluidsTreeList.SetFocusedNode(projectNode);
                FluidsTreeList.TopVisibleNodeIndex = 0;
                FluidsTreeList.SetActiveSearchColumn();
                FluidsTreeList.Focus();
            }
            base.OnEnter(e);
        }

        //should ensure that buttons are updated any time the FluidsTreeList selection changes,
        //which is not the case with the code edit the following event handler replaces.
        private void FluidsTreeList_SelectionChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The presenter is readied before base.OnLoad raises Load. EnableButtons runs last, so
            // button states match the tree as it stands after both steps.
            _presenter.OnViewReady();
            base.OnLoad(e);
            EnableButtons();
        }

        //Handle shortcutkeys exposed by the event broker
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The shortcut service gets the first chance at every key. Only unhandled keys reach
            // the Escape check and then the base processing.
            if (ShortCutHelperServiceClient.Service.HandleShortcut(keyData))
                return true;

            if (keyData == Keys.Escape)
            {
                // Escape closes the explorer through the presenter instead of passing the key on;
                // returning true marks the key as handled.
                _presenter.HideFluidExplorer();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public int ProjectNodeCount
        {
            // This counts only the top-level nodes of the tree, not their children.
            get { return FluidsTreeList.Nodes.Count; }
        }

        public void RefreshCurrentFluidNode(bool clearSelection)
        {
            // Makes the current calculation fluid the focused and selected node. When
            // clearSelection is true, the existing selection is dropped first.
            FluidsTreeList.SetFocusedAndSelectedNode(clearSelection, _presenter.CurrentCalculationFluidGuid);
        }

        public void UpdateView(bool showCharacterizeInfo = true)
        {
            // FluidsTreeList.UpdateView returns the current project's fluids, or null. On null,
            // the method returns before the outputs, EnableButtons and the refocus, so the old
            // button states remain.
            var allFluidsInCurrentProject = FluidsTreeList.UpdateView();
            if (allFluidsInCurrentProject == null)
                return;

            if (showCharacterizeInfo)
            {
                //Show output for all characterizations
                foreach (var fluid in allFluidsInCurrentProject.Where(s => s.CharacterizationPerformed))
                {
                    // Each characterized fluid may add an output window through
                    // ShowFluidCharacterizeInformation. Callers that only want a refresh should
                    // pass false to avoid repeated outputs.
                    ShowFluidCharacterizeInformation(fluid);
                }
            }

            EnableButtons();
            // This runs after EnableButtons and keeps the selection, so the current calculation
            // fluid becomes focused without clearing what the user selected.
            RefreshCurrentFluidNode(false);
        }

        public void UpdateProject(bool showCharacterizeInfo = true)
        {
            //set the project and the project GUID to that which is currently active
            FluidsTreeList.Project = WorkAreaServiceClient.Service.CurrentProject;
            // Project and ProjectGuid are both updated from the work-area service before
            // UpdateView, so the tree is rebuilt for the now-active project.
            FluidsTreeList.ProjectGuid = WorkAreaServiceClient.Service.CurrentProjectGuid;
            UpdateView(showCharacterizeInfo);
        }

        /// <summary>
        /// Adds an output for a fluid only when it has a saturation-point adjustment result and its
        /// characterization did not fail. The output module is the one registered for the runtime
        /// type of CharacterizedResult, and the output is captioned with the fluid.
        /// </summary>
        private static void ShowFluidCharacterizeInformation(IFluidNode fluid)
        {
            if (fluid.AdjustToSaturationPointResult != null && !fluid.CharacterizationFailed)
            {
                var container = new OutputContainer(ModuleLibraryServiceClient.Service.GetModuleByResultType(fluid.CharacterizedResult.GetType()).ID)
                {
                    SpreadDescriptor = new SpreadDescriptor(fluid.AdjustToSaturationPointResult),
                    FluidNameAsCaption = fluid.Fluid
                };
                OutputServiceClient.Service.AddOutput(container);
            }
        }

        private void FluidsTreeList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicks on empty space or on a node's expand button do nothing. Nodes with an
            // unsupported fluid version are stopped by AllowOpen, which shows a message.
            var hi = FluidsTreeList.CalcHitInfo(new Point(e.X, e.Y));
            if (hi == null || hi.Node == null) return;
            if (hi.HitInfoType == HitInfoType.Button) return;

            var nodes = new List<TreeListNode>() { hi.Node };
            if (!AllowOpen(nodes))
                return;

            // A fluid node opens only while the Edit button is enabled, that is, when exactly one
            // valid fluid is selected. The double-click thus follows the same rules as
            // Select/Edit.
            if (FluidsTreeList.GetFluidNodeFromTreeListNode(hi.Node) != null && EditSimpleButton.Enabled)
            {
                ShowFluidAndHideFluidExplorer(FluidsTreeList.GetNodeGUID(hi.Node));
            
            }
            else if (FluidsTreeList.GetGroupNodeFromTreeListNode(hi.Node) != null && hi.Node.Focused && hi.Node.Selected)
            {
                // A group node is renamed only if it was already focused and selected. A
                // double-click on a group that was not yet selected only selects it.
                FluidsTreeList.RenameGroup();
            }
        }

        private void FluidsTreeList_MouseDown(object sender, MouseEventArgs e)
        {
            //make sure the popup menu - on right click - pertains to the node focused,
            //if the mouse button was clicked on a node
            var hi = FluidsTreeList.CalcHitInfo(new Point(e.X, e.Y));
            if (hi == null || hi.Node == null)
            {
                // A click outside any node removes the context menu, so a right-click on empty
                // space shows nothing.
                FluidsTreeList.ContextMenuStrip = null;
                return;
            }

            // This is true when the clicked node is already part of the current selection, matched
            // by node Id.
            bool newNodeSelectedByMouseClick = (from object item in FluidsTreeList.Selection select (TreeListNode)item).Any(item => item.Id == hi.Node.Id);
            if (e.Button == MouseButtons.Right)
            {
                // A right-click on a node outside a multi-selection, or with a single node
                // selected, replaces the selection with the clicked node. A right-click inside a
                // multi-selection keeps it, so the context menu is suppressed below.
                if (FluidsTreeList.Selection.Count == 1 || !newNodeSelectedByMouseClick)
                {
                    if (hi.Node.Id != 0)
                    {
                        FluidsTreeList.Selection.Clear();
                        hi.Node.Selected = true;
                    }
                }
            }

            // Rename is offered only for exactly one selected node whose Id is not 0. In any other
            // case the menu strip is detached.
            if (FluidsTreeList.Selection.Count != 1 || hi.Node.Id == 0)
            {
                FluidsTreeList.ContextMenuStrip = null;
                return;
            }

            FluidsTreeList.ContextMenuStrip = contextMenuStrip1;

            DateTime after = DateTime.Now;
            TimeSpan ts = after - _lastMouseDown;
            _lastMouseDown = after;

            // Clicks less than 500 ms after the previous one skip the refocus. For example, a
            // second click 300 ms later leaves the focus and selection from the first click
            // untouched.
            if (ts.TotalMilliseconds > 500)
            {
                var nodeInTree = FluidsTreeList.GetBasicNodeFromTreeListNode(hi.Node);
                if (nodeInTree == null || !hi.Node.Selected) return;
                // This re-applies focus and single selection to the clicked node by its Guid, then
                // repaints so the highlight matches.
                FluidsTreeList.SetFocusedAndSelectedNode(true, nodeInTree.Guid);
                FluidsTreeList.Refresh();
            }
        }

        /// <summary>
        /// The wait form is closed in finally, so it disappears even when the presenter throws
        /// while saving.
        /// </summary>
        private void MakeFluidsPermanent(IEnumerable<IFluidNode> fluidsToSave)
        {
            var splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
            splash.ShowWaitForm();
            splash.SetWaitFormDescription("Making Fluids Permanent");

            try
            {
                _presenter.MakeFluidsPermanent(fluidsToSave.ToArray());
            }
            finally
            {
                splash.CloseWaitForm();
            }
        }

        private void DeleteSimpleButton_Click(object sender, EventArgs e)
        {
            // Fluids hidden under collapsed selected nodes are added. Deleting a collapsed parent
            // therefore also covers children the user cannot see.
            var fluidsToDelete = FluidsTreeList.GetSelectedNodes();
            fluidsToDelete.AddRange(FluidsTreeList.FluidsInCollapsedNodes(fluidsToDelete));

            DeleteSelectedFluids(fluidsToDelete);
            FluidsTreeList.Focus();
        }

        /// <summary>
        /// Returns true if any group node in the list has a child that is missing from the list.
        /// For example, group G with children A and B and the list {G, A} gives true, because B
        /// would be deleted without being selected.
        /// </summary>
        private static bool HasGroupNodesWithUnselectedFluids(List<IBasicNode> fluidsToDelete)
        {
            bool containsGroupNodesWithUnselectedFluids = false;
            foreach (var node in fluidsToDelete)
            {
                if (node is IGroupNode && !node.ChildNodes.All(fluidsToDelete.Contains))
                    containsGroupNodesWithUnselectedFluids = true;
            }
            return containsGroupNodesWithUnselectedFluids;
        }

        /// <summary>
        /// For each node that has children, this collects the temporary fluids in its subtree,
        /// counted once each. DeleteSelectedFluids compares the result with the delete list to
        /// decide on the make-permanent warning.
        /// </summary>
        private IEnumerable<IBasicNode> FindAllTemporaryFluidsInScope(IEnumerable<IBasicNode> fluidsToDelete)
        {
            var tempFluidsInScope = new List<IBasicNode>();
            foreach (var node in fluidsToDelete)
            {
                if (node.HasChildNode)
                {
                    var fs = GetTemporaryNodesInSelectionContext(FluidsTreeList.FindNodeFromGUID(node.Guid));
                    tempFluidsInScope.AddRange(fs.Where(s => !tempFluidsInScope.Contains(s)));
                }
            }
            return tempFluidsInScope;
        }

        private void DuplicateSimpleButton_Click(object sender, EventArgs e)
        {
            // AllowOpen checks the raw tree selection, so any selected fluid with an unsupported
            // version stops the whole duplicate.
            var selectedNodes = FluidsTreeList.GetSelectedNodes();
            if (!AllowOpen(FluidsTreeList.GetSelection()))
                return;

            // A single selected group is duplicated as a whole, including its child fluids. A
            // group mixed with other nodes falls to the else branch, but EnableButtons disables
            // the button for that case.
            if (selectedNodes.Count == 1 && AnyGroupNodes(selectedNodes))
            {
                var splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
                splash.ShowWaitForm();
                splash.SetWaitFormDescription("Duplicating group and child Fluids");

                try
                {
                    _presenter.DuplicateGroup(selectedNodes.First() as IGroupNode);
                }
                finally
                {
                    splash.CloseWaitForm();
                }
            }
            else
            {
                selectedNodes.AddRange(FluidsTreeList.FluidsInCollapsedNodes(selectedNodes));

                var selectedFluidGuids = selectedNodes.Select(s => s.Guid).ToList();
                // With nothing selected, the current calculation fluid is duplicated instead. The
                // message appears only when there is neither a selection nor a current fluid.
                if (selectedFluidGuids.Count == 0 && (_presenter.CurrentCalculationFluidGuid != Guid.Empty))
                {
                    selectedFluidGuids.Add(_presenter.CurrentCalculationFluidGuid);
                }

                if (selectedFluidGuids.Count == 0)
                {
                    GarnetraMessageBox.Show("No valid fluids has been marked");
                }
                else
                {
                    var splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
                    splash.ShowWaitForm();
                    splash.SetWaitFormDescription("Duplicating Fluids");

                    try
                    {
                        _presenter.DuplicateFluids(selectedFluidGuids.ToArray());
                    }
                    finally
                    {
                        splash.CloseWaitForm();
                    }
                }

            }
            FluidsTreeList.Focus();
        }

        /// <summary>
        /// This method turns on/off the buttons, depending on the 
        /// selected nodes.
        /// </summary>
        private void EnableButtons()
        {
            //if no fluid is selected - e.g. during manipulation, we know what action is enabled.
            List<IBasicNode> selectedNodes = FluidsTreeList.GetSelectedNodes();
            // An empty selection takes a shorter path that disables every selection-based button
            // in one go.
            if (selectedNodes.Count == 0)
            {
                EnableButtonsFastWhenNoneSelected();
                return;
            }

            var singleSelect = selectedNodes.Count == 1;
            var anySelect = selectedNodes.Count > 0;

            // A null entry here does not count as temporary. Null nodes still disable most buttons
            // through anyNullNodes.
            var anyTemporarySelected = selectedNodes.Any(s => s is IFluidNode && ((IFluidNode)s).TemporaryFluid);

            var anyGroupNodes = selectedNodes.Any(s => s is IGroupNode);
            var anyNullNodes = selectedNodes.Any(s => s == null);

            // This scans the whole tree, not just the selection. Delete Temp and Save All Temp are
            // therefore enabled whenever any temporary fluid exists anywhere in the project.
            var anyTempFluids = GetTemporaryNodesInSelectionContext().Count > 0;

            SaveTemporaryButton.Enabled = (anySelect && !anyGroupNodes && anyTemporarySelected && !anyNullNodes);

            deleteTemporaryButton.Enabled = anyTempFluids;
            SaveAllTempButton.Enabled = anyTempFluids;

            // && binds tighter than ||, so the test is (any non-group, non-null selection) OR
            // (exactly one node that is a group). For example, one group gives enabled; a group
            // plus a fluid gives disabled.
            DuplicateSimpleButton.Enabled = anySelect && !anyGroupNodes && !anyNullNodes || singleSelect && anyGroupNodes;
            DeleteSimpleButton.Enabled = anySelect && !anyNullNodes;
            EditSimpleButton.Enabled = singleSelect && !anyGroupNodes && !anyNullNodes;
            ViewSimpleButton.Enabled = anySelect && !anyGroupNodes && !anyNullNodes;
            ImportSimpleButton.Enabled = FluidsTreeList.Nodes.Count > 0;
            // Export stays off while any temporary fluid is selected, so only permanent fluids and
            // groups can be exported.
            ExportSimpleButton.Enabled = anySelect && !anyTemporarySelected && !anyNullNodes;
            historyButton.Enabled = singleSelect && !anyGroupNodes && !anyNullNodes;

            // Drag is allowed only with a single selected node. BeforeDragNode further blocks root
            // nodes.
            FluidsTreeList.OptionsBehavior.DragNodes = singleSelect;
            // Save Temp is only enabled when a temporary fluid is selected. When it is enabled,
            // its caption and tooltip are set to the make-permanent wording.
            if (SaveTemporaryButton.Enabled)
            {
                if (anyTemporarySelected)
                {
                    SaveTemporaryButton.Text = "&Save Temp";
                    SaveTemporaryButton.ToolTip =
                            "Make highlighted temporary fluids permanent. Does not change the fluid used for simulations.";
                }
                else
                {
                    SaveTemporaryButton.Text = "&Save Char";
                    SaveTemporaryButton.ToolTip = "Add characterized fluid to database.  Does not change the fluid used for simulations.";
                }
            }
        }

        /// <summary>
        /// This method disables all button which will be disabled in any 
        /// case, i.e. displayed grayed. Thus saving time, restoring the 
        /// buttons states.
        /// </summary>
        private void EnableButtonsFastWhenNoneSelected()
        {
            // Like EnableButtons, this checks the whole tree for temporary fluids, so Delete Temp
            // and Save All Temp keep working with nothing selected.
            var anyTempFluids = GetTemporaryNodesInSelectionContext().Count > 0;

            SaveTemporaryButton.Enabled = false;
            deleteTemporaryButton.Enabled = anyTempFluids;
            SaveAllTempButton.Enabled = anyTempFluids;

            DuplicateSimpleButton.Enabled = false;
            DeleteSimpleButton.Enabled = false;
            EditSimpleButton.Enabled = false;
            ViewSimpleButton.Enabled = false;
            ImportSimpleButton.Enabled = FluidsTreeList.Nodes.Count > 0;
            ExportSimpleButton.Enabled = false;
            historyButton.Enabled = false;
            // Focus goes back to the tree so that keyboard selection can continue after a click or
            // a deletion.
            FluidsTreeList.Focus();
        }

        /// <summary>
        /// Despite its name, this starts from every root node and returns all temporary fluid nodes
        /// in the tree.
        /// </summary>
        private List<IBasicNode> GetTemporaryNodesInSelectionContext()
        {
            var temporaryNodes = new List<IBasicNode>();
            foreach (TreeListNode node in FluidsTreeList.Nodes)
            {
                temporaryNodes.AddRange(GetTemporaryNodesInSelectionContext(node));
            }
            return temporaryNodes;
        }

        /// <summary>
        /// Walks the subtree depth-first, children before the node itself. For example, a temporary
        /// root R with a temporary child C yields [C, R]. A null node yields an empty list.
        /// </summary>
        private IEnumerable<IBasicNode> GetTemporaryNodesInSelectionContext(TreeListNode node)
        {
            var temporaryNodes = new List<IBasicNode>();
            if (node == null) return temporaryNodes;

            IFluidNode fluid = FluidsTreeList.GetFluidNodeFromTreeListNode(node);

            if (node.HasChildren)
            {
                foreach (TreeListNode childNode in node.Nodes)
                {
                    temporaryNodes.AddRange(GetTemporaryNodesInSelectionContext(childNode));
                }
            }

            if (fluid != null && fluid.TemporaryFluid)
            {
                // The entry added is the tree's basic node for this row, not the IFluidNode looked
                // up above.
                temporaryNodes.Add(FluidsTreeList.GetBasicNodeFromTreeListNode(node));
            }

            return temporaryNodes;
        }

        private void FluidsTreeList_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Delete act only while the matching button is enabled, so the keys follow
            // the same selection rules as the buttons. F2 always tries a group rename.
            if (e.KeyCode == Keys.Return && EditSimpleButton.Enabled)
                EditSimpleButton.PerformClick();
            else if (e.KeyCode == Keys.Delete && DeleteSimpleButton.Enabled)
                DeleteSimpleButton.PerformClick();
            else if (e.KeyCode == Keys.F2)
            {
                FluidsTreeList.RenameGroup();
            }
        }

        //sends event back to form as event for ESC is not active, layoutControl loses focus
        private void Buttons_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Escape is caught here because it does not reach ProcessCmdKey while a button inside
            // the layout control has focus.
            if (e.KeyChar == (char)Keys.Escape)
            {
                _presenter.HideFluidExplorer();
                e.Handled = false;
            }
        }

        private void EditSimpleButton_Click(object sender, EventArgs e)
        {
            // Select/Edit acts on the focused node, not on the selection. EnableButtons enables it
            // only for a single non-group selection.
            var node = FluidsTreeList.FocusedNode;

            var nodes = new List<TreeListNode> { node };
            if (!AllowOpen(nodes))
                return;

            if (node != null)
                ShowFluidAndHideFluidExplorer(FluidsTreeList.GetNodeGUID(node));
        }

        private void ShowFluidAndHideFluidExplorer(Guid fluidGuid)
        {
            // An empty Guid means no fluid was found for the node, so nothing opens and the
            // explorer stays visible.
            if (fluidGuid == Guid.Empty)
                return;

            // The explorer is hidden only when the presenter accepts the fluid; otherwise it stays
            // open and the user is told to close the other edit window first.
            if (_presenter.ShowFluid(fluidGuid))
            {
                _presenter.HideFluidExplorer();
            }
            else
            {
                GarnetraMessageBox.Show("Another fluid is already being edited. Please close that window and retry.");
            }
        }

        private void DeleteSelectedFluids(List<IBasicNode> fluidsToDelete, bool temporariesOnly = false)
        {
            if (fluidsToDelete.Count == 0)
                return;

            // The tree's selection is first made to match the list, which may contain nodes the
            // user did not see, so the user sees what is about to be deleted. This also calls
            // UpdateView with its default of showing characterization outputs.
            SetSelectedFluids(fluidsToDelete);
            string message;
            //ask for delete confirmation
            var result = DialogResult.OK;
            // Set when any earlier warning was accepted. In that case the final Yes/No prompt is
            // skipped, so the user confirms only once.
            var warningShown = false;
            var whatToDelete = temporariesOnly ? "temporary" : "highlighted";

            // Deletion is refused outright while any simulation is running, before any
            // confirmation is asked.
            if (_presenter.AnySimulationsRunning())
            {
                message = "Please wait until all simulations are finished running before deleting fluids.";
                GarnetraMessageBox.Show(message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (DoesFluidsToBeDeletedContainCurrentFluid(fluidsToDelete))
            {
                if (fluidsToDelete.Count == 1)
                {
                    message = "The fluid to be deleted is the currently selected one. It will no longer be selected after deleting it. Select a new fluid composition after this action";
                }
                else
                {
                    message = "The fluids to be deleted contains the currently selected one. It will no longer be selected after deleting it. Select a new fluid composition after this action";
                }
                // Button2, Cancel, is the default. Pressing Enter on this warning therefore aborts
                // the delete.
                result = GarnetraMessageBox.Show(message, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                warningShown = true;
            }
            if (result == DialogResult.Cancel)
                return;

            // This warning appears when a selected Common EoS group still has unselected child
            // fluids, because those children would be deleted too.
            if (HasGroupNodesWithUnselectedFluids(fluidsToDelete))
            {
                if (GarnetraMessageBox.Show("All fluids belonging to the selected Common EoS will be deleted. Do you want to continue?", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, _deleteAllNodesInGroupNeverShowAgainGuid) == DialogResult.Cancel) 
                    return;
                warningShown = true;
            }

            // Deleting temporaries only skips this check, since the list then holds only temporary
            // nodes.
            if (!temporariesOnly)
            {
                var tempFluidsInScope = FindAllTemporaryFluidsInScope(fluidsToDelete);
                // The warning appears only if some temporary fluid under a selected node is not
                // itself in the delete list.
                if (tempFluidsInScope.Any(s => !fluidsToDelete.Contains(s)))
                {
                    if (GarnetraMessageBox.Show(
                        "Deleting the selected fluids will make some temporary child fluids permanent. Do you want to continue?",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, _deleteMakesTempPermanentNeverShowAgainGuid) == DialogResult.Cancel) 
                        return;
                    warningShown = true;
                }
            }

            // For example, one temporary fluid gives "The temporary fluid will be deleted...", and
            // three highlighted fluids give "The highlighted fluids will be deleted...".
            message = "The " + whatToDelete + " fluid" + (fluidsToDelete.Count == 1 ? "" : "s") + " will be deleted. Do you want to continue?";
            if (warningShown || GarnetraMessageBox.Show(message,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                var splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
                splash.ShowWaitForm();
                splash.SetWaitFormDescription("Deleting Fluids");

                try
                {
                    // The wait form is closed in finally, so a failing delete in the presenter
                    // does not leave it on screen.
                    _presenter.DeleteNodes(fluidsToDelete.ToArray());
                }
                finally
                {
                    splash.CloseWaitForm();
                }
            }
        }

        private void SetSelectedFluids(IEnumerable<IBasicNode> selectedNodes)
        {
            FluidsTreeList.Selection.Clear();
            foreach (var basicNode in selectedNodes)
            {
                // Nodes whose Guid is no longer in the tree are skipped without error.
                var val = FluidsTreeList.FindNodeFromGUID(basicNode.Guid);
                if (val != null)
                    val.Selected = true;
            }
            UpdateView();
        }

        private bool DoesFluidsToBeDeletedContainCurrentFluid(IEnumerable<IBasicNode> nodes)
        {
            // The input is materialized once so that it is not enumerated several times. An
            // existing array is reused as it is.
            var basicNodes = nodes as IBasicNode[] ?? nodes.ToArray();
            if (!basicNodes.Any())
            {
                return false;
            }
            // First a direct Guid match is checked. If none is found, the direct children of
            // selected groups are checked, because deleting a group also deletes them.
            var containsFluidToBeDeleted = basicNodes.Any(s => s.Guid == _presenter.CurrentCalculationFluidGuid);
            if (!containsFluidToBeDeleted)
            {
                var selectedNodesInHierarchy = basicNodes.Where(c => c is IGroupNode).SelectMany(s => s.ChildNodes);
                containsFluidToBeDeleted = selectedNodesInHierarchy.Any(k => k.Guid == _presenter.CurrentCalculationFluidGuid && !basicNodes.Contains(k));
            }

            return containsFluidToBeDeleted;
        }

        public void ImportFluids(IProject sourceProject, IBasicNode[] fluidsToImport)
        {
            // This view owns sourceProject and disposes it once the copy into the current project
            // is done, so callers must not use it afterwards.
            using (sourceProject)
            {
                _presenter.CopyFluidsBetweenProjects(sourceProject, WorkAreaServiceClient.Service.CurrentProject, fluidsToImport);
            }
        }

        public void ExportFluids(IProject targetProject, IBasicNode[] fluidsToExport)
        {
            // targetProject is disposed after the copy, whether it was opened from an existing
            // file or newly created.
            using (targetProject)
            {
                _presenter.CopyFluidsBetweenProjects(WorkAreaServiceClient.Service.CurrentProject, targetProject, fluidsToExport);
            }
        }

        /// <summary>
        /// View the selected fluids
        /// </summary>
        private void ViewSimpleButton_Click(object sender, EventArgs e)
        {
            var nodes = FluidsTreeList.GetSelection();
            // One selected fluid with an unsupported version cancels the view of all of them.
            if (!AllowOpen(nodes))
                return;

            var basicNodes = FluidsTreeList.GetSelectedNodes();
            if (basicNodes.Count == 0)
                return;

            foreach (var basicNode in basicNodes)
            {
                // Only fluid nodes open a read-only view; other node kinds in the selection are
                // skipped.
                if (basicNode is IFluidNode)
                    FluidServiceClient.Service.ViewFluid(_presenter.GetFluid(basicNode.Guid));
            }
        }

        #region DragDrop

        private void FluidsTreeList_DragDrop(object sender, DragEventArgs e)
        {
            // The effect starts as None, so a drop that is rejected below is not reported as a
            // move.
            e.Effect = DragDropEffects.None;
            var ti = FluidsTreeList.CalcHitInfo(FluidsTreeList.PointToClient(new Point(e.X, e.Y)));
            if (ti == null || ti.Node == null) return;

            IBasicNode target = FluidsTreeList.GetBasicNodeFromTreeListNode(ti.Node);

            var nodes = FluidsTreeList.GetSelectedNodes();
            if (nodes.Count > 0)
            {
                // DropAllowed can show its own messages and a Yes/No prompt, so it runs before the
                // wait form appears.
                if (DropAllowed(nodes.ToArray(), target))
                {
                    var splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
                    splash.ShowWaitForm();

                    var dragStatusText = string.Empty;
                    try
                    {
                        // Uncharacterized fluids dropped onto a member of a Common EoS group are
                        // added to that group, one at a time. Every other accepted drop moves the
                        // selected nodes to the target.
                        if (target.ParentNode is IGroupNode && OnlyPlusFluidNodesInSelection(nodes))
                        {
                            splash.SetWaitFormDescription("Adding to Common EoS");

                            if (nodes.Count != 1)
                                dragStatusText = "Only one fluid can be added to Common EoS group at a time";
                            else
                                dragStatusText = _presenter.AddToEos(target, nodes[0]);
                        }
                        else
                        {
                            splash.SetWaitFormDescription("Moving selected fluids");
                            _presenter.MoveNodes(nodes.ToArray(), target);
                        }
                    }
                    finally
                    {
                        splash.CloseWaitForm();
                        // The status text, from AddToEos or the one-at-a-time rule, is shown only
                        // after the wait form is closed.
                        if (!string.IsNullOrEmpty(dragStatusText))
                        {
                            GarnetraMessageBox.Show(dragStatusText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        private void FluidsTreeList_DragOver(object sender, DragEventArgs e)
        {
            // The drop cursor is shown only for tree nodes dragged over a valid position.
            // Otherwise the effect is forced to None.
            if (!e.Data.GetDataPresent(typeof(TreeListNode)) || !DragAllowed(e.X, e.Y))
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Rules: if any selected node has a parent, all selected nodes must share the same group
        /// parent. For root-level selections, a root target is accepted. A target inside a group is
        /// accepted only when no group node is being dragged. Anything else is refused.
        /// </summary>
        private bool DragAllowed(int x, int y)
        {
            var ti = FluidsTreeList.CalcHitInfo(FluidsTreeList.PointToClient(new Point(x, y)));
            if (ti == null || ti.Node == null) 
                return false;

            var target = FluidsTreeList.GetBasicNodeFromTreeListNode(ti.Node);
            if (target == null) 
                return false;

            var nodes = FluidsTreeList.GetSelectedNodes();
            if (AnyNonRootNodeInSelection(nodes))
            {
                if (OnlyNodesWithinSameCommonEOSGroup(nodes))
                {
                    return true;
                }
                return false;
            }
            if (!target.HasParent())
                return true;

            if (!(target.ParentNode is IGroupNode))
                return false;

            //Both can't be groupnodes.
            if (AnyGroupNodes(nodes))
                return false;

            return true;
        }

        /// <summary>
        /// Precondition: the selection is not empty, because First() is called. DragAllowed calls
        /// this only after AnyNonRootNodeInSelection found at least one node.
        /// </summary>
        private bool OnlyNodesWithinSameCommonEOSGroup(IEnumerable<IBasicNode> selectedNodes)
        {
            var selectedBasicNodes = selectedNodes as IBasicNode[] ?? selectedNodes.ToArray();
            IBasicNode common = selectedBasicNodes.First().ParentNode;
            if (!(common is IGroupNode)) return false;
            foreach (var selectedNode in selectedBasicNodes)
            {
                if (selectedNode == null) return false;
                if (selectedNode.ParentNode == null) return false;
                if (!selectedNode.HasParent()) return false;
                if (selectedNode.ParentNode != common) return false;
            }
            return true;
        }

        private static bool AnyNonRootNodeInSelection(IEnumerable<IBasicNode> selectedNodes)
        {
            return selectedNodes.Any(s => s.HasParent());
        }

        private static bool AnyCharFluidNodesInSelection(IEnumerable<IBasicNode> selectedNodes)
        {
            return selectedNodes.Any(s => s is IFluidNode && ((IFluidNode)s).IdentificationText.IsCharacterized);
        }

        /// <summary>
        /// True only if every node is a fluid that is not characterized. An empty sequence also
        /// gives true.
        /// </summary>
        private static bool OnlyPlusFluidNodesInSelection(IEnumerable<IBasicNode> selectedNodes)
        {
            return selectedNodes.All(s => s is IFluidNode && !((IFluidNode)s).IdentificationText.IsCharacterized);
        }

        private static bool AnyGroupNodes(IEnumerable<IBasicNode> selectedNodes)
        {
            return selectedNodes.Any(s => s is IGroupNode);
        }

        /// <summary>
        /// Checks the validity of entities being dragged by the user.
        /// </summary>
        private bool DropAllowed(IEnumerable<IBasicNode> sourceNodes, IBasicNode targetNode)
        {
            // Inside a group, the checks run in this order: the single-fluid mud check, a Yes/No
            // confirmation for plus fluids, a refusal for characterized fluids, the parent match,
            // and finally the presenter's pseudo-component check.
            if (sourceNodes == null)
                return false;
            if (targetNode.ParentNode is IGroupNode)
            {
                var basicNodes = sourceNodes as IBasicNode[] ?? sourceNodes.ToArray();
                if (OnlyPlusFluidNodesInSelection(basicNodes))
                {
                    // The mud check applies only when exactly one node is dropped.
                    if (basicNodes.Count() == 1 && IsFluidNodeWithMud(basicNodes.First()))
                    {
                        GarnetraMessageBox.Show("Please select only plus/no-plus fluids without mud contaminate attached when adding to Common EoS group");
                        return false;
                    }
                    var message = "Do you wish to add the selected fluid to the Common EoS?";

                    if (GarnetraMessageBox.Show(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        return true;
                    }
                    return false;
                }
                // This is reached only with mixed selections, since an all-plus selection has
                // already returned above.
                if (AnyCharFluidNodesInSelection(basicNodes))
                {
                    GarnetraMessageBox.Show("Please select only plus/no-plus fluids when adding to Common EoS group");
                    return false;
                }


                //dont drop if source fluids has a different parent than target group
                if (DoesSourceHaveSameParentAsTarget(targetNode, basicNodes.First())) return false;
                
                string message2;
                // If the presenter finds the pseudo-components don't match, its explanation in
                // message2 is shown and the drop is refused.
                if (!_presenter.ContainsSamePseudoes(basicNodes.Cast<IFluidNode>().ToArray(), targetNode.ParentNode as IGroupNode, out message2))
                {
                    GarnetraMessageBox.Show(message2);
                    return false;
                }
            }
            else if (targetNode.ParentNode != null)
            {
                // A target whose parent is not a group refuses the drop. A target without a parent
                // falls through and accepts it.
                return false;
            }
            return true;
        }

        private static bool IsFluidNodeWithMud(IBasicNode node)
        {
            if (node is IFluidNode && (node as IFluidNode).HasMudChild)
            {
                return true;
            }
            return false;
        }

        private bool DoesSourceHaveSameParentAsTarget(IBasicNode targetNode, IBasicNode sourceNode)
        {
            // Returns false for a source without a parent. In that case the parent-Guid comparison
            // is never evaluated.
            return sourceNode.HasParent() && sourceNode.ParentNode.Guid != targetNode.ParentNode.Guid;
        }


        private void FluidsTreeList_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e)
        {
            // Every dragged node uses image 0 of the tree's image lists as its drag image.
            e.ImageIndex = 0;
        }

        #endregion

        private void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl is TreeList)
            {
                var tree = (TreeList)e.SelectedControl;
                var info = tree.CalcHitInfo(e.ControlMousePosition);
                // The state image gets no tooltip. The select image gets the fluid-type text
                // followed by " fluid", and only when that text is not empty.
                if (info.HitInfoType == HitInfoType.StateImage)
                    return;

                if (info.HitInfoType == HitInfoType.SelectImage)
                {
                    //Has tooltip on select image
                    var tooltxt = FluidsTreeList.GetFluidTypeTextFromNode(info) ?? string.Empty;
                    if (!string.IsNullOrEmpty(tooltxt))
                    {
                        // Create an object to manage the ToolTip.

                        var cellInfo = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(info.Node, info.Column, null);

                        e.Info = new ToolTipControlInfo(cellInfo, tooltxt + " fluid");
                    }
                }
                else if (info.HitInfoType == HitInfoType.Cell)
                {
                    //Has tooltip on cell
                    var fluidNode = FluidsTreeList.GetFluidNodeFromTreeListNode(info.Node);
                    // Cell tooltips follow this priority: an unsupported-version comment, then the
                    // temporary-fluid notice, then the rename hint for a focused group. Only the
                    // first that matches is shown.
                    if (fluidNode != null && !fluidNode.IsValidFluidversion)
                    {
                        //This fluid cannot be loaded, show warning on mouse over.
                        var cellInfo = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(info.Node, info.Column, null);
                        e.Info = new ToolTipControlInfo(cellInfo, fluidNode.FluidVersionComment);
                    }
                    else if (fluidNode != null && fluidNode.TemporaryFluid)
                    {
                        var cellInfo = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(info.Node, info.Column, null);
                        const string tooltipsText = "Temporary fluid, which will be deleted upon exit. To save fluid, click <Save Temp>.";
                        e.Info = new ToolTipControlInfo(cellInfo, tooltipsText);
                    }
                    else if (FluidsTreeList.GetGroupNodeFromTreeListNode(info.Node) != null && info.Node.Focused)
                    {
                        var cellInfo = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(info.Node, info.Column, null);
                        const string tooltipsText = "Click or press F2 to rename group";
                        e.Info = new ToolTipControlInfo(cellInfo, tooltipsText);
                    }
                }
            }
        }

        //Prevents the fluids (root nodes) to be dragged
        private void FluidsTreeList_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            // Root nodes cannot be dragged. Any other dragged node is added to the selection, so
            // GetSelectedNodes in DragOver and DragDrop includes it.
            if (e.Node.ParentNode == null)
            {
                e.CanDrag = false;
                return;
            }

            if (e.Node == null)
                return;
            //Ensures correct node is selected or clicked on everytime 
            e.Node.Selected = true;
        }

        private void ExportSimpleButton_Click(object sender, EventArgs e)
        {
            var nodes = FluidsTreeList.GetSelection();
            if (!AllowOpen(nodes))
                return;

            //Ask for database on filesystem
            var saveDialog = new SaveFileDialog()
            {
                Title = "Select a PVTsim Nova database or enter a new name to create one",
                Filter = "PVTsim Database File (*.nfdb)|*.nfdb",
                CheckFileExists = false,
                OverwritePrompt = false,
            };

            // With CheckFileExists and OverwritePrompt both off, the user can type a new file name
            // or pick an existing database without an overwrite question.
            if (saveDialog.ShowDialog() == DialogResult.Cancel)
                return;

            //cannot export to the active project.
            if (WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName == saveDialog.FileName)
            {
                GarnetraMessageBox.Show("Export to the current database is not allowed");
                return;
            }
            //Get selected nodes
            List<IBasicNode> nodesToExport = FluidsTreeList.GetSelectedNodes();
            // Collapsed children are added first, then group nodes are replaced with their
            // children, and only the resulting list is exported.
            nodesToExport.AddRange(FluidsTreeList.FluidsInCollapsedNodes(nodesToExport));

            nodesToExport.ReplaceGroupNodesWithChildren();

            var dbFile = new FileInfo(saveDialog.FileName);

            //Check validity and get project if exists
            if (dbFile.Exists)
            {
                var dbStatus = WorkAreaServiceClient.Service.GetDatabaseStatus(dbFile);
                switch (dbStatus.Status)
                {
                    case DatabaseStatus.UnknownDatabaseFormat:
                        GarnetraMessageBox.Show(DatabaseStrings.StatusUnknownError(dbStatus.Exception), MessageBoxButtons.OK, MessageBoxIcon.None);
                        return;

                    case DatabaseStatus.DatabaseIsLocked:
                        GarnetraMessageBox.Show(DatabaseStrings.StatusDatabaseLocked(dbFile.FullName), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;

                    case DatabaseStatus.FromNewer:
                        GarnetraMessageBox.Show(dbStatus.UserMessage, MessageBoxButtons.OK, MessageBoxIcon.None);
                        return;

                    case DatabaseStatus.OlderThanLimited:
                        GarnetraMessageBox.Show("Database is of a older unsupported internal Nova version. Cannot open.", MessageBoxButtons.OK, MessageBoxIcon.None);
                        return;

                    case DatabaseStatus.OlderButNonObsolete:
                    case DatabaseStatus.OlderObsolete:
                        GarnetraMessageBox.Show(DatabaseStrings.StatusToNewUpgradeNova(dbStatus.Information.DatabaseNovaVersion));
                        return;
                    case DatabaseStatus.Older:
                        GarnetraMessageBox.Show(DatabaseStrings.StatusOlderUpdateBeforeExportFluid(dbStatus.Information.DatabaseNovaVersion));
                        return;

                    case DatabaseStatus.UpToDate:
                        break;

                    default:
                        throw new Exception(string.Format("Enum not implemented: {0}", dbStatus.Status));
                }
            }

            // An existing file is opened read-write; a new name creates a new database. In both
            // cases ExportFluids disposes the project after the copy.
            IProject targetProject = dbFile.Exists ? WorkAreaServiceClient.Service.GetProjectFromFile(dbFile, false, ReadOnly.ReadWrite, false) : WorkAreaServiceClient.Service.CreateNewProject(dbFile.Name, dbFile, false);

            //Export the selected fluids to the file chosen by user.
            SplashScreenManager splash = null;
            try
            {
                splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
                splash.ShowWaitForm();
                splash.SetWaitFormDescription("Exporting Fluids");

                //Perform the export
                ExportFluids(targetProject, nodesToExport.ToArray());
            }
            finally
            {
                // The null check covers the case where creating the wait form itself threw.
                if (splash != null)
                    splash.CloseWaitForm();
            }
        }

        /// <summary>
        /// Import button is clicked, select project and show the import window
        /// </summary>
        private void ImportSimpleButton_Click(object sender, EventArgs e)
        {
            //Ask for source project
            var openDialog = new OpenFileDialog()
                                 {Title = "Select PVTsim Nova Database", Filter = "PVTsim Database File (*.nfdb)|*.nfdb"};

            if (openDialog.ShowDialog() == DialogResult.Cancel)
                return;

            var dbfile = openDialog.FileName;

            //cannot import from the active project.
            if (WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName == dbfile)
            {
                GarnetraMessageBox.Show("Import from the current database is not allowed");
                return;
            }

            var dbStatus = WorkAreaServiceClient.Service.GetDatabaseStatus(new FileInfo(dbfile));
            switch (dbStatus.Status)
            {
                case DatabaseStatus.UnknownDatabaseFormat:
                    GarnetraMessageBox.Show(DatabaseStrings.StatusUnknownError(dbStatus.Exception), MessageBoxButtons.OK, MessageBoxIcon.None);
                    return;

                case DatabaseStatus.DatabaseIsLocked:
                    GarnetraMessageBox.Show(DatabaseStrings.StatusDatabaseLocked(dbfile), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;

                case DatabaseStatus.FromNewer:
                    GarnetraMessageBox.Show(dbStatus.UserMessage, MessageBoxButtons.OK, MessageBoxIcon.None);
                    return;

                case DatabaseStatus.OlderThanLimited:
                    GarnetraMessageBox.Show("Database is of a older unsupported internal Nova version. Cannot open.", MessageBoxButtons.OK, MessageBoxIcon.None);
                    return;

                case DatabaseStatus.OlderButNonObsolete:
                case DatabaseStatus.OlderObsolete:
                    GarnetraMessageBox.Show(DatabaseStrings.StatusToNewUpgradeNova(dbStatus.Information.DatabaseNovaVersion));
                    return;
                case DatabaseStatus.Older:
                    GarnetraMessageBox.Show(DatabaseStrings.StatusOlderUpdateBeforeImportFluid(dbStatus.Information.DatabaseNovaVersion));
                    return;
                
                case DatabaseStatus.UpToDate:
                    {
                        // The opened project is owned here. Each early return disposes it
                        // directly, and on success ImportFluids disposes it after the copy.
                        var currentProject = WorkAreaServiceClient.Service.GetProjectFromFile(new FileInfo(dbfile), false, ReadOnly.ReadWrite, false);

                        if (currentProject.FluidCache.Count == 0)
                        {
                            GarnetraMessageBox.Show("Database doesn't contain any fluids");
                            currentProject.Dispose();
                            return;
                        }

                        using (var fluidTreeSelectionForm = new FluidTreeSelectionForm(currentProject))
                        {
                            if (fluidTreeSelectionForm.ShowDialog() != DialogResult.OK)
                            {
                                currentProject.Dispose();
                                return;
                            }

                            var fluidsToImport = fluidTreeSelectionForm.GetSelectedNodes();
                            // The selection form's collapsed children and group expansion are
                            // applied in the same way as for export, so group nodes are never
                            // imported as such.
                            fluidsToImport.AddRange(fluidTreeSelectionForm.GetFluidsInCollapsedNodes(fluidsToImport));

                            fluidsToImport.ReplaceGroupNodesWithChildren();

                            //Import the selected fluids
                            var splash = SplashScreenManagerFactory.CreateNonFadingWaitForm();
                            try
                            {
                                splash.ShowWaitForm();
                                splash.SetWaitFormDescription("Importing Fluids");
                                ImportFluids(currentProject, fluidsToImport.ToArray());
                            }
                            finally
                            {
                                splash.CloseWaitForm();
                            }
                        }
                    }
                    break;
                default:
                    throw new Exception(string.Format("Enum not implemented: {0}", dbStatus.Status));
            }
        }

        private void historyButton_Click(object sender, EventArgs e)
        {
            var node = FluidsTreeList.FocusedNode;
            // With no focused node, focus just returns to the tree.
            if (node == null)
            {
                FluidsTreeList.Focus();
                return;
            }

            var nodes = new List<TreeListNode> { node };
            if (!AllowOpen(nodes))
                return;

            var fluidNode = FluidsTreeList.GetFluidNodeFromTreeListNode(node);
            // A node whose fluid is not loaded is passed to the presenter's GetFluid. Fluid is
            // then checked again, so the description is shown only if the node holds a fluid by
            // then.
            if (fluidNode.Fluid == null)
            {
                _presenter.GetFluid(fluidNode.Guid);
            }

            if (fluidNode.Fluid != null)
            {
                var descriptionString = fluidNode.Fluid.Properties.FluidDescriptionText;
                // An empty or missing description shows a fixed placeholder instead of an empty
                // dialog.
                if (string.IsNullOrEmpty(descriptionString))
                {
                    descriptionString = "No description found on fluid";
                }

                using (var form = new Foundational.UI.Forms.FormattedTextXtraForm(descriptionString) { Text = "Description" })
                {
                    form.ShowDialog();
                }
            }

            FluidsTreeList.Focus();
        }

        /// <summary>
        /// Save temporary fluid button clicked
        /// </summary>
        private void SaveTemporarySimpleButton_Click(object sender, EventArgs e)
        {
            var basicNodes = FluidsTreeList.GetSelectedNodes();
            if (basicNodes.Count > 0)
            {
                //Only fluids
                if (basicNodes.Any(s => ((IFluidNode)s).TemporaryFluid))
                {
                    MakeFluidsPermanent(basicNodes.Cast<IFluidNode>().ToArray());
                }
            }
            FluidsTreeList.Focus();
        }

        private void deleteTemporaryButton_Click(object sender, EventArgs e)
        {
            // Deletes every temporary fluid found in the tree, selected or not, with
            // temporariesOnly set so the prompt says "temporary".
            var selectedTempFluids = GetTemporaryNodesInSelectionContext();
            DeleteSelectedFluids(selectedTempFluids, temporariesOnly: true);
            FluidsTreeList.Focus();
        }

        private void SaveAllTempButton_Click(object sender, EventArgs e)
        {
            // Collects all temporary fluids in the tree and makes them permanent in one presenter
            // call, behind a single wait form.
            var selectedTempFluids = GetTemporaryNodesInSelectionContext();
            if (selectedTempFluids.Count > 0)
            {
                //Only fluids
                if (selectedTempFluids.Any(s => ((IFluidNode)s).TemporaryFluid))
                {
                    MakeFluidsPermanent(selectedTempFluids.Cast<IFluidNode>().ToArray());
                }
            }
			FluidsTreeList.Focus();
		}

        private void toolStripMenuItemRename_Click(object sender, EventArgs e)
        {
            FluidsTreeList.RenameGroup();
        }

        private void FluidsTreeList_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            bool canRenameTreeListNode = false;
            var treeListNodeMenu = e.Menu as TreeListNodeMenu;
            if (treeListNodeMenu != null)
            {
                TreeListNode mouseRightSelectedNode = treeListNodeMenu.Node;
                if (mouseRightSelectedNode != null)
                {
                    // The right-clicked node is focused before the menu opens, so Rename acts on
                    // that node.
                    FluidsTreeList.FocusedNode = mouseRightSelectedNode;
                    IBasicNode t = FluidsTreeList.GetBasicNodeFromTreeListNode(mouseRightSelectedNode);
                    canRenameTreeListNode = t is IFluidNode || t is IGroupNode;
                }
            }
            toolStripMenuItemRename.Enabled = canRenameTreeListNode;

            // Only node menus are shown; column, footer and other tree-list menus are suppressed.
            e.Allow = treeListNodeMenu != null;
        }

        /// <summary>
        /// Only OK to open nodes which are only created with the current version of the Client.
        /// </summary>
        private bool AllowOpen(List<TreeListNode> nodes)
        {
            // Group nodes and nodes without a fluid are skipped. The first fluid with an
            // unsupported version stops the loop, shows a single message and returns false. For
            // example, [group, valid fluid, old fluid] gives false.
            var result = true;
            foreach (var node in nodes)
            {
                var gNode = FluidsTreeList.GetGroupNodeFromTreeListNode(node);
                if (gNode != null) continue;
                var fNode = FluidsTreeList.GetFluidNodeFromTreeListNode(node);
                if (fNode == null) continue;
                if (fNode.IsValidFluidversion) continue;
                result = false;
                break;
            }
            if (result) return true;
            GarnetraMessageBox.Show("Fluids not supported by this Nova version found");
            return false;
        }
    }
}
