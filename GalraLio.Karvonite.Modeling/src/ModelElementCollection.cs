/*
 * Keeps an ordered list of model elements that rejects nulls, repeated instances and clashing
 * names, and reports each insertion and removal to the two callbacks given at construction. Adds
 * pass through InsertItem and removals, Clear included, through RemoveItem, so the callbacks see
 * every change. Replacing an element by index is refused.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace GalraLio.Karvonite.Modeling {
	public sealed class ModelElementCollection : Collection<ModelElement> {
		private NotificationCallback<ModelElement> onAdded;
		private NotificationCallback<ModelElement> onRemoved;

		/// <summary>
		/// Both callbacks are required, so the collection always has someone to notify.
		/// </summary>
		internal ModelElementCollection(NotificationCallback<ModelElement> onAdded, NotificationCallback<ModelElement> onRemoved) {
			if(onAdded == null) {
				throw new ArgumentNullException("onAdded");
			}
			if(onRemoved == null) {
				throw new ArgumentNullException("onRemoved");
			}
			this.onAdded = onAdded;
			this.onRemoved = onRemoved;
		}

		private void OnAdded(ModelElement item) {
			NotificationCallback<ModelElement> callback = this.onAdded;
			if(callback != null) {
				callback(item);
			}
		}

		private void OnRemoved(ModelElement item) {
			NotificationCallback<ModelElement> callback = this.onRemoved;
			if(callback != null) {
				callback(item);
			}
		}

		/// <summary>
		/// Removing one element at a time through RemoveAt sends each through RemoveItem, so
		/// onRemoved fires for every element, which a plain base clear would skip.
		/// </summary>
		protected override void ClearItems() {
			while (this.Count > 0) {
				this.RemoveAt(0);
			}
			base.ClearItems();
		}

		protected override void InsertItem(int index, ModelElement item) {
			if(item == null) {
				throw new ArgumentNullException("item");
			}
			if(this.IndexOf(item) >= 0) {
				throw new ArgumentException("Duplicates not allowed.", "item");
			}
			// Find ignores letter case, so a name matching an existing element's NameKey apart
			// from case is refused.
			ModelElement other = this.Find(item.Name);
			if(other != null) {
				throw new ArgumentException("Duplicated name.", "item");
			}
			base.InsertItem(index, item);
			this.OnAdded(item);
		}

		protected override void RemoveItem(int index) {
			// The element is read before removal so the callback can still receive it afterwards.
			ModelElement removedItem = base[index];
			base.RemoveItem(index);
			this.OnRemoved(removedItem);
		}

		protected override void SetItem(int index, ModelElement item) {
			throw new InvalidOperationException();
		}

		public ModelElement Find(string name) {
			foreach(ModelElement item in this) {
				if(string.Compare(item.NameKey, name, StringComparison.OrdinalIgnoreCase) == 0) {
					return item;
				}
			}
			return null;
		}

		public int GetItemCount(Type type) {
			int result = 0;
			foreach(ModelElement item in this) {
				if(type.IsAssignableFrom(item.GetType())) {
					result++;
				}
			}
			return result;
		}

		public System.Collections.IEnumerable GetItems(Type type) {
			foreach(ModelElement item in this) {
				if(type.IsAssignableFrom(item.GetType())) {
					yield return item;
				}
			}
		}
		 
	}
}
