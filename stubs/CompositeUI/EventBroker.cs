// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    #region Attributes and options

    /// <summary>Which subscribers a publication reaches.</summary>
    public enum PublicationScope
    {
        /// <summary>Every subscriber in the work item tree.</summary>
        Global,
        /// <summary>Subscribers in the publisher's work item only.</summary>
        WorkItem,
        /// <summary>Subscribers in the publisher's work item and its descendants.</summary>
        Descendants
    }

    /// <summary>The thread a subscriber is called on.</summary>
    public enum ThreadOption
    {
        /// <summary>The thread that raised the event.</summary>
        Publisher,
        /// <summary>A thread-pool thread (fire and forget).</summary>
        Background,
        /// <summary>The UI thread (the thread that created the root work item).</summary>
        UserInterface
    }

    /// <summary>Publishes a .NET event (object sender, TArgs e) as an event-broker topic.</summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public class EventPublicationAttribute : Attribute
    {
        /// <summary>Publishes to a topic with <see cref="PublicationScope.WorkItem"/> scope.</summary>
        public EventPublicationAttribute(string topic) : this(topic, PublicationScope.WorkItem) { }

        /// <summary>Publishes to a topic with the given scope.</summary>
        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            Topic = topic;
            Scope = scope;
        }

        /// <summary>Topic name.</summary>
        public string Topic { get; }

        /// <summary>Scope of the publication.</summary>
        public PublicationScope Scope { get; }
    }

    /// <summary>Subscribes a method (object sender, TArgs e) to an event-broker topic.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        /// <summary>Subscribes on the publisher's thread (or as set by <see cref="Thread"/>).</summary>
        public EventSubscriptionAttribute(string topic) : this(topic, ThreadOption.Publisher) { }

        /// <summary>Subscribes on the given thread.</summary>
        public EventSubscriptionAttribute(string topic, ThreadOption threadOption)
        {
            Topic = topic;
            Thread = threadOption;
        }

        /// <summary>Topic name.</summary>
        public string Topic { get; }

        /// <summary>The thread the subscriber is called on.</summary>
        public ThreadOption Thread { get; set; }
    }

    #endregion

    #region Broker

    /// <summary>The event topics of a work item tree (one per root), by name; also marshals calls to the UI thread.</summary>
    public class EventTopicCollection
    {
        private readonly Dictionary<string, EventTopic> _topics = new Dictionary<string, EventTopic>();
        private readonly Control _uiMarshal;

        internal EventTopicCollection()
        {
            try
            {
                // A hidden control whose handle lives on the creating (UI) thread.
                _uiMarshal = new Control();
                IntPtr unused = _uiMarshal.Handle;
            }
            catch (Exception)
            {
                // No display available: there is no UI thread to marshal to, so calls run directly.
                _uiMarshal = null;
            }
        }

        /// <summary>The topic of that name (created when first asked for).</summary>
        public EventTopic this[string topicName]
        {
            get
            {
                lock (_topics)
                {
                    if (!_topics.TryGetValue(topicName, out EventTopic topic))
                        _topics[topicName] = topic = new EventTopic(topicName, this);
                    return topic;
                }
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it; exceptions come back to the caller.</summary>
        internal void RunOnUIThread(Action action)
        {
            if (_uiMarshal == null || !_uiMarshal.InvokeRequired)
            {
                action();
                return;
            }
            ExceptionDispatchInfo failure = null;
            _uiMarshal.Invoke(new MethodInvoker(() =>
            {
                try { action(); }
                catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
            }));
            failure?.Throw();
        }
    }

    /// <summary>A named topic: publications fan out to its subscribers in the order they were built.</summary>
    public class EventTopic
    {
        #region Nested types

        private sealed class Subscription
        {
            public object Target;
            public MethodInfo Method;
            public WorkItem WorkItem;
            public ThreadOption Thread;

            public void Invoke(object sender, object e)
            {
                try
                {
                    Method.Invoke(Target, new[] { sender, e });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        private sealed class Publication
        {
            public EventTopic Topic;
            public WorkItem WorkItem;
            public PublicationScope Scope;

            public void Raise<TArgs>(object sender, TArgs e) => Topic.FireCore(sender, e, WorkItem, Scope);
        }

        #endregion

        private static readonly MethodInfo _raise = typeof(Publication).GetMethod(nameof(Publication.Raise));
        private readonly EventTopicCollection _broker;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        internal EventTopic(string name, EventTopicCollection broker)
        {
            Name = name;
            _broker = broker;
        }

        /// <summary>The topic name.</summary>
        public string Name { get; }

        /// <summary>Publishes the topic as if raised by a publisher in <paramref name="workItem"/> with the given scope.</summary>
        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope) =>
            FireCore(sender, e, workItem, scope);

        #region Internals

        internal void FireCore(object sender, object e, WorkItem workItem, PublicationScope scope)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.WorkItem.Status == WorkItemStatus.Terminated);
                subscriptions = _subscriptions.ToArray();
            }
            foreach (Subscription subscription in subscriptions)
            {
                if (subscription.WorkItem.Status == WorkItemStatus.Terminated || !InScope(subscription.WorkItem, workItem, scope))
                    continue;
                switch (subscription.Thread)
                {
                    case ThreadOption.UserInterface:
                        _broker.RunOnUIThread(() => subscription.Invoke(sender, e));
                        break;
                    case ThreadOption.Background:
                        Task.Run(() => subscription.Invoke(sender, e));
                        break;
                    default:
                        subscription.Invoke(sender, e);
                        break;
                }
            }
        }

        private static bool InScope(WorkItem subscriber, WorkItem publisher, PublicationScope scope)
        {
            switch (scope)
            {
                case PublicationScope.Global: return true;
                case PublicationScope.WorkItem: return subscriber == publisher;
                default: return publisher != null && publisher.IsSelfOrAncestorOf(subscriber);
            }
        }

        /// <summary>Adds a fan-out handler to the publisher's event; returns the undo action.</summary>
        internal Action AddPublication(object publisher, EventInfo eventInfo, WorkItem workItem, PublicationScope scope)
        {
            ParameterInfo[] parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters();
            if (parameters.Length != 2)
                throw new ArgumentException($"Event '{eventInfo.Name}' must have the signature (object sender, TArgs e).");
            var publication = new Publication { Topic = this, WorkItem = workItem, Scope = scope };
            Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, publication,
                _raise.MakeGenericMethod(parameters[1].ParameterType));
            eventInfo.GetAddMethod(true).Invoke(publisher, new object[] { handler });
            return () => eventInfo.GetRemoveMethod(true).Invoke(publisher, new object[] { handler });
        }

        /// <summary>Adds a subscriber method; returns the undo action.</summary>
        internal Action AddSubscription(object subscriber, MethodInfo method, WorkItem workItem, ThreadOption thread)
        {
            if (method.GetParameters().Length != 2)
                throw new ArgumentException($"Subscriber '{method.Name}' must have the signature (object sender, TArgs e).");
            var subscription = new Subscription { Target = subscriber, Method = method, WorkItem = workItem, Thread = thread };
            lock (_subscriptions) _subscriptions.Add(subscription);
            return () => { lock (_subscriptions) _subscriptions.Remove(subscription); };
        }

        #endregion
    }

    #endregion
}
