/*
 * Watches a ListBox's items source and, when items are added to a change-notifying collection,
 * selects the first new item and scrolls it into view. A value-changed hook on the ItemsSource
 * property descriptor re-subscribes whenever the source is swapped. The current collection is kept
 * in a field so the previous one can be unhooked first.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZallaLor.Ui.Common.Behaviors
{
    public class ListBoxScrollIntoViewBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // CaptureCollection is not called here, so a source set before attaching is only
            // picked up once ItemsSource changes.
            TypeDescriptor.GetProperties(AssociatedObject)["ItemsSource"].AddValueChanged(AssociatedObject, ListBoxItemsSourceChanged);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            TypeDescriptor.GetProperties(AssociatedObject)["ItemsSource"].RemoveValueChanged(AssociatedObject, ListBoxItemsSourceChanged);
            var notification = AssociatedObject.ItemsSource as INotifyCollectionChanged;
            if (notification != null)
            {
                notification.CollectionChanged -= CollectionOnCollectionChanged;
            }
        }

        private void ListBoxItemsSourceChanged(object sender, EventArgs e)
        {
            CaptureCollection();
        }

        // The collection last captured, which leaves off when another items source takes its place.
        private INotifyCollectionChanged _notification;

        private void CaptureCollection()
        {
            // Unsubscribing the previous collection first keeps a replaced source from changing
            // the selection.
            if (_notification != null)
            {
                _notification.CollectionChanged -= CollectionOnCollectionChanged;
            }

            var notification = AssociatedObject.ItemsSource as INotifyCollectionChanged;
            _notification = notification;
            // A plain list that raises no change notifications is stored as null and leaves the
            // behavior idle.
            if (notification != null)
            {
                notification.CollectionChanged += CollectionOnCollectionChanged;
            }
        }

        private void CollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only Add is handled, so removes, moves, replaces and resets leave the selection
            // alone. When one event adds several items, only NewItems[0] is selected and shown.
            if (args.Action != NotifyCollectionChangedAction.Add)
                return;

            AssociatedObject.SelectedItem = args.NewItems[0];
            AssociatedObject.ScrollIntoView(args.NewItems[0]);
        }
    }
}
