using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using Garnetra.SmartClient.Business.Navigation;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Model.OutputTree;
using Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.UI;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using Xunit;
using static Business.Navigation.Tests.Host;

namespace Business.Navigation.Tests
{
    public class RuleTests : HostTest
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static FluidsExplorerPresenter FluidPresenter => (FluidsExplorerPresenter)Field(Explorer, "_presenter");
        static OutputExplorerPresenter OutputPresenter => (OutputExplorerPresenter)Field(OutputView, "_presenter");
        static IGroupNode Group => Cache.RootNodes.OfType<IGroupNode>().Single();

        [Theory]
        [InlineData("Fluids", "", "FluidsV3.nfdb")]
        [InlineData("Fluids", "FluidsV3", "FluidsV3_1.nfdb")]
        [InlineData("FluidsV3", "", "FluidsV3_1.nfdb")]
        [InlineData("FluidsV3", "FluidsV3_1", "FluidsV3_2.nfdb")]
        [InlineData("Fluids", "all", "FluidsV3.nfdb")]
        public void GetNewFileName_ProposesFirstFreeV3Name(string name, string existing, string expected)
        {
            var dir = Path.GetDirectoryName(Db());
            var taken = existing == "all" ? Enumerable.Range(1, 100).Select(i => "FluidsV3_" + i).Concat(new[] { "FluidsV3" }) : existing.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var t in taken)
                File.WriteAllText(Path.Combine(dir, t + ".nfdb"), "");
            Assert.Equal(expected, ProjectController.GetNewFileName(new FileInfo(Path.Combine(dir, name + ".nfdb"))));
        }

        [Theory]
        [InlineData("", false, DialogResult.Yes, DialogResult.OK, 0, true)]
        [InlineData("permanent", false, DialogResult.No, DialogResult.Yes, 0, true)]
        [InlineData("temp", false, DialogResult.Yes, DialogResult.Yes, 1, true)]
        [InlineData("temp", false, DialogResult.No, DialogResult.No, 1, false)]
        [InlineData("temp", true, DialogResult.Yes, DialogResult.OK, 1, false)]
        [InlineData("temp", true, DialogResult.No, DialogResult.No, 1, false)]
        [InlineData("readonly", false, DialogResult.No, DialogResult.Yes, 1, true)]
        [InlineData("readonly", false, DialogResult.Cancel, DialogResult.No, 1, false)]
        public void CloseOpenProjects_ReturnsOutcomeAndClosesOnlyWhenAllowed(string state, bool formClosing, DialogResult answer, DialogResult expected, int prompts, bool closed)
        {
            if (state == "readonly")
                Say(DialogResult.Yes);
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
        [InlineData(true, false, null)]
        [InlineData(false, true, "disk full")]
        [InlineData(false, false, "Upgrade result should not be null.")]
        public void UpgradeCompleted_WithoutResultDeletesTargetCopy(bool cancelled, bool failed, string error)
        {
            var target = Db();
            typeof(ProjectController).GetField("TargetFile", Private).SetValue(Pc, target);
            var args = new RunWorkerCompletedEventArgs(null, failed ? new IOException("disk full") : null, cancelled);
            var e = Record.Exception(() => Ui.Run(() => typeof(ProjectController).GetMethod("UpdateWorkerRunWorkerCompleted", Private).Invoke(Pc, new object[] { null, args })));
            Assert.False(File.Exists(target));
            Assert.Equal(error, e?.InnerException?.Message);
            Assert.Empty(Messages);
        }

        [Fact]
        public void RecentMenu_NumbersEntriesGreysUnknownAndHidesDeleted()
        {
            var files = Enumerable.Range(0, 9).Select(i => Db()).ToList();
            var unknown = Path.Combine(Path.GetTempPath(), "navtest", Guid.NewGuid().ToString("N"), "Unknown.nfdb");
            Ui.Run(() =>
            {
                NavigationUserSettings.Instance.RecentlyOpenedDatabases.Push(unknown);
                files.AsEnumerable().Reverse().ToList().ForEach(NavigationUserSettings.Instance.RecentlyOpenedDatabases.Push);
                Fire("BeforeMRUListPopup");
            });
            var labels = Ui.Get(() => Root.UIExtensionSites["RecentProjects"].Cast<AppMenuFileLabel>().ToList());
            Assert.Equal(new[] { "1&0", "&9", "&8", "&7", "&6", "&5", "&4", "&3", "&2", "&1" }, labels.Select(l => l.Caption));
            Assert.Equal(files.Concat(new[] { unknown }).Reverse(), labels.Select(l => l.ToolTip));
            Assert.Equal(new object[] { false, Color.DarkGray }, new object[] { labels[0].Tag, labels[0].Appearance.ForeColor });
            Assert.All(labels.Skip(1), l => Assert.True(l.Enabled && (bool)l.Tag && l.Appearance.ForeColor.A == 0));
            File.Delete(files[3]);
            Ui.Run(() => Fire("BeforeMRUListPopup"));
            labels = Ui.Get(() => Root.UIExtensionSites["RecentProjects"].Cast<AppMenuFileLabel>().ToList());
            Assert.Equal("&9", labels[0].Caption);
            Assert.DoesNotContain(files[3], labels.Select(l => l.ToolTip));
        }

        static PlotDescriptor Plots(string caption, params string[] titles)
        {
            return new PlotDescriptor { Caption = caption, Plots = titles.Select(t => new Plot { NodeTitle = t }).ToArray() };
        }

        static string Shape(IEnumerable<IOutputNode> nodes)
        {
            return string.Join(",", nodes.Select(n => n.Text + (n.HasChildren ? "{" + Shape(n.Children) + "}" : "")));
        }

        static List<Guid> AddOutputs()
        {
            Ui.Run(() =>
            {
                var output = OutputServiceClient.Service;
                output.AddOutput(new OutputContainer(ModuleGuids.DummyGuid) { WorksheetDescriptor = new WorksheetDescriptor(null) });
                output.AddOutput(new OutputContainer(ModuleGuids.CharacterizationGuid) { FluidNameAsCaption = new Fluid { Properties = { FluidName = "Oil" } }, PlotDescriptors = new[] { Plots("S1", "p1"), Plots("S2", "p2", "p3") } });
                output.AddOutput(new OutputContainer(ModuleGuids.DummyGuid) { PlotDescriptors = new[] { Plots("Custom", "c1") } });
            });
            return Ui.Get(() => OutputServiceClient.Service.GetAllOutput().Select(o => o.Id).ToList());
        }

        [Theory]
        [InlineData(GroupOutputSelector.GroupByTopic, "Characterization{Oil{Plots{S2{p2,p3},p1}}},User Output{Worksheet,Plots{c1}}")]
        [InlineData(GroupOutputSelector.GroupByChronology, "User Output{Worksheet},Characterization{Oil{Plots{S2{p2,p3},p1}}},User Output{Plots{c1}}")]
        public void OutputTree_GroupsOutputsAndFoldsSinglePlotSummaries(GroupOutputSelector groupBy, string shape)
        {
            AddOutputs();
            Assert.Equal(shape, Ui.Get(() => Shape(OutputPresenter.GetOutputNodes(groupBy).Where(n => !n.HasParent))));
        }

        class Item : IOutputItem
        {
            public Guid Id { get; } = Guid.NewGuid();
            public OutputType OutputType { get; set; }
            public Guid ModuleGuid { get; } = ModuleGuids.DummyGuid;
            public Guid SimulationGuid { get; set; }
            public DateTime CreatedDate { get; set; }
            public string Description { get; set; }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OutputTree_OutputOfMissingSimulation_Throws(bool byDate)
        {
            var builder = byDate ? (IOutputTreeBuilder)new OutputTreeBuilderByDate() : new OutputTreeBuilderByModule();
            var items = new IOutputItem[] { new Item { OutputType = OutputType.Simulation }, new Item { OutputType = OutputType.Export, SimulationGuid = Guid.NewGuid() } };
            var e = Assert.Throws<ArgumentException>(() => Ui.Run(() => builder.BuildTree(items)));
            Assert.StartsWith("A matching SimulationOutput item is required", e.Message);
        }

        [Fact]
        public void DeleteNodes_DeletesEachOutputOnceAndSkipsEmptyIds()
        {
            var ids = AddOutputs();
            Ui.Run(() => OutputPresenter.DeleteNodes(new[] { ids[0], Guid.Empty, ids[0], ids[1] }));
            Assert.Equal(new[] { ids.Last() }, Ui.Get(() => OutputServiceClient.Service.GetAllOutput().Select(o => o.Id).ToList()));
            Assert.Empty(Messages);
        }

        [Theory]
        [InlineData(false, "p3")]
        [InlineData(true, "p2,p3,c1")]
        public void ExportPlots_OneCacheIdExportsIndexedPlotSeveralExportAll(bool several, string exported)
        {
            var ids = Ui.Get(() => { AddOutputs(); return OutputServiceClient.Service.GetAllOutput().Where(o => o.OutputType == OutputType.Plot).Select(o => o.Id).ToList(); });
            var file = Path.Combine(Path.GetDirectoryName(Db()), "plots.txt");
            var cacheIds = several ? new[] { ids[1], ids[2], ids[1] } : new[] { ids[1], ids[1] };
            Ui.Run(() => OutputPresenter.ExportPlots(cacheIds, new FileInfo(file), 1));
            Assert.Equal(exported, string.Join(",", File.ReadAllLines(file).Where(l => l.StartsWith("Plot: ")).Select(l => l.Substring(6))));
        }

        [Theory]
        [InlineData("Well B-1 char.", "")]
        [InlineData("Well B-1", "Fluid \"Well B-1\" has the pseudo components")]
        public void ContainsSamePseudoes_ReportsFluidWhosePseudosDifferFromGroup(string source, string error)
        {
            Open(Db());
            string text = null;
            Assert.Equal(error == "", Ui.Get(() => FluidPresenter.ContainsSamePseudoes(new[] { Fluid(source) }, Group, out text)));
            AssertError(error, text);
        }

        [Theory]
        [InlineData("Well C-1 recombined", "", 3)]
        [InlineData("Well D-1", "Only plus/no-plus fluids can be added to a Common EoS", 2)]
        [InlineData("Injection water mix", "Component H2O of fluid \"Injection water mix\" is not in the Common EoS", 2)]
        public void AddToEos_AddsLumpedFluidToGroupOrReturnsError(string source, string error, int members)
        {
            Open(Db());
            AssertError(error, Ui.Get(() => FluidPresenter.AddToEos(Fluid("Well A-1"), Fluid(source))));
            Assert.Equal(members, Ui.Get(() => Group.ChildNodes.Count));
        }

        static void AssertError(string expected, string actual)
        {
            if (expected == "")
                Assert.True(string.IsNullOrEmpty(actual), actual);
            else
                Assert.StartsWith(expected, actual);
        }

        [Theory]
        [InlineData("Injection water mix", false, "Temp", "", "The polar components (H2O) use the Huron-Vidal model")]
        [InlineData("Well A-1", false, "Yes", "", "")]
        [InlineData("Well A-1", true, "No", "", "")]
        [InlineData("Well D-1", false, "Yes", "The fluid is characterized for the PR EoS", "")]
        public void CalculationFluidInfo_ShowsSavedStateAndSettingErrors(string fluid, bool temporaryCharFluid, string saved, string eosError, string polarError)
        {
            Open(Db());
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
            Assert.Equal(eosError != "", eos?.EndsWith("save it in database and edit EoS") == true);
            AssertError(polarError, Ui.Get(() => info.GetPropertyError("PolarCompModel").ErrorText));
        }

        static FluidExplorerControl Tree => (FluidExplorerControl)Explorer.Controls.Find("FluidsTreeList", true)[0];

        static void Select(string names)
        {
            Tree.Selection.Clear();
            foreach (var name in names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                (name == "project" ? Tree.GetProjectNode(Ws.CurrentProjectGuid) : Tree.FindNodeFromGUID(Node(name).Guid)).Selected = true;
        }

        static IBasicNode Node(string name)
        {
            return Cache.GetFluidList().Cast<IBasicNode>().Concat(Cache.RootNodes).First(n => n.Name == name);
        }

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
            var buttons = new[] { "SaveTemporaryButton", "DuplicateSimpleButton", "DeleteSimpleButton", "EditSimpleButton", "ViewSimpleButton", "ImportSimpleButton", "ExportSimpleButton", "historyButton", "deleteTemporaryButton", "SaveAllTempButton" };
            Assert.Equal(enabled, Ui.Get(() => string.Concat(buttons.Select((b, i) => Explorer.Controls.Find(b, true)[0].Enabled ? "SDXEVIOHTA"[i].ToString() : ""))));
        }

        [Theory]
        [InlineData("Well D-1", "", "", "No", "The highlighted fluid will be deleted", false)]
        [InlineData("Well D-1", "Well D-1", "", "Cancel", "The fluid to be deleted is the currently selected one", false)]
        [InlineData("Common EoS Field A", "Well A-1", "", "OK OK", "The fluid to be deleted is the currently selected one|All fluids belonging to the selected Common EoS", true)]
        [InlineData("Well C-1", "Well C-1", "temp", "OK OK", "The fluid to be deleted is the currently selected one|Deleting the selected fluids will make some temporary child", true)]
        [InlineData("Well C-1", "", "run", "", "Please wait until all simulations are finished", false)]
        public void DeleteFluids_AsksInOrderAndDeletesOnlyWhenConfirmed(string select, string current, string setup, string answers, string prompts, bool deleted)
        {
            var path = Db();
            if (setup == "temp")
                File.WriteAllText(path, File.ReadAllText(path).Replace("Parent=\"f2586278-9a47-4b06-9f8f-309b06a9f843\" Index", "Parent=\"f2586278-9a47-4b06-9f8f-309b06a9f843\" Temporary=\"true\" Index"));
            Open(path);
            var guid = Ui.Get(() => Node(select).Guid);
            Ui.Run(() =>
            {
                if (current != "")
                    Cache.SetCurrentFluid(Fluid(current).Guid, false);
                if (setup == "run")
                    Root.Workspaces["ModalWindows"].Show(new AcceptCancelUserControl { IsRunning = true });
                ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.D);
                foreach (var n in JobTests.TreeNodes(Tree.Nodes))
                    n.Expanded = true;
                Select(select);
                Messages.Clear();
                Say(answers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(a => (DialogResult)Enum.Parse(typeof(DialogResult), a)).ToArray());
                ((Button)Explorer.Controls.Find("DeleteSimpleButton", true)[0]).PerformClick();
            });
            var expected = prompts.Split('|');
            Assert.Equal(expected.Length, Messages.Count);
            Assert.All(expected.Zip(Messages, (e, m) => m.StartsWith(e)), Assert.True);
            Assert.Equal(deleted, Ui.Get(() => Cache.GetNode(guid) == null));
        }

        [Theory]
        [InlineData("Injection water mix", "PR78", PolarCompsModel.Classical, EquationOfState.PR78, true)]
        [InlineData("Well B-1 char.", "CPA", PolarCompsModel.CPA, EquationOfState.SRKPeneloux, true)]
        [InlineData("Well D-1", "CPA", PolarCompsModel.Classical, EquationOfState.PR78Peneloux, false)]
        [InlineData("Well B-1 char.", "CPA Classical", PolarCompsModel.Classical, EquationOfState.SRKPeneloux, false)]
        public void SimulationSettingsChange_AdaptsCurrentFluidPolarModelAndEos(string fluid, string changes, PolarCompsModel polar, EquationOfState eos, bool temporaryCharFluid)
        {
            Open(Db());
            Ui.Run(() =>
            {
                Cache.SetCurrentFluid(Fluid(fluid).Guid, false);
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
            Assert.Equal(temporaryCharFluid, Ui.Get(() => Cache.CurrentFluidNode.HasTemporaryCharFluid));
        }
    }
}
