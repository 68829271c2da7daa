using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTreeList.Nodes;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Model.OutputTree;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.FluidRepository.Interface.Repository;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.UI.Forms;
using Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.ApplicationEvents;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using CABDevExpress.SmartPartInfos;
using Xunit;
using static Business.Navigation.Tests.Host;

namespace Business.Navigation.Tests
{
    public class JobTests : HostTest
    {
        [Fact]
        public void Start_FillsMenuDocksViewsAndOpensDemoDatabase()
        {
            var menu = Ui.Get(() => ((RibbonControl)Root.Items["MainRibbonControl"]).ApplicationMenu.ItemLinks.Select(l => l.Item.Caption).ToList());
            Assert.Equal(7, menu.Count);
            Assert.Contains("Create New Database", menu);
            Assert.True(Ui.Get(() => ((DockPanel)OutputView.Parent.Parent).Dock == DockingStyle.Right));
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
        public void OpenDatabase_HandlesEachStatus(string kind, string message, bool opened)
        {
            var path = Db(kind.Contains(".") ? kind : "3.0");
            if (kind == "bad")
                File.WriteAllText(path, "<FluidDatabase");
            if (kind == "missing")
                File.Delete(path);
            if (kind == "open")
                Open(path);
            Say(kind == "2.0" ? DialogResult.No : DialogResult.Yes);
            using (kind == "locked" ? File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None) : null)
            {
                if (kind == "3.0")
                    Ui.Run(() =>
                    {
                        OnDialogs(FileDialog(path));
                        ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.O);
                    });
                else
                    Open(path);
            }
            Assert.Equal(message != "", Messages.Any(m => m.Contains(message)));
            Assert.Equal(opened, Ui.Get(() => Ws.IsProjectOpen(new FileInfo(path))));
            Assert.Equal(opened, Ui.Get(() => Shell.Text.EndsWith(path + (kind == "3.5" ? " [Read-Only]" : ""))));
            Assert.Equal(opened, Ui.Get(() => NavigationUserSettings.Instance.RecentlyOpenedDatabases.FirstOrDefault() == path));
        }

        [Fact]
        public void Upgrade_CopiesOldDatabaseToNewFileAndOpensIt()
        {
            var old = Db("2.0", "Old.nfdb");
            var target = Path.Combine(Path.GetDirectoryName(old), "Upgraded.nfdb");
            Say(DialogResult.Yes);
            Ui.Run(() =>
            {
                OnDialogs(FileDialog(target));
                Pc.OpenProject(old);
            });
            Ui.Until(() => Messages.Any(m => m.StartsWith("8 fluids have been successfully updated into: \"" + target)));
            Assert.Equal(target, Ui.Get(() => Ws.CurrentProject.DatabaseFileInfo.FullName));
            Assert.Equal("3.0", FluidDatabaseFile.Read(new FileInfo(target)).Version);
            Assert.Equal("2.0", FluidDatabaseFile.Read(new FileInfo(old)).Version);
            Assert.Equal(target, Ui.Get(() => NavigationUserSettings.Instance.RecentlyOpenedDatabases.First()));
        }

