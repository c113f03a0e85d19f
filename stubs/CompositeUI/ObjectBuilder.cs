// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library;

namespace Microsoft.Practices.ObjectBuilder
{
    /// <summary>Marks the constructor the builder uses.</summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectionConstructorAttribute : Attribute
    {
    }

    /// <summary>Marks a property that receives a newly built object (built fully before it is set).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CreateNewAttribute : Attribute
    {
    }

    /// <summary>Objects told when they have been built and when they are torn down (presenters).</summary>
    internal interface IBuilderAware
    {
        void OnBuiltUp(string id);
        void OnTearingDown();
    }

    /// <summary>
    /// Builds objects inside a work item: constructor and property injection, event-broker and
    /// command wiring, workspace registration, OnBuiltUp.
    /// </summary>
    internal static class Builder
    {
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        [ThreadStatic] private static bool _constructingChild;

        /// <summary>Read and clear by the WorkItem constructor: true when built as a child work item.</summary>
        internal static bool TakeChildFlag()
        {
            bool value = _constructingChild;
            _constructingChild = false;
            return value;
        }

        /// <summary>Creates, builds up and keeps an object of <paramref name="type"/> in <paramref name="workItem"/>.</summary>
        internal static object Build(Type type, WorkItem workItem, string id)
        {
            id = id ?? Guid.NewGuid().ToString();
            workItem.Items.EnsureFreeId(id);
            return BuildUp(Construct(type, workItem, isChildWorkItem: false), workItem, id, keep: true);
        }

        /// <summary>
        /// Calls the [InjectionConstructor] (else the only, else the parameterless public) constructor;
        /// each parameter gets the work item (when of a WorkItem type it is) or the service of its type.
        /// </summary>
        internal static object Construct(Type type, WorkItem workItem, bool isChildWorkItem)
        {
            ConstructorInfo[] constructors = type.GetConstructors();
            ConstructorInfo constructor =
                constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false))
                ?? (constructors.Length == 1 ? constructors[0] : constructors.FirstOrDefault(c => c.GetParameters().Length == 0))
                ?? throw new InvalidOperationException($"'{type.FullName}' has no constructor the builder can use.");
            object[] arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, workItem)).ToArray();
            _constructingChild = isChildWorkItem;
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            finally
            {
                _constructingChild = false;
            }
        }

        /// <summary>Injects, wires and (when <paramref name="keep"/>) adds the object to the work item's items.</summary>
        internal static object BuildUp(object item, WorkItem workItem, string id, bool keep)
        {
            Type type = item.GetType();
            var undo = new List<Action>();

            // Work item first, so that setters running later can use it.
            if (item is WorkItemController controller) controller.WorkItem = workItem;
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0).ToArray();
            foreach (PropertyInfo property in properties
                .Where(p => p.IsDefined(typeof(ServiceDependencyAttribute), true))
                .OrderBy(p => typeof(WorkItem).IsAssignableFrom(p.PropertyType) ? 0 : 1))
                SetProperty(item, property, Resolve(property.PropertyType, workItem));
            foreach (PropertyInfo property in properties.Where(p => p.IsDefined(typeof(CreateNewAttribute), true)))
                SetProperty(item, property, Build(property.PropertyType, workItem, null));

            WireEvents(item, type, workItem, undo);
            if (item is Control control) RegisterWorkspaces(control, workItem);
            (item as IBuilderAware)?.OnBuiltUp(id);
            if (keep) workItem.Items.Add(id, item, undo);
            return item;
        }

        private static object Resolve(Type type, WorkItem workItem) =>
            type.IsInstanceOfType(workItem) ? workItem : workItem.Services.Get(type, ensureExists: true);

        private static void SetProperty(object item, PropertyInfo property, object value)
        {
            try
            {
                property.GetSetMethod(true).Invoke(item, new[] { value });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>[EventPublication] events, [EventSubscription] and [CommandHandler] methods.</summary>
        private static void WireEvents(object item, Type type, WorkItem workItem, List<Action> undo)
        {
            foreach (EventInfo eventInfo in type.GetEvents(AllInstance))
                foreach (EventPublicationAttribute publication in eventInfo.GetCustomAttributes(typeof(EventPublicationAttribute), true))
                    undo.Add(workItem.EventTopics[publication.Topic].AddPublication(item, eventInfo, workItem, publication.Scope));

            foreach (MethodInfo method in type.GetMethods(AllInstance))
            {
                foreach (EventSubscriptionAttribute subscription in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                    undo.Add(workItem.EventTopics[subscription.Topic].AddSubscription(item, method, workItem, subscription.Thread));

                foreach (CommandHandlerAttribute handlerAttribute in method.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
                {
                    Command command = workItem.Commands[handlerAttribute.CommandName];
                    var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), item, method);
                    command.AddHandler(handler);
                    undo.Add(() => command.RemoveHandler(handler));
                }
            }
        }

        /// <summary>Registers the workspace controls among the control's children under their Name.</summary>
        private static void RegisterWorkspaces(Control parent, WorkItem workItem)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is IWorkspace workspace && !string.IsNullOrEmpty(child.Name))
                    workItem.Workspaces.Add(workspace, child.Name);
                RegisterWorkspaces(child, workItem);
            }
        }
    }
}
