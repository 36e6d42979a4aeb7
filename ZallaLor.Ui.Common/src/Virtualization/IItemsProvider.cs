/*
 * A contract for a source of items read as a total count or a range from a start index, with
 * events for added, removed and cleared items.
 */
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using System;
using System.Collections.Generic;

namespace ZallaLor.Ui.Common.Virtualization
{
    public interface IItemsProvider<T>
    {
        int FetchCount();
        IList<T> FetchRange(int startIndex, int count);

        event Action<Object, BitmapImageEventArgs> ItemAddedEvent;
        event Action<object> ItemRemovedEvent;
        event Action<object> ItemsClearedEvent;
    }
}
