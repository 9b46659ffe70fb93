/*
 * An immutable value pairing a progress message with a percentage. The raw percentage is stored
 * unchanged and is passed through ProgressUtils.ClampProgressPercentage only when it is read.
 */
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Publishes
{
    public struct ProgressMessage
    {
        public string Message { get; }

        /// <summary>
        /// A default-constructed struct has a null Message and a stored value of zero.
        /// </summary>
        private readonly double _percentage;

        /// <summary>
        /// ProgressMessage Constructor
        /// </summary>
        /// <param name="message">Progress Message</param>
        /// <param name="percentage">Progress Percentage (0.0 - 100.0)</param>
        public ProgressMessage(string message, double percentage)
        {
            Message = message;
            _percentage = percentage;
        }

        public double Percentage
        {
            get
            {
                return ProgressUtils.ClampProgressPercentage(_percentage);
            }
        }
    }
}
