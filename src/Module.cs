/*
 * Starts the navigation module and gives other code static access to shared items of the root work
 * item. Load adds a controlled work item for ModuleController under the root and runs its
 * controller. The root work item comes in through the constructor, so the static properties work
 * only after the module has been created.
 */
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Settings;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using DevExpress.XtraBars;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Garnetra.SmartClient.Business.Navigation
{
    public class Module : ModuleInit
    {
        [InjectionConstructor]
        public Module([ServiceDependency] WorkItem rootWorkItem)
        {
            _rootWorkItem = rootWorkItem;
        }

        public override void Load()
        {
            base.Load();
            ControlledWorkItem<ModuleController> controller = _rootWorkItem.WorkItems.AddNew<ControlledWorkItem<ModuleController>>();
            controller.Controller.Run();
        }

        /// <summary>
        /// Static so the static properties can reach the root work item; it is set anew each time a
        /// Module is constructed.
        /// </summary>
        static WorkItem _rootWorkItem;

        public static ISimulationSettingsManager CurrentSimulationSettings
        {
            // The lookup by the "SimulationSettings" key runs until it returns a non-null value,
            // which is then cached.
            get { return currentSimulationSettings ?? (currentSimulationSettings = _rootWorkItem.Items.Get<ISimulationSettingsManager>("SimulationSettings")); }

        }
        static ISimulationSettingsManager currentSimulationSettings;

        /// <summary>
        /// The help file that the host program installs beside its executable.
        /// </summary>
        public static string HelpFile
        {
            // Built from the application base directory, so it does not depend on the current
            // working directory.
            get { return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Help.chm"); }
        }
    }
}
