/*
 * Reads and writes notification accelerator settings as a flat JSON object with snake_case keys.
 * Reading fills each absent field from NotificationAcceralatorSettings.Default, so a partial
 * object still yields complete settings. It returns null only when the value isn't an object, or,
 * for the named variant, when the key is absent.
 */
using QuataTix.Logic.Services;
using DravoNia.Foundation;using Windows.Data.Json;namespace QuataTix.Logic.Serializing
{
    public static class NotificationAcceralatorSettingsJsonExtension
    {
        public static IJsonValue CreateNotificationAcceralatorSettingsValue(NotificationAcceralatorSettings settings)
        {
            var result = new JsonObject();
            result.Add("is_enabled", JsonValue.CreateBooleanValue(settings.IsEnabled));
            // Host and port are both stored as strings, matching the SafeGetNamedString reads
            // below.
            result.Add("host", settings.Host.SafeCreateStringValue());
            result.Add("port", settings.Port.SafeCreateStringValue());
            // These three values are written with CreateNumberValue and read back through the
            // Int32 reader.
            result.Add("send_bytes", JsonValue.CreateNumberValue(settings.SendBytes));
            result.Add("long_poll_ms", JsonValue.CreateNumberValue(settings.LongPollIntervalMilliseconds));
            result.Add("short_poll_ms", JsonValue.CreateNumberValue(settings.ShortPollIntervalMilliseconds));
            return result;
        }

        public static NotificationAcceralatorSettings? SafeGetNotificationAcceralatorSettings(this IJsonValue json)
        {
            var jsonObject = json.SafeGetObject(defaultValue: null);
            if (jsonObject == null) { return null; }

            // Default is read once, and each field falls back to it on its own, e.g.
            // {"is_enabled": true} keeps the default host, port, byte count and poll intervals.
            var defaultSettings = NotificationAcceralatorSettings.Default;
            var isEnabled = jsonObject.SafeGetNamedBoolean("is_enabled", defaultValue: defaultSettings.IsEnabled);
            var host = jsonObject.SafeGetNamedString("host", defaultValue: defaultSettings.Host);
            var port = jsonObject.SafeGetNamedString("port", defaultValue: defaultSettings.Port);
            var sendBytes = jsonObject.SafeGetNamedInt32("send_bytes", defaultValue: defaultSettings.SendBytes);
            var longPollIntervalMilliseconds = jsonObject.SafeGetNamedInt32("long_poll_ms", defaultValue: defaultSettings.LongPollIntervalMilliseconds);
            var shortPollIntervalMilliseconds = jsonObject.SafeGetNamedInt32("short_poll_ms", defaultValue: defaultSettings.ShortPollIntervalMilliseconds);

            return new NotificationAcceralatorSettings
            {
                IsEnabled = isEnabled,
                Host = host,
                Port = port,
                SendBytes = sendBytes,
                LongPollIntervalMilliseconds = longPollIntervalMilliseconds,
                ShortPollIntervalMilliseconds = shortPollIntervalMilliseconds,
            };
        }
        
        public static NotificationAcceralatorSettings? SafeGetNamedNotificationAcceralatorSettings(this JsonObject json, string name)
        {
            // A missing key gives null here; a key holding a non-object value also ends as null,
            // through the inner reader.
            var value = json.SafeGetNamedValue(name, defaultValue: null);
            if (value == null) { return null; }
            return SafeGetNotificationAcceralatorSettings(value);
        }
    }
}
