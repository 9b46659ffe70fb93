/*
 * A disposable handle for one channel registered with a RemoteSubscriptionAgent: Subscribe adds
 * the channel, and Dispose removes it.
 */
using System;

namespace QuataTix.Services.Remote
{
	public sealed class RemoteSubscription<TChannel> : IDisposable
		where TChannel : class
	{
		private RemoteSubscriptionAgent<TChannel> _subscriptionAgent;
		private TChannel						_channel;

		/// <summary>
		/// The constructor is private, so this is the only way to obtain a handle.
		/// </summary>
		internal static RemoteSubscription<TChannel> Subscribe(RemoteSubscriptionAgent<TChannel> subscriptionAgent, TChannel channel)
		{
			subscriptionAgent.AddChannel(channel);
			return new RemoteSubscription<TChannel>(subscriptionAgent, channel);
		}
		
		private RemoteSubscription(RemoteSubscriptionAgent<TChannel> subscriptionAgent, TChannel channel)
		{
			_subscriptionAgent	= subscriptionAgent;
			_channel			= channel;
		}
		
		public void Dispose()
		{
			// Both fields are cleared after removal, so a second Dispose returns early.
			if(_subscriptionAgent == null)
				return;
			
			if(Channel == null)
				return;
			
			_subscriptionAgent.RemoveChannel(Channel);
			_subscriptionAgent	= null;
			_channel			= null;
		}

		public TChannel Channel
		{
			get { return _channel; }
		}
	}
}