        [Fact]
        public void RecentList_OpensFoundEntryWarnsOnMissingAndRemovesOnImageClick()
        {
            var found = Db();
            var unknown = Path.Combine(Path.GetTempPath(), "navtest", Guid.NewGuid().ToString("N"), "Gone.nfdb");
            Ui.Run(() =>
            {
                NavigationUserSettings.Instance.RecentlyOpenedDatabases.Push(unknown);
                NavigationUserSettings.Instance.RecentlyOpenedDatabases.Push(found);
                Fire("BeforeMRUListPopup");
                Click(Label(unknown));
            });
            Assert.Equal("The database file was not located in the specified folder", Messages.Single());
            Assert.Null(Ui.Get(() => Ws.CurrentProject));
            Ui.Run(() => Click(Label(found)));
            Assert.True(Ui.Get(() => Ws.IsProjectOpen(new FileInfo(found))));
            Ui.Run(() =>
            {
                var label = Label(unknown);
                typeof(Control).GetMethod("OnMouseEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
                Click(label, label.Width - 14, label.Height / 2);
            });
            Assert.Equal(new[] { found }, Ui.Get(() => NavigationUserSettings.Instance.RecentlyOpenedDatabases.ToArray()));
            Assert.Null(Ui.Get(() => Label(unknown)));
        }

        static AppMenuFileLabel Label(string path)
        {
            return Root.UIExtensionSites["RecentProjects"].Cast<AppMenuFileLabel>().SingleOrDefault(l => l.ToolTip == path);
        }

        [Fact]
        public void CreateDatabase_CtrlB_CreatesOpensAndListsEmptyDatabase()
        {
            var path = Path.Combine(Path.GetDirectoryName(Db()), "New.nfdb");
            Ui.Run(() =>
            {
                OnDialogs(FileDialog(path));
                ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.B);
            });
            Assert.True(Ui.Get(() => Ws.IsProjectOpen(new FileInfo(path))));
            Assert.Equal(0, Ui.Get(() => Cache.Count));
            Assert.Equal(path, Ui.Get(() => NavigationUserSettings.Instance.RecentlyOpenedDatabases.First()));
        }

        [Fact]
        public void SwitchDatabase_WithReadOnlyChanges_ExportsAllFluids()
        {
            Say(DialogResult.Yes);
            Open(Db("3.5"));
            Ui.Run(() => Cache.RenameGroup(Cache.RootNodes.OfType<IGroupNode>().First(), "Renamed"));
            var next = Db();
            var export = Path.Combine(Path.GetDirectoryName(next), "Export.nfdb");
            Messages.Clear();
            Say(DialogResult.Yes);
            Ui.Run(() =>
            {
                OnDialogs(FileDialog(export));
                Pc.OpenProject(next);
            });
            Assert.StartsWith("You have made changes to the Read-Only database", Messages.First());
            Assert.Contains("Fluids exported successfully!", Messages);
            Assert.True(Ui.Get(() => Ws.IsProjectOpen(new FileInfo(next))));
            var exported = FluidDatabaseFile.Read(new FileInfo(export));
            Assert.Equal(8, exported.Fluids.Count);
            Assert.Equal("Renamed", exported.Groups.Single().Name);
        }

        [Theory]
        [InlineData(true, "The currently selected database contains temporary fluids")]
        [InlineData(false, "Do you want to exit?")]
        public void Exit_CancelledAtPrompt_KeepsShellAndReopensOutputWindows(bool temporary, string prompt)
        {
            Open(Db());
            if (!temporary)
                Ui.Run(() => Cache.MakeFluidsPermanent(Cache.GetFluidList()));
            Ui.Run(() => Root.Commands["OpenWorksheet"].Execute());
            var before = Ui.Get(() => Parts("MdiWorkspace").Single());
            Messages.Clear();
            Say(DialogResult.No);
            Ui.Run(() => Root.Commands["ExitPVTsim"].Execute());
            Assert.StartsWith(prompt, Messages.Single());
            Assert.True(Ui.Get(() => Shell.Visible && Ws.CurrentProject != null));
            var after = Ui.Get(() => Parts("MdiWorkspace").Single());
            Assert.NotSame(before, after);
            Assert.Equal(((ISmartPartIdentifier)before).ID, ((ISmartPartIdentifier)after).ID);
        }

