// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    #region Items

    /// <summary>The objects built in a work item; they are torn down when it terminates.</summary>
    public class ItemCollection
    {
        private sealed class Entry
        {
            public string Id;
            public object Item;
            public List<Action> Undo;
        }

        private readonly WorkItem _owner;
        private readonly List<Entry> _entries = new List<Entry>();

        internal ItemCollection(WorkItem owner) => _owner = owner;

        /// <summary>Builds a <typeparamref name="T"/> in this work item (injection, events, commands, OnBuiltUp) and keeps it.</summary>
        public T AddNew<T>(string id = null) => (T)Builder.Build(typeof(T), _owner, id);

        internal void EnsureFreeId(string id)
        {
            lock (_entries)
                if (_entries.Any(e => e.Id == id))
                    throw new ArgumentException($"An item with id '{id}' already exists in the work item.", nameof(id));
        }

        internal void Add(string id, object item, List<Action> undo)
        {
            lock (_entries) _entries.Add(new Entry { Id = id, Item = item, Undo = undo });
        }

        /// <summary>Newest first: OnTearingDown and unwiring of every item, then Dispose.</summary>
        internal void TearDown()
        {
            Entry[] entries;
            lock (_entries)
            {
                entries = _entries.AsEnumerable().Reverse().ToArray();
                _entries.Clear();
            }
            foreach (Entry entry in entries)
            {
                (entry.Item as IBuilderAware)?.OnTearingDown();
                foreach (Action undo in entry.Undo) undo();
            }
            foreach (Entry entry in entries)
            {
                if (entry.Item is Control control && control.IsDisposed) continue;
                (entry.Item as IDisposable)?.Dispose();
            }
        }
    }

    #endregion

    #region Child work items

    /// <summary>The child work items of a work item, by id.</summary>
    public class WorkItemCollection
    {
        private readonly WorkItem _owner;
        private readonly List<KeyValuePair<string, WorkItem>> _children = new List<KeyValuePair<string, WorkItem>>();

        internal WorkItemCollection(WorkItem owner) => _owner = owner;

        /// <summary>Creates a child work item of type <typeparamref name="T"/>, builds it and returns it.</summary>
        public T AddNew<T>(string id = null) where T : WorkItem
        {
            id = id ?? Guid.NewGuid().ToString();
            lock (_children)
                if (_children.Any(c => c.Key == id))
                    throw new ArgumentException($"A work item with id '{id}' already exists.", nameof(id));

            var child = (T)Builder.Construct(typeof(T), _owner, isChildWorkItem: true);
            child.SetParent(_owner);
            lock (_children) _children.Add(new KeyValuePair<string, WorkItem>(id, child));
            Builder.BuildUp(child, child, id, keep: false);
            child.OnBuilt();
            return child;
        }

        /// <summary>The child with this id, or null.</summary>
        public WorkItem Get(string id)
        {
            lock (_children) return _children.FirstOrDefault(c => c.Key == id).Value;
        }

        internal WorkItem[] Snapshot()
        {
            lock (_children) return _children.Select(c => c.Value).ToArray();
        }

        internal void Remove(WorkItem child)
        {
            lock (_children) _children.RemoveAll(c => c.Value == child);
        }
    }

    #endregion

    #region Services

    /// <summary>Services by type; lookups go from the work item up to the root.</summary>
    public class ServiceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner) => _owner = owner;

        /// <summary>Registers (or replaces) the service of type <typeparamref name="TService"/> in this work item.</summary>
        public void Add<TService>(TService serviceInstance)
        {
            if (serviceInstance == null) throw new ArgumentNullException(nameof(serviceInstance));
            lock (_services) _services[typeof(TService)] = serviceInstance;
        }

        /// <summary>
        /// The service of type <typeparamref name="TService"/> from this work item or the nearest parent
        /// that has it; null when missing, or an exception when <paramref name="ensureExists"/>.
        /// </summary>
        public TService Get<TService>(bool ensureExists = false) => (TService)Get(typeof(TService), ensureExists);

        internal object Get(Type serviceType, bool ensureExists)
        {
            for (WorkItem item = _owner; item != null; item = item.Parent)
            {
                object found = item.Services.Find(serviceType);
                if (found != null) return found;
            }
            if (ensureExists)
                throw new InvalidOperationException($"The service '{serviceType.FullName}' is not available.");
            return null;
        }

        /// <summary>Registered under exactly that type, else any registered instance of that type.</summary>
        private object Find(Type serviceType)
        {
            lock (_services)
            {
                if (_services.TryGetValue(serviceType, out object service)) return service;
                return _services.Values.FirstOrDefault(serviceType.IsInstanceOfType);
            }
        }
    }

    #endregion

    #region Workspaces

    /// <summary>Workspaces by name; lookups go from the work item up to the root.</summary>
    public class WorkspaceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, IWorkspace> _workspaces = new Dictionary<string, IWorkspace>();

        internal WorkspaceCollection(WorkItem owner) => _owner = owner;

        /// <summary>Registers (or replaces) a workspace under a name in this work item.</summary>
        public void Add(IWorkspace workspace, string name)
        {
            if (workspace == null) throw new ArgumentNullException(nameof(workspace));
            lock (_workspaces) _workspaces[name] = workspace;
        }

        /// <summary>The workspace of that name here or in the nearest parent; throws when missing.</summary>
        public IWorkspace this[string name]
        {
            get
            {
                for (WorkItem item = _owner; item != null; item = item.Parent)
                    lock (item.Workspaces._workspaces)
                        if (item.Workspaces._workspaces.TryGetValue(name, out IWorkspace workspace)) return workspace;
                throw new KeyNotFoundException($"No workspace named '{name}' is registered.");
            }
        }
    }

    #endregion

    #region UI extension sites

    /// <summary>UI extension sites by name; lookups go from the work item up to the root.</summary>
    public class UIExtensionSiteCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, UIExtensionSite> _sites = new Dictionary<string, UIExtensionSite>();

        internal UIExtensionSiteCollection(WorkItem owner) => _owner = owner;

        /// <summary>Registers a ToolStrip, MenuStrip or ToolStripMenuItem as a site under a name.</summary>
        public void RegisterSite(string name, object site)
        {
            if (!(site is ToolStrip) && !(site is ToolStripDropDownItem))
                throw new ArgumentException("A site must be a ToolStrip, MenuStrip or ToolStripMenuItem.", nameof(site));
            lock (_sites) _sites[name] = new UIExtensionSite(site);
        }

        /// <summary>The site of that name here or in the nearest parent; throws when missing.</summary>
        public UIExtensionSite this[string name]
        {
            get
            {
                for (WorkItem item = _owner; item != null; item = item.Parent)
                    lock (item.UIExtensionSites._sites)
                        if (item.UIExtensionSites._sites.TryGetValue(name, out UIExtensionSite site)) return site;
                throw new KeyNotFoundException($"No UI extension site named '{name}' is registered.");
            }
        }
    }

    /// <summary>A place (tool strip, menu strip or menu item) where modules add their tool strip items.</summary>
    public class UIExtensionSite
    {
        private readonly object _site;

        internal UIExtensionSite(object site) => _site = site;

        /// <summary>Appends a ToolStripItem (moving it from another strip if needed) and returns it.</summary>
        public TElement Add<TElement>(TElement element)
        {
            if (!(element is ToolStripItem item))
                throw new ArgumentException("Only ToolStripItems can be added to a UI extension site.", nameof(element));
            ToolStripItemCollection target = _site is ToolStripDropDownItem dropDown
                ? dropDown.DropDownItems
                : ((ToolStrip)_site).Items;
            if (item.Owner != null && !ReferenceEquals(item.Owner.Items, target))
                item.Owner.Items.Remove(item);
            target.Add(item);
            return element;
        }
    }

    #endregion
}
