/*
 * Tracks which pointers are dragging which item, either the desktop or a card view, and derives
 * zoom and capture state from those counts. Three dictionaries stay in step: pointer to drag
 * container, item to the ids of the pointers holding it, and pointer to the item it holds.
 * AddContainer and AddViewReference fill them. RemoveContainer, RemoveViewReference and
 * Remove(view) empty them and drop an item once no pointer holds it.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Input;

namespace DravoNia.UI.Desktop
{
    internal sealed class CardFrameDraggingManager
    {
        private readonly Dictionary<Pointer, CardFrameDraggingContainer> _draggingContainers;
        /// <summary>
        /// A null view is keyed as DraggingItems.Desktop, and an item stays listed only while some
        /// pointer holds it.
        /// </summary>
        private readonly Dictionary<IDraggingItem, List<uint>> _viewReferences;
        private readonly Dictionary<Pointer, IDraggingItem> _viewCaptures;

        public bool AnyViewDragging =>
            _draggingContainers.Values.Any(entry => entry.DraggingItem == DesktopPointingItem.Card ||
                                                    entry.DraggingItem == DesktopPointingItem.GroupGrip);

        /// <summary>
        /// True when two pointers hold the desktop, when one does and some other item is also held,
        /// or when any single item has two pointers. Two fingers on two different cards, with none
        /// on the desktop, give false.
        /// </summary>
        public bool IsZoomEnabled
        {
            get
            {
                var arity = 0;
                List<uint> pointers;
                if (_viewReferences.TryGetValue(DraggingItems.Desktop, out pointers))
                {
                    arity += pointers.Count;
                }
                if (arity >= 2)
                {
                    return true;
                }
                if (arity == 1)
                {
                    return _viewReferences.Count > 1;
                }
                return _viewReferences.Any(entry => entry.Value.Count >= 2);
            }
        }

        public bool IsDesktopCaptured
        {
            // True only while the desktop is the sole held item, whatever its pointer count.
            get { return _viewReferences.ContainsKey(DraggingItems.Desktop) && _viewReferences.Count == 1; }
        }

        public CardFrameDraggingManager()
        {
            var comparer = new PointerEqualityComparer();
            _draggingContainers = new Dictionary<Pointer, CardFrameDraggingContainer>(comparer);
            _viewReferences = new Dictionary<IDraggingItem, List<uint>>();
            _viewCaptures = new Dictionary<Pointer, IDraggingItem>(comparer);
        }

        /// <summary>
        /// Throws if the pointer already has a container. The container is stored before the
        /// reference is added, so it is among those notified about zoom.
        /// </summary>
        public void AddContainer(Pointer pointer, CardFrameDraggingContainer container)
        {
            _draggingContainers.Add(pointer, container);
            AddViewReference(container.DraggingView, pointer);
        }

        public void RemoveContainer(Pointer pointer)
        {
            _draggingContainers.Remove(pointer);
            RemoveViewReference(pointer);
        }

        /// <summary>
        /// Answers from the capture map, so a pointer registered through AddViewReference alone
        /// also counts.
        /// </summary>
        public bool ContainsKey(Pointer pointer)
        {
            return _viewCaptures.ContainsKey(pointer);
        }

        public bool TryGetContainer(Pointer pointer, out CardFrameDraggingContainer container)
        {
            return _draggingContainers.TryGetValue(pointer, out container);
        }

        /// <summary>
        /// Throws if the pointer already holds an item. Whenever the new reference leaves zoom
        /// possible, every current container is notified, including on later references.
        /// </summary>
        public void AddViewReference(CardFrameView view, Pointer pointer)
        {
            var key = (IDraggingItem)view ?? DraggingItems.Desktop;
            List<uint> pointers;
            if (!_viewReferences.TryGetValue(key, out pointers))
            {
                pointers = new List<uint>();
                _viewReferences.Add(key, pointers);
            }

            pointers.Add(pointer.PointerId);
            _viewCaptures.Add(pointer, key);
            if (!IsZoomEnabled)
            {
                return;
            }
            foreach (var containers in _draggingContainers.Values)
            {
                containers.NotifyZoomExperienced();
            }
        }

        public void RemoveViewReference(Pointer pointer)
        {
            IDraggingItem key;
            if (!_viewCaptures.TryGetValue(pointer, out key))
            {
                // 登録されていないポインタです
                return;
            }
            _viewCaptures.Remove(pointer);
            List<uint> pointers;
            if (!_viewReferences.TryGetValue(key, out pointers))
            {
                // アクティブなドラッグ対象がありません
                return;
            }
            pointers.Remove(pointer.PointerId);
            if (pointers.Count > 0)
            {
                // アクティブなドラッグ対象が存在します
                return;
            }
            // Removing the emptied entry keeps IsZoomEnabled and IsDesktopCaptured counting only
            // items that are actually held.
            _viewReferences.Remove(key);
        }

        public bool ContainsViewReference(CardFrameView view)
        {
            var key = (IDraggingItem)view ?? DraggingItems.Desktop;
            return _viewReferences.ContainsKey(key);
        }

        /// <summary>
        /// Drops the view, and every pointer whose PointerId is listed for it, from the captures
        /// and containers. It returns those pointers, or an empty list for an unknown view.
        /// </summary>
        public List<Pointer> Remove(CardFrameView view)
        {
            List<uint> pointers;
            if (!_viewReferences.TryGetValue(view, out pointers))
            {
                // 要素が登録されていません
                return new List<Pointer>();
            }
            if (pointers.Count <= 0)
            {
                _viewReferences.Remove(view);
                return new List<Pointer>();
            }
            var pointerList =
                _viewCaptures.Where(entry => pointers.Contains(entry.Key.PointerId))
                             .Select(entry => entry.Key)
                             .ToList();
            foreach (var pointer in pointerList)
            {
                _viewCaptures.Remove(pointer);
                _draggingContainers.Remove(pointer);
            }
            _viewReferences.Remove(view);
            return pointerList;
        }
    }
}
