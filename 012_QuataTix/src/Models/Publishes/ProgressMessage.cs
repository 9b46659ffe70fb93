/*
 * Holds a progress text and percentage. The raw percentage is stored, and each read of Percentage
 * passes it through ProgressUtils.ClampProgressPercentage.
 */
using DravoNia.Foundation;

namespace QuataTix.Models.Publishes
{
    public struct ProgressMessage
    {
        private readonly double _percentage;

        public ProgressMessage(string message, double percentage)
        {
            Message = message;
            _percentage = percentage;
        }

        public string Message { get; }

        public double Percentage => ProgressUtils.ClampProgressPercentage(_percentage);
    }
}
