using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;

namespace Qualeto.Types;

/// <summary>
/// Represents a dynamic data collection that provides notifications when items get
/// added or removed and that is safe to be used in a separate thread.
/// </summary>
/// <typeparam name="T">The type of elements in the collection.</typeparam>
/// <remarks>
/// This is the recommended substitute for <see cref="ObservableCollection{T}"/>.
/// </remarks>
public class ThreadSafeObservableCollection<T> : ObservableCollection<T>, IDisposable
{
    private readonly object _lockObject = new object();

    /// <summary>
    /// Gets a lock object for synchronization.
    /// </summary>
    public object LockObject => _lockObject;

    #region Constructors

    /// <summary>
    /// Initializes the collection.
    /// </summary>
    public ThreadSafeObservableCollection()
    {
        BindingOperations.EnableCollectionSynchronization(this, LockObject);
    }

    #endregion

    #region Override default methods

    /// <inheritdoc />
    protected override void ClearItems()
    {
        lock (LockObject)
        {
            base.ClearItems();
        }
    }

    /// <inheritdoc />
    protected override void InsertItem(int index, T item)
    {
        lock (LockObject)
        {
            base.InsertItem(index, item);
        }
    }

    /// <inheritdoc />
    protected override void MoveItem(int oldIndex, int newIndex)
    {
        lock (LockObject)
        {
            base.MoveItem(oldIndex, newIndex);
        }
    }

    /// <inheritdoc />
    protected override void RemoveItem(int index)
    {
        lock (LockObject)
        {
            base.RemoveItem(index);
        }
    }

    /// <inheritdoc />
    protected override void SetItem(int index, T item)
    {
        lock (LockObject)
        {
            base.SetItem(index, item);
        }
    }

    #endregion

    #region Commutations handling

    /// <inheritdoc />
    /// <remarks>
    /// This event is notified in the original thread.
    /// </remarks>
    public override event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <inheritdoc />
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (CollectionChanged is null)
        {
            return;
        }

        foreach (var p in CollectionChanged.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>())
        {
            if (p.Target is DispatcherObject d && d.Dispatcher is { } dispatcher && !dispatcher.CheckAccess())
            {
                // Queued, not waited for: the caller holds LockObject, which the handler's thread
                // takes to read the collection.
                dispatcher.InvokeAsync(() => p(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)), DispatcherPriority.Send);
            }
            else
            {
                p(this, e);
            }
        }
    }

    #endregion

    #region Disposable

    private bool _disposed;

    /// <inheritdoc />
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        
        BindingOperations.DisableCollectionSynchronization(this);
        _disposed = true;
    }

    #endregion
}
