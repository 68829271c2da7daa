// Working replacement of CAB's work item, its collections and the object builder behind them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    public abstract class ModuleInit
    {
        public virtual void Load()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class ServiceDependencyAttribute : Attribute
    {
    }

    public class WorkItem
    {
        readonly Dictionary<object, List<Action>> unwirers = new Dictionary<object, List<Action>>();
        readonly WorkspaceCollection workspaces = new WorkspaceCollection();
        readonly UIExtensionSiteCollection sites = new UIExtensionSiteCollection();
        readonly NamedCollection<Command> commands = new NamedCollection<Command>();
        readonly NamedCollection<EventTopic> topics = new NamedCollection<EventTopic>();

        public WorkItem()
        {
            Items = new ItemCollection(this);
            WorkItems = new WorkItemCollection(this);
        }

        WorkItem parent;
        public WorkItem RootWorkItem { get { return parent == null ? this : parent.RootWorkItem; } }
        public ItemCollection Items { get; private set; }
        public WorkItemCollection WorkItems { get; private set; }
        public WorkspaceCollection Workspaces { get { return RootWorkItem.workspaces; } }
        public UIExtensionSiteCollection UIExtensionSites { get { return RootWorkItem.sites; } }
        public NamedCollection<Command> Commands { get { return RootWorkItem.commands; } }
        public NamedCollection<EventTopic> EventTopics { get { return RootWorkItem.topics; } }

        /// <summary>Called once the work item is built and placed under its parent.</summary>
        protected virtual void OnBuiltUp()
        {
        }

        internal void SetParent(WorkItem parent)
        {
            this.parent = parent;
            Inject(this);
            OnBuiltUp();
        }

        internal object Construct(Type type)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var ctors = type.GetConstructors(all);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), true))
                ?? ctors.FirstOrDefault(c => c.GetParameters().Length == 0);
            if (ctor == null)
                throw new InvalidOperationException("No usable constructor on " + type);
            return Call(() => ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray()));
        }

        /// <summary>
        /// In this stub, services are looked up among the Items of this work item and its
        /// ancestors, and a miss gives null. CAB keeps services in a separate Services collection.
        /// </summary>
        internal object Resolve(Type type)
        {
            if (type.IsInstanceOfType(this))
                return this;
            for (var w = this; w != null; w = w.parent)
            {
                var found = w.Items.Values.FirstOrDefault(type.IsInstanceOfType);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal void Inject(object item)
        {
            var type = item.GetType();
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (p.IsDefined(typeof(CreateNewAttribute), true))
                    p.SetValue(item, Items.AddNew(p.PropertyType, Guid.NewGuid().ToString()), null);
                else if (p.IsDefined(typeof(ServiceDependencyAttribute), true))
                    p.SetValue(item, Resolve(p.PropertyType), null);
            }
            var undo = new List<Action>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    foreach (EventSubscriptionAttribute a in m.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                    {
                        var topic = EventTopics[a.Topic];
                        topic.AddSubscription(item, m, a.ThreadOption);
                        undo.Add(() => topic.RemoveSubscriptions(item));
                    }
                    foreach (CommandHandlerAttribute a in m.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
                    {
                        var command = Commands[a.CommandName];
                        var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), item, m);
                        command.ExecuteAction += handler;
                        undo.Add(() => command.ExecuteAction -= handler);
                    }
                }
            }
            if (undo.Count > 0)
                unwirers[item] = undo;
        }

        internal void Unwire(object item)
        {
            List<Action> undo;
            if (unwirers.TryGetValue(item, out undo))
            {
                unwirers.Remove(item);
                undo.ForEach(a => a());
            }
        }

        internal static object Call(Func<object> f)
        {
            try
            {
                return f();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public class ItemCollection
    {
        readonly WorkItem owner;
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        internal ItemCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        internal IEnumerable<object> Values { get { return items.Values.ToList(); } }
        public object this[string id]
        {
            get
            {
                object item;
                return items.TryGetValue(id, out item) ? item : null;
            }
        }

        public T AddNew<T>()
        {
            return AddNew<T>(Guid.NewGuid().ToString());
        }

        public T AddNew<T>(string id)
        {
            return (T)AddNew(typeof(T), id);
        }

        internal object AddNew(Type type, string id)
        {
            var item = owner.Construct(type);
            Add(item, id);
            return item;
        }

        public void Add(object item, string id)
        {
            if (items.ContainsKey(id))
                throw new ArgumentException("An item with id '" + id + "' already exists.");
            items.Add(id, item);
            var component = item as IComponent;
            if (component != null)
                component.Disposed += (s, e) => Remove(item);
            owner.Inject(item);
        }

        public T Get<T>(string id)
        {
            return this[id] is T item ? item : default(T);
        }

        public ICollection<T> FindByType<T>()
        {
            return items.Values.OfType<T>().ToList();
        }

        public void Remove(object item)
        {
            foreach (var key in items.Where(p => p.Value == item).Select(p => p.Key).ToList())
                items.Remove(key);
            owner.Unwire(item);
        }
    }

    public class WorkItemCollection
    {
        readonly WorkItem owner;

        internal WorkItemCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// In this stub the child is parented but not kept in this collection, unlike CAB, where
        /// WorkItems holds every child work item.
        /// </summary>
        public T AddNew<T>() where T : WorkItem
        {
            var child = (T)Activator.CreateInstance(typeof(T), true);
            child.SetParent(owner);
            return child;
        }
    }

    /// <summary>Named objects (commands, event topics) created on first use.</summary>
    public class NamedCollection<T> where T : new()
    {
        readonly Dictionary<string, T> map = new Dictionary<string, T>();

        public T this[string name]
        {
            get
            {
                lock (map)
                {
                    T value;
                    if (!map.TryGetValue(name, out value))
                        map[name] = value = new T();
                    return value;
                }
            }
        }
    }

    public class WorkspaceCollection
    {
        readonly Dictionary<string, IWorkspace> map = new Dictionary<string, IWorkspace>();

        public IWorkspace this[string name] { get { return map[name]; } }

        public void Add(IWorkspace workspace, string name)
        {
            map[name] = workspace;
        }

        internal IEnumerable<IWorkspace> All { get { return map.Values; } }
    }

    public class UIExtensionSiteCollection
    {
        readonly Dictionary<string, UIExtensionSite> map = new Dictionary<string, UIExtensionSite>();

        public UIExtensionSite this[string name] { get { return map[name]; } }

        public void RegisterSite(string name, IUIElementAdapter adapter)
        {
            map[name] = new UIExtensionSite(adapter);
        }
    }
}
