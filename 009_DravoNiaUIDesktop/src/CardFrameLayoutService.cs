/*
 * Keeps layout groups under string keys and records the key each frame view was added under, so a
 * view can be removed by itself. A group stays registered once created. Clearing it empties its
 * rows and forgets its views but keeps the key. TryGetEndPoints and GetLastRowBottom read the
 * group's last row.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    internal class CardFrameLayoutService
    {
        private readonly Dictionary<CardFrameView, string> _frameKeyDictionary;
        private readonly Dictionary<string, CardFrameLayoutGroup> _layoutGroupDictionary;

        public CardFrameLayoutService()
        {
            _frameKeyDictionary = new Dictionary<CardFrameView, string>();
            _layoutGroupDictionary = new Dictionary<string, CardFrameLayoutGroup>();
        }

        public void Clear()
        {
            _frameKeyDictionary.Clear();
            _layoutGroupDictionary.Clear();
        }

        /// <summary>
        /// The view's key is forgotten first, so the view leaves the key map even when its group is
        /// missing.
        /// </summary>
        public void Remove(CardFrameView frameView)
        {
            string key;
            if (!_frameKeyDictionary.TryGetValue(frameView, out key))
            {
                return;
            }
            _frameKeyDictionary.Remove(frameView);
            CardFrameLayoutGroup group;
            if (!_layoutGroupDictionary.TryGetValue(key, out group))
            {
                return;
            }
            group.Remove(frameView);
        }

        /// <summary>
        /// A view may be registered only once across all keys; a second Add of the same view
        /// throws.
        /// </summary>
        public void Add(string key, int rowIndex, CardFrameView frameView)
        {
            CardFrameLayoutGroup group;
            if (!_layoutGroupDictionary.TryGetValue(key, out group))
            {
                group = new CardFrameLayoutGroup();
                _layoutGroupDictionary.Add(key, group);
            }
            group.Add(rowIndex, frameView);
            _frameKeyDictionary.Add(frameView, key);
        }

        /// <summary>
        /// Does nothing for an unknown key or when any counted view meets visibleBounds. Otherwise
        /// the group's views leave the key map and the group is emptied.
        /// </summary>
        public void ClearIfUnvisible(string key, Rect visibleBounds)
        {
            CardFrameLayoutGroup group;
            if (!_layoutGroupDictionary.TryGetValue(key, out group))
            {
                return;
            }
            if (group.IsIntersectWith(visibleBounds))
            {
                return;
            }
            // 積極的に即時メモリ開放を行う
            foreach (var item in group)
            {
                _frameKeyDictionary.Remove(item);
            }
            group.Clear();
        }

        public bool TryGetEndPoints(string key, out CardFrameLayoutEndPoints endpoints)
        {
            CardFrameLayoutGroup group;
            if (!_layoutGroupDictionary.TryGetValue(key, out group))
            {
                endpoints = CardFrameLayoutEndPoints.Empty;
                return false;
            }
            if (!group.TryGetEndPoints(out endpoints))
            {
                // 空であれば登録解除
                foreach (var item in group)
                {
                    _frameKeyDictionary.Remove(item);
                }
                group.Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the lowest bottom edge among all cells of the last row, so a taller earlier cell
        /// sets the value rather than the end-point frame.
        /// </summary>
        public double GetLastRowBottom(string layoutKey)
        {
            CardFrameLayoutGroup group;
            CardFrameLayoutEndPoints endpoints;
            if (!_layoutGroupDictionary.TryGetValue(layoutKey, out group) || !group.TryGetEndPoints(out endpoints))
            {
                // NaN marks an unknown key or an empty group; callers must test for it, since comparisons with NaN
                // are false.
                return double.NaN;
            }
            // Max throws on an empty row.
            return group.GetLastRow().Max(it => it.FrameBounds.Bottom);
        }
    }
}
