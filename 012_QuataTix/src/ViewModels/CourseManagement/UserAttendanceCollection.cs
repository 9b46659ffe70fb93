/*
 * An observable list of attendance rows that keeps a dictionary from Id to row in step with the
 * list by overriding the ObservableCollection mutation hooks. ContainsId, GetItemById and
 * RemoveById use that dictionary instead of scanning the list. When two rows share an Id, the
 * dictionary holds the one inserted or set last. UpdateOrder reorders rows in place with Move, so
 * bound views receive move notifications rather than a reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuataTix.Models.Remote;

namespace QuataTix.ViewModels.CourseManagement
{
    /// <summary>
    /// 出欠データのコレクションです。
    /// </summary>
    public sealed class UserAttendanceCollection : ObservableCollection<UserAttendanceViewModel>
    {
        #region フィールド

        /// <summary>
        /// ID とユーザーをマッピングするインデックスです。
        /// </summary>
        private readonly Dictionary<long, UserAttendanceViewModel> _index =
            new Dictionary<long, UserAttendanceViewModel>();

        #endregion

        #region ObservableCollection

        /// <summary>
        /// アイテムのクリア時にインデックスをクリアします。
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            _index.Clear();
        }

        /// <summary>
        /// アイテムの挿入時にインデックスを更新します。
        /// </summary>
        /// <param name="index">挿入先</param>
        /// <param name="item">アイテム</param>
        protected override void InsertItem(int index, UserAttendanceViewModel item)
        {
            base.InsertItem(index, item);

            // A duplicate Id overwrites the mapping, so the index points at the newest row while
            // the older one stays in the list.
            if (!_index.ContainsKey(item.Id))
            {
                _index.Add(item.Id, item);
            }
            else
            {
                _index[item.Id] = item;
            }
        }

        /// <summary>
        /// アイテムの削除時にインデックスから削除します。
        /// </summary>
        /// <param name="index">削除先</param>
        protected override void RemoveItem(int index)
        {
            // The row is read before base.RemoveItem, because after removal that position holds a
            // different row or none.
            var removingItem = this[index];
            base.RemoveItem(index);
            _index.Remove(removingItem.Id);
        }

        /// <summary>
        /// アイテムの設定時にインデックスを更新します。
        /// </summary>
        /// <param name="index">設定先</param>
        /// <param name="item">設定するアイテム</param>
        protected override void SetItem(int index, UserAttendanceViewModel item)
        {
            // The replaced item leaves the index unless the index already points elsewhere.
            var replacedItem = this[index];
            base.SetItem(index, item);
            UserAttendanceViewModel mapped;
            // Example: rows A and B both have Id 5 and the index maps 5 to B; replacing A with C
            // keeps 5 mapped to B, since mapped is not A.
            if (_index.TryGetValue(replacedItem.Id, out mapped) && ReferenceEquals(mapped, replacedItem))
            {
                _index.Remove(replacedItem.Id);
            }

            if (!_index.ContainsKey(item.Id))
            {
                _index.Add(item.Id, item);
            }
            else
            {
                _index[item.Id] = item;
            }
        }

        #endregion

        #region コレクション間の操作

        /// <summary>
        /// 指定した ID と一致する出欠情報を保持しているかを取得します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>保持しているかどうか</returns>
        public bool ContainsId(long id)
        {
            return _index.ContainsKey(id);
        }

        /// <summary>
        /// 指定した ID と一致する出欠情報を取得します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>出欠情報</returns>
        public UserAttendanceViewModel GetItemById(long id)
        {
            if (!_index.ContainsKey(id))
            {
                return null;
            }

            return _index[id];
        }

        /// <summary>
        /// このコレクションから指定した ID の出欠情報を削除します。
        /// </summary>
        /// <param name="id">ID</param>
        public void RemoveById(long id)
        {
            var item = GetItemById(id);
            if (item != null)
            {
                Remove(item);
            }
        }

        /// <summary>
        /// 出欠データの表示位置を更新します。
        /// </summary>
        public void UpdateOrder()
        {
            // Orders by User through RemoteUserComparer, not by UserAttendanceViewModel.CompareTo;
            // OrderBy is stable, so rows with equal users keep their relative order.
            var sortedList = this.OrderBy(item => item.User, new RemoteUserComparer()).ToList();
            for (var i = 0; i < Count; i++)
            {
                var sortedItem = sortedList[i];
                var currentIndex = IndexOf(sortedItem);
                // Positions before i already hold sorted rows, so each pass moves one row into
                // place. Example: [C, A, B] sorts to [A, B, C]; i=0 moves A from 1 to 0, giving
                // [A, C, B], i=1 moves B from 2 to 1, and i=2 finds C already at 2.
                Move(currentIndex, i);
            }
        }

        #endregion
    }
}
