// Working replacement of CAB's UI extension sites: named places the host fills through an adapter.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.CompositeUI.UIElements
{
    public interface IUIElementAdapter
    {
        object Add(object uiElement);
        void Remove(object uiElement);
    }

    /// <summary>
    /// Unlike CAB's site, this stub has no Remove or Contains, so elements leave only through
    /// Clear.
    /// </summary>
    public class UIExtensionSite : IEnumerable<object>
    {
        readonly IUIElementAdapter adapter;
        readonly List<object> elements = new List<object>();

        public UIExtensionSite(IUIElementAdapter adapter)
        {
            this.adapter = adapter;
        }

        public T Add<T>(T uiElement)
        {
            adapter.Add(uiElement);
            elements.Add(uiElement);
            return uiElement;
        }

        public void Clear()
        {
            elements.ForEach(adapter.Remove);
            elements.Clear();
        }

        public IEnumerator<object> GetEnumerator()
        {
            return elements.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
