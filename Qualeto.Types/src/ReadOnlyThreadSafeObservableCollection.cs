/*
 * Wraps a ThreadSafeObservableCollection as a read-only list view. Reads are passed to the wrapped
 * collection, and every member that would change it throws NotSupportedException. The constructor
 * subscribes to the wrapped collection's CollectionChanged and raises each notification again to
 * this view's subscribers, keeping the original sender and arguments. Enumeration works on a copy
 * taken under the wrapped collection's LockObject. Contains, IndexOf, Count, CopyTo and the
 * indexer read the wrapped collection without taking that lock here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace Qualeto.Types;

/// <summary>
/// Represents a thread-safe read-only <see cref="ObservableCollection{T}"/>, where you can add and remove items
/// from a separate thread without blocking its notification effectively.
/// </summary>
/// <typeparam name="T">The type of elements in the collection.</typeparam>
[Serializable]
public sealed class ReadOnlyThreadSafeObservableCollection<T> : IList<T>, IList, IReadOnlyList<T>, INotifyCollectionChanged,
    INotifyPropertyChanged
{
    #region Constructors

    /// <summary>
    /// The only storage behind this view. The view never changes it, but other code holding the
    /// same instance can.
    /// </summary>
    private readonly ThreadSafeObservableCollection<T> _threadSafeCollection;

    [NonSerialized]
    private object? _syncRoot;

    /// <summary>
    /// Wraps the collection; its changes are passed on to the subscribers of this view.
    /// </summary>
    /// <param name="threadSafeCollection">The collection to expose read-only.</param>
    public ReadOnlyThreadSafeObservableCollection(ThreadSafeObservableCollection<T> threadSafeCollection)
    {
        _threadSafeCollection = threadSafeCollection;
        // This view is not a DispatcherObject, so the wrapped collection calls this handler
        // directly on the thread making the change while that thread holds LockObject. Subscribers
        // of this view therefore run on that thread, inside that lock.
        _threadSafeCollection.CollectionChanged += CollectionOnCollectionChanged;
    }

    #endregion

    #region Private members

    private void CollectionOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // The sender stays the wrapped collection, not this view, and the arguments are passed
        // through unchanged.
        CollectionChanged?.Invoke(sender, e);
    }

    #endregion

    #region IEnumerable implementation

    /// <inheritdoc />
    public IEnumerator<T> GetEnumerator()
    {
        // A copy taken under the collection's lock is enumerated, so another thread's change
        // does not break the enumeration.
        lock (_threadSafeCollection.LockObject)
        {
            // The copy is made while LockObject is held, so the returned enumerator reflects the
            // items at the time of the call. Changes made afterwards do not appear in it and
            // cannot invalidate it.
            return new List<T>(_threadSafeCollection).GetEnumerator();
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion
    
    #region IList implementation

    /// <inheritdoc />
    public void Add(T item)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public int Add(object? value)
    {
        throw new NotSupportedException();
    }
    
    /// <inheritdoc />
    public bool Contains(object? value)
    {
        // A value that is not a T makes the cast throw instead of returning false.
        return Contains((T)value!);
    }

    /// <inheritdoc />
    public bool Contains(T item)
    {
        return _threadSafeCollection.Contains(item);
    }
        
    /// <inheritdoc />
    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public int IndexOf(object? value)
    {
        return IndexOf((T)value!);
    }
    
    /// <inheritdoc />
    public int IndexOf(T item)
    {
        return _threadSafeCollection.IndexOf(item);
    }

    /// <inheritdoc />
    public void Insert(int index, object? value)
    {
        throw new NotSupportedException();
    }
    
    /// <inheritdoc />
    public void Remove(object? value)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    bool IList.IsReadOnly => true;

    /// <inheritdoc />
    public bool IsFixedSize => true;

    /// <inheritdoc />
    void ICollection<T>.Clear()
    {
        throw new NotSupportedException();
    }
    
    /// <inheritdoc />
    public void CopyTo(T[] array, int arrayIndex)
    {
        _threadSafeCollection.CopyTo(array, arrayIndex);
    }

    /// <inheritdoc />
    public bool Remove(T item)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public void CopyTo(Array array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException(nameof(array));
        }

        if (array.Rank != 1)
        {
            throw new ArgumentException("Multi-dimensional arrays are not supported.");
        }

        if (array.GetLowerBound(0) != 0)
        {
            throw new ArgumentException("The array must have a zero lower bound.");
        }

        if (index < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        // Example: with a length of 10, an index of 7 and a Count of 4, only 3 slots remain, so
        // this throws before anything is copied.
        if (array.Length - index < Count)
        {
            throw new ArgumentException("The destination array is too small.");
        }

        // A typed array of the exact element type is filled by the wrapped collection's own
        // CopyTo.
        if (array is T[] tArray)
        {
            _threadSafeCollection.CopyTo(tArray, index);
        }
        else
        {
            var targetType = array.GetType().GetElementType()!;
            var sourceType = typeof(T);

            // Either direction is accepted, for example object[] when T is string, or string[]
            // when T is object. In the second case a single item can still fail when it is stored.
            if (!(targetType.IsAssignableFrom(sourceType) || sourceType.IsAssignableFrom(targetType)))
            {
                throw new ArgumentException("The array type is invalid.");
            }

            // Arrays of value types, such as int[] when T is object, are rejected here because
            // they are not object[].
            var objects = array as object[];
            if (objects == null)
            {
                throw new ArgumentException("The array type is invalid.");
            }

            var count = _threadSafeCollection.Count;
            try
            {
                for (var i = 0; i < count; i++)
                {
                    // Each store is type-checked by the runtime. Example: with T as object,
                    // storing an int item into a string[] raises ArrayTypeMismatchException, which
                    // the catch rethrows as ArgumentException.
                    objects[index++] = _threadSafeCollection[i]!;
                }
            }
            catch (ArrayTypeMismatchException)
            {
                throw new ArgumentException("The array type is invalid.");
            }
        }
    }
    
    /// <inheritdoc />
    object ICollection.SyncRoot
    {
        get
        {
            if (_syncRoot is not null)
            {
                return _syncRoot;
            }

            // ThreadSafeObservableCollection derives from Collection<T>, which implements
            // ICollection, so the view shares that SyncRoot. That object is separate from
            // LockObject, which GetEnumerator locks.
            if (_threadSafeCollection is ICollection collection)
            {
                _syncRoot = collection.SyncRoot;
            }
            else
            {
                Interlocked.CompareExchange(ref _syncRoot, new object(), null);
            }

            return _syncRoot;
        }
    }

    /// <inheritdoc />
    public bool IsSynchronized => true;

    /// <inheritdoc />
    public int Count => _threadSafeCollection.Count;

    /// <inheritdoc />
    int ICollection.Count => Count;
    
    /// <inheritdoc />
    int ICollection<T>.Count => Count;

    /// <inheritdoc />
    int IReadOnlyCollection<T>.Count => Count;

    /// <inheritdoc />
    bool ICollection<T>.IsReadOnly => true;

    #endregion
    
    #region INotifyCollectionChanged implementation

    /// <inheritdoc />
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <inheritdoc />
    event NotifyCollectionChangedEventHandler? INotifyCollectionChanged.CollectionChanged
    {
        // Subscribing through the interface or through the public event reaches the same handler
        // list.
        add => CollectionChanged += value;
        remove => CollectionChanged -= value;
    }

    #endregion
    
    #region INotifyPropertyChanged implementation
    
    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;
    
    #endregion
    
    #region IList<T> implementation

    /// <inheritdoc />
    public void Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    object? IList.this[int index]
    {
        // The item is returned boxed as object. An index outside the range throws from the wrapped
        // collection.
        get => _threadSafeCollection[index];
        set => throw new NotSupportedException();
    }

    /// <inheritdoc />
    public T this[int index]
    {
        get => _threadSafeCollection[index]!;
        set => throw new NotSupportedException();
    }

    #endregion
}
