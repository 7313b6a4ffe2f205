/*
 * Wraps Collection<T> so that each successful insert, remove, replace or non-empty clear calls a
 * required parameterless callback, after the base collection has already changed.
 */
namespace GalraLio.Karvonite.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class KarvoniteCollection<T> : Collection<T>
    {
        private KarvoniteCollectionChangeNotification onChange;

        public KarvoniteCollection(KarvoniteCollectionChangeNotification onChange)
        {
            this.Initialize(onChange);
        }

        /// <summary>
        /// Collection&lt;T&gt; wraps the given list rather than copying it, so edits made through
        /// this object notify, while edits made directly to the underlying list do not.
        /// </summary>
        public KarvoniteCollection(KarvoniteCollectionChangeNotification onChange, IList<T> list) : base(list)
        {
            this.Initialize(onChange);
        }

        private void Initialize(KarvoniteCollectionChangeNotification onChange)
        {
            if (onChange == null)
            {
                throw new ArgumentNullException("onChange");
            }
            this.onChange = onChange;
        }

        private void OnChanged()
        {
            this.onChange();
        }

        protected override void ClearItems()
        {
            // Clearing an already empty collection raises no notification.
            bool hadItems = this.Count > 0;
            base.ClearItems();
            if (hadItems)
            {
                this.OnChanged();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.OnChanged();
        }

        protected override void SetItem(int index, T item)
        {
            // Both values are boxed to object, so == compares references; notification is skipped
            // only when the same reference, or null over null, is stored again.
            object oldItem = base[index];
            object newItem = item;
            bool changed = !(oldItem == newItem);
            base.SetItem(index, item);
            if (changed)
            {
                this.OnChanged();
            }
        }
    }
}
