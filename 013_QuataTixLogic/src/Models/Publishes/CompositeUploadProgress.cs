/*
 * Maps per-item upload progress onto a fixed number of reserved slots and forwards it to the
 * target as progress messages. Callers call Next before each item, which moves to the next slot
 * and sets its message. Report places the item's overall percentage inside that slot. Finish
 * reports 100 with its own message.
 */
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class CompositeUploadProgress : IProgress<IUploadProgressInfo>
    {
        private readonly IProgress<ProgressMessage> _target;
        private readonly int _reservedCount;
        /// <summary>
        /// Starts at -1 so that the first Next call selects slot 0.
        /// </summary>
        private int _currentIndex = -1;
        private string _currentMessage;

        public CompositeUploadProgress(IProgress<ProgressMessage> target, int reservedCount)
        {
            _target = target;
            _reservedCount = reservedCount;
        }

        public void Next(string message)
        {
            _currentMessage = message;
            _currentIndex += 1;
        }

        public void Finish(string message)
        {
            this._target.Report(new ProgressMessage(message, 100.0));
        }

        public void Report(IUploadProgressInfo value)
        {
            // Worked example: reservedCount 4 after two Next calls, item at 50%: 1 * 100 / 4 +
            // 50 / 4 = 25 + 12.5 = 37.5.
            var reservedIndexPercentage = this._currentIndex * 100.0 / this._reservedCount;
            var reservedItemPercentage = value.TotalProgressPercentage / this._reservedCount;

            this._target.Report(
                new ProgressMessage(this._currentMessage,
                    reservedIndexPercentage + reservedItemPercentage));
        }
    }
}