        [Theory]
        [InlineData("OpenWorksheet", OutputType.Worksheet, "Worksheet")]
        [InlineData("OpenExcelFiel", OutputType.Worksheet, "Book")]
        [InlineData("OpenTextfile", OutputType.Export, "Notes.txt")]
        [InlineData("CreateNewPlot", OutputType.Plot, "Customized Plot")]
        public void OutputCommands_EachAddAndShowAnOutput(string command, OutputType type, string description)
        {
            var dir = Path.GetDirectoryName(Db());
            File.WriteAllText(Path.Combine(dir, "Book.xlsx"), "cells");
            File.WriteAllText(Path.Combine(dir, "Notes.txt"), "notes");
            Ui.Run(() =>
            {
                if (command == "OpenExcelFiel")
                    OnDialogs(FileDialog(Path.Combine(dir, "Book.xlsx")));
                if (command == "OpenTextfile")
                    OnDialogs(FileDialog(Path.Combine(dir, "Notes.txt")));
                if (command == "CreateNewPlot")
                    OnDialogs(f =>
                    {
                        f.Controls.Find("SeriesName", true)[0].Text = "Measured";
                        ((TextBox)f.Controls.Find("SeriesPoints", true)[0]).Lines = new[] { "1 2", "3 4" };
                        All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    });
                Root.Commands[command].Execute();
            });
            var item = Ui.Get(() => OutputServiceClient.Service.GetAllOutput().Single());
            Assert.Equal(type, item.OutputType);
            Assert.Equal(description, item.Description);
            Assert.Single(Ui.Get(() => Parts("MdiWorkspace")));
        }

