/*
 * Holds the result of one receive from the queued socket. The message type tells whether Text or
 * Error is set and the other one stays null, while Close carries neither and is one shared value.
 */
using System;

namespace DravoNia.Foundation
{
    public struct QueuedWebSocketReceiveResult
    {
        public static readonly QueuedWebSocketReceiveResult Close = new QueuedWebSocketReceiveResult(QueuedWebSocketMessageType.Close, null, null);

        public static QueuedWebSocketReceiveResult AsText(string text)
        {
            return new QueuedWebSocketReceiveResult(QueuedWebSocketMessageType.Text, text, null);
        }

        public static QueuedWebSocketReceiveResult AsError(Exception error)
        {
            return new QueuedWebSocketReceiveResult(QueuedWebSocketMessageType.Error, null, error);
        }

        /// <summary>
        /// Calling this() first sets the auto-properties to their defaults, as struct constructors
        /// in older C# versions require before the properties can be assigned.
        /// </summary>
        private QueuedWebSocketReceiveResult(QueuedWebSocketMessageType messageType, string text, Exception error) : this()
        {
            this.MessageType = messageType;
            this.Text = text;
            this.Error = error;
        }

        public QueuedWebSocketMessageType MessageType { get; private set; }
        public string Text { get; private set; }
        public Exception Error { get; private set; }
    }
}
