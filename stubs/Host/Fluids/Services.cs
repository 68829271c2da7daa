// Stand-in for the host program's work-area and fluid utility services and their static clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garnetra.GenericPvtPack.DataStructures.Pure;
using Garnetra.SmartClient.Foundational.FluidRepository.Interface.Repository;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Services;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.Services;
using Garnetra.SmartClient.Foundational.Repository.Interface.Enumerations;
using Garnetra.SmartClient.Foundational.Repository.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Settings;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Services;
using Garnetra.SmartClient.Foundational.UI.Forms;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Constants;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Converters;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Infrastructure.Framework.ApplicationEvents;
using Garnetra.SmartClient.Utility.Common.General;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Garnetra.GenericPvtPack.DataStructures.Pure
{
    public class PureComponentContainer
    {
        // Defined (library) components; anything else in a fluid must be a pseudo component.
        public static readonly string[] Names = { "N2", "CO2", "H2S", "C1", "C2", "C3", "iC4", "nC4", "iC5", "nC5", "C6", "H2O", "MeOH", "EtOH", "MEG", "DEG", "TEG" };

        public bool PureDbUserFileExists
        {
            get { return Names.Length > 0; }
        }

        // True while a database upgrade runs.
        public bool Migrating { get; internal set; }
    }
}

namespace Garnetra.SmartClient.Foundational.WorkArea.Interface.Services
{
    public static class WorkAreaServiceClient
    {
        public static WorkAreaService Service { get; set; }
    }

    public class WorkAreaService
    {
        readonly WorkItem root;
        Project current;

        public WorkAreaService(WorkItem root)
        {
            this.root = root;
            PureComponentContainer = new PureComponentContainer();
        }

        public PureComponentContainer PureComponentContainer { get; private set; }

        public IProject CurrentProject
        {
            get { return current; }
        }

        public Guid CurrentProjectGuid
        {
            get { return current == null ? Guid.Empty : current.ID; }
        }

        public IFluidCache CurrentFluidCache
        {
            get { return current == null ? null : current.FluidCache; }
        }

        public IFluidUi CurrentCalculationFluid
        {
            get { return CurrentCharacterizedFluid; }
        }

        public IFluidUi CurrentCharacterizedFluid
        {
            get
            {
                var node = current == null ? null : current.FluidCache.CurrentFluidNode;
                return node == null ? null : node.CharacterizedFluid;
            }
        }

        public bool IsProjectOpen(FileInfo file)
        {
            var comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return current != null && string.Equals(current.DatabaseFileInfo.FullName, file.FullName, comparison);
        }

        // Exception: unreadable; Locked: held by a program; otherwise from the file's version against the client's.
        public DatabaseInformation GetDatabaseStatus(FileInfo file)
        {
            file.Refresh();
            var information = new DatabaseInformation { Information = new DatabaseVersionInformation() };
            try
            {
                if ((IsProjectOpen(file) && !current.OpenedAsReadOnly) || IsLocked(file))
                {
                    information.Status = DatabaseStatus.Locked;
                }
                else
                {
                    information.Information.DatabaseNovaVersion = FluidDatabaseFile.Read(file).GetVersion();
                    information.Status = DatabaseVersionConverter.ToStatus(information.Information.DatabaseNovaVersion, SoftwareVersions.SoftwareVersionAsNovaVersion);
                }
            }
            catch (Exception exception)
            {
                information.Status = DatabaseStatus.Exception;
                information.Exception = exception;
            }
            information.UserMessage = string.Format("Database \"{0}\" (version {1}, program version {2}): {3}.", file.FullName,
                information.Information.DatabaseNovaVersion, SoftwareVersions.SoftwareVersionAsNovaVersion, information.Status);
            return information;
        }

