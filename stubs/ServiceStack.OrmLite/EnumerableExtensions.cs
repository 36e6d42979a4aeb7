// Stand-in for ServiceStack's EnumerableExtensions.Each (ServiceStack.Common is not served and ServiceStack.Text 10.5
// lacks it): runs the action on each item.
using System;
using System.Collections.Generic;

namespace ServiceStack
{
    public static class EnumerableExtensions
    {
        public static void Each<T>(this IEnumerable<T> values, Action<T> action)
        {
            if (values == null) return;
            foreach (var value in values)
            {
                action(value);
            }
        }
    }
}
