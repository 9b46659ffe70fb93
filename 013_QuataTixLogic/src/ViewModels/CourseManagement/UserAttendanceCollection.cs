/*
 * Keeps a bindable, sortable list of attendance view models and a private dictionary from each
 * item's Id to the item, so lookups by Id do not scan the list. Every structural change goes
 * through the overridden ObservableCollection hooks, which update the dictionary right after the
 * list changes. RemoveById finds the item through the dictionary and then uses the normal Remove
 * path. UpdateOrder rearranges the items in place using the view models' own CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuataTix.Logic.ViewModels.CourseManagement
{
    public sealed class UserAttendanceCollection : ObservableCollection<UserAttendanceViewModel>
    {
        /// <summary>
        /// The list and this map must change together. When two items share an Id, the map points
        /// at the one inserted or set most recently.
        /// </summary>
        private readonly Dictionary<long, UserAttendanceViewModel> _index = new Dictionary<long, UserAttendanceViewModel>();

        protected override void ClearItems()
        {
            base.ClearItems();
            this._index.Clear();
        }

        protected override void InsertItem(int index, UserAttendanceViewModel item)
        {
            base.InsertItem(index, item);
            // A repeated Id overwrites the map entry instead of throwing, so the list can hold
            // both items while the map holds only the newer one.
            if (!this._index.ContainsKey(item.Id))
            {
                this._index.Add(item.Id, item);
            }
            else
            {
                this._index[item.Id] = item;
            }
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            this._index.Remove(item.Id);
        }

        protected override void SetItem(int index, UserAttendanceViewModel item)
        {
            var oldItem = this[index];
            base.SetItem(index, item);
            UserAttendanceViewModel mapped;
            // The old Id is dropped only if the map still points at the replaced instance, so
            // another item with that Id keeps its entry.
            if (this._index.TryGetValue(oldItem.Id, out mapped) && ReferenceEquals(mapped, oldItem))
            {
                this._index.Remove(oldItem.Id);
            }
            if (!this._index.ContainsKey(item.Id))
            {
                this._index.Add(item.Id, item);
            }
            else
            {
                this._index[item.Id] = item;
            }
        }

        public bool ContainsId(long id)
        {
            return this._index.ContainsKey(id);
        }

        public UserAttendanceViewModel GetItemById(long id)
        {
            if (!this._index.ContainsKey(id))
            {
                return null;
            }
            return this._index[id];
        }

        public void RemoveById(long id)
        {
            // base.Remove ends in the RemoveItem override, which also clears the map entry.
            var item = this.GetItemById(id);
            if (item != null)
            {
                base.Remove(item);
            }
        }

        public void UpdateOrder()
        {
            // Each sorted item is moved into place from left to right. For example, [B, A, C]
            // sorts to [A, B, C]: at i = 0, A moves from index 1 to 0, and the later moves do not
            // shift anything. Move does not change any Id, so the map needs no update.
            var sorted = this.OrderBy(item => item).ToList();
            for (int i = 0; i < this.Count; i++)
            {
                var item = sorted[i];
                this.Move(this.IndexOf(item), i);
            }
        }
    }
}
