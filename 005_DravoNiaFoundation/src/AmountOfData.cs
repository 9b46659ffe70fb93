namespace DravoNia.Foundation
{
    /// <summary>
    /// It represents a kind of status of proceeding data. Usually it is used to indicate the proceeding progress.
    /// </summary>
    public struct AmountOfData
    {
        // ========================================== //
        // Constructors
        // ========================================== //
        public AmountOfData(System.Guid transactionId, ulong total, ulong proceeded)
        {
            // No check ties Proceeded to Total, so any pair is stored as given, including
            // Proceeded above Total.
            this.TransactionId = transactionId;
            this.Total = total;
            this.Proceeded = proceeded;
        }


        // ========================================== //
        // Public Properties
        // ========================================== //
        // Read-Only
        // ========================================== //
        /// <summary>
        /// It that identifies the transaction that the data belongs to.
        /// </summary>
        public System.Guid TransactionId { get; }

        /// <summary>
        /// It that present the total data that a procedure will proceed.
        /// </summary>
        public ulong Total{ get; }

        /// <summary>
        /// It that present the already finished amount of data.
        /// </summary>
        public ulong Proceeded { get; }

        /// <summary>
        /// In percentage. It is 100 when both the total and the proceeded amount are zero, and 0 when only the total is zero.
        /// </summary>
        public double Percentage
        {
            get
            {
                // Zero of zero counts as finished, so an empty job reports 100 rather than
                // dividing by zero.
                if(Total == 0 && Proceeded == 0)
                {
                    return 100.0;
                }
                // Here Proceeded is above zero against a zero total; this returns 0 rather than
                // infinity.
                if (Total == 0)
                {
                    return 0.0;
                }
                // Proceeded is not capped at Total, so the result can exceed 100, as 150 of 100
                // gives 150.0. Casting both to double keeps the fraction, where ulong division
                // would truncate 50 of 200 to 0; very large counts lose precision in the cast.
                return Proceeded / (double)Total * 100.0;
            }
        }
        // ========================================== //
    }
}
