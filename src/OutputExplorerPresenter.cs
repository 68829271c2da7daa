/*
 * Presenter for the output explorer, which forwards the tree's user actions to the output service
 * and reacts to the "OutputShown" event. Tree contents come from the service's full output list,
 * which a builder groups by date or by module. The presenter checks the active output by reading
 * the active smart part of the "MdiWorkspace" workspace, and a dual view there contributes two
 * output ids instead of one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Garnetra.SmartClient.Business.Navigation.Model.OutputTree;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.UI.PVTsim;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;

using Microsoft.Practices.CompositeUI.EventBroker;

namespace Garnetra.SmartClient.Business.Navigation
{
    public class OutputExplorerPresenter : Presenter<IOutputExplorer>
    {
        public OutputExplorerPresenter()
        {
        }

        public override void OnViewReady()
        {
            base.OnViewReady();
        }

        public override void OnCloseView()
        {
            CloseView();
        }

        /// <summary>
        /// Runs on the UI thread. An output that already has a node and is neither new nor updated
        /// only gets selected. Any other output forces a full redraw that focuses its id.
        /// </summary>
        [EventSubscription("OutputShown", ThreadOption = ThreadOption.UserInterface)]
        public void OnOutputShown(object sender, OutputShownEventArgs eventArgs)
        {
            if (!eventArgs.NewOrUpdatedOutput && View.OutputNodeExist(eventArgs.OutputIdShown))
            {
                View.SelectNode(eventArgs.OutputIdShown);
            }
            else
            {
                View.RedrawTree(eventArgs.OutputIdShown);
            }
        }

        public void ShowOutput(Guid cacheId, Guid guid)
        {
            OutputServiceClient.Service.ShowOutput(cacheId, guid);
        }

        /// <summary>
        /// Duplicate ids and Guid.Empty are skipped, so the input [a, a, Empty, b] deletes a and
        /// then b, once each.
        /// </summary>
        public void DeleteNodes(IEnumerable<Guid> cacheIds)
        {
            foreach (Guid cacheId in cacheIds.Distinct().Where(s => s != Guid.Empty))
            {
                OutputServiceClient.Service.DeleteOutput(cacheId);
            }
        }

        public void ClearOutput()
        {
            OutputServiceClient.Service.ClearOutput();
        }

        /// <summary>
        /// Builds a fresh tree from every output item on each call, then flattens it over each
        /// node's Children before returning.
        /// </summary>
        public IEnumerable<IOutputNode> GetOutputNodes(GroupOutputSelector groupOutput)
        {
            var items = OutputServiceClient.Service.GetAllOutput();
            IOutputTreeBuilder treeBuilder = CreateOutputTreeBuilder(groupOutput);
            IEnumerable<IOutputNode> allOutputNodes = treeBuilder.BuildTree(items).Flatten(s => s.Children);

            return allOutputNodes;
        }

        /// <summary>
        /// Ids are deduplicated first, so [a, a] counts as one id and goes through the single-plot
        /// export with plotIndex. Two or more distinct ids, or none at all, go to the multi-plot
        /// export, where plotIndex is not passed.
        /// </summary>
        public void ExportPlots(IEnumerable<Guid> cacheGuids, FileInfo fileInfo, int plotIndex)
        {
            var cacheIds = cacheGuids.Distinct().ToList();
            if (cacheIds.Count == 1)
            {
                OutputServiceClient.Service.ExportPlot(cacheIds.First(), fileInfo, plotIndex);
                return;
            }

            OutputServiceClient.Service.ExportPlots(cacheIds, fileInfo);
        }

        public void ExportSimulation(Guid simGuid, FileInfo fileInfo)
        {
            OutputServiceClient.Service.ExportSimulation(simGuid, fileInfo);
        }

        public MergePlotsResult MergePlots(Guid sourceCacheId, Guid sourcePlotId, Guid targetCacheGuid, Guid targetPlotId)
        {
            return OutputServiceClient.Service.MergePlots(sourceCacheId, sourcePlotId, targetCacheGuid, targetPlotId);
        }

        /// <summary>
        /// A null active smart part, or one without a parent form, leaves nothing to close. The
        /// cast assumes the active smart part is a UserControl.
        /// </summary>
        public void CloseActiveOutputForm()
        {
            var smartPart = (UserControl)WorkItem.Workspaces["MdiWorkspace"].ActiveSmartPart;
            if (smartPart != null && smartPart.ParentForm != null)
            {
                smartPart.ParentForm.Close();
            }
        }

        /// <summary>
        /// False when no smart part is active. For a dual view, both of its ids must resolve to
        /// output in the service.
        /// </summary>
        public bool ActiveOutputExists()
        {
            List<Guid> actOutputId = GetActiveOutputId();
            return actOutputId.Any() && actOutputId.All(s => OutputServiceClient.Service.GetOutput(s) != null);
        }

        public int GetModuleIconIndex(Guid moduleGuid)
        {
            var moduleDescriptor = ModuleLibraryServiceClient.Service.GetModuleByGuid(moduleGuid);
            return WorkspaceImageList.GetImageIndex(moduleDescriptor.ID, moduleDescriptor.Icon);
        }

        public void ShowDualOutput(Guid outputGuid1, Guid outputGuid2, bool showVertically = true)
        {
            OutputServiceClient.Service.ShowDualOutput(outputGuid1, outputGuid2, showVertically);
        }

        /// <summary>
        /// Returns an empty list when no smart part is active, two ids for an IDualView, and
        /// otherwise the ID from the smart part's ISmartPartIdentifier.
        /// </summary>
        private List<Guid> GetActiveOutputId()
        {
            var activeOutput = new List<Guid>();
            var smartpart = WorkItem.Workspaces["MdiWorkspace"].ActiveSmartPart;
            if (smartpart != null)
            {
                if (smartpart is IDualView)
                {
                    var dualView = smartpart as IDualView;
                    activeOutput.Add(dualView.View1Id);
                    activeOutput.Add(dualView.View2Id);
                }
                else
                {
                    activeOutput.Add(((CABDevExpress.SmartPartInfos.ISmartPartIdentifier)smartpart).ID);
                }
            }

            return activeOutput;
        }

        /// <summary>
        /// GroupByChronology picks the date builder, and every other value, such as GroupByTopic,
        /// falls back to the module builder.
        /// </summary>
        private static IOutputTreeBuilder CreateOutputTreeBuilder(GroupOutputSelector groupOutput)
        {
            return groupOutput == GroupOutputSelector.GroupByChronology ? (IOutputTreeBuilder)new OutputTreeBuilderByDate() : new OutputTreeBuilderByModule();
        }
    }
}
