// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>Life-cycle status of a <see cref="WorkItem"/>.</summary>
    public enum WorkItemStatus
    {
        /// <summary>Created or deactivated.</summary>
        Inactive,
        /// <summary>Activated.</summary>
        Active,
        /// <summary>Terminated; can no longer be used.</summary>
        Terminated
    }

    /// <summary>
    /// A container of built items, child work items, services, workspaces, UI extension sites,
    /// commands and state; work items form a tree whose root is made with <c>new WorkItem()</c>.
    /// </summary>
    public class WorkItem
    {
        #region Fields

        private WorkItem _parent;
        private WorkItemStatus _status = WorkItemStatus.Inactive;
        private readonly EventTopicCollection _eventTopics;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a work item. Made directly (not by <see cref="WorkItemCollection.AddNew{T}"/>) it is a
        /// root: it owns the event broker (its creating thread is the UI thread) and a
        /// <see cref="WorkItemActivationService"/> registered as <see cref="IWorkItemActivationService"/>.
        /// </summary>
        public WorkItem()
        {
            bool isChild = Microsoft.Practices.ObjectBuilder.Builder.TakeChildFlag();
            Items = new ItemCollection(this);
            WorkItems = new WorkItemCollection(this);
            Services = new ServiceCollection(this);
            Workspaces = new WorkspaceCollection(this);
            UIExtensionSites = new UIExtensionSiteCollection(this);
            Commands = new CommandCollection(this);
            State = new State();
            if (!isChild)
            {
                _eventTopics = new EventTopicCollection();
                Services.Add<IWorkItemActivationService>(new WorkItemActivationService());
            }
        }

        #endregion

        #region Events

        /// <summary>Raised when the work item becomes active.</summary>
        public event EventHandler Activated;

        /// <summary>Raised when the work item stops being active.</summary>
        public event EventHandler Deactivated;

        #endregion

        #region Properties

        /// <summary>The parent work item (null for the root).</summary>
        public WorkItem Parent => _parent;

        /// <summary>The root of the tree this work item belongs to.</summary>
        public WorkItem RootWorkItem
        {
            get
            {
                WorkItem item = this;
                while (item._parent != null) item = item._parent;
                return item;
            }
        }

        /// <summary>Current status.</summary>
        public WorkItemStatus Status => _status;

        /// <summary>Objects built in (and owned by) this work item.</summary>
        public ItemCollection Items { get; }

        /// <summary>Child work items.</summary>
        public WorkItemCollection WorkItems { get; }

        /// <summary>Services, looked up in this work item then its parents.</summary>
        public ServiceCollection Services { get; }

        /// <summary>Workspaces by name, looked up in this work item then its parents.</summary>
        public WorkspaceCollection Workspaces { get; }

        /// <summary>UI extension sites by name, looked up in this work item then its parents.</summary>
        public UIExtensionSiteCollection UIExtensionSites { get; }

        /// <summary>Commands by name, looked up in this work item then its parents (created here when missing).</summary>
        public CommandCollection Commands { get; }

        /// <summary>Per-work-item state bag (null for absent keys).</summary>
        public State State { get; }

        /// <summary>The event topics of the whole work item tree (kept by the root).</summary>
        public EventTopicCollection EventTopics => RootWorkItem._eventTopics;

        #endregion

        #region Life cycle

        /// <summary>Runs the work item (does nothing here; see ControlledWorkItem).</summary>
        public virtual void Run()
        {
        }

        /// <summary>
        /// Makes this work item the active one: the previously active work item (with its descendants)
        /// is deactivated unless it is an ancestor or a descendant of this one; ancestors become active
        /// first. <see cref="Activated"/> is raised only by items that were not active.
        /// </summary>
        public void Activate()
        {
            if (_status == WorkItemStatus.Terminated)
                throw new InvalidOperationException("A terminated work item cannot be activated.");

            Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);

            var chain = new List<WorkItem>();
            for (WorkItem item = this; item != null; item = item._parent) chain.Insert(0, item);
            foreach (WorkItem item in chain)
            {
                if (item._status == WorkItemStatus.Inactive)
                {
                    item._status = WorkItemStatus.Active;
                    item.Activated?.Invoke(item, EventArgs.Empty);
                }
            }
        }

        /// <summary>Deactivates the active descendants, then this work item.</summary>
        public void Deactivate()
        {
            if (_status != WorkItemStatus.Active) return;
            foreach (WorkItem child in WorkItems.Snapshot()) child.Deactivate();
            _status = WorkItemStatus.Inactive;
            (Services.Get<IWorkItemActivationService>() as WorkItemActivationService)?.Release(this);
            Deactivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Terminates the children, deactivates this work item, tears down and disposes its items
        /// and removes it from its parent.
        /// </summary>
        public void Terminate()
        {
            if (_status == WorkItemStatus.Terminated) return;
            foreach (WorkItem child in WorkItems.Snapshot()) child.Terminate();
            Deactivate();
            (Services.Get<IWorkItemActivationService>() as WorkItemActivationService)?.Release(this);
            _status = WorkItemStatus.Terminated;
            Items.TearDown();
            _parent?.WorkItems.Remove(this);
        }

        #endregion

        #region Internals

        /// <summary>Called once the work item is built (ControlledWorkItem builds its controller).</summary>
        internal virtual void OnBuilt()
        {
        }

        internal void SetParent(WorkItem parent) => _parent = parent;

        /// <summary>True when this is <paramref name="other"/> or one of its ancestors.</summary>
        internal bool IsSelfOrAncestorOf(WorkItem other)
        {
            for (WorkItem item = other; item != null; item = item._parent)
                if (item == this) return true;
            return false;
        }

        #endregion
    }

    /// <summary>Per-work-item state: a thread-safe string-keyed bag; absent keys read as null.</summary>
    public class State
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>Gets (null when absent) or sets (null removes) a value.</summary>
        public object this[string key]
        {
            get { lock (_values) return _values.TryGetValue(key, out object value) ? value : null; }
            set
            {
                lock (_values)
                {
                    if (value == null) _values.Remove(key);
                    else _values[key] = value;
                }
            }
        }

        /// <summary>The keys that currently hold a value (a snapshot).</summary>
        public string[] Keys
        {
            get { lock (_values) return _values.Keys.ToArray(); }
        }
    }

    /// <summary>Base class of a CAB module; the program calls <see cref="Load"/> after building it.</summary>
    public class ModuleInit
    {
        /// <summary>Loads the module.</summary>
        public virtual void Load()
        {
        }
    }

    /// <summary>Marks a constructor parameter or property to be filled with a service (or the current WorkItem).</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public class ServiceDependencyAttribute : Attribute
    {
    }
}
