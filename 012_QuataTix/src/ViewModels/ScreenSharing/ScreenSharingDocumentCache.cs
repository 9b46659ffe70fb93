/*
 * Keeps one document view model per document ID for screen sharing. It builds a view model from
 * the injected services on the first request and hands back the same instance afterwards. The
 * cache owns every view model it creates. Clear, which Dispose also runs, disposes each one and
 * empties the map, so a later Get for the same ID builds a fresh instance.
 */
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Events;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using Windows.Foundation;

namespace QuataTix.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingDocumentCache : IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IResourceLoader _resourceLoader;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly ICourseSession _courseSession;
        private readonly Dictionary<long, ScreenSharingDocumentViewModel> _cache;

        public ScreenSharingDocumentCache(
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            ICardClipViewModelFactory clipViewModelFactory,
            ICourseSession courseSession)
        {
            _eventAggregator = eventAggregator;
            _resourceLoader = resourceLoader;
            _clipViewModelFactory = clipViewModelFactory;
            _courseSession = courseSession;
            _cache = new Dictionary<long, ScreenSharingDocumentViewModel>();
        }

        /// <summary>
        /// IDに対応するVMを返す。存在しなければ新規作成して返す
        /// </summary>
        public ScreenSharingDocumentViewModel Get(long documentId, long authorId, bool anonymous)
        {
            ScreenSharingDocumentViewModel viewModel;
            // On a hit only the anonymous flag is refreshed. authorId is ignored, so the author
            // recorded at creation stays in place.
            if (_cache.TryGetValue(documentId, out viewModel))
            {
                viewModel.SetAnonymous(anonymous);
                return viewModel;
            }

            viewModel = new ScreenSharingDocumentViewModel(
                _eventAggregator,
                _resourceLoader,
                _clipViewModelFactory,
                _courseSession,
                documentId, authorId,
                anonymous);

            _cache.Add(documentId, viewModel);
            return viewModel;
        }

        /// <summary>
        /// 持っている資料をすべて解放する
        /// </summary>
        public void Clear()
        {
            // Each view model is disposed before the map is emptied. A caller still holding a view
            // model returned by Get is left with a disposed instance.
            foreach (var item in _cache)
            {
                item.Value.Dispose();
            }
            _cache.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
