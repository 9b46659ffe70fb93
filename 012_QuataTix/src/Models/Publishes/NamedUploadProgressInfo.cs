/*
 * Upload progress report for a batch of items that also carries a name.
 */
namespace QuataTix.Models.Publishes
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

        public int TotalItemCount => _totalItemCount;

        public int CurrentItemIndex => _currentItemIndex;

        public double ItemProgressPercentage => _itemProgressPercentage;

        /// <summary>
        /// Each finished item counts 100 / total, and the current item adds its share of that. For
        /// 4 items at index 1 with the item at 50, the result is 25 + 12.5 = 37.5. A total of zero
        /// or less returns the item percentage unchanged, which avoids a division by zero. Nothing
        /// is clamped here.
        /// </summary>
        public double TotalProgressPercentage
        {
            get
            {
                if (_totalItemCount <= 0) return _itemProgressPercentage;
                return _currentItemIndex * 100.0 / _totalItemCount + _itemProgressPercentage / _totalItemCount;
            }
        }

        public string Name => _name;
    }
}
