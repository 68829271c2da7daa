// Working replacement of CAB's event broker: named topics whose subscribers are wired by the builder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    /// <summary>
    /// Only Global exists in this stub. CAB also defines WorkItem and Descendants.
    /// </summary>
    public enum PublicationScope
    {
        Global
    }

    public enum ThreadOption
    {
        Publisher,
        Background,
        UserInterface
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            Topic = topic;
        }

        public EventSubscriptionAttribute(string topic, ThreadOption threadOption)
            : this(topic)
        {
            ThreadOption = threadOption;
        }

        public string Topic { get; private set; }
        public ThreadOption ThreadOption { get; set; }
    }

    public class EventTopic
    {
        class Subscription
        {
            public object Target;
            public MethodInfo Method;
            public ThreadOption Thread;
        }

        /// <summary>A control made on the UI thread at the first UserInterface subscription; handlers are marshalled through it.</summary>
        static Control uiMarshaller;
        readonly List<Subscription> subscriptions = new List<Subscription>();

        internal void AddSubscription(object target, MethodInfo method, ThreadOption thread)
        {
            if (thread == ThreadOption.UserInterface && uiMarshaller == null)
            {
                uiMarshaller = new Control();
                uiMarshaller.CreateControl();
                var handle = uiMarshaller.Handle;
            }
            lock (subscriptions)
                subscriptions.Add(new Subscription { Target = target, Method = method, Thread = thread });
        }

        internal void RemoveSubscriptions(object target)
        {
            lock (subscriptions)
                subscriptions.RemoveAll(s => s.Target == target);
        }

        /// <summary>Calls every subscriber (only the global scope is used); UserInterface subscribers run on the UI thread.</summary>
        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope)
        {
            // The workItem and scope arguments are ignored in this stub, so every subscriber is
            // called. CAB uses them to limit which subscribers a firing reaches.
            List<Subscription> targets;
            lock (subscriptions)
                targets = subscriptions.ToList();
            foreach (var s in targets)
            {
                var sub = s;
                Action call = () => WorkItem.Call(() => sub.Method.Invoke(sub.Target, new[] { sender, e }));
                var ui = uiMarshaller;
                if (sub.Thread == ThreadOption.Background)
                    ThreadPool.QueueUserWorkItem(_ => call());
                else if (sub.Thread == ThreadOption.UserInterface && ui != null && ui.IsHandleCreated && ui.InvokeRequired)
                    ui.Invoke(call);
                else
                    call();
            }
        }
    }
}
