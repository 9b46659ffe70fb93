/*
 * Keeps two slots whose front and back roles swap on Flip without moving either item.
 */
namespace DravoNia.Foundation
{
    public sealed class DoubleBuffer<TItem>
    {
        private readonly TItem[] _items;
        private int _frontIndex;

        public DoubleBuffer()
        {
            _items = new TItem[2];
        }

        private int FrontIndex => _frontIndex;

        /// <summary>
        /// Alternates between 0 and 1: (0+1)%2 is 1 and (1+1)%2 is 0.
        /// </summary>
        private int BackIndex => (_frontIndex + 1) % 2;

        public TItem Front
        {
            get { return _items[FrontIndex]; }
            set { _items[FrontIndex] = value; }
        }

        public TItem Back
        {
            get { return _items[BackIndex]; }
            set { _items[BackIndex] = value; }
        }

        public void Flip()
        {
            _frontIndex = BackIndex;
        }
    }
}
