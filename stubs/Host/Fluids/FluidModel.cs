// Stand-in for the host program's fluid model: fluids, their properties and components, tree nodes, projects and fluid caches.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Repository.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Utility.Common.General;

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model
{
    public enum EquationOfState
    {
        SRK,
        SRKPeneloux,
        PR,
        PRPeneloux,
        PR78,
        PR78Peneloux
    }

    public enum EquationOfStateBase
    {
        SRK,
        PR
    }

    public enum PolarCompsModel
    {
        Classical,
        HuronVidal,
        CPA
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUi.Interface.Model
{
    public interface IFluidIdentificationText
    {
        string FluidName { get; set; }
        string FluidDescriptionText { get; set; }
        bool IsCharacterized { get; }
    }

    public interface IFluidUi : IDisposable, IComparable<IFluidUi>
    {
        Guid Guid { get; }
        FluidProperties Properties { get; }
        List<Component> Components { get; }
        int NumberOfComponents { get; }
        bool HasOnlyDefinedComponents { get; }
        CommonEoSInfo CommonEoSInfo { get; }
        IFluidUi DeepClone();
    }

    public class Component
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute("Mol")] public double MolePercent { get; set; }
        [XmlAttribute("Mw")] public double MolarWeight { get; set; }
        // Pseudo (lumped heavy) component rather than a defined one.
        [XmlAttribute, DefaultValue(false)] public bool Pseudo { get; set; }
        // EoS the component's parameters were fitted for; empty for library components.
        [XmlAttribute] public string FittedFor { get; set; }

        static readonly string[] PolarNames = { "H2O", "MeOH", "EtOH", "MEG", "DEG", "TEG" };

        [XmlIgnore]
        public bool IsPolar
        {
            get { return PolarNames.Contains(Name); }
        }

        public Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class FluidProperties : IFluidIdentificationText
    {
        [XmlAttribute] public string FluidName { get; set; }
        [XmlAttribute] public string FluidDescriptionText { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool IsCharacterized { get; set; }
        [XmlAttribute] public EquationOfState EquationOfState { get; set; }
        [XmlAttribute] public PolarCompsModel PolarCompsModel { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool IsPVTTuned { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool IsViscosityTuned { get; set; }
        [XmlAttribute] public string ViscosityModel { get; set; }
        // A mud contaminant fluid.
        [XmlAttribute, DefaultValue(false)] public bool Mud { get; set; }
        // Program version that wrote the fluid.
        [XmlAttribute] public string FluidVersion { get; set; }

        [XmlIgnore]
        public EquationOfStateBase EquationOfStateBase
        {
            get { return EquationOfState.ToString().StartsWith("PR") ? EquationOfStateBase.PR : EquationOfStateBase.SRK; }
        }

        [XmlIgnore]
        public string EquationOfStateText
        {
            get { return EquationOfState.ToString().Replace("Peneloux", " Peneloux"); }
        }

        [XmlIgnore]
        public string PolarCompsModelText
        {
            get { return PolarCompsModel == PolarCompsModel.HuronVidal ? "Huron-Vidal" : PolarCompsModel.ToString(); }
        }

        [XmlIgnore]
        public string FluidIdTextForFluidIndicator
        {
            get { return FluidName + (IsCharacterized ? " (characterized)" : ""); }
        }

        public string FluidIdTextForOuput()
        {
            return "\"" + FluidName + "\"";
        }

        public void CopyIdentificationText(IFluidIdentificationText text)
        {
            FluidName = text.FluidName;
            FluidDescriptionText = text.FluidDescriptionText;
        }

        public FluidProperties Clone()
        {
            return (FluidProperties)MemberwiseClone();
        }
    }

    // The components a Common EoS group shares (amounts are not part of it).
    public class CommonEoSInfo
    {
        public CommonEoSInfo(EquationOfState equationOfState, IEnumerable<Component> components)
        {
            EquationOfState = equationOfState;
            Components = components.Select(c => new Component { Name = c.Name, MolarWeight = c.MolarWeight, Pseudo = c.Pseudo, FittedFor = c.FittedFor }).ToList();
        }

        public EquationOfState EquationOfState { get; private set; }
        public List<Component> Components { get; private set; }
    }

    // One fluid as stored in the database file.
    public class Fluid : IFluidUi
    {
        public Fluid()
        {
            Properties = new FluidProperties { FluidVersion = SoftwareVersions.SoftwareVersionAsNovaVersion.ToString(2) };
            Components = new List<Component>();
        }

        [XmlAttribute] public Guid Guid { get; set; }
        // Parent fluid (sub-fluid) or Common EoS group; Guid.Empty for a root fluid.
        [XmlAttribute] public Guid Parent { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool Temporary { get; set; }
        [XmlAttribute] public int Index { get; set; }
        public FluidProperties Properties { get; set; }
        [XmlElement("Component")] public List<Component> Components { get; set; }
        // Set by a characterization run of this session until the fluid has been added to a cache.
        [XmlIgnore] public Simulations.Interface.Model.Results.Basic.CharacterizationResult Characterization { get; set; }

        [XmlIgnore]
        public int NumberOfComponents
        {
            get { return Components.Count; }
        }

        [XmlIgnore]
        public bool HasOnlyDefinedComponents
        {
            get { return Components.All(c => !c.Pseudo); }
        }

        [XmlIgnore]
        public CommonEoSInfo CommonEoSInfo
        {
            get { return new CommonEoSInfo(Properties.EquationOfState, Components); }
        }

        public IFluidUi DeepClone()
        {
            var clone = (Fluid)MemberwiseClone();
            clone.Properties = Properties.Clone();
            clone.Components = Components.Select(c => c.Clone()).ToList();
            return clone;
        }

        // 0 when properties that matter for calculations and all components are equal.
        public int CompareTo(IFluidUi other)
        {
            if (other == null) return 1;
            var p = other.Properties;
            var same = p.EquationOfState == Properties.EquationOfState && p.PolarCompsModel == Properties.PolarCompsModel
                && p.IsPVTTuned == Properties.IsPVTTuned && p.IsViscosityTuned == Properties.IsViscosityTuned
                && other.Components.Count == Components.Count
                && Components.Zip(other.Components, (a, b) => a.Name == b.Name && a.MolePercent == b.MolePercent && a.MolarWeight == b.MolarWeight && a.Pseudo == b.Pseudo).All(x => x);
            return same ? 0 : string.CompareOrdinal(Properties.FluidName, p.FluidName) < 0 ? -1 : 1;
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return Properties.FluidName;
        }
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail
{
    public interface IBasicNode
    {
        Guid Guid { get; }
        string Name { get; }
        IBasicNode ParentNode { get; }
        IList<IBasicNode> ChildNodes { get; }
        bool HasChildNode { get; }
    }

    public interface IGroupNode : IBasicNode
    {
        // index -1 appends.
        void InsertChildNodes(IBasicNode[] nodes, int index);
    }

    public interface IFluidNode : IBasicNode
    {
        IFluidUi Fluid { get; }
        // The temporary characterized fluid when there is one, otherwise Fluid.
        IFluidUi CharacterizedFluid { get; }
        IFluidIdentificationText IdentificationText { get; }
        bool TemporaryFluid { get; }
        bool HasTemporaryCharFluid { get; }
        void SetTemporaryCharFluid(IFluidUi fluid, bool raiseEvent);
        bool CharacterizationPerformed { get; }
        bool CharacterizationFailed { get; }
        object CharacterizedResult { get; }
        object AdjustToSaturationPointResult { get; }
        bool HasMudChild { get; }
        bool IsValidFluidversion { get; }
        string FluidVersionComment { get; }
        // 1-based position among the project's permanent fluids.
        int SortedPositionIndex { get; }
    }
}

namespace Garnetra.SmartClient.Foundational.WorkArea.Interface.Model
{
    public class CurrentFluidChangedEventArgs : EventArgs
    {
        public CurrentFluidChangedEventArgs(bool onlyCharacterizedFluidChanged)
        {
            OnlyCharacterizedFluidChanged = onlyCharacterizedFluidChanged;
        }

        public bool OnlyCharacterizedFluidChanged { get; private set; }
    }

    public interface IFluidCache
    {
        // All nodes (fluids and groups).
        int Count { get; }
        int FluidCount { get; }
        // Top-level nodes in display order.
        IList<IBasicNode> RootNodes { get; }
        Guid CurrentFluidGuid { get; }
        IFluidUi CurrentFluid { get; }
        IFluidNode CurrentFluidNode { get; }
        IFluidUi GetFluid(Guid fluidGuid);
        IFluidNode GetFluidNode(Guid fluidGuid);
        IBasicNode GetNode(Guid guid);
        List<IFluidNode> GetFluidList();
        void SetCurrentFluid(Guid fluidGuid, bool onlyCharacterizedFluidChanged);
        void SetTemporaryCharFluid(Guid fluidGuid, IFluidUi characterizedFluid);
        IFluidNode SaveCharacterizedFluid(IFluidUi fluid, IFluidIdentificationText identificationText);
        void MakeFluidsPermanent(IEnumerable<IFluidNode> fluids);
        void DeleteNodes(IBasicNode[] nodes);
        void DuplicateFluids(Guid[] fluidGuids);
        void DuplicateGroup(IGroupNode group);
        void MoveNodes(IBasicNode[] sourceNodes, IBasicNode targetNode);
        void RenameGroup(IGroupNode group, string newName);
        void AddFluids(IBasicNode[] nodes, bool temporary);
        void UpdateLumpingSchemeOnFluidNodes(bool raiseEvent);
    }

    public interface IProject : IDisposable
    {
        Guid ID { get; }
        string Name { get; }
        FileInfo DatabaseFileInfo { get; }
        IFluidCache FluidCache { get; }
        bool OpenedAsReadOnly { get; }
        // Set when a change was made that a read-only database could not keep.
        bool ChangesToReadOnly { get; }
        // Flow simulation (Depowax) cases stored in the database.
        ICollection<string> FlowSimulationCache { get; }
        Database GetDatabase();
    }
}
