namespace Faye
{
    /// <summary>
    /// Represents arguments passed the "connection" response handler.
    /// </summary>
    /// <remarks>
    /// The arguments fill the requirements define in the Bayeux spec here: 
    /// http://svn.cometd.com/trunk/bayeux/bayeux.html#toc_32
    /// </remarks>
    internal sealed class FayeConnectionMessageArgs
    {
        /// <summary>
        /// Fields are readonly and set only in the constructor, so an instance never changes after
        /// the connection response is parsed.
        /// </summary>
        readonly bool _isSucceeded;
        readonly string _clientId;

        /// <summary>
        /// No argument is checked; a null clientId is stored as given.
        /// </summary>
        public FayeConnectionMessageArgs(bool isSucceeded, string clientId)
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
