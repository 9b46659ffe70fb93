/*
 * Combines progress from several transfers into one running total. Each report replaces the value
 * last stored under its TransactionId. All stored entries are then summed and forwarded to the
 * target under this instance's own Guid.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace DravoNia.Foundation
{
    public class TransferProgress : IProgress<AmountOfDataTransferred>
    {
        private readonly IProgress<AmountOfDataTransferred> _target;
        private readonly Guid _transactionId;
        private readonly Dictionary<Guid, AmountOfDataTransferred> _transferred;

        public TransferProgress(IProgress<AmountOfDataTransferred> target)
        {
            _target = target;
            _transactionId = Guid.NewGuid();
            _transferred = new Dictionary<Guid, AmountOfDataTransferred>();
        }

        #region IProgress<AmountOfDataTransferred> members

        public void Report(AmountOfDataTransferred value)
        {
            if (_transferred.ContainsKey(value.TransactionId))
            {
                _transferred[value.TransactionId] = value;
            }
            else
            {
                _transferred.Add(value.TransactionId, value);
            }

            // Example: A at 40 of 100 bytes and B at 10 of 50 bytes report 50 of 150; a later
            // report of A at 100 of 100 gives 110 of 150.
            ulong totalBytes = 0;
            ulong transferredBytes = 0;
            foreach (var transfer in _transferred)
            {
                totalBytes += transfer.Value.TotalBytes;
                transferredBytes += transfer.Value.TransferredBytes;
            }

            _target.Report(new AmountOfDataTransferred(_transactionId, totalBytes, transferredBytes));
        }

        #endregion
    }
}
