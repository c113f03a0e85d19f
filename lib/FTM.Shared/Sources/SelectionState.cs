using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.Sources
{
    /// <summary>Reads the selection that callers leave in work-item state before executing a command.</summary>
    internal static class SelectionState
    {
        /// <summary>The active work item of <paramref name="workItem"/>'s tree, or its root when there is none.</summary>
        public static WorkItem ActiveWorkItem(WorkItem workItem)
        {
            WorkItem root = workItem.RootWorkItem;
            WorkItem active = (root.Services.Get<IWorkItemActivationService>() as WorkItemActivationService)?.ActiveWorkItem;
            return active == null || active.Status == WorkItemStatus.Terminated ? root : active;
        }

        /// <summary>
        /// The value of <paramref name="key"/> in the active work item's state, else in its parents' up to the
        /// root: the first non-null one wins; null when none has it.
        /// </summary>
        public static object Find(WorkItem workItem, string key)
        {
            for (WorkItem item = ActiveWorkItem(workItem); item != null; item = item.Parent)
            {
                object value = item.State[key];
                if (value != null) return value;
            }
            return null;
        }
    }
}
