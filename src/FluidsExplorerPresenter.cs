/*
 * Backs the fluid explorer tree. It reads and changes the current project's fluid cache through
 * the work-area service, and it refreshes its view when broker events arrive on the UI thread.
 * Delete, move, rename, duplicate and copy requests are passed to the fluid cache or the work-area
 * service. OnFluidCacheChanged refreshes the view only for events from the current cache, and the
 * InDuplicate flag, set by the duplicate methods, tells that refresh whether a duplicate is in
 * progress. ContainsSamePseudoes and AddToEos run simulations, and AddToEos hands its result fluid
 * to InsertFluidsInGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Microsoft.Practices.CompositeUI.EventBroker;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.Model;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Services;
using Garnetra.SmartClient.Foundational.UI;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.Basic;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Simulations.FluidManagement;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Basic;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Data;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.Services;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;

namespace Garnetra.SmartClient.Business.Navigation
{
    public class FluidsExplorerPresenter : Presenter<IFluidsExplorerView>
    {
        public override void OnViewReady()
        {
            base.OnViewReady();

            // The tree is filled on view-ready only when the current cache holds fluids and the
            // view has no project nodes yet, so a view that already has nodes is not rebuilt.
            if (WorkAreaServiceClient.Service.CurrentFluidCache != null
                && WorkAreaServiceClient.Service.CurrentFluidCache.Count > 0
                && this.View.ProjectNodeCount == 0)
            {
                this.View.UpdateProject(true);
            }
        }

        public override void OnCloseView()
        {
            base.CloseView();
        }

        public Guid CurrentCalculationFluidGuid
        {
            // Yields Guid.Empty when no fluid cache is open, instead of throwing.
            get { return (WorkAreaServiceClient.Service.CurrentFluidCache != null) ? WorkAreaServiceClient.Service.CurrentFluidCache.CurrentFluidGuid : Guid.Empty; }
        }

        public Guid CurrentProjectGuid
        {
            get { return WorkAreaServiceClient.Service.CurrentProjectGuid; }
        }

        public IProject CurrentProject
        {
            get
            {
                return WorkAreaServiceClient.Service.CurrentProject;
            }
        }

        public IFluidUi GetFluid(Guid fluidGuid)
        {
            return WorkAreaServiceClient.Service.CurrentFluidCache.GetFluid(fluidGuid);
        }

        public void DeleteNodes(IBasicNode[] nodes)
        {
            WorkAreaServiceClient.Service.CurrentProject.FluidCache.DeleteNodes(nodes);
        }

        public void MakeFluidsPermanent(IFluidNode[] fluids)
        {
            WorkAreaServiceClient.Service.CurrentProject.FluidCache.MakeFluidsPermanent(fluids);
        }

        public void DuplicateFluids(IList<Guid> fluidIDs)
        {
            try
            {
                // The flag is set before duplicating and cleared in finally, so any
                // FluidCacheChanged handled during the call sees true, and an exception cannot
                // leave it set and suppress later single-fluid refreshes.
                InDuplicate = true;
                WorkAreaServiceClient.Service.CurrentProject.FluidCache.DuplicateFluids(fluidIDs.ToArray());
            }
            finally
            {
                InDuplicate = false;
            }
        }

        public void DuplicateGroup(IGroupNode group)
        {
            try
            {
                InDuplicate = true;
                WorkAreaServiceClient.Service.CurrentProject.FluidCache.DuplicateGroup(group);
            }
            finally
            {
                InDuplicate = false;
            }
        }

        /// <summary>
        /// Read by OnFluidCacheChanged, and true only while DuplicateFluids or DuplicateGroup is
        /// running.
        /// </summary>
        protected bool InDuplicate { get; set; }

        public IFluidNode AddFluidToProject(IFluidUi newFluid, IProject targetProject)
        {
            // The fluid is wrapped in a node by the audit-trail service and added to the given
            // project, which need not be the current one.
            IFluidNode fluidNode = AuditTrailServiceClient.Service.CreateFluidNode(newFluid);
            targetProject.FluidCache.AddFluids(new[] { fluidNode }, false);
            return fluidNode;
        }

        public void CopyFluidsBetweenProjects(IProject sourceProject, IProject targetProject, IBasicNode[] nodesToCopy)
        {
            WorkAreaServiceClient.Service.CopyFluidsBetweenProjects(sourceProject, targetProject, nodesToCopy);
        }

        public bool AnySimulationsRunning()
        {
            // Only AcceptCancelUserControl views in the modal windows workspace that are visible
            // and hosted on a form are checked; the result is true if any of them is running, and
            // other smart parts are ignored.
            return WorkItem.Workspaces["ModalWindows"]
                .SmartParts
                .Select(view => view as AcceptCancelUserControl)
                .Where(userControl => userControl != null && userControl.Visible && userControl.ParentForm != null)
                .Any(userControl => userControl.IsRunning);
        }

        public void HideFluidExplorer()
        {
            ICollection<IFluidsExplorerView> fluidExplorerViews = WorkItem.Items.FindByType<IFluidsExplorerView>();
            // Takes the first explorer view registered in the work item, and ElementAt(0) throws
            // if none is registered; the view is hidden only if the dock workspace currently holds
            // it.
            IFluidsExplorerView fluidExplorerView = fluidExplorerViews.ElementAt(0);

            if (WorkItem.Workspaces["DockWorkspace"].SmartParts.Contains(fluidExplorerView))
            {
                WorkItem.Workspaces["DockWorkspace"].Hide(fluidExplorerView);
            }
        }

        public bool ShowFluid(Guid fluidGuid)
        {
            // While a fluid is being edited, the method returns false and leaves the shown fluid
            // unchanged.
            if (FluidServiceClient.Service.EditingFluid)
                return false;

            FluidServiceClient.Service.ShowFluid(GetFluid(fluidGuid), false);

            return true;
        }

        public void RenameGroup(IGroupNode selectedNode, string newName)
        {
            CurrentProject.FluidCache.RenameGroup(selectedNode, newName);
        }

        public void MoveNodes(IBasicNode[] sourceNodes, IBasicNode targetNode)
        {
            CurrentProject.FluidCache.MoveNodes(sourceNodes, targetNode);
        }

        public bool ContainsSamePseudoes(IFluidNode[] sourceNodes, IGroupNode targetNode, out string errString)
        {
            errString = string.Empty;
            // All children of the target group come first, then the sources. For example, 2
            // children and 1 source give 3 guids, which are mixed in one fluid base simulation.
            List<Guid> fluidsToTest = new List<Guid>();
            fluidsToTest.AddRange(targetNode.ChildNodes.Select(s => s.Guid));
            fluidsToTest.AddRange(sourceNodes.Select(s => s.Guid));

            IFluidBaseSimulation simulation = SimulationServiceClient.Service.CreateFluidBaseSimulation();
            IMultiFluidParameters parameters = simulation.CreateNewParameters(Foundational.Simulations.Interface.Model.Parameters.Enumerations.MixOption.MixFluids);
            for (int i = 0; i < fluidsToTest.Count; i++)
            {
                // The new parameters may already hold data points. Existing slots are overwritten
                // by index and missing ones are appended: with 3 guids and 1 existing slot, slot 0
                // is replaced and slots 1 and 2 are added. Any slots beyond the guid count stay as
                // they are.
                if (parameters.SelectedFluids.Count <= i)
                {
                    parameters.SelectedFluids.Add(new FluidAmountDataPointBase() { FluidGuid = fluidsToTest[i] });
                }
                else
                {
                    parameters.SelectedFluids[i] = new FluidAmountDataPointBase() { FluidGuid = fluidsToTest[i] }; 
                }
            }
            
            simulation.Execute(parameters);

            // Only the first data point with a Fortran error is reported. The method returns true
            // when no error text was captured.
            for (int i = 0; i < parameters.SelectedFluids.Count; i++)
            {
                FluidAmountDataPointBase singleFluid = parameters.GetDataPoint(i);

                if (singleFluid.HasFortranError)
                {
                    errString = singleFluid.FortranErrorText;
                    break;
                }
            }

            return string.IsNullOrEmpty(errString);
        }

        public string AddToEos(IBasicNode targetNode, IBasicNode sourceNode)
        {
            // The new fluid goes into the parent group of targetNode, and the guids of that
            // group's children form the common EoS set. The cast throws if the parent is not a
            // group.
            IGroupNode targetGroupNode = (IGroupNode)targetNode.ParentNode;

            using (IAddToCommonEoSSimulation simulation = SimulationServiceClient.Service.CreateAddToEosSimulation(false))
            {
                var parameters = simulation.Parameters;
                List<IFluidUi> newFluidsToAdd = new List<IFluidUi>();
                IFluidUi fluidUiToAdd = WorkAreaServiceClient.Service.CurrentFluidCache.GetFluid(sourceNode.Guid);
                // The lumping info is built from the target fluid's CommonEoSInfo, so the source
                // fluid is fitted to the target's EoS.
                parameters.CommonEosInfo = FluidServiceClient.Service.CreateCommonEoSLumpingInfo(WorkAreaServiceClient.Service.CurrentFluidCache.GetFluid(targetNode.Guid).CommonEoSInfo);
                parameters.CommonEoSGuids = targetNode.ParentNode.ChildNodes.Select(node => node.Guid).ToList();
                parameters.SetFluid(fluidUiToAdd);
                
                // Validation errors on the parameters stop the method before the simulation runs,
                // and only the first error's text is returned.
                DevExpress.XtraEditors.DXErrorProvider.ErrorInfo[] errors = ((INotifyDataErrorInfo)parameters).GetErrors();
                if (errors.Length > 0)
                {
                    return errors[0].ErrorText;
                }

                string error = string.Empty;
                try
                {
                    // The message of a SimulationException becomes the returned error, while other
                    // exception types propagate. The using block disposes the simulation on every
                    // return path.
                    simulation.RequestResult(false);
                }
                catch (Foundational.Simulations.Interface.Model.Simulations.SimulationException ex)
                {
                    error = ex.Message;
                }

                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }

                IFluidUi newFluid = simulation.Result.ResultFluid;
                
                // If no exception occurred but the result fluid is null, the message names the
                // source fluid by its output id text.
                if (newFluid == null)
                {
                    return "Fluid " + fluidUiToAdd.Properties.FluidIdTextForOuput() + " could not be added to Common EoS";
                }

                newFluidsToAdd.Add(newFluid);
                // The list holds exactly one fluid at this point, so this check is always true.
                if (newFluidsToAdd.Any())
                {
                    InsertFluidsInGroup(targetGroupNode, newFluidsToAdd);
                }
            }

            // An empty string means the fluid was added; any other return value is an error
            // message.
            return string.Empty;
        }

        [EventSubscription("FluidCacheChanged", ThreadOption.UserInterface)]
        public void OnFluidCacheChanged(object sender, FluidCacheEventArgs eventArgs)
        {
            IFluidCache fluidCache = sender as IFluidCache;
            // Events from any other cache are ignored, and the cache is matched by reference.
            // UpdateView gets true only when exactly one fluid was affected and no duplicate is in
            // progress.
            if (fluidCache != null && ReferenceEquals(fluidCache, WorkAreaServiceClient.Service.CurrentFluidCache))
            {
                this.View.UpdateView(eventArgs.AffectedFluids.Count() == 1 && !InDuplicate);
            }
        }

        [EventSubscription("FluidManagementSettingsChanged", ThreadOption.UserInterface)]
        public void OnFluidManagementSettingsChanged(object sender, EventArgs eventArgs)
        {
            this.View.UpdateView(false);
        }

        [EventSubscription("ProjectListChanged", ThreadOption.UserInterface)]
        public void OnProjectListChanged(object sender, EventArgs eventArgs)
        {
            // The explorer is hidden before the tree is rebuilt with false.
            HideFluidExplorer();
            this.View.UpdateProject(false);
        }

        [EventSubscription("CurrentProjectChanged", ThreadOption.UserInterface)]
        public void OnCurrentProjectChanged(object sender, EventArgs eventArgs)
        {
            // The tree is rebuilt first. After that, the cache's own current fluid guid is applied
            // again (second argument false), and the lumping scheme on the fluid nodes is updated.
            this.View.UpdateProject(true);
            WorkAreaServiceClient.Service.CurrentFluidCache.SetCurrentFluid(WorkAreaServiceClient.Service.CurrentFluidCache.CurrentFluidGuid, false);
            WorkAreaServiceClient.Service.CurrentFluidCache.UpdateLumpingSchemeOnFluidNodes(true);
        }
        
        [EventSubscription("CurrentFluidChanged", ThreadOption.UserInterface)]
        public void OnCurrentFluidChanged(object sender, CurrentFluidChangedEventArgs eventArgs)
        {
            // A change that touches only the characterized fluid leaves the current fluid node as
            // it is.
            if (!eventArgs.OnlyCharacterizedFluidChanged)
            {
                this.View.RefreshCurrentFluidNode(true);
            }
        }

        public void InsertFluidsInGroup(IGroupNode groupNode, List<IFluidUi> newFluidsToAdd)
        {
            // Each fluid becomes an audit-trail node. The nodes are inserted into the group at
            // position -1 and only then added to the current project's cache, so their group
            // membership is set before the cache receives them.
            List<IBasicNode> fluidNodesToAdd = newFluidsToAdd.Select(fluid => AuditTrailServiceClient.Service.CreateFluidNode(fluid)).Cast<IBasicNode>().ToList();
            groupNode.InsertChildNodes(fluidNodesToAdd.ToArray(), -1);
            CurrentProject.FluidCache.AddFluids(fluidNodesToAdd.ToArray(), false);
        }
    }
}
