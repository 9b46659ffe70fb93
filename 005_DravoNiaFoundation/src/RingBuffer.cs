/*
 * Fixed-size buffer that overwrites its oldest item once full and reads items from oldest to
 * newest.
 */
using System;

namespace DravoNia.Foundation
{
    public sealed class RingBuffer<TItem>
    {
        private readonly TItem[] _items;
        private int _cursor;

        public RingBuffer(int maxCount)
        {
            _items = new TItem[maxCount];
        }

        public void Push(TItem item)
        {
            _items[_cursor] = item;
            _cursor = (_cursor + 1) % _items.Length;
            Count = Math.Min(Count + 1, _items.Length);
        }

        public int Count { get; private set; }

        public TItem this[int index]
        {
            get
            {
                // The start is the oldest slot, found as the cursor minus Count, wrapped. With 3
                // slots, after pushing a, b, c, d the cursor is 1, so index 0 maps to slot 1,
                // which holds b.
                index = (((_items.Length + _cursor - Count) % _items.Length) + index) % _items.Length;
                return _items[index];
            }
        }

        public void Clear()
        {
            _cursor = 0;
            Count = 0;
            for (var i = 0; i < _items.Length; i++)
            {
                _items[i] = default(TItem);
            }
        }
    }
}
