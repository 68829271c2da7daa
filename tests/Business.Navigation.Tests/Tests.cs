/*
 * Tests that drive the shell through Host. JobTests behave as a user would: they use shortcuts,
 * menus, file dialogs and button clicks, then check the state that results. RuleTests call
 * controller and presenter methods directly, reaching private members by reflection, to cover edge
 * cases that are hard to reach through the UI. Each test gets a clean start from HostTest's Reset,
 * and its expected message boxes are answered in order by the answers queued with Say. Databases
 * come from Db copies of the demo file, so no test changes the demo itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CABDevExpress.SmartPartInfos;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Garnetra.SmartClient.Business.Navigation;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Model.OutputTree;
using Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.FluidRepository.Interface.Repository;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Services;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.UI;
using Garnetra.SmartClient.Foundational.UI.Forms;
using Garnetra.SmartClient.Infrastructure.Framework.ApplicationEvents;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using Xunit;
using static Business.Navigation.Tests.Host;
using static System.Windows.Forms.DialogResult;

namespace Business.Navigation.Tests
{
    public class JobTests : HostTest
    {
        [Fact]
        public void Start_AddsMenuAndViewsAndOpensDemo()
        {
            // Captions are gathered on the UI thread, because the ribbon must not be touched from
            // the test thread.
            var menu = Ui.Get(() => ((RibbonControl)Root.Items["MainRibbonControl"]).ApplicationMenu.ItemLinks.Select(l => l.Item.Caption).ToList());
            Assert.Equal(7, menu.Count);
            Assert.Contains("Create New Database", menu);
            // The output explorer sits two levels inside its dock panel; that panel must be docked
            // on the right.
            Assert.True(Ui.Get(() => ((DockPanel)OutputView.Parent.Parent).Dock == DockingStyle.Right));
            // The start path and title were captured by Start, before Reset closed the demo.
            Assert.Equal(DatabaseStrings.DemoDatabaseFileInfo.FullName, StartedWith);
            Assert.EndsWith("Database: " + StartedWith, StartTitle);
        }

        [Theory]
        [InlineData("3.0", "", true)]
        [InlineData("3.5", "open it read-only", true)]
        [InlineData("4.0", "newer version (4.0)", false)]
        [InlineData("0.9", "older unsupported", false)]
        [InlineData("2.0", "will need to be upgraded", false)]
        [InlineData("bad", "is corrupted", false)]
        [InlineData("locked", "in use by another program", false)]
        [InlineData("missing", "was not found", false)]
        [InlineData("open", "already open", true)]
        [InlineData("window", "close all open menus", false)]
        public void OpenDatabase_EachStatus(string kind, string message, bool opened)
        {
            // A kind that contains a dot is a version for Db; any other kind starts from a valid
            // 3.0 copy and is altered below.
            var path = Db(kind.Contains(".") ? kind : "3.0");
            // Another database is opened and a fluid is viewed, so a view is open when Ctrl+O is
            // pressed; per the expected data, the open is refused with a message.
            if (kind == "window")
            {
                Open(Db());
                Ui.Run(() => FluidServiceClient.Service.ViewFluid(Fluid("Well A-1").Fluid));
            }
            // Truncated XML makes the file unreadable.
            if (kind == "bad")
                File.WriteAllText(path, "<FluidDatabase");
            if (kind == "missing")
                File.Delete(path);
            if (kind == "open")
                Open(path);
            // One answer is queued: No declines the upgrade offered for 2.0, and Yes accepts the
            // prompt of the other kinds, such as the read-only open of 3.5.
            Say(kind == "2.0" ? No : Yes);
            // A using block accepts null, so only the locked case holds an exclusive handle while
            // the open runs.
            using (kind == "locked" ? File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None) : null)
            {
                // Only the plain 3.0 case goes through Ctrl+O and the file dialog; the others call
                // OpenProject directly.
                if (kind == "3.0")
                    WithDialog(() => Key(Keys.Control | Keys.O), FileDialog(path));
                else if (kind == "window")
                    Key(Keys.Control | Keys.O);
                else
                    Open(path);
            }
            // An empty expected message means no message box may contain it; every Contains("") is
            // true, so any message at all fails the check.
            Assert.Equal(message != "", Messages.Any(m => m.Contains(message)));
            Assert.Equal(opened, IsOpen(path));
            // When opened, the title ends with the path, plus " [Read-Only]" for version 3.5.
            Assert.Equal(opened, Ui.Get(() => MainForm.Text.EndsWith(path + (kind == "3.5" ? " [Read-Only]" : ""))));
            Assert.Equal(opened, Ui.Get(() => Recent.FirstOrDefault() == path));
        }

        [Fact]
        public void Upgrade_OpensUpgradedCopy()
        {
            var old = Db("2.0", "Old.nfdb");
            var target = Path.Combine(Path.GetDirectoryName(old), "Upgraded.nfdb");
            // Yes accepts the upgrade; the file dialog then picks the copy to write.
            Say(Yes);
            WithDialog(() => Pc.OpenProject(old), FileDialog(target));
            // The upgrade reports its result asynchronously, so the test waits for the success
            // message naming the target.
            Ui.Until(() => Messages.Any(m => m.StartsWith("8 fluids have been successfully updated into: \"" + target)));
            Assert.Equal(target, Ui.Get(() => Ws.CurrentProject.DatabaseFileInfo.FullName));
            // The copy is written as version 3.0, and the 2.0 source keeps its content.
            Assert.Equal("3.0", FluidDatabaseFile.Read(new FileInfo(target)).Version);
            Assert.Equal("2.0", FluidDatabaseFile.Read(new FileInfo(old)).Version);
            Assert.Equal(target, Ui.Get(() => Recent.First()));
        }

        [Fact]
        public void Upgrade_CopyFails_ClosesProgress()
        {
            var old = Db("2.0", "Old.nfdb");
            // The target folder was never created, so the copy cannot be written.
            var target = Path.Combine(Path.GetDirectoryName(old), "missing", "Upgraded.nfdb");
            Say(Yes);
            WithDialog(() => Pc.OpenProject(old), FileDialog(target));
            Assert.Null(Ui.Get(() => Ws.CurrentProject));
            Assert.False(File.Exists(target));
        }

        // A name typed without ".nfdb" is checked as it will be used: the upgrade source is refused, an existing file needs consent.
        [Theory]
        [InlineData(true, "New database file same as the one that needs updating.")]
        [InlineData(false, "\"Old.v2.nfdb\" already exists.")]
        public void NewDatabaseName_CheckedWithExtension(bool upgrade, string message)
        {
            // With Path.ChangeExtension(old, null), the dialog gets ".../Old.v2": only the last
            // extension is removed.
            var old = Db("2.0", "Old.v2.nfdb");
            var before = File.ReadAllText(old);
            // Upgrade case: Yes accepts the upgrade and Cancel answers the refusal. Create case,
            // Ctrl+B: Cancel declines overwriting the existing file.
            Say(upgrade ? new[] { Yes, Cancel } : new[] { Cancel });
            WithDialog(() => { if (upgrade) Pc.OpenProject(old); else Key(Keys.Control | Keys.B); }, f =>
            {
                FileDialog(Path.ChangeExtension(old, null))(f);
                // After the file dialog's Save, Cancel is pressed on the same form, so no other
                // name is tried.
                All(f).OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
            });
            Assert.StartsWith(message, Messages.Last());
            // The existing file must keep its content in both cases.
            Assert.Equal(before, File.ReadAllText(old));
        }

        [Fact]
        public void RecentList_ClickOpensOrWarns_ImageClickRemoves()
        {
            var found = Db();
            // The folder is never created, so this recent entry points nowhere.
            var unknown = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"), "Gone.nfdb");
            Ui.Run(() =>
            {
                // The last push ends up on top, so found is listed first.
                Recent.Push(unknown);
                Recent.Push(found);
                // The labels are built by the handler of this event, as when the menu pops up.
                Fire("BeforeMRUListPopup");
                Click(Label(unknown));
            });
            Assert.Equal("The database file was not located in the specified folder", Messages.Single());
            Assert.Null(Ui.Get(() => Ws.CurrentProject));
            Ui.Run(() => Click(Label(found)));
            Assert.True(IsOpen(found));
            Ui.Run(() =>
            {
                var label = Label(unknown);
                Raise(label, "OnMouseEnter", EventArgs.Empty);
                // After mouse enter, this clicks 14 px from the right edge at half the height; the
                // assertions show that this removes the entry and its label.
                Click(label, label.Width - 14, label.Height / 2);
            });
            Assert.Equal(new[] { found }, Ui.Get(() => Recent.ToArray()));
            Assert.Null(Ui.Get(() => Label(unknown)));
        }

        /// <summary>
        /// Labels are matched by their tooltip, which holds the full path; null when no label has
        /// it.
        /// </summary>
        static AppMenuFileLabel Label(string path) => Labels.SingleOrDefault(l => l.ToolTip == path);

        [Fact]
        public void CreateDatabase_CtrlB()
        {
            var path = Path.Combine(Path.GetDirectoryName(Db()), "New.nfdb");
            WithDialog(() => Key(Keys.Control | Keys.B), FileDialog(path));
            Assert.True(IsOpen(path));
            // A newly created database holds no fluids.
            Assert.Equal(0, Ui.Get(() => Cache.Count));
            Assert.Equal(path, Ui.Get(() => Recent.First()));
        }

        [Fact]
        public void Switch_ReadOnlyChanges_ExportsAllFluids()
        {
            // Yes accepts opening the 3.5 file read-only.
            Say(Yes);
            Open(Db("3.5"));
            // Renaming the first group leaves an unsaved change in the read-only database.
            Ui.Run(() => Cache.RenameGroup(Cache.RootNodes.OfType<IGroupNode>().First(), "Renamed"));
            var next = Db();
            var export = Path.Combine(Path.GetDirectoryName(next), "Export.nfdb");
            // The read-only prompt is cleared, so that First below is the change prompt.
            Messages.Clear();
            // Yes agrees to export the changes; the file dialog then chooses Export.nfdb.
            Say(Yes);
            WithDialog(() => Pc.OpenProject(next), FileDialog(export));
            Assert.StartsWith("You have made changes to the Read-Only database", Messages.First());
            Assert.Contains("Fluids exported successfully!", Messages);
            Assert.True(IsOpen(next));
            var exported = FluidDatabaseFile.Read(new FileInfo(export));
            Assert.Equal(8, exported.Fluids.Count);
            // All 8 fluids are exported, together with the renamed group.
            Assert.Equal("Renamed", exported.Groups.Single().Name);
        }

        [Theory]
        [InlineData(true, "The currently selected database contains temp")]
        [InlineData(false, "Do you want to exit?")]
        public void Exit_Cancelled_ReopensOutputWindows(bool temporary, string prompt)
        {
            Open(Db());
            // With every fluid permanent, exiting asks only the plain exit question.
            if (!temporary)
                Ui.Run(() => Cache.MakeFluidsPermanent(Cache.GetFluidList()));
            // An output window is open, so the test can check that it is reopened.
            Exec("OpenWorksheet");
            var before = Windows.Single();
            Messages.Clear();
            // No cancels the exit.
            Say(No);
            Exec("ExitPVTsim");
            Assert.StartsWith(prompt, Messages.Single());
            Assert.True(Ui.Get(() => MainForm.Visible && Ws.CurrentProject != null));
            var after = Windows.Single();
            // A new window instance carrying the same smart part ID shows that the window was
            // closed and reopened, not kept.
            Assert.NotSame(before, after);
            Assert.Equal(((ISmartPartIdentifier)before).ID, ((ISmartPartIdentifier)after).ID);
        }

        [Theory]
        [InlineData("OpenWorksheet", OutputType.Worksheet, "Worksheet")]
        [InlineData("OpenExcelFiel", OutputType.Worksheet, "Book")]
        [InlineData("OpenTextfile", OutputType.Export, "Notes.txt")]
        [InlineData("CreateNewPlot", OutputType.Plot, "Customized Plot")]
        public void OutputCommands_EachAddAnOutput(string command, OutputType type, string description)
        {
            // The file for the dialog is made first: Notes.txt for the text command, Book.xlsx for
            // the others.
            var file = Path.Combine(Path.GetDirectoryName(Db()), command == "OpenTextfile" ? "Notes.txt" : "Book.xlsx");
            File.WriteAllText(file, "text");
            // The plot command shows its own form, filled with one series of two points; the other
            // commands show a file dialog.
            WithDialog(() => Root.Commands[command].Execute(), command == "CreateNewPlot" ? f =>
            {
                Find<Control>(f, "SeriesName").Text = "Measured";
                Find<TextBox>(f, "SeriesPoints").Lines = new[] { "1 2", "3 4" };
                All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            } : FileDialog(file));
            var item = Ui.Get(() => Outputs.Single());
            Assert.Equal(type, item.OutputType);
            // Expected descriptions: a file opened from disk is named Book without its extension,
            // while Notes.txt keeps it.
            Assert.Equal(description, item.Description);
            Assert.Single(Windows);
        }

        [Fact]
        public void FluidExplorer_CtrlD_DuplicateAndEdit()
        {
            Open(Db());
            // Ctrl+D shows the fluid explorer, with a single top node.
            Key(Keys.Control | Keys.D);
            Assert.True(Ui.Get(() => Explorer.Visible && Tree.Nodes.Count == 1));
            Ui.Run(() =>
            {
                Tree.SetFocusedAndSelectedNode(true, Fluid("Well C-1").Guid);
                Button("DuplicateSimpleButton").PerformClick();
            });
            // The duplicate gets the source name followed by " - Copy".
            var copy = Ui.Get(() => Fluid("Well C-1 - Copy").Guid);
            Ui.Run(() =>
            {
                Tree.SetFocusedAndSelectedNode(true, copy);
                Button("EditSimpleButton").PerformClick();
            });
            // Editing makes the copy the current fluid, opens one modal window and hides the
            // explorer.
            Assert.Equal(copy, Ui.Get(() => Cache.CurrentFluidGuid));
            Assert.Single(Ui.Get(() => Parts("ModalWindows")));
            Assert.False(Ui.Get(() => Explorer.Visible));
        }

        [Fact]
        public void OutputExplorer_ListDeleteClear()
        {
            Ui.Run(() =>
            {
                // Two worksheets give two outputs, in the order they were added.
                Root.Commands["OpenWorksheet"].Execute();
                Root.Commands["OpenWorksheet"].Execute();
            });
            var ids = OutputIds;
            Assert.True(Ui.Get(() => ids.All(OutputView.OutputNodeExist)));
            // One Yes confirms the delete, the other confirms Clear All.
            Say(Yes, Yes);
            Ui.Run(() =>
            {
                var tree = Find<TreeList>(OutputView, "OutputTreeList");
                tree.Selection.Clear();
                // Only the node whose tag points at the first output is selected.
                TreeNodes(tree.Nodes).First(n => ((IOutputNode)n.Tag).CacheItemGuid == ids[0]).Selected = true;
                MenuItem("Delete").PerformClick();
            });
            // Only the first output is gone; the second remains.
            Assert.Equal(ids.Skip(1), OutputIds);
            Assert.False(Ui.Get(() => OutputView.OutputNodeExist(ids[0])));
            Ui.Run(() => MenuItem("Clear All").PerformClick());
            Assert.Empty(Ui.Get(() => Outputs));
            Assert.Empty(Windows);
            // Index 1 of the combo box stands for grouping by chronology, and the choice is saved
            // in the user settings.
            Ui.Run(() => Find<ComboBox>(OutputView, "GroupByComboBox").SelectedIndex = 1);
            Assert.Equal(GroupOutputSelector.GroupByChronology, Ui.Get(() => NavigationUserSettings.Instance.OutputExplorerGroupBy));
        }

        /// <summary>
        /// Context menu entries of the output tree are found by their caption.
        /// </summary>
        static ToolStripItem MenuItem(string text) => Find<TreeList>(OutputView, "OutputTreeList").ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);

        /// <summary>
        /// Flattens a node collection depth-first, each node before its children.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<TreeListNode> TreeNodes(System.Collections.IEnumerable nodes) => nodes.Cast<TreeListNode>().SelectMany(n => new[] { n }.Concat(TreeNodes(n.Nodes)));

        [Fact]
        public void InfoBar_ShowsFluid_MakesPermanent()
        {
            Open(Db());
            // Selecting a fluid fills the info bar's labels.
            Ui.Run(() => Cache.SetCurrentFluid(Fluid("Injection water mix").Guid, false));
            Assert.Equal("Fluid: Injection water mix", Ui.Get(() => InfoText("FluidLabel")));
            Assert.Equal("Components: 4", Ui.Get(() => InfoText("ComponentsLabel")));
            // Make Permanent clears the temporary flag and then disables the button.
            Ui.Run(() => Permanent.PerformClick());
            Assert.False(Ui.Get(() => Fluid("Injection water mix").TemporaryFluid || Permanent.Enabled));
        }

        [Fact]
        public void InfoBar_ShowsEveryLabelInFull()
        {
            Open(Db());
            Ui.Run(() =>
            {
                // At 1400 px wide, every visible label of the Well D-1 fluid must fit inside the
                // panel.
                MainForm.Width = 1400;
                Cache.SetCurrentFluid(Fluid("Well D-1").Guid, false);
            });
            var panel = Ui.Get(() => Find<Control>(Info, "InfoFlowPanel"));
            // The texts of any clipped labels are listed, so a failure shows which ones did not
            // fit.
            Assert.Empty(Ui.Get(() => panel.Controls.Cast<Control>().Where(l => l.Visible && (l.Right > panel.ClientSize.Width || l.Bottom > panel.ClientSize.Height)).Select(l => l.Text).ToList()));
        }

        /// <summary>
        /// The fully qualified name picks the view type whose simple name is also a namespace.
        /// </summary>
        static Control Info => Root.Workspaces["DockWorkspace"].SmartParts.OfType<Garnetra.SmartClient.Business.Navigation.CalculationFluidInfoView.CalculationFluidInfoView>().Single();

        static Button Permanent => Find<Button>(Info, "MakePermanentButton");

        static string InfoText(string name) => Find<Control>(Info, name).Text;

        [Fact]
        public void Shortcuts_AddCharFluid_Switcher_CloseOutput()
        {
            Open(Db());
            var count = Ui.Get(() => Cache.FluidCount);
            Ui.Run(() =>
            {
                // Ctrl+Shift+A adds one fluid, and the worksheet opens an output window.
                Key(Keys.Control | Keys.Shift | Keys.A);
                Root.Commands["OpenWorksheet"].Execute();
            });
            Assert.Equal(count + 1, Ui.Get(() => Cache.FluidCount));
            string[] listed = null;
            // Ctrl+Tab opens the window switcher; its list is read and the form is closed.
            WithDialog(() => Key(Keys.Control | Keys.Tab), f =>
            {
                listed = Find<ListBox>(f, "ChildsListBox").Items.Cast<string>().ToArray();
                f.Close();
            });
            // The last two entries are the output explorer and the open output window.
            Assert.Equal(new[] { "Output Explorer", "Output Window" }, listed.Skip(listed.Length - 2));
            // Ctrl+F4 closes the active output window.
            Key(Keys.Control | Keys.F4);
            Assert.Empty(Windows);
        }

        [Fact]
        public void ProgressEvents_ReachProgressForm()
        {
            // CreateProgressForm is a private delegate field, called here with true.
            var form = Ui.Get(() => ((Func<bool, ProgressForm>)Field(Pc, "CreateProgressForm"))(true));
            Ui.Run(() => Fire("UpdateRibbonProgressBar", new ProgressEventArgs(40, "Half way")));
            Assert.Equal(40, Ui.Get(() => All(form).OfType<ProgressBar>().Single().Value));
            Assert.Contains(Ui.Get(() => All(form).Select(c => c.Text).ToList()), t => t == "Half way");
            // Closing disposes the form.
            Ui.Run(() => ((Action)Field(Pc, "CloseProgressForm"))());
            Assert.True(form.IsDisposed);
            // An event after the close must not throw; Ui.Run would rethrow any exception.
            Ui.Run(() => Fire("UpdateRibbonProgressBar", new ProgressEventArgs(90, "Late")));
        }

        static Button Button(string name) => Find<Button>(Explorer, name);
    }

    public class RuleTests : HostTest
    {
        /// <summary>
        /// Presenters are read from the views' private _presenter fields.
        /// </summary>
        static FluidsExplorerPresenter FluidPresenter => (FluidsExplorerPresenter)Field(Explorer, "_presenter");
        static OutputExplorerPresenter OutputPresenter => (OutputExplorerPresenter)Field(OutputView, "_presenter");
        /// <summary>
        /// Single throws unless the cache has exactly one root group.
        /// </summary>
        static IGroupNode Group => Cache.RootNodes.OfType<IGroupNode>().Single();

        [Theory]
        [InlineData("Fluids", "", "FluidsV3.nfdb")]
        [InlineData("Fluids", "FluidsV3", "FluidsV3_1.nfdb")]
        [InlineData("FluidsV3", "", "FluidsV3_1.nfdb")]
        [InlineData("FluidsV3", "FluidsV3_1", "FluidsV3_2.nfdb")]
        [InlineData("Fluids", "all", "FluidsV3.nfdb")]
        public void GetNewFileName_FirstFreeName(string name, string existing, string expected)
        {
            var dir = Path.GetDirectoryName(Db());
            // "all" takes FluidsV3 and FluidsV3_1 to FluidsV3_100; any other value lists the names
            // taken, as empty files.
            var taken = existing == "all" ? Enumerable.Range(1, 100).Select(i => "FluidsV3_" + i).Concat(new[] { "FluidsV3" }) : existing.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var t in taken)
                File.WriteAllText(Path.Combine(dir, t + ".nfdb"), "");
            // Example rows: Fluids with nothing taken gives FluidsV3.nfdb; with FluidsV3 taken it
            // gives FluidsV3_1; FluidsV3 is not suffixed twice; with all 101 names taken the
            // result is FluidsV3.nfdb.
            Assert.Equal(expected, ProjectController.GetNewFileName(new FileInfo(Path.Combine(dir, name + ".nfdb"))));
        }

        [Theory]
        [InlineData("", false, Yes, OK, 0, true)]
        [InlineData("permanent", false, No, Yes, 0, true)]
        [InlineData("temp", false, Yes, Yes, 1, true)]
        [InlineData("temp", false, No, No, 1, false)]
        [InlineData("temp", true, Yes, OK, 1, false)]
        [InlineData("temp", true, No, No, 1, false)]
        [InlineData("readonly", false, No, Yes, 1, true)]
        [InlineData("readonly", false, Cancel, No, 1, false)]
        public void CloseOpenProjects_Outcomes(string state, bool formClosing, DialogResult answer, DialogResult expected, int prompts, bool closed)
        {
            // This Yes is spent on the read-only open, before Messages is cleared.
            if (state == "readonly")
                Say(Yes);
            if (state != "")
                Open(Db(state == "readonly" ? "3.5" : "3.0"));
            if (state == "permanent")
                Ui.Run(() => Cache.MakeFluidsPermanent(Cache.GetFluidList()));
            Messages.Clear();
            Say(answer);
            Assert.Equal(expected, Ui.Get(() => Pc.CloseOpenProjects(formClosing)));
            Assert.Equal(prompts, Messages.Count);
            Assert.Equal(closed, Ui.Get(() => Ws.CurrentProject == null));
        }

        [Theory]
        [InlineData("2.0", "must be upgraded before fluids can be copied")]
        [InlineData("4.0", "newer version")]
        public void ExportTarget_WrongVersion_AsksForAnother(string version, string message)
        {
            Open(Db());
            var target = Db(version);
            var before = File.ReadAllText(target);
            var result = DialogResult.None;
            // The private SaveAs is invoked, and the dialog picks a database of the wrong version
            // as the export target.
            WithDialog(() => result = (DialogResult)Pc.GetType().GetMethod("SaveAs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Pc, null), FileDialog(target));
            // Retry, with one message, and the target file unchanged.
            Assert.Equal(DialogResult.Retry, result);
            Assert.Contains(message, Messages.Single());
            Assert.Equal(before, File.ReadAllText(target));
        }

        [Theory]
        [InlineData(true, false, null)]
        [InlineData(false, true, "disk full")]
        [InlineData(false, false, "Upgrade result should not be null.")]
        public void UpgradeCompleted_NoResult_DeletesTarget(bool cancelled, bool failed, string error)
        {
            var target = Db();
            // The private TargetFile field is set to an existing file, which the completion
            // handler is expected to delete.
            Pc.GetType().GetField("TargetFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Pc, target);
            // No result in every row: either cancelled, or failed with an IOException, or neither.
            var args = new RunWorkerCompletedEventArgs(null, failed ? new IOException("disk full") : null, cancelled);
            // The method's own exception arrives as the InnerException of the reflection
            // TargetInvocationException; a cancelled run throws nothing.
            var e = Record.Exception(() => Ui.Run(() => Pc.GetType().GetMethod("UpdateWorkerRunWorkerCompleted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Pc, new object[] { null, args })));
            Assert.False(File.Exists(target));
            Assert.Equal(error, e?.InnerException?.Message);
            Assert.Empty(Messages);
        }

        [Fact]
        public void RecentMenu_NumbersGreysAndHides()
        {
            // Nine existing files plus one unknown path make ten entries.
            var files = Enumerable.Range(0, 9).Select(i => Db()).ToList();
            var unknown = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"), "Unknown.nfdb");
            Ui.Run(() =>
            {
                Recent.Push(unknown);
                // The unknown path is pushed first and files[0] last, so files[0] is on top.
                files.AsEnumerable().Reverse().ToList().ForEach(Recent.Push);
                Fire("BeforeMRUListPopup");
            });
            var labels = Ui.Get(() => Labels.ToList());
            // Labels run from the oldest entry to the newest; the number is the position from the
            // top, so the oldest is 10, shown as "1&0" with the mnemonic on 0.
            Assert.Equal(new[] { "1&0", "&9", "&8", "&7", "&6", "&5", "&4", "&3", "&2", "&1" }, labels.Select(l => l.Caption));
            Assert.Equal(files.Concat(new[] { unknown }).Reverse(), labels.Select(l => l.ToolTip));
            // The entry whose folder does not exist is tagged false and drawn dark grey.
            Assert.Equal(new object[] { false, Color.DarkGray }, new object[] { labels[0].Tag, labels[0].Appearance.ForeColor });
            Assert.All(labels.Skip(1), l => Assert.True(l.Enabled && (bool)l.Tag && l.Appearance.ForeColor.A == 255));
            // After deleting one file, nine entries remain, so the oldest label is numbered 9 and
            // the deleted path is not listed.
            File.Delete(files[3]);
            Ui.Run(() => Fire("BeforeMRUListPopup"));
            labels = Ui.Get(() => Labels.ToList());
            Assert.Equal("&9", labels[0].Caption);
            Assert.DoesNotContain(files[3], labels.Select(l => l.ToolTip));
        }

        /// <summary>
        /// Builds a plot descriptor from a caption and one plot per title.
        /// </summary>
        static PlotDescriptor Plots(string caption, params string[] titles) => new PlotDescriptor { Caption = caption, Plots = titles.Select(t => new Plot { NodeTitle = t }).ToArray() };

        /// <summary>
        /// Renders nodes as "Text{children}", joined by commas; for example, a node A with leaves b
        /// and c becomes "A{b,c}".
        /// </summary>
        static string Shape(IEnumerable<IOutputNode> nodes) => string.Join(",", nodes.Select(n => n.Text + (n.HasChildren ? "{" + Shape(n.Children) + "}" : "")));

        /// <summary>
        /// Adds three outputs in this order: a worksheet, two characterization plot sets for fluid
        /// Oil, then a custom plot set. Returns the output ids in service order.
        /// </summary>
        static List<Guid> AddOutputs()
        {
            Ui.Run(() =>
            {
                var output = OutputServiceClient.Service;
                output.AddOutput(new OutputContainer(ModuleGuids.DummyGuid) { WorksheetDescriptor = new WorksheetDescriptor(null) });
                output.AddOutput(new OutputContainer(ModuleGuids.CharacterizationGuid) { FluidNameAsCaption = new Fluid { Properties = { FluidName = "Oil" } }, PlotDescriptors = new[] { Plots("S1", "p1"), Plots("S2", "p2", "p3") } });
                output.AddOutput(new OutputContainer(ModuleGuids.DummyGuid) { PlotDescriptors = new[] { Plots("Custom", "c1") } });
            });
            return OutputIds;
        }

        [Theory]
        [InlineData(GroupOutputSelector.GroupByTopic, "Characterization{Oil{Plots{S2{p2,p3},p1}}},User Output{Worksheet,Plots{c1}}")]
        [InlineData(GroupOutputSelector.GroupByChronology, "User Output{Worksheet},Characterization{Oil{Plots{S2{p2,p3},p1}}},User Output{Plots{c1}}")]
        public void OutputTree_GroupsAndFoldsSummaries(GroupOutputSelector groupBy, string shape)
        {
            AddOutputs();
            Assert.Equal(shape, Ui.Get(() => Shape(OutputPresenter.GetOutputNodes(groupBy).Where(n => !n.HasParent))));
        }

        /// <summary>
        /// Bare IOutputItem fed straight to the tree builders, with a fixed module and a settable
        /// simulation.
        /// </summary>
        class Item : IOutputItem
        {
            public Guid Id { get; } = Guid.NewGuid();
            public OutputType OutputType { get; set; }
            public Guid ModuleGuid { get; } = ModuleGuids.DummyGuid;
            public Guid SimulationGuid { get; set; }
            public DateTime CreatedDate { get; set; }
            public string Description { get; set; }
        }

        [Fact]
        public void OutputTree_ItemsWithoutSimulation_UnderTheirModule()
        {
            Ui.Run(() =>
            {
                OutputServiceClient.Service.AddOutput(new OutputContainer(ModuleGuids.DummyGuid) { WorksheetDescriptor = new WorksheetDescriptor(null) });
                OutputServiceClient.Service.AddOutput(new OutputContainer(ModuleGuids.CharacterizationGuid) { WorksheetDescriptor = new WorksheetDescriptor(null) });
            });
            // Outputs without a simulation are placed directly under their module's node.
            Assert.Equal("Characterization{Worksheet},User Output{Worksheet}", Ui.Get(() => Shape(OutputPresenter.GetOutputNodes(GroupOutputSelector.GroupByTopic).Where(n => !n.HasParent))));
        }

        [Fact]
        public void Settings_BrokenFile_IsDeleted()
        {
            // Saving makes sure a user.config file exists to find.
            NavigationUserSettings.Instance.Save();
            // Picks the one user.config in a folder whose name contains the test assembly name
            // followed by an underscore.
            var path = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "user.config", SearchOption.AllDirectories).Single(f => f.Contains("Business.Navigation.Tests_"));
            var saved = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, "<configuration><broken");
                // The private FixConfigurationError runs on a fresh instance while the file is
                // broken; it must delete the file and throw with an explanatory message.
                var e = Assert.Throws<TargetInvocationException>(() => typeof(NavigationUserSettings).GetMethod("FixConfigurationError", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new NavigationUserSettings(), new object[] { new ConfigurationErrorsException("broken") }));
                Assert.StartsWith("The user settings (custom unit systems, etc) has become invalid.", e.InnerException.Message);
                Assert.False(File.Exists(path));
            }
            finally
            {
                // The saved settings are written back even when the assertions fail.
                File.WriteAllText(path, saved);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OutputTree_MissingSimulation_Throws(bool byDate)
        {
            var builder = byDate ? (IOutputTreeBuilder)new OutputTreeBuilderByDate() : new OutputTreeBuilderByModule();
            // The second item refers to a simulation that no Simulation-type item carries.
            var items = new IOutputItem[] { new Item { OutputType = OutputType.Simulation }, new Item { OutputType = OutputType.Export, SimulationGuid = Guid.NewGuid() } };
            // Ui.Run rethrows the original ArgumentException, not a wrapper.
            var e = Assert.Throws<ArgumentException>(() => Ui.Run(() => builder.BuildTree(items)));
            Assert.StartsWith("A matching SimulationOutput item is required", e.Message);
        }

        [Fact]
        public void DeleteNodes_DuplicatesAndEmptyIds()
        {
            var ids = AddOutputs();
            // The Guid.Empty id and the repeated ids[0] are ignored: ids[0] and ids[1] are
            // deleted, nothing else, and no message appears.
            Ui.Run(() => OutputPresenter.DeleteNodes(new[] { ids[0], Guid.Empty, ids[0], ids[1] }));
            Assert.Equal(new[] { ids.Last() }, OutputIds);
            Assert.Empty(Messages);
        }

        [Theory]
        [InlineData(false, "p3")]
        [InlineData(true, "p2,p3,c1")]
        public void ExportPlots_OneIdIndexed_SeveralAll(bool several, string exported)
        {
            // Only the ids of plot outputs are kept; per the expected data, ids[1] holds p2 and
            // p3, and ids[2] holds c1.
            var ids = Ui.Get(() => { AddOutputs(); return Outputs.Where(o => o.OutputType == OutputType.Plot).Select(o => o.Id).ToList(); });
            var file = Path.Combine(Path.GetDirectoryName(Db()), "plots.txt");
            // One distinct id, even repeated, exports only the plot at index 1, which is p3;
            // several ids export every plot of each output, each output once.
            var cacheIds = several ? new[] { ids[1], ids[2], ids[1] } : new[] { ids[1], ids[1] };
            Ui.Run(() => OutputPresenter.ExportPlots(cacheIds, new FileInfo(file), 1));
            // The text after "Plot: " is each exported plot's name.
            Assert.Equal(exported, string.Join(",", File.ReadAllLines(file).Where(l => l.StartsWith("Plot: ")).Select(l => l.Substring(6))));
        }

        [Theory]
        [InlineData("Well B-1 char.", "")]
        [InlineData("Well B-1", "Fluid \"Well B-1\" has the pseudo components")]
        public void ContainsSamePseudoes(string source, string error)
        {
            Open(Db());
            string text = null;
            // Checked against the single root group; the error text comes back through the out
            // parameter.
            Assert.Equal(error == "", Ui.Get(() => FluidPresenter.ContainsSamePseudoes(new[] { Fluid(source) }, Group, out text)));
            AssertError(error, text);
        }

        [Theory]
        [InlineData("Well C-1 recombined", "", 3)]
        [InlineData("Well D-1", "Only plus/no-plus fluids can be added", 2)]
        [InlineData("Injection water mix", "Component H2O of fluid", 2)]
        public void AddToEos_AddsOrReturnsError(string source, string error, int members)
        {
            Open(Db());
            // An empty string or null means the fluid was added; the group then has 3 members
            // instead of 2.
            AssertError(error, Ui.Get(() => FluidPresenter.AddToEos(Fluid("Well A-1"), Fluid(source))));
            Assert.Equal(members, Ui.Get(() => Group.ChildNodes.Count));
        }

        static void AssertError(string expected, string actual)
        {
            // An empty expected string accepts both null and "".
            if (expected == "")
                Assert.True(string.IsNullOrEmpty(actual), actual);
            else
                Assert.StartsWith(expected, actual);
        }

        [Theory]
        [InlineData("Injection water mix", false, "Temp", "", "The polar components (H2O)")]
        [InlineData("Well A-1", false, "Yes", "", "")]
        [InlineData("Well A-1", true, "No", "", "")]
        [InlineData("Well D-1", false, "Yes", "The fluid is characterized for the PR EoS", "")]
        public void CalculationFluidInfo_SavedAndErrors(string fluid, bool temporaryCharFluid, string saved, string eosError, string polarError)
        {
            Open(Db());
            // A new CalculationFluidInfo, fed on the UI thread, then read as the info bar would.
            var info = new CalculationFluidInfo();
            Ui.Run(() =>
            {
                var node = Fluid(fluid);
                if (temporaryCharFluid)
                    node.SetTemporaryCharFluid(node.Fluid.DeepClone(), false);
                info.SetFluid(node);
            });
            Assert.Equal(saved, info.Saved);
            Assert.Equal(saved == "Temp", info.IsTempFluid);
            Assert.Equal(saved == "No", info.SortedPositionIndex == "");
            var eos = Ui.Get(() => info.GetPropertyError("EOS").ErrorText);
            AssertError(eosError, eos);
            // Any EoS error must end with the hint to save the fluid and edit its EoS.
            Assert.Equal(eosError != "", eos?.EndsWith("save it in database and edit EoS") == true);
            // After Reset the polar model is Classical, so a fluid with H2O gets a polar
            // components error.
            AssertError(polarError, Ui.Get(() => info.GetPropertyError("PolarCompModel").ErrorText));
        }

        static void Select(string names)
        {
            Tree.Selection.Clear();
            // Comma-separated names; "project" selects the project node, and any other name a
            // fluid or root node.
            foreach (var name in names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                (name == "project" ? Tree.GetProjectNode(Ws.CurrentProjectGuid) : Tree.FindNodeFromGUID(Node(name).Guid)).Selected = true;
        }

        /// <summary>
        /// Fluids are searched first, then root nodes such as groups; the first name that matches
        /// wins.
        /// </summary>
        static IBasicNode Node(string name) => Cache.GetFluidList().Cast<IBasicNode>().Concat(Cache.RootNodes).First(n => n.Name == name);

        [Theory]
        [InlineData("", "ITA")]
        [InlineData("Well C-1", "DXEVIOHTA")]
        [InlineData("Injection water mix", "SDXEVIHTA")]
        [InlineData("Common EoS Field A", "DXIOTA")]
        [InlineData("Well C-1,Well D-1", "DXVIOTA")]
        [InlineData("Common EoS Field A,Well C-1", "XIOTA")]
        [InlineData("project", "ITA")]
        public void FluidExplorerButtons_FollowSelection(string selection, string enabled)
        {
            Open(Db());
            Ui.Run(() => Select(selection));
            var buttons = "SaveTemporaryButton DuplicateSimpleButton DeleteSimpleButton EditSimpleButton ViewSimpleButton ImportSimpleButton ExportSimpleButton historyButton deleteTemporaryButton SaveAllTempButton".Split(' ');
            // Concatenates the letters of the enabled buttons; for example, an empty selection
            // leaves only Import, deleteTemporary and SaveAllTemp, "ITA".
            Assert.Equal(enabled, Ui.Get(() => string.Concat(buttons.Select((b, i) => Find<Control>(Explorer, b).Enabled ? "SDXEVIOHTA"[i].ToString() : ""))));
        }

        [Theory]
        [InlineData("Well D-1", "", "", new[] { No }, "The highlighted fluid will be", false)]
        [InlineData("Well D-1", "Well D-1", "", new[] { Cancel }, "The fluid to be deleted is the current", false)]
        [InlineData("Common EoS Field A", "Well A-1", "", new[] { OK, OK }, "The fluid to be deleted is the current|All fluids belonging", true)]
        [InlineData("Well C-1", "Well C-1", "temp", new[] { OK, OK }, "The fluid to be deleted is the current|Deleting the selected fluids will make", true)]
        [InlineData("Well C-1", "", "run", new DialogResult[0], "Please wait until all simulations", false)]
        public void DeleteFluids_ConfirmationOrder(string select, string current, string setup, DialogResult[] answers, string prompts, bool deleted)
        {
            var path = Db();
            if (setup == "temp")
                File.WriteAllText(path, File.ReadAllText(path).Replace("4358eac72a3f\"", "4358eac72a3f\" Temporary=\"true\""));
            Open(path);
            var guid = Ui.Get(() => Node(select).Guid);
            Ui.Run(() =>
            {
                if (current != "")
                    Cache.SetCurrentFluid(Fluid(current).Guid, false);
                if (setup == "run")
                    Root.Workspaces["ModalWindows"].Show(new AcceptCancelUserControl { IsRunning = true });
                Key(Keys.Control | Keys.D);
                // All nodes are expanded, so the nested nodes can be selected.
                foreach (var n in JobTests.TreeNodes(Tree.Nodes))
                    n.Expanded = true;
                Select(select);
                Messages.Clear();
                // The answers are queued after the clear, so they go only to the delete prompts.
                Say(answers);
                Find<Button>(Explorer, "DeleteSimpleButton").PerformClick();
            });
            // The expected prompts are separated by '|'; each message must start with its prompt,
            // in order.
            var expected = prompts.Split('|');
            Assert.Equal(expected.Length, Messages.Count);
            Assert.All(expected.Zip(Messages, (e, m) => m.StartsWith(e)), Assert.True);
            // The node counts as deleted when the cache no longer returns it.
            Assert.Equal(deleted, Ui.Get(() => Cache.GetNode(guid) == null));
        }

        [Theory]
        [InlineData("Injection water mix", "PR78", PolarCompsModel.Classical, EquationOfState.PR78, true)]
        [InlineData("Well B-1 char.", "CPA", PolarCompsModel.CPA, EquationOfState.SRKPeneloux, true)]
        [InlineData("Well D-1", "CPA", PolarCompsModel.Classical, EquationOfState.PR78Peneloux, false)]
        [InlineData("Well B-1 char.", "CPA Classical", PolarCompsModel.Classical, EquationOfState.SRKPeneloux, false)]
        public void SettingsChange_AdaptsCurrentFluid(string fluid, string changes, PolarCompsModel polar, EquationOfState eos, bool temporaryCharFluid)
        {
            Open(Db());
            Ui.Run(() =>
            {
                Cache.SetCurrentFluid(Fluid(fluid).Guid, false);
                // Each space-separated word is tried as a polar model first, then parsed as an
                // equation of state; "CPA Classical" sets CPA and then sets Classical back.
                foreach (var change in changes.Split(' '))
                {
                    PolarCompsModel model;
                    if (Enum.TryParse(change, out model))
                        Settings.PolarCompsModel = model;
                    else
                        Settings.EquationOfState = (EquationOfState)Enum.Parse(typeof(EquationOfState), change);
                }
            });
            var properties = Ui.Get(() => Ws.CurrentCharacterizedFluid.Properties);
            Assert.Equal(polar, properties.PolarCompsModel);
            Assert.Equal(eos, properties.EquationOfState);
            // Per the rows, a change that the current fluid cannot simply take gives it a
            // temporary characterized fluid, while changing back leaves none.
            Assert.Equal(temporaryCharFluid, Ui.Get(() => Cache.CurrentFluidNode.HasTemporaryCharFluid));
        }
    }
}
