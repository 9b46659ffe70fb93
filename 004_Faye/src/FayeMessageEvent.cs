using Windows.Data.Json;

namespace Faye {
    /// <summary>
    /// Represents a message event.
    /// </summary>
    /// <seealso cref="IFayeEvent"/>
    public sealed class FayeMessageEvent : IFayeEvent {
        readonly string _channel;
        /// <summary>
        /// Holds the JSON value as received, so any JSON type can arrive here, not only objects.
        /// </summary>
        readonly IJsonValue _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="FayeMessageEvent"/> class.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="data"></param>
        public FayeMessageEvent(string channel, IJsonValue data) {
            // Neither argument is checked; a null channel or data is stored as given and returned
            // unchanged.
            _channel = channel;
            _data = data;
        }

        /// <summary>
        /// Gets the message channel.
        /// </summary>
        public string Channel {
            get { return _channel; }
        }

        /// <summary>
        /// Gets the message data.
        /// </summary>
        public IJsonValue Data {
            get { return _data; }
        }

        /// <summary>
        /// Gets whether the event carries no channel message (a meta message or an unsubscribed channel).
        /// </summary>
        public bool IsEmpty {
            get { return _channel == null; }
        }

        /// <inheritdoc/>
        public FayeEventType EventType {
            // Always MessageReceived, so a listener that sees this type can cast to
            // FayeMessageEvent and read Channel and Data.
            get { return FayeEventType.MessageReceived; }
        }
    }
}
