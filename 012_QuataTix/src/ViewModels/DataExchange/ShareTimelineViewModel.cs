/*
 * Holds the dependencies needed to build a shared-document timeline and hands out a fresh
 * ShareTimelineCollection on each GetActivities call. Every collection gets the same services and
 * preview callback but keeps its own paging position, retry count and cancellation, so canceling
 * or disposing one leaves the others running.
 */
using System;
using DravoNia.UI;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class ShareTimelineViewModel : ITimelineViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly INoteSession _noteSession;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;

        public ShareTimelineViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            INetworkStatusMonitor networkStatusMonitor,
            ICardClipViewModelFactory clipViewModelFactory,
            INoteSession noteSession,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
            _noteSession = noteSession;
            _documentPreviewFunc = documentPreviewFunc;
        }

        /// <summary>
        /// The same session that each collection pages through, so callers reach the timeline's
        /// data source.
        /// </summary>
        public INoteSession NoteSession => _noteSession;

        /// <summary>
        /// A new collection starts at the first page with nothing loaded; disposing it is what
        /// stops its loading.
        /// </summary>
        public IActivityViewModelCollection GetActivities()
        {
            return new ShareTimelineCollection(
                _resourceLoader,
                _safeCommandFactory,
                _networkStatusMonitor,
                _clipViewModelFactory,
                _noteSession,
                _documentPreviewFunc);
        }
    }
}
