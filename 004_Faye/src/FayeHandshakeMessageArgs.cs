namespace Faye
{
    /// <summary>
    /// Represents arguments passed the "handshake" response handler.
    /// </summary>
    /// <remarks>
    /// The arguments fill the requirements define in the Bayeux spec here:
    /// http://svn.cometd.com/trunk/bayeux/bayeux.html#toc_32
    /// </remarks>
    internal sealed class FayeHandshakeMessageArgs
    {
        /// <summary>
        /// Same shape as the connection arguments, but kept a separate type so the handshake and
        /// connection handlers cannot take each other's arguments.
        /// </summary>
        readonly bool _isSucceeded;
        readonly string _clientId;

        /// <summary>
        /// No argument is checked; a null clientId is stored as given.
        /// </summary>
        public FayeHandshakeMessageArgs(bool isSucceeded, string clientId)
        {
            _isSucceeded = isSucceeded;
            _clientId = clientId;
        }

        public bool IsSucceeded
        {
            get { return _isSucceeded; }
        }

        public string ClientId
        {
            get { return _clientId; }
        }
    }
}
