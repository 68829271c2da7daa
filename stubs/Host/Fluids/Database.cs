// Stand-in for the host program's fluid database: the .nfdb file (XML), its version rules, projects and fluid caches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Garnetra.SmartClient.Foundational.FluidRepository.Interface.Repository;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Repository.Interface.Enumerations;
using Garnetra.SmartClient.Foundational.Repository.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Constants;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework.Model;
using Garnetra.SmartClient.Utility.Common.General;

namespace Garnetra.SmartClient.Foundational.FluidRepository.Interface.Repository
{
    public class GroupRecord
    {
        [XmlAttribute] public Guid Guid { get; set; }
        // Parent fluid; Guid.Empty for a root group.
        [XmlAttribute] public Guid Parent { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int Index { get; set; }
    }

    // The database file: <FluidDatabase Version="3.0"> with Group, Fluid (Properties, Component) and FlowSimulation elements.
    [XmlRoot("FluidDatabase")]
    public class FluidDatabaseFile
    {
        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FluidDatabaseFile));

        public FluidDatabaseFile()
        {
            Version = SoftwareVersions.SoftwareVersionAsNovaVersion.ToString(2);
            Groups = new List<GroupRecord>();
            Fluids = new List<Fluid>();
            FlowSimulations = new List<string>();
        }

        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public Guid CurrentFluid { get; set; }
        [XmlElement("Group")] public List<GroupRecord> Groups { get; set; }
        [XmlElement("Fluid")] public List<Fluid> Fluids { get; set; }
        [XmlElement("FlowSimulation")] public List<string> FlowSimulations { get; set; }

        public Version GetVersion()
        {
            return new Version(Version);
        }

        public static FluidDatabaseFile Read(FileInfo file)
        {
            using (var stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var data = (FluidDatabaseFile)Serializer.Deserialize(stream);
                data.GetVersion();
                return data;
            }
        }

        public void Write(Stream stream)
        {
            stream.SetLength(0);
            stream.Position = 0;
            Serializer.Serialize(stream, this);
            stream.Flush();
        }
    }
}

namespace Garnetra.SmartClient.Foundational.WorkArea.Interface.Converters
{
    public static class DatabaseVersionConverter
    {
        public static DatabaseStatus ToStatus(Version database, Version client)
        {
            if (database.Major < 1) return DatabaseStatus.Unsupported;
            if (database.Major < client.Major) return DatabaseStatus.ToOld;
            if (database.Major > client.Major) return DatabaseStatus.NewerVersion;
            return database.Minor > client.Minor ? DatabaseStatus.ReadOnly : DatabaseStatus.Supported;
        }
    }
}

