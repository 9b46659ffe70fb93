/*
 * Holds one row of frame views in insertion order, each with a column number, plus the bounds the
 * first view had when it was added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    internal class CardFrameLayoutRow : IEnumerable<CardFrameView>
    {
        private readonly List<CardFrameView> _cells;
        private readonly Dictionary<CardFrameView, int> _colIndex;

        public bool IsEmpty => _cells.Count <= 0;

        public Rect FirstBounds { get; private set; }

        public int RowIndex { get; }

        public int MaxColIndex
        {
            // Gives -1 when empty, so the first cell gets column 0.
            get { return _colIndex.Count > 0 ? _colIndex.Values.Max() : -1; }
        }

        public CardFrameLayoutRow(int rowIndex)
        {
            RowIndex = rowIndex;
            _cells = new List<CardFrameView>();
            _colIndex = new Dictionary<CardFrameView, int>();
        }

        public IEnumerator<CardFrameView> GetEnumerator()
        {
            return _cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Uses the cell added last and throws on an empty row.
        /// </summary>
        public CardFrameLayoutEndPoints GetEndPoints()
        {
            var lastView = _cells[_cells.Count - 1];
            var colIndex = _colIndex[lastView];
            return new CardFrameLayoutEndPoints(RowIndex, colIndex, FirstBounds, lastView);
        }

        public void Remove(CardFrameView value)
        {
            _cells.Remove(value);
            _colIndex.Remove(value);
        }

        /// <summary>
        /// FirstBounds is taken only while the row is empty. Column numbers are not reused: with
        /// columns 0, 1 and 2, removing column 1 and adding a view gives column 3.
        /// </summary>
        public void Add(CardFrameView value)
        {
            if (_cells.Count <= 0)
            {
                FirstBounds = value.FrameBounds;
            }
            _cells.Add(value);
            _colIndex.Add(value, MaxColIndex + 1);
        }

        public bool IsIntersectWith(Rect testBounds)
        {
            return _cells.Any(entry =>
            {
                // Folded cards held in a same-group socket are left out of the visibility test.
                if (entry.ViewModel.IsFolded && entry.ViewModel.Socket != null && !entry.ViewModel.Socket.AsDifferentGroup)
                {
                    return false;
                }
                var rect = entry.FrameBounds;
                rect.Intersect(testBounds);
                return !rect.IsEmpty;
            });
        }
    }
}
