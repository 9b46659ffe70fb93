/*
 * Assembles a user session from injected services. One UserContext is created and shared by the
 * course watcher, the initial course session, the synchronizer and every later session. The
 * synchronizer starts running as soon as the session is built. DisposeAsync runs once and tears
 * things down from the innermost session outward, then disposes the synchronizer and finally the
 * context.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Interfaces.StoreServices;
using QuataTix.Logic.Interfaces.StoreServices.Cards;
using QuataTix.Logic.Interfaces.StoreServices.Local;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserSession :
		IUserSession
	{
		/// <summary>
		/// Set on the first DisposeAsync call so that later calls return at once.
		/// </summary>
		bool _isDisposed;
		IResourceLoader _resourceLoader;
		IEventAggregator _eventAggregator;
		IWindowActivityMonitor _windowActivityMonitor;
		INetworkStatusMonitor _networkStatusMonitor;
		INotificationAcceralator _notificationAcceralator;
		UserContext _userContext;
		UserRemoteSynchronizer _synchronizer;

		CourseUserGroupWatcher _courseUserGroupWatcher;
		/// <summary>
		/// Null only between a CloseCourseSessionAsync and its replacement, or after disposal.
		/// </summary>
		CourseSession _courseSession;
		/// <summary>
		/// Null whenever no note is open; at most one note session exists at a time.
		/// </summary>
		NoteSession _noteSession;


		public UserSession(
			IResourceLoader resourceLoader,
			IEventAggregator eventAggregator,
			IExceptionHandlingService exceptionHandlingService,
			IWindowActivityMonitor windowActivityMonitor,
			INetworkStatusMonitor networkStatusMonitor,
			INotificationAcceralator notificationAcceralator,
			IRemoteClientService remoteClientService,
			ILocalDatabaseService localDatabaseService,
			IUserSessionActivityRepository userSessionActivityRepository,
			QuataTix.Logic.Models.Remote.ISignedInUserCore signedInUser)
		{
			this._resourceLoader = resourceLoader;
			this._eventAggregator = eventAggregator;
			this._windowActivityMonitor = windowActivityMonitor;
			this._networkStatusMonitor = networkStatusMonitor;
			this._notificationAcceralator = notificationAcceralator;
			this._userContext = new UserContext(
				resourceLoader,
				eventAggregator,
				exceptionHandlingService,
				networkStatusMonitor,
				notificationAcceralator,
				remoteClientService,
				localDatabaseService,
				userSessionActivityRepository,
				signedInUser);
			this._courseUserGroupWatcher = new CourseUserGroupWatcher(
				resourceLoader,
				_userContext);
			// Starts over the free course view so a course session exists before any note is
			// opened.
			this._courseSession = new CourseSession(
				this._resourceLoader,
				this._eventAggregator,
				this._windowActivityMonitor,
				this._networkStatusMonitor,
				notificationAcceralator,
				this._userContext,
				LocalDatabaseQueryExtension.CreateFreeCourseView());

			this._synchronizer = new UserRemoteSynchronizer(this._userContext);
			this._synchronizer.Run();
		}


		public async Task DisposeAsync()
		{
			if (this._isDisposed) return;
			this._isDisposed = true;

			// The note session goes first because it was built on the course session; the context
			// goes last because every other part was built on it.
			this.CloseNoteSession();
			await this.CloseCourseSessionAsync();
			this._courseUserGroupWatcher.ResetCourse();

			await this._synchronizer.DisposeAsync();
			await this._userContext.DisposeAsync();
		}

		/// <summary>
		/// Clearing the field after Dispose makes repeated calls no-ops.
		/// </summary>
		void CloseNoteSession()
		{
			if (null != this._noteSession)
			{
				this._noteSession.Dispose();
				this._noteSession = null;
			}
		}

		async Task CloseCourseSessionAsync()
		{
			if (null != this._courseSession)
			{
				await this._courseSession.DisposeAsync();
				this._courseSession = null;
			}
		}
	}
}