namespace Garnetra.SmartClient.Foundational.WorkArea.Interface.Constants
{
    public static class WorkAreaEventTopics
    {
        public const string ProjectListChanged = "ProjectListChanged";
        public const string CurrentProjectChanged = "CurrentProjectChanged";
        public const string CurrentFluidChanged = "CurrentFluidChanged";
        public const string FluidCacheChanged = "FluidCacheChanged";
        public const string UpdateRibbonProgressBar = "UpdateRibbonProgressBar";
        public const string SimulationSettingsChanged = "SimulationSettingsChanged";
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail
{
    public abstract class BasicNode : IBasicNode
    {
        protected BasicNode()
        {
            ChildNodes = new List<IBasicNode>();
        }

        public Guid Guid { get; internal set; }
        public abstract string Name { get; }
        public IBasicNode ParentNode { get; internal set; }
        public IList<IBasicNode> ChildNodes { get; private set; }

        public bool HasChildNode
        {
            get { return ChildNodes.Count > 0; }
        }

        public IEnumerable<IBasicNode> SelfAndDescendants()
        {
            return new[] { this }.Concat(ChildNodes.Cast<BasicNode>().SelectMany(c => c.SelfAndDescendants()));
        }
    }

    public class GroupNode : BasicNode, IGroupNode
    {
        public string GroupName { get; set; }

        public override string Name
        {
            get { return GroupName; }
        }

        public void InsertChildNodes(IBasicNode[] nodes, int index)
        {
            foreach (BasicNode node in nodes)
            {
                if (node.ParentNode != null) node.ParentNode.ChildNodes.Remove(node);
                node.ParentNode = this;
                ChildNodes.Insert(index < 0 || index > ChildNodes.Count ? ChildNodes.Count : index++, node);
            }
        }
    }

    public class FluidNode : BasicNode, IFluidNode
    {
        IFluidUi temporaryCharFluid;

        public FluidNode(Fluid fluid)
        {
            StoredFluid = fluid;
            Guid = fluid.Guid;
        }

        internal FluidCache Cache { get; set; }
        public Fluid StoredFluid { get; private set; }

        public override string Name
        {
            get { return StoredFluid.Properties.FluidName; }
        }

        public IFluidUi Fluid
        {
            get { return StoredFluid; }
        }

        public IFluidUi CharacterizedFluid
        {
            get { return temporaryCharFluid ?? StoredFluid; }
        }

        public IFluidIdentificationText IdentificationText
        {
            get { return StoredFluid.Properties; }
        }

        public bool TemporaryFluid
        {
            get { return StoredFluid.Temporary; }
        }

        public bool HasTemporaryCharFluid
        {
            get { return temporaryCharFluid != null; }
        }

        public void SetTemporaryCharFluid(IFluidUi fluid, bool raiseEvent)
        {
            temporaryCharFluid = fluid;
            if (raiseEvent && Cache != null)
                Cache.FireCurrentFluidChanged(true);
        }

        public bool CharacterizationPerformed
        {
            get { return StoredFluid.Characterization != null; }
        }

        public bool CharacterizationFailed
        {
            get { return StoredFluid.Components.Count == 0; }
        }

        public object CharacterizedResult
        {
            get { return StoredFluid.Characterization; }
        }

        public object AdjustToSaturationPointResult
        {
            get { return StoredFluid.Characterization == null ? null : StoredFluid.Characterization.Components; }
        }

        public bool HasMudChild
        {
            get { return ChildNodes.OfType<FluidNode>().Any(c => c.StoredFluid.Properties.Mud); }
        }

        public bool IsValidFluidversion
        {
            get { return FluidVersion.Major <= SoftwareVersions.SoftwareVersionAsNovaVersion.Major; }
        }

        public string FluidVersionComment
        {
            get
            {
                return IsValidFluidversion ? string.Empty
                    : string.Format("The fluid was saved by version {0} and cannot be loaded by version {1}.", FluidVersion, SoftwareVersions.SoftwareVersionAsNovaVersion);
            }
        }

        Version FluidVersion
        {
            get
            {
                Version version;
                return Version.TryParse(StoredFluid.Properties.FluidVersion, out version) ? version : SoftwareVersions.SoftwareVersionAsNovaVersion;
            }
        }

        public int SortedPositionIndex
        {
            get { return Cache == null ? 0 : Cache.GetFluidList().Where(f => !f.TemporaryFluid).ToList().IndexOf(this) + 1; }
        }
    }
}

namespace Garnetra.SmartClient.Foundational.WorkArea.Interface.Services
{
    public class Project : IProject
    {
        readonly DatabaseInformation information;
        FileStream heldStream;