        [Fact]
        public void FluidExplorer_CtrlD_DuplicateThenEditSelectedFluid()
        {
            Open(Db());
            Ui.Run(() => ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.D));
            Assert.True(Ui.Get(() => Explorer.Visible && Tree.Nodes.Count == 1));
            Ui.Run(() =>
            {
                Tree.SetFocusedAndSelectedNode(true, Fluid("Well C-1").Guid);
                Button("DuplicateSimpleButton").PerformClick();
            });
            var copy = Ui.Get(() => Fluid("Well C-1 - Copy").Guid);
            Ui.Run(() =>
            {
                Tree.SetFocusedAndSelectedNode(true, copy);
                Button("EditSimpleButton").PerformClick();
            });
            Assert.Equal(copy, Ui.Get(() => Cache.CurrentFluidGuid));
            Assert.Single(Ui.Get(() => Root.Workspaces["ModalWindows"].SmartParts));
            Assert.False(Ui.Get(() => Explorer.Visible));
        }

        [Fact]
        public void OutputExplorer_ListsDeletesAndClearsOutputs()
        {
            Ui.Run(() =>
            {
                Root.Commands["OpenWorksheet"].Execute();
                Root.Commands["OpenWorksheet"].Execute();
            });
            var ids = Ui.Get(() => OutputServiceClient.Service.GetAllOutput().Select(o => o.Id).ToList());
            Assert.True(Ui.Get(() => ids.All(OutputView.OutputNodeExist)));
            Say(DialogResult.Yes, DialogResult.Yes);
            Ui.Run(() =>
            {
                var tree = (DevExpress.XtraTreeList.TreeList)OutputView.Controls.Find("OutputTreeList", true)[0];
                tree.Selection.Clear();
                TreeNodes(tree.Nodes).First(n => ((IOutputNode)n.Tag).CacheItemGuid == ids[0]).Selected = true;
                MenuItem("Delete").PerformClick();
            });
            Assert.Equal(ids.Skip(1), Ui.Get(() => OutputServiceClient.Service.GetAllOutput().Select(o => o.Id).ToList()));
            Assert.False(Ui.Get(() => OutputView.OutputNodeExist(ids[0])));
            Ui.Run(() => MenuItem("Clear All").PerformClick());
            Assert.Empty(Ui.Get(() => OutputServiceClient.Service.GetAllOutput()));
            Assert.Empty(Ui.Get(() => Parts("MdiWorkspace")));
            Ui.Run(() => ((ComboBox)OutputView.Controls.Find("GroupByComboBox", true)[0]).SelectedIndex = 1);
            Assert.Equal(GroupOutputSelector.GroupByChronology, Ui.Get(() => NavigationUserSettings.Instance.OutputExplorerGroupBy));
        }

        static ToolStripItem MenuItem(string text)
        {
            return ((DevExpress.XtraTreeList.TreeList)OutputView.Controls.Find("OutputTreeList", true)[0]).ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        internal static System.Collections.Generic.IEnumerable<TreeListNode> TreeNodes(System.Collections.IEnumerable nodes)
        {
            return nodes.Cast<TreeListNode>().SelectMany(n => new[] { n }.Concat(TreeNodes(n.Nodes)));
        }

        [Fact]
        public void InfoBar_ShowsCurrentFluidAndMakesTemporaryFluidPermanent()
        {
            Open(Db());
            Ui.Run(() => Cache.SetCurrentFluid(Fluid("Injection water mix").Guid, false));
            Assert.Equal("Fluid: Injection water mix", Ui.Get(() => InfoText("FluidLabel")));
            Assert.Equal("Saved: Temp", Ui.Get(() => InfoText("SavedLabel")));
            Ui.Run(() => ((Button)Info.Controls.Find("MakePermanentButton", true)[0]).PerformClick());
            Assert.False(Ui.Get(() => Fluid("Injection water mix").TemporaryFluid));
            Assert.Equal("Saved: Yes", Ui.Get(() => InfoText("SavedLabel")));
        }

        static Control Info => Root.Workspaces["DockWorkspace"].SmartParts.OfType<Garnetra.SmartClient.Business.Navigation.CalculationFluidInfoView.CalculationFluidInfoView>().Single();

        static string InfoText(string name)
        {
            return Info.Controls.Find(name, true)[0].Text;
        }

        [Fact]
        public void Shortcuts_AddCharacterizedFluidListWindowsAndCloseActiveOutput()
        {
            Open(Db());
            var count = Ui.Get(() => Cache.FluidCount);
            Ui.Run(() =>
            {
                ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.Shift | Keys.A);
                Root.Commands["OpenWorksheet"].Execute();
            });
            Assert.Equal(count + 1, Ui.Get(() => Cache.FluidCount));
            string[] listed = null;
            Ui.Run(() =>
            {
                OnDialogs(f =>
                {
                    listed = ((ListBox)f.Controls.Find("ChildsListBox", true)[0]).Items.Cast<string>().ToArray();
                    f.Close();
                });
                ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.Tab);
            });
            Assert.Equal(new[] { "Output Explorer", "Output Window" }, listed.Skip(listed.Length - 2));
            Ui.Run(() => ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.F4));
            Assert.Empty(Ui.Get(() => Parts("MdiWorkspace")));
        }

        [Fact]
        public void ProgressEvents_UpdateTheModuleProgressFormUntilClosed()
        {
            var form = Ui.Get(() => ((Func<bool, ProgressForm>)Field(Pc, "CreateProgressForm"))(true));
            Ui.Run(() => Root.EventTopics["UpdateRibbonProgressBar"].Fire(this, new ProgressEventArgs(40, "Half way"), Root, Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global));
            Assert.Equal(40, Ui.Get(() => All(form).OfType<ProgressBar>().Single().Value));
            Assert.Contains(Ui.Get(() => All(form).Select(c => c.Text).ToList()), t => t == "Half way");
            Ui.Run(() => ((Action)Field(Pc, "CloseProgressForm"))());
            Assert.True(form.IsDisposed);
            Ui.Run(() => Root.EventTopics["UpdateRibbonProgressBar"].Fire(this, new ProgressEventArgs(90, "Late"), Root, Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global));
        }

        static FluidExplorerControl Tree => (FluidExplorerControl)Explorer.Controls.Find("FluidsTreeList", true)[0];

        static Button Button(string name)
        {
            return (Button)Explorer.Controls.Find(name, true)[0];
        }
    }
}
