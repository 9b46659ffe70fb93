/*
 * Upload progress report for a batch of items. Only the counts and the item percentage feed the
 * total; Total and AssetGroup are settable extras that the calculation never reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Publishes
{
    public sealed class UploadProgressInfo : IUploadProgressInfo
    {
        private readonly int _totalItemCount;
        private readonly int _currentItemIndex;
        private readonly double _itemProgressPercentage;

        public UploadProgressInfo(int totalItemCount, int currentItemIndex, double itemProgressPercentage)
        {
            _totalItemCount = totalItemCount;
            _currentItemIndex = currentItemIndex;
            _itemProgressPercentage = itemProgressPercentage;
        }

        public int TotalItemCount => _totalItemCount;

        public int CurrentItemIndex => _currentItemIndex;

        public double ItemProgressPercentage => _itemProgressPercentage;

        /// <summary>The transfer this report was made from; Empty when it was made from a percentage alone.</summary>
        public AmountOfDataTransferred Total { get; set; }

        /// <summary>The asset groups being uploaded, when the receiver stamps them on.</summary>
        public List<IGrouping<Guid, AssetFile>> AssetGroup { get; set; }

        /// <summary>
        /// Uses the same formula as NamedUploadProgressInfo but clamps through
        /// ProgressUtils.ClampProgressPercentage. For 3 items at index 2 with the item at 30, the
        /// result is 66.67 + 10 = 76.67. A total of zero or less clamps the item percentage alone,
        /// which avoids a division by zero.
        /// </summary>
        public double TotalProgressPercentage
        {
            get
            {
                if (_totalItemCount <= 0) return ProgressUtils.ClampProgressPercentage(_itemProgressPercentage);
                return ProgressUtils.ClampProgressPercentage(_currentItemIndex * 100.0 / _totalItemCount + _itemProgressPercentage / _totalItemCount);
            }
        }
    }
}
