/*
 * Shows and maintains a summary of the current calculation fluid and relays the view's fluid
 * actions (view, edit, open explorer, save, make permanent) to work-area, fluid and shortcut
 * services. A single CalculationFluidInfo object is handed to the view when it becomes ready and
 * is then refilled in place by SetFluid, which runs on view-ready and whenever the current fluid
 * or the fluid cache changes. When simulation settings change, the current characterized fluid's
 * polar-component model is brought in line with the settings through a temporary characterized
 * fluid, and its equation of state is set when the fluid has only defined components. All event
 * handlers run on the UI thread and end with View.UpdateView.
 */
using System.Windows.Forms;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Services;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.UI;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.Services;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Microsoft.Practices.CompositeUI.EventBroker;
using System;

namespace Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView
{
    public class CalculationFluidInfoViewPresenter : Presenter<ICalculationFluidInfoView>
    {
        /// <summary>
        /// One instance for the presenter's lifetime; the view keeps this reference, so SetFluid
        /// changes it in place and then asks the view to redraw.
        /// </summary>
        private CalculationFluidInfo calculationFluidInfo = new CalculationFluidInfo();

        public override void OnViewReady()
        {
            base.OnViewReady();
            // Handing the object over before SetFluid means the UpdateView call at the end of
            // SetFluid already redraws from the filled-in data.
            View.SetCalculationFluidInfo(calculationFluidInfo);
            SetFluid();
        }

        public override void OnCloseView()
        {
            CloseView();
        }

        public void ViewFluid()
        {
            // Same call as EditFluid; the only difference is the true argument.
            FluidServiceClient.Service.ShowCalculationCharacterizedFluid(true);
        }

        public void EditFluid()
        {
            FluidServiceClient.Service.ShowCalculationCharacterizedFluid(false);
        }

        public void ShowFluidExplorer()
        {
            // Goes through the shortcut handler with Ctrl+D rather than calling a service
            // directly, so whatever that shortcut is bound to runs.
            ShortCutHelperServiceClient.Service.HandleShortcut(Keys.Control | Keys.D);
        }

        public void SaveFluid(Foundational.FluidUi.Interface.Model.IFluidIdentificationText fluidIdentificationText = null)
        {
            // The identification text may be null; the node returned by the save becomes the
            // current fluid, with false passed as the second argument.
            var fluidNode = WorkAreaServiceClient.Service.CurrentProject.FluidCache.SaveCharacterizedFluid(WorkAreaServiceClient.Service.CurrentCalculationFluid, fluidIdentificationText);
            WorkAreaServiceClient.Service.CurrentProject.FluidCache.SetCurrentFluid(fluidNode.Guid, false);
        }

        public void MakeFluidPermanent(Foundational.FluidUi.Interface.Model.IFluidIdentificationText fluidIdentificationText = null)
        {
            var currentTemporaryFluidNode = WorkAreaServiceClient.Service.CurrentFluidCache.CurrentFluidNode;
            // With no current node there is nothing to convert, and the method returns without
            // error.
            if (currentTemporaryFluidNode == null)
                return;

            if (fluidIdentificationText != null)
                currentTemporaryFluidNode.Fluid.Properties.CopyIdentificationText(fluidIdentificationText);

            WorkAreaServiceClient.Service.CurrentProject.FluidCache.MakeFluidsPermanent(
                new[] { currentTemporaryFluidNode });
        }

        /// <summary>
        /// True once calculationFluidInfo has a fluid set, which SetFluid decides.
        /// </summary>
        public bool ContainsFluid { get { return calculationFluidInfo.IsFluidSet(); } }

        [EventSubscription("CurrentFluidChanged", ThreadOption.UserInterface)]
        public void OnCurrentFluidChanged(object sender, Foundational.WorkArea.Interface.Model.CurrentFluidChangedEventArgs eventArgs)
        {
            SetFluid();
        }