        // A writable project with keepOpen holds the file (locked) until it is disposed.
        internal Project(WorkAreaService service, FileInfo file, bool readOnlyMode, ReadOnly access, bool keepOpen, bool lockFile)
        {
            Service = service;
            ID = Guid.NewGuid();
            DatabaseFileInfo = file;
            information = service.GetDatabaseStatus(file);
            var readable = information.Status != DatabaseStatus.Exception && information.Status != DatabaseStatus.Locked;
            var data = readable ? FluidDatabaseFile.Read(file) : new FluidDatabaseFile();
            OpenedAsReadOnly = readOnlyMode || file.IsReadOnly;
            if (readable && keepOpen)
            {
                if (OpenedAsReadOnly)
                {
                    heldStream = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                else
                {
                    heldStream = file.Open(FileMode.Open, FileAccess.ReadWrite, access == ReadOnly.FullAccess ? FileShare.None : FileShare.Read);
                    if (lockFile) heldStream.Lock(0, LockLength);
                }
            }
            Name = data.Name ?? Path.GetFileNameWithoutExtension(file.Name);
            FlowSimulationCache = data.FlowSimulations;
            Cache = new FluidCache(this, data);
        }

        internal const long LockLength = long.MaxValue / 2;

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public FileInfo DatabaseFileInfo { get; private set; }
        public bool OpenedAsReadOnly { get; private set; }
        public bool ChangesToReadOnly { get; private set; }
        public ICollection<string> FlowSimulationCache { get; private set; }
        internal FluidCache Cache { get; private set; }
        internal WorkAreaService Service { get; private set; }

        public IFluidCache FluidCache
        {
            get { return Cache; }
        }

        public Database GetDatabase()
        {
            return new Database(OpenedAsReadOnly, information);
        }

        // Writes the fluids; a read-only project only notes that it has changes it cannot keep.
        internal void Save()
        {
            if (OpenedAsReadOnly)
            {
                ChangesToReadOnly = true;
                return;
            }
            var data = Cache.ToFile();
            data.Name = Name;
            data.FlowSimulations = FlowSimulationCache.ToList();
            if (heldStream != null)
            {
                data.Write(heldStream);
                return;
            }
            using (var stream = DatabaseFileInfo.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            {
                data.Write(stream);
            }
        }

        public void Dispose()
        {
            if (heldStream == null) return;
            heldStream.Dispose();
            heldStream = null;
        }
    }

    public class FluidCache : IFluidCache
    {
        readonly Project project;
        readonly List<IBasicNode> roots = new List<IBasicNode>();
        Guid currentFluidGuid;

        internal FluidCache(Project project, FluidDatabaseFile data)
        {
            this.project = project;
            var nodes = data.Groups.Select(g => new { g.Index, g.Parent, Node = (BasicNode)new GroupNode { Guid = g.Guid, GroupName = g.Name } })
                .Concat(data.Fluids.Select(f => new { f.Index, f.Parent, Node = (BasicNode)new FluidNode(f) { Cache = this } }))
                .OrderBy(n => n.Index).ToList();
            var byGuid = nodes.ToDictionary(n => n.Node.Guid, n => n.Node);
            foreach (var n in nodes)
            {
                BasicNode parent;
                Place(n.Node, byGuid.TryGetValue(n.Parent, out parent) ? parent : null, -1);
            }
            currentFluidGuid = GetFluidNode(data.CurrentFluid) != null ? data.CurrentFluid : Guid.Empty;
        }

        IEnumerable<BasicNode> AllNodes
        {
            get { return roots.Cast<BasicNode>().SelectMany(r => r.SelfAndDescendants()).Cast<BasicNode>(); }
        }

        public int Count
        {
            get { return AllNodes.Count(); }
        }

        public int FluidCount
        {
            get { return GetFluidList().Count; }
        }

        public IList<IBasicNode> RootNodes
        {
            get { return roots; }
        }

        public Guid CurrentFluidGuid
        {
            get { return currentFluidGuid; }
        }

        public IFluidNode CurrentFluidNode
        {
            get { return GetFluidNode(currentFluidGuid); }
        }

        public IFluidUi CurrentFluid
        {
            get { return CurrentFluidNode == null ? null : CurrentFluidNode.Fluid; }
        }

        public IBasicNode GetNode(Guid guid)
        {
            return AllNodes.FirstOrDefault(n => n.Guid == guid);
        }

        public IFluidNode GetFluidNode(Guid fluidGuid)
        {
            return GetNode(fluidGuid) as IFluidNode;
        }

        public IFluidUi GetFluid(Guid fluidGuid)
        {
            var node = GetFluidNode(fluidGuid);
            return node == null ? null : node.Fluid;
        }

        public List<IFluidNode> GetFluidList()
        {
            return AllNodes.OfType<IFluidNode>().ToList();
        }

        public void SetCurrentFluid(Guid fluidGuid, bool onlyCharacterizedFluidChanged)
        {
            currentFluidGuid = GetFluidNode(fluidGuid) != null ? fluidGuid : Guid.Empty;
            FireCurrentFluidChanged(onlyCharacterizedFluidChanged);
        }

        public void SetTemporaryCharFluid(Guid fluidGuid, IFluidUi characterizedFluid)
        {
            var node = GetFluidNode(fluidGuid);
            if (node != null) node.SetTemporaryCharFluid(characterizedFluid, true);
        }

        // Stores a copy of the fluid (or of its node's temporary characterized fluid) as a permanent sub-fluid of that node.
        public IFluidNode SaveCharacterizedFluid(IFluidUi fluid, IFluidIdentificationText identificationText)
        {
            var source = (FluidNode)GetFluidNode(fluid.Guid);
            var original = source != null ? source.CharacterizedFluid : fluid;
            var copy = CloneFluid((Fluid)original, original.Properties.FluidName);
            copy.Temporary = false;
            copy.Properties.IsCharacterized = true;
            if (identificationText != null) copy.Properties.CopyIdentificationText(identificationText);
            if (source != null) source.SetTemporaryCharFluid(null, false);
            var node = new FluidNode(copy) { Cache = this };
            Place(node, source, -1);
            Changed(new[] { copy.Guid });
            return node;
        }

        public void MakeFluidsPermanent(IEnumerable<IFluidNode> fluids)
        {
            var changed = fluids.OfType<FluidNode>().Where(f => f.TemporaryFluid).ToList();
            if (changed.Count == 0) return;
            changed.ForEach(f => f.StoredFluid.Temporary = false);
            Changed(changed.Select(f => f.Guid));
        }

        public void DeleteNodes(IBasicNode[] nodes)
        {
            Changed(Remove(nodes, true));
        }

        // Removes the nodes (a group with its members); kept children move to the nearest kept ancestor.
        IEnumerable<Guid> Remove(IEnumerable<IBasicNode> nodes, bool tempChildrenBecomePermanent)
        {
            var set = nodes.Concat(nodes.OfType<GroupNode>().SelectMany(g => g.ChildNodes)).Distinct().Cast<BasicNode>().ToList();
            foreach (var node in set)
            {
                Detach(node);
                foreach (BasicNode child in node.ChildNodes.ToList().Where(c => !set.Contains(c)))
                {
                    var parent = node.ParentNode;
                    while (parent != null && set.Contains(parent)) parent = parent.ParentNode;
                    Place(child, (BasicNode)parent, -1);
                    if (tempChildrenBecomePermanent && child is FluidNode) ((FluidNode)child).StoredFluid.Temporary = false;
                }
            }
            if (set.Any(n => n.Guid == currentFluidGuid)) SetCurrentFluid(Guid.Empty, false);
            return set.Select(n => n.Guid).ToList();
        }

        public void DuplicateFluids(Guid[] fluidGuids)
        {
            var added = new List<Guid>();
            foreach (var node in fluidGuids.Select(GetFluidNode).OfType<FluidNode>().ToList())
            {
                var copy = CloneFluid(node.StoredFluid, node.Name + " - Copy");
                Place(new FluidNode(copy) { Cache = this }, (BasicNode)node.ParentNode, Siblings(node).IndexOf(node) + 1);
                added.Add(copy.Guid);
            }
            Changed(added);
        }

        public void DuplicateGroup(IGroupNode group)
        {
            var copy = new GroupNode { Guid = Guid.NewGuid(), GroupName = group.Name + " - Copy" };
            Place(copy, null, roots.IndexOf(group) + 1);
            foreach (FluidNode member in group.ChildNodes.OfType<FluidNode>())
            {
                Place(new FluidNode(CloneFluid(member.StoredFluid, member.Name)) { Cache = this }, copy, -1);
            }
            Changed(copy.SelfAndDescendants().Select(n => n.Guid));
        }

        // A node dropped on a member of a group joins the group, otherwise it goes under the target.
        public void MoveNodes(IBasicNode[] sourceNodes, IBasicNode targetNode)
        {
            var destination = (BasicNode)(targetNode.ParentNode is IGroupNode ? targetNode.ParentNode : targetNode);
            var moved = sourceNodes.Cast<BasicNode>().Where(n => !n.SelfAndDescendants().Contains(destination)).ToList();
            moved.ForEach(n => Place(n, destination, -1));
            Changed(moved.Select(n => n.Guid));
        }

        public void RenameGroup(IGroupNode group, string newName)
        {
            ((GroupNode)group).GroupName = newName;
            Changed(new[] { group.Guid });
        }

        // Nodes already inserted under a node of this cache stay there; others become root nodes.
        public void AddFluids(IBasicNode[] nodes, bool temporary)
        {
            foreach (var node in nodes.OfType<FluidNode>())
            {
                node.Cache = this;
                node.StoredFluid.Temporary = temporary;
                if (node.ParentNode == null) Place(node, null, -1);
            }
            Changed(nodes.Select(n => n.Guid));
            // A characterization's outputs are shown once, by the subscribers of the event above.
            nodes.OfType<FluidNode>().ToList().ForEach(n => n.StoredFluid.Characterization = null);
        }

        // The nodes show no lumping scheme here, so only the fluids' nodes are refreshed.
        public void UpdateLumpingSchemeOnFluidNodes(bool raiseEvent)
        {
            if (raiseEvent && FluidCount > 0) Fire(GetFluidList().Select(f => f.Guid));
        }

        // A stored fluid that was edited is written; an edited temporary characterized fluid only changes the current fluid.
        internal void FluidEdited(IFluidUi fluid)
        {
            var node = GetFluidNode(fluid.Guid);
            if (node == null) return;
            if (node.Fluid == fluid)
                Changed(new[] { fluid.Guid });
            else
                FireCurrentFluidChanged(true);
        }

        // Copies fluids into this cache (new guids where taken); sub-fluid and group relations are kept where possible.
        internal void CopyIn(IEnumerable<IBasicNode> nodes)
        {
            var sources = nodes.OfType<FluidNode>().Distinct().ToList();
            var copies = sources.ToDictionary(s => s.Guid, s => new FluidNode(CloneFluid(s.StoredFluid, s.Name, GetNode(s.Guid) == null ? s.Guid : Guid.NewGuid())) { Cache = this });
            foreach (var source in sources)
            {
                BasicNode parent = null;
                var group = source.ParentNode as GroupNode;
                if (source.ParentNode != null && copies.ContainsKey(source.ParentNode.Guid))
                {
                    parent = copies[source.ParentNode.Guid];
                }
                else if (group != null)
                {
                    parent = GetNode(group.Guid) as GroupNode;
                    if (parent == null) Place(parent = new GroupNode { Guid = group.Guid, GroupName = group.GroupName }, null, -1);
                }
                var copy = copies[source.Guid];
                copy.StoredFluid.Temporary = false;
                Place(copy, parent, -1);
            }
            Changed(copies.Values.Select(c => c.Guid));
        }

        // Drops the temporary fluids (their permanent children move up) and writes the file.
        internal void DropTemporaryFluids()
        {
            Remove(GetFluidList().Where(f => f.TemporaryFluid).ToList(), false);
            project.Save();
        }

        internal FluidDatabaseFile ToFile()
        {
            var data = new FluidDatabaseFile { CurrentFluid = currentFluidGuid };
            var index = 0;
            foreach (var node in AllNodes)
            {
                var group = node as GroupNode;
                if (group != null)
                {
                    data.Groups.Add(new GroupRecord { Guid = group.Guid, Parent = node.ParentNode == null ? Guid.Empty : node.ParentNode.Guid, Name = group.GroupName, Index = index++ });
                    continue;
                }
                var fluid = ((FluidNode)node).StoredFluid;
                fluid.Parent = node.ParentNode == null ? Guid.Empty : node.ParentNode.Guid;
                fluid.Index = index++;
                data.Fluids.Add(fluid);
            }
            return data;
        }

        Fluid CloneFluid(Fluid fluid, string name, Guid? guid = null)
        {
            var copy = (Fluid)fluid.DeepClone();
            copy.Guid = guid ?? Guid.NewGuid();
            copy.Properties.FluidName = name;
            return copy;
        }

        IList<IBasicNode> Siblings(IBasicNode node)
        {
            return node.ParentNode == null ? roots : node.ParentNode.ChildNodes;
        }

        void Detach(BasicNode node)
        {
            Siblings(node).Remove(node);
        }

        void Place(BasicNode node, BasicNode parent, int index)
        {
            Detach(node);
            node.ParentNode = parent;
            var list = Siblings(node);
            list.Insert(index < 0 || index > list.Count ? list.Count : index, node);
        }

        void Changed(IEnumerable<Guid> affected)
        {
            var list = affected.ToList();
            project.Save();
            Fire(list);
        }

        void Fire(IEnumerable<Guid> affected)
        {
            project.Service.Fire(WorkAreaEventTopics.FluidCacheChanged, this, new FluidCacheEventArgs(affected));
        }

        internal void FireCurrentFluidChanged(bool onlyCharacterizedFluidChanged)
        {
            project.Service.Fire(WorkAreaEventTopics.CurrentFluidChanged, this, new CurrentFluidChangedEventArgs(onlyCharacterizedFluidChanged));
        }
    }
}
