using System;

namespace Faye {
    /// <summary>
    /// Represents an error event with an exception.
    /// </summary>
    /// <seealso cref="IFayeEvent"/>
    public sealed class FayeErrorEvent : IFayeEvent {
        /// <summary>
        /// Stored as passed, with no null check; Exception may return null if the caller supplied
        /// null.
        /// </summary>
        readonly Exception _exception;

        /// <summary>
        /// Initializes a new instance of the <see cref="FayeErrorEvent"/> class.
        /// </summary>
        /// <param name="exception"></param>
        public FayeErrorEvent(Exception exception) {
            _exception = exception;
        }

        /// <inheritdoc/>
        public FayeEventType EventType {
            // Always Error, so a listener that sees this type can cast the event to FayeErrorEvent
            // and read Exception.
            get { return FayeEventType.Error; }
        }

        /// <summary>
        /// Gets the exception instance.
        /// </summary>
        public Exception Exception {
            get { return _exception; }
        }
    }
}
