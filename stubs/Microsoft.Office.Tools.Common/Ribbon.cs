// Stand-in for VSTO's designer ribbon types (Microsoft.Office.Tools.Ribbon, not served). The collection of designer
// ribbons keeps one collection of the same kind per Outlook window (explorer or inspector), made on first use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory
    {
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory _factory;
        private readonly Dictionary<object, RibbonCollectionBase> _byContext = new Dictionary<object, RibbonCollectionBase>();

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            _factory = factory;
        }

        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            RibbonCollectionBase collection;
            if (!_byContext.TryGetValue(context, out collection))
            {
                collection = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { _factory }, null);
                _byContext.Add(context, collection);
            }
            return (T)collection;
        }
    }
}
