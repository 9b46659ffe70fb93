/*
 * Immutable progress snapshot for one transfer: a transaction Guid plus total and transferred byte
 * counts, from which a percentage is derived. A Guid.Empty id marks the shared Empty value, and
 * Start builds a zero-byte snapshot for a new transaction id.
 */
using System;

namespace DravoNia.Foundation
{
    public struct AmountOfDataTransferred
    {
        public AmountOfDataTransferred(Guid transactionId, ulong totalBytes, ulong transferredBytes)
        {
            TransactionId = transactionId;
            TotalBytes = totalBytes;
            TransferredBytes = transferredBytes;
        }

        public bool IsEmpty
        {
            get
            {
                return (TransactionId == Guid.Empty);
            }
        }

        public Guid TransactionId { get; }
        public ulong TotalBytes { get; }
        public ulong TransferredBytes { get; }

        public double Percentage
        {
            get
            {
                if (TotalBytes == 0)
                    return 0;

                // A zero total returns 0 above, so there is no division by zero; otherwise 512 of
                // 2048 bytes gives 25 before the clamp is applied.
                return ProgressUtils.ClampProgressPercentage(TransferredBytes / (double)TotalBytes * 100);
            }
        }

        public static readonly AmountOfDataTransferred Empty = new AmountOfDataTransferred(Guid.Empty, 0, 0);

        public static AmountOfDataTransferred Start(Guid transactionId)
        {
            return new AmountOfDataTransferred(transactionId, 0, 0);
        }
    }
}
