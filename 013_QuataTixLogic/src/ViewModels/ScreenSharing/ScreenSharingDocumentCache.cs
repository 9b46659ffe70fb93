/*
 * Creates and owns document view models for screen sharing, one per document id, so repeated
 * requests for a document get the same instance. Clear and Dispose dispose every cached view model
 * and empty the cache.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.CourseDataProvider;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingDocumentCache : IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IResourceLoader _resourceLoader;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly ICourseSession _courseSession;
        /// <summary>
        /// The cache owns these instances, and Clear disposes them, including ones that callers
        /// still hold.
        /// </summary>
        private readonly Dictionary<long, ScreenSharingDocumentViewModel> _cache;

        public ScreenSharingDocumentCache(
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            ICardClipViewModelFactory clipViewModelFactory,
            ICourseSession courseSession)
        {
            this._eventAggregator = eventAggregator;
            this._resourceLoader = resourceLoader;
            this._clipViewModelFactory = clipViewModelFactory;
            this._courseSession = courseSession;
            this._cache = new Dictionary<long, ScreenSharingDocumentViewModel>();
        }

        /// <summary>
        /// On a hit, only the anonymity flag is refreshed; the authorId passed in is not used, and
        /// the original author stays. On a miss, a new view model is built from the shared services
        /// and stored under documentId.
        /// </summary>
        public ScreenSharingDocumentViewModel Get(long documentId, long authorId, bool anonymous)
        {
            ScreenSharingDocumentViewModel item;
            if (this._cache.TryGetValue(documentId, out item))
            {
                item.SetAnonymous(anonymous);
                return item;
            }

            item = new ScreenSharingDocumentViewModel(
                this._eventAggregator,
                this._resourceLoader,
                this._clipViewModelFactory,
                this._courseSession,
                documentId,
                authorId,
                anonymous);
            this._cache.Add(documentId, item);
            return item;
        }

        /// <summary>
        /// After this call, every instance handed out earlier is disposed, and a later Get for the
        /// same id builds a new one.
        /// </summary>
        public void Clear()
        {
            foreach (var entry in this._cache)
            {
                entry.Value.Dispose();
            }
            this._cache.Clear();
        }

        public void Dispose()
        {
            this.Clear();
        }
    }
}
