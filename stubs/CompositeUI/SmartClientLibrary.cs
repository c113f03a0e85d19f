// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.SmartClient.Library
{
    /// <summary>Base of an MVP presenter built by the work item that owns its view.</summary>
    public abstract class Presenter<TView> : IDisposable, IBuilderAware
    {
        private TView _view;
        private bool _disposed;

        /// <summary>The work item the presenter was built in (injected before any other member).</summary>
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <summary>The view; setting it calls <see cref="OnViewSet"/>.</summary>
        public TView View
        {
            get => _view;
            set
            {
                _view = value;
                OnViewSet();
            }
        }

        /// <summary>Called after <see cref="View"/> is set.</summary>
        protected virtual void OnViewSet()
        {
        }

        /// <summary>Called once the presenter is built (injected and wired).</summary>
        public virtual void OnBuiltUp(string id)
        {
        }

        /// <summary>Called when its work item terminates, before disposal.</summary>
        public virtual void OnTearingDown()
        {
        }

        /// <summary>Disposes the presenter (once).</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases resources.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>Base of the controller of a <see cref="ControlledWorkItem{TController}"/>.</summary>
    public abstract class WorkItemController
    {
        /// <summary>The controlled work item.</summary>
        public WorkItem WorkItem { get; internal set; }

        /// <summary>Runs the controller (called by the work item's Run).</summary>
        public virtual void Run()
        {
        }
    }

    /// <summary>A work item that builds a controller of type <typeparamref name="TController"/> and runs it.</summary>
    public class ControlledWorkItem<TController> : WorkItem where TController : WorkItemController
    {
        private TController _controller;

        /// <summary>The controller (built, with this work item as its WorkItem, when this work item is built).</summary>
        public TController Controller => _controller;

        /// <summary>Runs the controller.</summary>
        public override void Run() => _controller.Run();

        internal override void OnBuilt() => _controller = Items.AddNew<TController>();
    }

    /// <summary>Keeps track of the active work item.</summary>
    public interface IWorkItemActivationService
    {
        /// <summary>
        /// Called by WorkItem.Activate: records <paramref name="item"/> as the active work item and
        /// deactivates the previous one unless it is an ancestor or a descendant of it.
        /// </summary>
        void ChangeStatus(WorkItem item);
    }

    /// <summary>The activation service every root work item registers.</summary>
    public class WorkItemActivationService : IWorkItemActivationService
    {
        private readonly object _sync = new object();
        private WorkItem _activeWorkItem;

        /// <summary>The most recently activated work item (its parent once it is deactivated or terminated).</summary>
        public WorkItem ActiveWorkItem
        {
            get { lock (_sync) return _activeWorkItem; }
        }

        /// <inheritdoc/>
        public void ChangeStatus(WorkItem item)
        {
            WorkItem previous = ActiveWorkItem;
            if (previous != null && previous != item && previous.Status == WorkItemStatus.Active
                && !previous.IsSelfOrAncestorOf(item) && !item.IsSelfOrAncestorOf(previous))
            {
                // Deactivate the previous item's branch up to (not including) the common ancestor.
                WorkItem top = previous;
                while (top.Parent != null && !top.Parent.IsSelfOrAncestorOf(item)) top = top.Parent;
                top.Deactivate();
            }
            lock (_sync) _activeWorkItem = item;
        }

        /// <summary>When the active work item lies in <paramref name="item"/>'s subtree, falls back to item's parent.</summary>
        internal void Release(WorkItem item)
        {
            lock (_sync)
                if (_activeWorkItem != null && item.IsSelfOrAncestorOf(_activeWorkItem))
                    _activeWorkItem = item.Parent;
        }
    }
}
