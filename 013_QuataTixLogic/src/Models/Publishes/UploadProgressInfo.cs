/*
 * An immutable progress snapshot for a multi-item upload, which turns the current item index and
 * that item's own percentage into a clamped overall percentage.
 */
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class UploadProgressInfo : IUploadProgressInfo
    {
        private readonly int _totalItemCount;
        private readonly int _currentItemIndex;
        private readonly double _itemProgressPercentage;

        /// <summary>
        /// UploadProgressInfo Constructor
        /// </summary>
        /// <param name="totalItemCount">Total Item Count (0 indicates unknown)</param>
        /// <param name="currentItemIndex">Current Item Index</param>
        /// <param name="itemProgressPercentage">Current Item Progress Percentage (0.0 - 100.0)</param>
        public UploadProgressInfo(int totalItemCount, int currentItemIndex, double itemProgressPercentage)
        {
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
                // A count of zero or less means the total is unknown, so only the item's
                // percentage is used; this also keeps the division below from getting a zero
                // count.
                if (_totalItemCount <= 0)
                {
                    return ProgressUtils.ClampProgressPercentage(_itemProgressPercentage);
                }

                // Each finished item adds 100 / count, and the current item adds its share of
                // that. Example: 5 items, index 3 and the item at 40% give 60 + 8 = 68.
                return ProgressUtils.ClampProgressPercentage((_currentItemIndex * 100.0 / _totalItemCount) +
                       (_itemProgressPercentage / _totalItemCount));
            }
        }
    }
}
