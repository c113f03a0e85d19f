// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.CompositeUI.Commands
{
    /// <summary>Status of a command, shown on its invokers.</summary>
    public enum CommandStatus
    {
        /// <summary>Invokers are visible and enabled.</summary>
        Enabled,
        /// <summary>Invokers are visible and disabled.</summary>
        Disabled,
        /// <summary>Invokers are hidden.</summary>
        Unavailable
    }

    /// <summary>Marks a method (object sender, EventArgs e) as a handler of the named command.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class CommandHandlerAttribute : Attribute
    {
        /// <summary>Creates the attribute for a command name.</summary>
        public CommandHandlerAttribute(string commandName) => CommandName = commandName;

        /// <summary>The handled command's name.</summary>
        public string CommandName { get; }
    }

    /// <summary>A named command: handlers run on <see cref="Execute"/>; invokers trigger it and show its status.</summary>
    public class Command
    {
        #region Fields

        private static readonly MethodInfo _onInvokerEvent =
            typeof(Command).GetMethod(nameof(OnInvokerEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly List<EventHandler> _handlers = new List<EventHandler>();
        private readonly List<object> _invokers = new List<object>();
        private CommandStatus _status = CommandStatus.Enabled;

        #endregion

        internal Command(string name) => Name = name;

        /// <summary>The command's name.</summary>
        public string Name { get; }

        /// <summary>Status; setting it enables/disables and shows/hides every invoker at once.</summary>
        public CommandStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                object[] invokers;
                lock (_invokers) invokers = _invokers.ToArray();
                foreach (object invoker in invokers) ApplyStatus(invoker);
            }
        }

        /// <summary>Hooks the invoker's event (e.g. a ToolStripItem's "Click") to <see cref="Execute"/> and applies the status.</summary>
        public void AddInvoker(object invoker, string eventName)
        {
            if (invoker == null) throw new ArgumentNullException(nameof(invoker));
            EventInfo eventInfo = invoker.GetType().GetEvent(eventName)
                ?? throw new ArgumentException($"'{invoker.GetType().Name}' has no event '{eventName}'.", nameof(eventName));
            lock (_invokers)
            {
                if (_invokers.Contains(invoker)) return;
                _invokers.Add(invoker);
            }
            eventInfo.AddEventHandler(invoker, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, _onInvokerEvent));
            ApplyStatus(invoker);
        }

        /// <summary>Calls every handler in the order they were added.</summary>
        public virtual void Execute()
        {
            EventHandler[] handlers;
            lock (_handlers) handlers = _handlers.ToArray();
            foreach (EventHandler handler in handlers) handler(this, EventArgs.Empty);
        }

        #region Internals

        /// <summary>Adds a handler; the same method of the same object is kept once.</summary>
        internal void AddHandler(EventHandler handler)
        {
            lock (_handlers)
            {
                if (_handlers.Exists(h => h.Target == handler.Target && h.Method == handler.Method)) return;
                _handlers.Add(handler);
            }
        }

        internal void RemoveHandler(EventHandler handler)
        {
            lock (_handlers) _handlers.RemoveAll(h => h.Target == handler.Target && h.Method == handler.Method);
        }

        private void OnInvokerEvent(object sender, EventArgs e) => Execute();

        private void ApplyStatus(object invoker)
        {
            SetBool(invoker, "Enabled", _status == CommandStatus.Enabled);
            SetBool(invoker, "Visible", _status != CommandStatus.Unavailable);
        }

        private static void SetBool(object target, string propertyName, bool value)
        {
            PropertyInfo property = target.GetType().GetProperty(propertyName, typeof(bool));
            if (property != null && property.CanWrite) property.SetValue(target, value);
        }

        #endregion
    }

    /// <summary>Commands by name; a name found in no work item up the chain is created in the asking one.</summary>
    public class CommandCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

        internal CommandCollection(WorkItem owner) => _owner = owner;

        /// <summary>The command of that name here or in the nearest parent, else a new one here.</summary>
        public Command this[string name]
        {
            get
            {
                for (WorkItem item = _owner; item != null; item = item.Parent)
                    lock (item.Commands._commands)
                        if (item.Commands._commands.TryGetValue(name, out Command command)) return command;
                lock (_commands)
                {
                    if (!_commands.TryGetValue(name, out Command command))
                        _commands[name] = command = new Command(name);
                    return command;
                }
            }
        }
    }
}
