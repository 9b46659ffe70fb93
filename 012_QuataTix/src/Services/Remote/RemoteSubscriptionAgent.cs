/*
 * Keeps a list of subscribed channels, which may hold one channel several times, and signals a
 * manual-reset event, waitable synchronously or asynchronously, whenever the set of distinct
 * channels changes. A consumer waits on ChangedEvent or WaitForChangedAsync, then calls
 * ResetChanged to take a snapshot and clear both signals under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.Services.Remote
{
	internal sealed class RemoteSubscriptionAgent<TChannel> : IDisposable
		where TChannel : class
	{
		private readonly object				_syncRoot;
		private readonly ManualResetEvent	_changedEvent;
		private readonly AsyncManualResetEvent _asyncChangedEvent;
		private readonly List<TChannel>		_subscriptions;
		
		public RemoteSubscriptionAgent()
		{
			_syncRoot		= new object();
			_changedEvent	= new ManualResetEvent(false);
			_asyncChangedEvent = new AsyncManualResetEvent();
			_subscriptions	= new List<TChannel>();
		}

		public WaitHandle ChangedEvent
		{
			get { return _changedEvent; }
		}

		public async Task WaitForChangedAsync(CancellationToken cancellationToken)
		{
			await _asyncChangedEvent.WaitAsync(cancellationToken);
		}
		
		public void AddChannel(TChannel channel)
		{
			lock(_syncRoot)
			{
				// Duplicates are stored, but only the first copy of a channel signals a change.
				var becomesToBeActual = _subscriptions.Contains(channel) == false;
				_subscriptions.Add(channel);
				if(becomesToBeActual)
				{
					_changedEvent.Set();
					_asyncChangedEvent.Set();
				}
			}
		}
		
		public void RemoveChannel(TChannel channel)
		{
			lock(_syncRoot)
			{
				if(_subscriptions.Remove(channel) == false)
					return;
				
				// The channel is still held by another subscription, so the distinct set is
				// unchanged and nothing is signalled.
				if(_subscriptions.Contains(channel))
					return;
				
				_changedEvent.Set();
				_asyncChangedEvent.Set();
			}
		}

		public List<TChannel> ResetChanged()
		{
			lock(_syncRoot)
			{
				var result = _subscriptions.ToList();
				_changedEvent.Reset();
				_asyncChangedEvent.Reset();
				return result;
			}
		}

		public void Dispose()
		{
			_changedEvent.Dispose();
		}
	}
}
