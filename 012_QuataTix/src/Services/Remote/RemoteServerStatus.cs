/*
 * Tracks whether the remote server is reachable from HTTP status codes that callers report, and
 * publishes each change as a CommunicationTaskEventData on the BackgroundTaskEvent. A
 * CommunicationTaskStatusQueryEvent, handled on a background thread, republishes the current state
 * on request.
 */
using System;
using QuataTix.Events;
using QuataTix.Events.BackgroundTasks;
using Windows.Web.Http;
using Prism.Events;

namespace QuataTix.Services.Remote
{
	internal sealed class RemoteServerStatus : IDisposable
	{
		private readonly object				_syncRoot;
		private readonly BackgroundTaskEvent	_backgroundTaskEvent;
		private readonly SubscriptionToken		_querySubscriptionToken;
		private volatile bool					_isAvailable;

		public RemoteServerStatus(IEventAggregator eventAggregator)
		{
			_isAvailable = true;
			_syncRoot = new object();
			_backgroundTaskEvent	= eventAggregator.GetEvent<BackgroundTaskEvent>();
			_querySubscriptionToken = eventAggregator.GetEvent<CommunicationTaskStatusQueryEvent>().Subscribe(
				OnCommunicationTaskStatusQuery, ThreadOption.BackgroundThread);
		}
		
		private void OnCommunicationTaskStatusQuery(Payload obj)
		{
			lock(_syncRoot)
			_backgroundTaskEvent.Publish(new CommunicationTaskEventData(_isAvailable));
		}

		private void SetConnectionError()
		{
			lock(_syncRoot)
			{
				// Only a true-to-false transition publishes, so a run of 5xx codes raises a single
				// event.
				if(_isAvailable == false)
					return;

				_isAvailable = false;
				_backgroundTaskEvent.Publish(new CommunicationTaskEventData(_isAvailable));
			}
		}

		private void ResetConnectionError()
		{
			lock(_syncRoot)
			{
				if(_isAvailable)
					return;

				_isAvailable = true;
				_backgroundTaskEvent.Publish(new CommunicationTaskEventData(_isAvailable));
			}
		}

		public void NotifyStatusCode(HttpStatusCode statusCode)
		{
			var statusCodeValue = (uint)statusCode;
			NotifyStatusCode(statusCodeValue);
		}

		public void NotifyStatusCode(uint statusCode)
		{
			// Any code from 500 to 599, e.g. 503, marks the server unavailable; every other code,
			// including 404, marks it available again.
			if(statusCode >= 500
				&& statusCode < 600)
			{
				SetConnectionError();
			}
			else
			{
				ResetConnectionError();
			}
		}
		
		/// <summary>
		/// Disposing the token stops this instance from answering status queries.
		/// </summary>
		public void Dispose()
		{
			_querySubscriptionToken.Dispose();
		}
	}
}