        static bool IsLocked(FileInfo file)
        {
            try
            {
                using (var stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    stream.Lock(0, Project.LockLength);
                    stream.Unlock(0, Project.LockLength);
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return file.Exists;
            }
        }

        public void AddExistingProject(FileInfo file, bool lockFile)
        {
            Open(new Project(this, file, false, ReadOnly.ReadWrite, true, lockFile));
        }

        public void AddExistingProjectInReadOnlyMode(FileInfo file, bool keepOpen)
        {
            Open(new Project(this, file, true, ReadOnly.ReadWrite, keepOpen, false));
        }

        public void AddNewProject(string name, FileInfo file, bool readOnlyMode)
        {
            WriteEmpty(name, file);
            Open(new Project(this, file, readOnlyMode, ReadOnly.ReadWrite, true, true));
        }

        // A project that is not current (import source, export target); keepOpen holds the file until disposed.
        public IProject CreateNewProject(string name, FileInfo file, bool readOnlyMode)
        {
            WriteEmpty(name, file);
            return new Project(this, file, readOnlyMode, ReadOnly.ReadWrite, false, false);
        }

        public IProject GetProjectFromFile(FileInfo file, bool readOnlyMode, ReadOnly access, bool keepOpen)
        {
            return new Project(this, file, readOnlyMode, access, keepOpen, keepOpen);
        }

        // Rewrites the file at the client version, reporting progress per fluid, and opens it.
        public IProject UpgradeDatabase(FileInfo file)
        {
            PureComponentContainer.Migrating = true;
            try
            {
                var data = FluidDatabaseFile.Read(file);
                var version = SoftwareVersions.SoftwareVersionAsNovaVersion.ToString(2);
                for (var i = 0; i < data.Fluids.Count; i++)
                {
                    if (ProgressForm.Current.Aborted)
                        return null;
                    data.Fluids[i].Properties.FluidVersion = version;
                    Fire(WorkAreaEventTopics.UpdateRibbonProgressBar, this, new ProgressEventArgs((i + 1) * 90 / data.Fluids.Count, "Upgrading fluid " + data.Fluids[i].Properties.FluidName));
                }
                data.Version = version;
                using (var stream = file.Open(FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    data.Write(stream);
                }
                Fire(WorkAreaEventTopics.UpdateRibbonProgressBar, this, new ProgressEventArgs(100, "Opening " + file.Name));
                AddExistingProject(file, true);
                return current;
            }
            finally
            {
                PureComponentContainer.Migrating = false;
            }
        }

        // Temporary fluids are dropped from the file when the project closes.
        public void CloseProject(Guid projectId)
        {
            if (current == null || current.ID != projectId) return;
            var project = current;
            project.Cache.DropTemporaryFluids();
            project.Dispose();
            current = null;
            Fire(WorkAreaEventTopics.ProjectListChanged, this, EventArgs.Empty);
            Fire(WorkAreaEventTopics.CurrentFluidChanged, this, new CurrentFluidChangedEventArgs(false));
        }

        public void CopyFluidsBetweenProjects(IProject sourceProject, IProject targetProject, IEnumerable<IBasicNode> nodes)
        {
            ((Project)targetProject).Cache.CopyIn(nodes);
        }

        void Open(Project project)
        {
            if (current != null) CloseProject(current.ID);
            current = project;
            Fire(WorkAreaEventTopics.ProjectListChanged, this, EventArgs.Empty);
            Fire(WorkAreaEventTopics.CurrentProjectChanged, this, EventArgs.Empty);
        }

        static void WriteEmpty(string name, FileInfo file)
        {
            using (var stream = file.Open(FileMode.Create, FileAccess.Write, FileShare.None))
            {
                new FluidDatabaseFile { Name = name }.Write(stream);
            }
            file.Refresh();
        }

        internal void Fire(string topic, object sender, EventArgs args)
        {
            if (root != null)
                root.EventTopics[topic].Fire(sender, args, root, PublicationScope.Global);
        }
    }

    // Sets up every fluid-side service of the host stand-in; the shell and the tests call it once per root work item.
    public static class HostServices
    {
        public static void Setup(WorkItem root)
        {
            var settings = new SimulationSettingsManager(root);
            root.Items.Add(settings, "SimulationSettings");
            WorkAreaServiceClient.Service = new WorkAreaService(root);
            AuditTrailServiceClient.Service = new AuditTrailService();
            FluidInformationProviderServiceClient.Service = new FluidInformationProviderService();
            FluidValidatorServiceClient.Service = new FluidValidatorService();
            FluidModifierServiceClient.Service = new FluidModifierService(settings);
            FluidServiceClient.Service = new FluidService(root);
            SimulationServiceClient.Service = new SimulationService();
        }
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail
{
    public static class AuditTrailServiceClient
    {
        public static AuditTrailService Service { get; set; }
    }

    public class AuditTrailService
    {
        public IFluidNode CreateFluidNode(IFluidUi fluid)
        {
            return new FluidNode((Fluid)fluid);
        }
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUtility.Interface.Extensions
{
    public static class BasicNodeExtensions
    {
        public static bool HasParent(this IBasicNode node)
        {
            return node.ParentNode != null;
        }

        // Each group in the list is replaced by those of its members not already listed.
        public static void ReplaceGroupNodesWithChildren(this List<IBasicNode> nodes)
        {
            foreach (var group in nodes.OfType<IGroupNode>().ToList())
            {
                var index = nodes.IndexOf(group);
                nodes.RemoveAt(index);
                nodes.InsertRange(index, group.ChildNodes.Where(c => !nodes.Contains(c)));
            }
        }
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUtility.Interface.Services
{
    public static class FluidInformationProviderServiceClient
    {
        public static FluidInformationProviderService Service { get; set; }
    }

    public class FluidInformationProviderService
    {
        public FluidInformationProviderService()
        {
            InformationProvider = this;
        }

        public FluidInformationProviderService InformationProvider { get; private set; }

        public string ViscosityModelTunedText(FluidProperties properties)
        {
            return properties.IsViscosityTuned ? string.Format("Yes ({0})", properties.ViscosityModel) : "No";
        }
    }

    public static class FluidValidatorServiceClient
    {
        public static FluidValidatorService Service { get; set; }
    }

    // Checks a fluid against the simulation settings; an empty text means no error.
    public class FluidValidatorService
    {
        public FluidValidatorService()
        {
            PropertyValidator = this;
            ComponentValidator = this;
        }

        public FluidValidatorService PropertyValidator { get; private set; }
        public FluidValidatorService ComponentValidator { get; private set; }

        public string GetEOSErrorText(IFluidUi fluid, EquationOfStateBase equationOfStateBase, bool validateFluidCustomProperties)
        {
            var fluidBase = fluid.Properties.EquationOfStateBase;
            if (fluidBase == equationOfStateBase) return string.Empty;
            if (!fluid.HasOnlyDefinedComponents)
                return string.Format("The fluid is characterized for the {0} EoS, but the simulation settings use the {1} EoS.", fluidBase, equationOfStateBase);
            if (validateFluidCustomProperties && fluid.Properties.IsPVTTuned)
                return string.Format("The fluid is tuned for the {0} EoS, but the simulation settings use the {1} EoS.", fluidBase, equationOfStateBase);
            return string.Empty;
        }

        public string GetEosErrorText(IFluidUi fluid, EquationOfStateBase equationOfStateBase)
        {
            var names = fluid.Components.Where(c => !string.IsNullOrEmpty(c.FittedFor) && c.FittedFor != equationOfStateBase.ToString()).Select(c => c.Name + " (" + c.FittedFor + ")").ToList();
            return names.Count == 0 ? string.Empty
                : string.Format("Component parameters are not defined for the {0} EoS: {1}.", equationOfStateBase, string.Join(", ", names));
        }

        public string GetPolarCompsErrorText(IFluidUi fluid, PolarCompsModel polarCompsModel)
        {
            var polar = fluid.Components.Where(c => c.IsPolar).Select(c => c.Name).ToList();
            if (polar.Count == 0 || fluid.Properties.PolarCompsModel == polarCompsModel) return string.Empty;
            return string.Format("The polar components ({0}) use the {1} model, but the simulation settings use {2}.",
                string.Join(", ", polar), fluid.Properties.PolarCompsModelText, polarCompsModel);
        }
    }

    public static class FluidModifierServiceClient
    {
        public static FluidModifierService Service { get; set; }
    }

    public class FluidModifierService
    {
        readonly ISimulationSettingsManager settings;

        public FluidModifierService(ISimulationSettingsManager settings)
        {
            this.settings = settings;
        }

        // Gives the fluid the polar model of the simulation settings (or the classical one).
        public void SetPolarModel(IFluidUi fluid, bool fromSimulationSettings)
        {
            fluid.Properties.PolarCompsModel = fromSimulationSettings ? settings.PolarCompsModel : PolarCompsModel.Classical;
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Settings
{
    public interface ISimulationSettingsManager
    {
        EquationOfState EquationOfState { get; set; }
        EquationOfStateBase EquationOfStateBase { get; }
        PolarCompsModel PolarCompsModel { get; set; }
    }

    // A change fires SimulationSettingsChanged.
    public class SimulationSettingsManager : ISimulationSettingsManager
    {
        readonly WorkItem root;
        EquationOfState equationOfState;
        PolarCompsModel polarCompsModel;

        public SimulationSettingsManager(WorkItem root)
        {
            this.root = root;
        }

        public EquationOfState EquationOfState
        {
            get { return equationOfState; }
            set { Set(ref equationOfState, value); }
        }

        public EquationOfStateBase EquationOfStateBase
        {
            get { return new FluidProperties { EquationOfState = equationOfState }.EquationOfStateBase; }
        }

        public PolarCompsModel PolarCompsModel
        {
            get { return polarCompsModel; }
            set { Set(ref polarCompsModel, value); }
        }

        void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            root.EventTopics[WorkAreaEventTopics.SimulationSettingsChanged].Fire(this, EventArgs.Empty, root, PublicationScope.Global);
        }
    }
}
