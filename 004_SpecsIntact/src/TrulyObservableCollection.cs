/*
 * Extends ObservableCollection so that a property change on any contained item is raised again as
 * a collection Replace notification for that item. Bindings that only watch collection changes
 * then refresh. The collection listens to its own CollectionChanged event to subscribe to items as
 * they arrive and unsubscribe them as they leave, and it overrides clearing because a reset
 * carries no removed items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

public sealed class TrulyObservableCollection<T> : ObservableCollection<T>
    where T : INotifyPropertyChanged
{
    public TrulyObservableCollection()
        : base()
    {
        // Subscribing in the constructor sends every later add, insert, remove or replace through
        // the handler below.
        CollectionChanged += TrulyObservableCollection_CollectionChanged;
    }

    public TrulyObservableCollection(IEnumerable<T> pItems)
        : this()
    {
        // Items are added one at a time so each is hooked through CollectionChanged, and an item
        // added twice is subscribed twice, so each of its property changes is raised twice.
        foreach (var item in pItems) { this.Add(item); }
    }

    private void TrulyObservableCollection_CollectionChanged(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
        {
            foreach (Object item in e.NewItems)
            {
                ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
            }
        }
        if (e.OldItems != null)
        {
            foreach (Object item in e.OldItems)
            {
                ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
            }
        }
    }

    protected override void ClearItems()
    {
        // Items are unsubscribed before base.ClearItems because the resulting Reset notification
        // carries no OldItems for the handler to detach.
        foreach (T item in this) { item.PropertyChanged -= ItemPropertyChanged; }
        base.ClearItems();
    }

    private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The sender is both the old and the new item, and IndexOf returns the first match, so
        // with duplicates the index is that of the earliest copy.
        NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, this.IndexOf((T)sender));
        OnCollectionChanged(args);
    }
}
