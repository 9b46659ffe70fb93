/*
 * Carries the outcome of a subscribe or unsubscribe reply together with its channel; FayeClient
 * throws FayeChannelException with Subscription when IsSucceeded is false.
 */
namespace Faye
{
    /// <summary>
    /// Represents arguments passed the "subscribe" and "unsubscribe" response handlers.
    /// </summary>
    internal sealed class FayeSubscriptionMessageArgs
    {
        readonly bool _isSucceeded;
        readonly string _subscription;

        public FayeSubscriptionMessageArgs(bool isSucceeded, string subscription)
        {
            _isSucceeded = isSucceeded;
            _subscription = subscription;
        }

        public bool IsSucceeded
        {
            get { return _isSucceeded; }
        }

        public string Subscription
        {
            get { return _subscription; }
        }
    }
}
