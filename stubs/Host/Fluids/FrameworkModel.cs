// Stand-in for the host program's framework model types (event args, error info, recent list, unit strings, wait cursor).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Garnetra.SmartClient.Infrastructure.Framework.Model
{
    public class FluidCacheEventArgs : EventArgs
    {
        public FluidCacheEventArgs(IEnumerable<Guid> affectedFluids)
        {
            AffectedFluids = affectedFluids.ToList();
        }

        public IList<Guid> AffectedFluids { get; private set; }
    }

    public interface INotifyDataErrorInfo
    {
        ErrorInfo[] GetErrors();
    }

    // Errors are collected per public property through SetPropertyErrorCore.
    public abstract class NotifyDataErrorInfo : INotifyDataErrorInfo
    {
        public ErrorInfo GetPropertyError(string propertyName)
        {
            var info = new ErrorInfo();
            SetPropertyErrorCore(propertyName, info);
            return info;
        }

        protected virtual void SetPropertyErrorCore(string propertyName, IErrorInfoHandler info)
        {
        }

        public ErrorInfo[] GetErrors()
        {
            return GetType().GetProperties().Select(p => GetPropertyError(p.Name)).Where(e => !string.IsNullOrEmpty(e.ErrorText)).ToArray();
        }
    }
}

namespace Garnetra.SmartClient.Infrastructure.Framework.Model.Data.Lists
{
    // Bounded stack, newest first; Add appends at the old end so XmlSerializer restores the order.
    public class RoundStack<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        readonly int capacity;

        public RoundStack() : this(10)
        {
        }

        public RoundStack(int capacity)
        {
            this.capacity = capacity;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Push(T item)
        {
            items.Insert(0, item);
            if (items.Count > capacity)
            {
                items.RemoveAt(items.Count - 1);
            }
        }

        public void Add(T item)
        {
            if (items.Count < capacity)
            {
                items.Add(item);
            }
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Garnetra.SmartClient.Infrastructure.Framework.Model.UnitValues
{
    public class UnitValueString
    {
        readonly string value;

        UnitValueString(string value)
        {
            this.value = value;
        }

        public static explicit operator UnitValueString(string value)
        {
            return new UnitValueString(value);
        }

        public override string ToString()
        {
            return value;
        }
    }
}

namespace Garnetra.SmartClient.Infrastructure.Framework.Model.Utility
{
    // Shows the wait cursor on the whole application until disposed (callers pass no control).
    public class WaitCursor : IDisposable
    {
        public WaitCursor(Control control)
        {
            Application.UseWaitCursor = true;
        }

        public void Dispose()
        {
            Application.UseWaitCursor = false;
        }
    }
}
