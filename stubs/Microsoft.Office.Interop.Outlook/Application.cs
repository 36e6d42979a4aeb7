// Stand-in for Outlook's Application, Explorer, Selection and Inspector (Microsoft.Office.Interop.Outlook, not served).
// Outlook runs once per user and `new Application()` attaches to that running session. Here every Application shares one
// in-process session: one explorer whose selection the host program fills, and mail items created in memory.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public class Application
    {
        private static readonly Explorer Explorer = new Explorer();

        public Explorer ActiveExplorer()
        {
            return Explorer;
        }

        public object CreateItem(OlItemType ItemType)
        {
            return new MailItemClass();
        }
    }

    public class Explorer
    {
        private readonly List<object> _selected = new List<object>();

        public Selection Selection
        {
            get { return new Selection(_selected.ToArray()); }
        }

        public void AddToSelection(object Item)
        {
            _selected.Add(Item);
        }

        public void ClearSelection()
        {
            _selected.Clear();
        }
    }

    public class Selection : IEnumerable
    {
        private readonly object[] _items;

        internal Selection(object[] items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Length; }
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class Inspector
    {
    }
}
