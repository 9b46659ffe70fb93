/*
 * Groups the enable flag, host, port, byte count and long and short poll intervals for
 * notification settings, with preset Default values.
 */
namespace QuataTix.Services
{
    public struct NotificationAcceralatorSettings
    {
        /// <summary>
        /// The field is not readonly, so Default can be reassigned; each read gives a struct copy,
        /// so changing that copy leaves Default as it is.
        /// </summary>
        public static NotificationAcceralatorSettings Default = new NotificationAcceralatorSettings
        {
            IsEnabled = true,
            Host = "10.255.255.254",
            Port = "61000",
            SendBytes = 1,
            LongPollIntervalMilliseconds = 1000,
            ShortPollIntervalMilliseconds = 500,
        };

        public bool IsEnabled { get; set; }

        public string Host { get; set; }

        public string Port { get; set; }

        public int SendBytes { get; set; }

        public int LongPollIntervalMilliseconds { get; set; }

        public int ShortPollIntervalMilliseconds { get; set; }
    }
}
