/*
 * An immutable progress snapshot for a named item in a sequence of uploads, which turns the item
 * index and the item's own percentage into an overall percentage.
 */
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class NamedUploadProgressInfo : IUploadProgressInfo
    {
        private readonly string _name;
        private readonly int _totalItemCount;
        private readonly int _currentItemIndex;
        private readonly double _itemProgressPercentage;

        public NamedUploadProgressInfo(string name, int totalItemCount, int currentItemIndex, double itemProgressPercentage)
        {
            _name = name;
            _totalItemCount = totalItemCount;
            _currentItemIndex = currentItemIndex;
            _itemProgressPercentage = itemProgressPercentage;
        }

        public int TotalItemCount
        {
            get { return _totalItemCount; }
        }

        public int CurrentItemIndex
        {
            get { return _currentItemIndex; }
        }

        public double ItemProgressPercentage
        {
            get { return _itemProgressPercentage; }
        }

        public double TotalProgressPercentage
        {
            get
            {
                // A count of zero or less means the total is unknown, so the item's own percentage
                // stands for the whole; this also keeps the division below from getting a zero
                // count.
                if (_totalItemCount <= 0)
                {
                    return _itemProgressPercentage;
                }

                // Example: 4 items, index 2 and the item at 50% give 50 + 12.5 = 62.5. Unlike
                // UploadProgressInfo, this result is not clamped here.
                return (_currentItemIndex * 100.0 / _totalItemCount) +
                       (_itemProgressPercentage / _totalItemCount);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }
}
