// Working replacement of CAB's commands: named actions raised by invokers and run by [CommandHandler] methods.
using System;
using System.Reflection;

namespace Microsoft.Practices.CompositeUI.Commands
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandHandlerAttribute : Attribute
    {
        public CommandHandlerAttribute(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; private set; }
    }

    public class Command
    {
        public event EventHandler ExecuteAction;

        public void Execute()
        {
            var handler = ExecuteAction;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Hooks the named event of the invoker (any (sender, EventArgs-derived) event) so raising it executes the command.</summary>
        public void AddInvoker(object invoker, string eventName)
        {
            var info = invoker.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (info == null)
                throw new ArgumentException("No event '" + eventName + "' on " + invoker.GetType());
            info.AddEventHandler(invoker, Delegate.CreateDelegate(info.EventHandlerType, this, typeof(Command).GetMethod("OnInvoked", BindingFlags.NonPublic | BindingFlags.Instance)));
        }

        void OnInvoked(object sender, EventArgs e)
        {
            Execute();
        }
    }
}
