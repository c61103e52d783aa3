using System.Collections.Generic;
using System.Collections.Specialized;

namespace VALLEVEX.Common
{
    /// <summary>A dictionary that tells its listeners (e.g. a list on screen) when entries are added, replaced or removed.</summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableDictionary()
        {
        }

        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set
            {
                base[key] = value;
                OnCollectionChanged();
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            OnCollectionChanged();
        }

        public new bool Remove(TKey key)
        {
            bool removed = base.Remove(key);
            if (removed)
                OnCollectionChanged();
            return removed;
        }

        public new void Clear()
        {
            base.Clear();
            OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