        [EventSubscription("SimulationSettingsChanged", ThreadOption.UserInterface)]
        public void OnSimulationSettingsChanged(object sender, EventArgs eventArgs)
        {
            var currentCharacterizedFluid = WorkAreaServiceClient.Service.CurrentCharacterizedFluid;
            var currentSettings = Module.CurrentSimulationSettings;
            if (currentCharacterizedFluid != null)
            {
                var hasOnlyDefinedComps = currentCharacterizedFluid.HasOnlyDefinedComponents;

                // Set polar model
                if (currentCharacterizedFluid.Properties.PolarCompsModel != currentSettings.PolarCompsModel)
                {
                    // The polar model is realigned only when the fluid has only defined components
                    // or its EOS base already matches the settings; otherwise this block is
                    // skipped but the EOS step below still runs.
                    if (hasOnlyDefinedComps || (currentCharacterizedFluid.Properties.EquationOfStateBase == currentSettings.EquationOfStateBase))
                    {
                        var polarSetChange = true;
                        var hadCharFluidTmp = false;
                        // Clearing the temporary characterized fluid makes
                        // CurrentCharacterizedFluid return the fluid underneath it, which is
                        // compared with the settings next.
                        if (WorkAreaServiceClient.Service.CurrentFluidCache.CurrentFluidNode.HasTemporaryCharFluid)
                        {
                            WorkAreaServiceClient.Service.CurrentFluidCache.CurrentFluidNode.SetTemporaryCharFluid(null, false);
                            hadCharFluidTmp = true;

                            var charFluidWithoutTemporary = WorkAreaServiceClient.Service.CurrentCharacterizedFluid;
                            if (charFluidWithoutTemporary.Properties.PolarCompsModel == currentSettings.PolarCompsModel)
                            {
                                currentCharacterizedFluid.Properties.PolarCompsModel = charFluidWithoutTemporary.Properties.PolarCompsModel;
                                // If the underlying fluid already uses the settings' polar model
                                // and otherwise compares equal, the temporary fluid is simply
                                // dropped: no new one is made and the captured object is disposed.
                                if (charFluidWithoutTemporary.CompareTo(currentCharacterizedFluid) == 0)
                                {
                                    polarSetChange = false;
                                    currentCharacterizedFluid.Dispose();
                                }
                            }
                        }

                        if (polarSetChange)
                        {
                            // The clone keeps SetPolarModel from changing the fluid object held in
                            // currentCharacterizedFluid.
                            var fluidModified = currentCharacterizedFluid.DeepClone();
                            FluidModifierServiceClient.Service.SetPolarModel(fluidModified, true);

                            // A new temporary fluid is stored if one was cleared above, so it is
                            // replaced, or if SetPolarModel actually changed the model.
                            if (hadCharFluidTmp || fluidModified.Properties.PolarCompsModel != currentCharacterizedFluid.Properties.PolarCompsModel)
                            {
                                WorkAreaServiceClient.Service.CurrentFluidCache.SetTemporaryCharFluid(currentCharacterizedFluid.Guid, fluidModified);
                            }

                        }
                    }
                }

                // Set EOS
                if (hasOnlyDefinedComps)
                {
                    // Reads CurrentCharacterizedFluid again instead of the local variable, so it
                    // acts on whatever the work area returns after the polar-model steps.
                    WorkAreaServiceClient.Service.CurrentCharacterizedFluid.Properties.EquationOfState = currentSettings.EquationOfState;
                }
            }

            // Runs even when there is no characterized fluid.
            View.UpdateView();
        }

        [EventSubscription("FluidCacheChanged", ThreadOption.UserInterface)]
        public void OnFluidCacheChanged(object sender, Infrastructure.Framework.Model.FluidCacheEventArgs eventArgs)
        {
            SetFluid();
        }

        private void SetFluid()
        {
            Foundational.FluidUtility.Interface.AuditTrail.IFluidNode currentFluidNode = null;

            // With no project, the node stays null and the hint points to opening a database; with
            // a calculation fluid, its node is looked up by Guid from the current cache; otherwise
            // the node stays null.
            if (WorkAreaServiceClient.Service.CurrentProject == null)
            {
                calculationFluidInfo.SetFluid(currentFluidNode, "Click 'Open PVTsim Nova Database...' on the Application menu to open database");
            }
            else if (WorkAreaServiceClient.Service.CurrentCalculationFluid != null)
            {
                currentFluidNode = WorkAreaServiceClient.Service.CurrentFluidCache.GetFluidNode(WorkAreaServiceClient.Service.CurrentCalculationFluid.Guid);
                calculationFluidInfo.SetFluid(currentFluidNode, "A fluid composition must be selected");
            }
            else
            {
                calculationFluidInfo.SetFluid(currentFluidNode, "A fluid composition must be selected");
            }

            View.UpdateView();
        }
    }
}
