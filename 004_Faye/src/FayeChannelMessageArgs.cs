/*
 * Immutable pair of a channel name and its JSON payload, set once in the constructor and read
 * through two getters.
 */
using Windows.Data.Json;

namespace Faye
{
    internal sealed class FayeChannelMessageArgs
    {
        // メンバ
        private readonly string _channel;
        private readonly IJsonValue _data;

        public FayeChannelMessageArgs(string channel, IJsonValue data)
        {
            _channel = channel;
            // The payload reference is stored as given, not copied.
            _data = data;
        }

        // プロパティ

        public string Channel
        {
            get
            {
                return _channel;
            }
        }

        public IJsonValue Data
        {
            get
            {
                return _data;
            }
        }
    }
}
