/*
 * Holds the services and shared state that share-timeline items need, and passes them unchanged to
 * a new ShareTimelineCollection on each GetActivities call. It keeps no items or list state of its
 * own, and NoteSession is the only other member it exposes.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class ShareTimelineViewModel : ITimelineViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly ChangedEventSource _changedEventSource;
        /// <summary>
        /// The same instance goes to every collection created here, so they all see one selecting
        /// flag.
        /// </summary>
        private readonly BooleanViewModel _isSelecting;
        private readonly INoteSession _noteSession;
        private readonly System.Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> _documentPreviewFunc;

        public ShareTimelineViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory, ChangedEventSource changedEventSource, BooleanViewModel isSelecting, INoteSession noteSession, System.Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> documentPreviewFunc)
        {
            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._networkStatusMonitor = networkStatusMonitor;
            this._clipViewModelFactory = clipViewModelFactory;
            this._changedEventSource = changedEventSource;
            this._isSelecting = isSelecting;
            this._noteSession = noteSession;
            this._documentPreviewFunc = documentPreviewFunc;
        }

        public INoteSession NoteSession { get { return this._noteSession; } }

        /// <summary>
        /// Nothing is cached: two calls give two separate collections that share the same session,
        /// change source, selection flag and preview function.
        /// </summary>
        public IActivityViewModelCollection GetActivities()
        {
            return new ShareTimelineCollection(this._resourceLoader, this._safeCommandFactory, this._networkStatusMonitor, this._clipViewModelFactory, this._changedEventSource, this._isSelecting, this._noteSession, this._documentPreviewFunc);
        }
    }
}
