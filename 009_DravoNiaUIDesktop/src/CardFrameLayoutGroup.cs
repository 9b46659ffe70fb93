/*
 * Sorts frame views into numbered rows and remembers each view's row, so a view can be removed
 * without its row being known. Rows are kept in the order they were first used, not sorted by
 * number. Enumeration yields views row by row in that order. The last row in that order supplies
 * the end points and GetLastRow.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    internal class CardFrameLayoutGroup : IEnumerable<CardFrameView>
    {
        private readonly List<CardFrameLayoutRow> _rows;
        private readonly Dictionary<CardFrameView, int> _rowIndex;

        public CardFrameLayoutGroup()
        {
            _rows = new List<CardFrameLayoutRow>();
            _rowIndex = new Dictionary<CardFrameView, int>();
        }

        public void Clear()
        {
            _rows.Clear();
            _rowIndex.Clear();
        }

        public void ClearIfUnvisible(Rect visibleBounds)
        {
            if (IsIntersectWith(visibleBounds))
            {
                return;
            }
            Clear();
        }

        /// <summary>
        /// A row left empty is dropped, so it can no longer be taken as the last row.
        /// </summary>
        public void Remove(CardFrameView value)
        {
            int rowIndex;
            if (!_rowIndex.TryGetValue(value, out rowIndex))
            {
                // 存在しない要素であれば何もしません
                return;
            }
            var row = _rows.FirstOrDefault(entry => entry.RowIndex == rowIndex);
            if (row == null)
            {
                return;
            }
            row.Remove(value);
            if (row.IsEmpty)
            {
                _rows.Remove(row);
            }
            _rowIndex.Remove(value);
        }

        /// <summary>
        /// Looks the row up by number, appending a new one on first use; adding a view the group
        /// already holds makes the second Add throw.
        /// </summary>
        public void Add(int rowIndex, CardFrameView value)
        {
            var row = _rows.FirstOrDefault(entry => entry.RowIndex == rowIndex);
            if (row == null)
            {
                row = new CardFrameLayoutRow(rowIndex);
                _rows.Add(row);
            }
            row.Add(value);
            _rowIndex.Add(value, rowIndex);
        }

        /// <summary>
        /// Throws when there are no rows; TryGetEndPoints is the checked form.
        /// </summary>
        public CardFrameLayoutRow GetLastRow()
        {
            return _rows[_rows.Count - 1];
        }

        public bool TryGetEndPoints(out CardFrameLayoutEndPoints endpoints)
        {
            if (_rows.Count <= 0)
            {
                endpoints = CardFrameLayoutEndPoints.Empty;
                return false;
            }
            var lastRow = _rows[_rows.Count - 1];
            endpoints = lastRow.GetEndPoints();
            return true;
        }

        public bool IsIntersectWith(Rect testBounds)
        {
            return _rows.Any(entry => entry.IsIntersectWith(testBounds));
        }

        public IEnumerator<CardFrameView> GetEnumerator()
        {
            return _rows.SelectMany(row => row).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
