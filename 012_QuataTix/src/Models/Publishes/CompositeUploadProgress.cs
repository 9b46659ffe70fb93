using System;

namespace QuataTix.Models.Publishes
{
    /// <summary>
    /// Maps several uploads onto one 0 to 100 bar, with reservedCount equal slots. Example: with 4
    /// slots, slot 1 and an item at 50% give 25 + 12.5 = 37.5.
    /// </summary>
    public sealed class CompositeUploadProgress : IProgress<IUploadProgressInfo>
    {
        private readonly IProgress<ProgressMessage> _target;
        private readonly int _reservedCount;
        private int _currentIndex = -1;
        private string _currentMessage;

        public CompositeUploadProgress(
            IProgress<ProgressMessage> target,
            int reservedCount)
        {
            _target = target;
            _reservedCount = reservedCount;
        }

        /// <summary>
        /// Call before each slot's reports. The index starts at -1, so calling Next once before the
        /// first upload selects slot 0.
        /// </summary>
        public void Next(string message)
        {
            _currentMessage = message;
            _currentIndex++;
        }

        /// <summary>
        /// Shows a detail message at the start of the current slot.
        /// </summary>
        public void Detail(string message)
        {
            _target.Report(new ProgressMessage(message, _currentIndex * 100.0 / _reservedCount));
        }

        public void Finish(string message)
        {
            // Always reports 100, whatever the slots reached.
            _target.Report(new ProgressMessage(message, 100));
        }

        public void Report(IUploadProgressInfo value)
        {
            // reservedCount must not be 0. Floating division by zero gives infinity or NaN rather
            // than an exception.
            var fixedProgress = _currentIndex * 100.0 / _reservedCount;
            var rest = value.TotalProgressPercentage / _reservedCount;
            var p = fixedProgress + rest;
            _target.Report(new ProgressMessage(_currentMessage, p));
        }
    }
}
