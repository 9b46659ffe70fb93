/*
 * Exception that remembers which channel it concerns and exposes it read-only through Channel;
 * every constructor stores the channel.
 */
using System;

namespace Faye
{
    public class FayeChannelException : Exception
    {
        private readonly string _channel;

        public FayeChannelException(string channel)
            : base(String.Format("Faye error occurred. Channel={0}", channel))
        {
            _channel = channel;
        }

        public FayeChannelException(string channel, string message)
            : base(message)
        {
            _channel = channel;
        }

        public FayeChannelException(string channel, string message, Exception inner)
            : base(message, inner)
        {
            _channel = channel;
        }

        public string Channel
        {
            get
            {
                return _channel;
            }
        }
    }
}
