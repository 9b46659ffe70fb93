/*
 * Keeps the dependencies for a submission timeline and builds a new SubmissionTimelineCollection
 * from them on each GetActivities call, passing every one through unchanged.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SubmissionTimelineViewModel : ITimelineViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly ChangedEventSource _changedEventSource;
        private readonly BooleanViewModel _isSelecting;
        private readonly INoteSession _noteSession;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;

        /// <summary>
        /// Stores its arguments without null checks, so a null argument only causes trouble once a
        /// collection is built or used.
        /// </summary>
        public SubmissionTimelineViewModel(
            IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory,
            ChangedEventSource changedEventSource, BooleanViewModel isSelecting,
            INoteSession noteSession, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
            _changedEventSource = changedEventSource;
            // This one BooleanViewModel instance is handed to every collection built here, so all
            // of them see the same selection flag.
            _isSelecting = isSelecting;
            _noteSession = noteSession;
            _documentPreviewFunc = documentPreviewFunc;
        }

        /// <summary>
        /// Exposes the same session that every built collection receives.
        /// </summary>
        public INoteSession NoteSession { get { return _noteSession; } }

        public IActivityViewModelCollection GetActivities()
        {
            // Each call constructs a new collection; none is cached or reused here.
            return new SubmissionTimelineCollection(_resourceLoader, _safeCommandFactory, _networkStatusMonitor, _clipViewModelFactory, _changedEventSource, _isSelecting, _noteSession, _documentPreviewFunc);
        }
  }
}
