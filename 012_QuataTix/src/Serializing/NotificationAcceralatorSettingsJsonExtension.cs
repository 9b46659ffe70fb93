/*
 * Converts NotificationAcceralatorSettings to a JSON object with snake_case keys and back. When
 * reading, each field is looked up with the matching field of
 * NotificationAcceralatorSettings.Default as its default. A value that is not a JSON object yields
 * null.
 */
using Windows.Data.Json;
using DravoNia.Foundation;
using QuataTix.Services;

namespace QuataTix.Serializing
{
    public static class NotificationAcceralatorSettingsJsonExtension
    {
        /// <summary>
        /// Port is stored as a JSON string, not a number, and is read back with SafeGetNamedString
        /// to match.
        /// </summary>
        public static IJsonValue CreateNotificationAcceralatorSettingsValue(this NotificationAcceralatorSettings settings)
        {
            return new JsonObject
            {
                { "is_enabled", JsonValue.CreateBooleanValue(settings.IsEnabled) },
                { "host", JsonExtension.SafeCreateStringValue(settings.Host) },
                { "port", JsonExtension.SafeCreateStringValue(settings.Port) },
                { "send_bytes", JsonValue.CreateNumberValue(settings.SendBytes) },
                { "long_poll_ms", JsonValue.CreateNumberValue(settings.LongPollIntervalMilliseconds) },
                { "short_poll_ms", JsonValue.CreateNumberValue(settings.ShortPollIntervalMilliseconds) },
            };
        }

        /// <summary>
        /// Returns null only when SafeGetObject yields no object; otherwise every field is set,
        /// either from the JSON or from the defaults.
        /// </summary>
        public static NotificationAcceralatorSettings? SafeGetNotificationAcceralatorSettings(this IJsonValue json)
        {
            var obj = json.SafeGetObject();
            if (obj == null)
            {
                return null;
            }

            var defaultValue = NotificationAcceralatorSettings.Default;
            var enabled = obj.SafeGetNamedBoolean("is_enabled", defaultValue.IsEnabled);
            var host = obj.SafeGetNamedString("host", defaultValue.Host);
            var port = obj.SafeGetNamedString("port", defaultValue.Port);
            // The three numeric fields are read as Int32, although CreateNumberValue wrote them as
            // JSON numbers (doubles).
            var sendBytes = obj.SafeGetNamedInt32("send_bytes", defaultValue.SendBytes);
            var longPoll = obj.SafeGetNamedInt32("long_poll_ms", defaultValue.LongPollIntervalMilliseconds);
            var shortPoll = obj.SafeGetNamedInt32("short_poll_ms", defaultValue.ShortPollIntervalMilliseconds);

            return new NotificationAcceralatorSettings
            {
                IsEnabled = enabled,
                Host = host,
                Port = port,
                SendBytes = sendBytes,
                LongPollIntervalMilliseconds = longPoll,
                ShortPollIntervalMilliseconds = shortPoll,
            };
        }

        /// <summary>
        /// Both a missing name and a non-object value give null: the first is caught here, the
        /// second by SafeGetNotificationAcceralatorSettings.
        /// </summary>
        public static NotificationAcceralatorSettings? SafeGetNamedNotificationAcceralatorSettings(this JsonObject json, string name)
        {
            var value = json.SafeGetNamedValue(name);
            if (value == null)
            {
                return null;
            }

            return value.SafeGetNotificationAcceralatorSettings();
        }
    }
}
