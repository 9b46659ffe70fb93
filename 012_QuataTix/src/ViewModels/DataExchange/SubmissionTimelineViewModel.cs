/*
 * Holds the services a submission timeline needs and hands out fresh incremental-loading activity
 * collections built from them, keeping no paging state itself.
 */
using System;

using Prism.Windows.AppModel;
using DravoNia.UI;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class SubmissionTimelineViewModel : ITimelineViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly INoteSession _noteSession;
        private readonly Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> _documentPreviewFunc;

        public SubmissionTimelineViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory, INoteSession noteSession, Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> documentPreviewFunc)
        {
            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._networkStatusMonitor = networkStatusMonitor;
            this._clipViewModelFactory = clipViewModelFactory;
            this._noteSession = noteSession;
            this._documentPreviewFunc = documentPreviewFunc;
        }

        /// <summary>
        /// This is the same session instance that each new collection uses for its requests.
        /// </summary>
        public INoteSession NoteSession
        {
            get { return this._noteSession; }
        }

        /// <summary>
        /// Each call returns a new collection with its own cancellation context, a null timestamp
        /// and a zero retry count, so it starts at the first page; the caller holds it and must
        /// Cancel or Dispose it to stop its loads.
        /// </summary>
        public IActivityViewModelCollection GetActivities()
        {
            return new SubmissionTimelineCollection(this._resourceLoader, this._safeCommandFactory, this._networkStatusMonitor, this._clipViewModelFactory, this._noteSession, this._documentPreviewFunc);
        }
    }
}
