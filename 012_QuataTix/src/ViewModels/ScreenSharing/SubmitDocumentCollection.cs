/*
 * Keeps one tile view model per publisher id for a screen-sharing submission view, creating a tile
 * the first time a user status or submitted document arrives for that id and updating it
 * afterwards. A dictionary mirrors the list by publisher id, and the collection owns its tiles:
 * removing, replacing or clearing them unhooks and disposes them. Display order is computed lazily
 * with a comparer chosen by PreviewMode and cached as a sorted list plus an item-to-position map.
 * Any insert, removal, replacement, mode change or tile order-property change drops that cache and
 * raises OrderChanged. Expiry, reveal, mask and name-suppression settings are pushed to every tile
 * when they change and passed into each new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using DravoNia.Foundation;
using DravoNia.UI;
using Prism.Events;
using Prism.Windows.AppModel;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.ViewModels.ScreenSharing
{
    public sealed class SubmitDocumentCollection : ObservableCollection<ISubmitDocumentViewModel>, IGridLayoutViewOrderResolver
    {
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly Func<IDocumentPreviewSourceViewModel, System.Threading.Tasks.Task> _comparePreviewFunc;
        /// <summary>
        /// Holds the same tiles as the list, keyed by PublisherId; merges look tiles up here, and
        /// the setting properties fan out through its values.
        /// </summary>
        private readonly IDictionary<Int64, ISubmitDocumentViewModel> _dictionary;
        private readonly Func<IDocumentPreviewSourceViewModel, System.Threading.Tasks.Task> _documentPreviewFunc;
        private readonly IEventAggregator _eventAggregator;
        private readonly IBooleanViewModel _isPrepareing;
        private readonly BooleanViewModel _isScreenSharing;
        private readonly INoteSession _noteSession;
        private readonly IFullscreenDocumentOperationReporter _operationReporter;
        /// <summary>
        /// Maps each tile to its position in _orderList; it is empty whenever the cache is stale.
        /// </summary>
        private readonly IDictionary<ISubmitDocumentViewModel, Int32> _orderIndex;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly IReference<String> _submissionMessage;
        private readonly ScreenSharingSyncState _syncState;

        private Boolean _isMasked;
        /// <summary>
        /// Null when stale or when there are no tiles; rebuilt on demand by EnsureOrderIndex.
        /// </summary>
        private IList<ISubmitDocumentViewModel> _orderList;
        private SubmissionPreviewMode _previewMode;
        private Boolean _isReveal;
        /// <summary>
        /// True while a merge runs, so its many adds and updates end in a single OrderChanged.
        /// </summary>
        private Boolean _suspendOrderChanged;
        private DateTimeOffset? _expiryDate;

        public SubmitDocumentCollection(IEventAggregator eventAggregator, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INoteSession noteSession, ICardClipViewModelFactory clipViewModelFactory, IFullscreenDocumentOperationReporter operationReporter, Func<IDocumentPreviewSourceViewModel, System.Threading.Tasks.Task> documentPreviewFunc, Func<IDocumentPreviewSourceViewModel, System.Threading.Tasks.Task> comparePreviewFunc, IBooleanViewModel isPrepareing, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState, IReference<String> submissionMessage, DateTimeOffset? expiryDate, SubmissionPreviewMode previewMode, Boolean isReveal, Boolean isMasked)
        {
            this._expiryDate = expiryDate;
            this._isMasked = isMasked;
            this._eventAggregator = eventAggregator;
            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._noteSession = noteSession;
            this._clipViewModelFactory = clipViewModelFactory;
            this._operationReporter = operationReporter;
            this._documentPreviewFunc = documentPreviewFunc;
            this._comparePreviewFunc = comparePreviewFunc;
            this._isPrepareing = isPrepareing;
            this._isScreenSharing = isScreenSharing;
            this._syncState = syncState;
            this._submissionMessage = submissionMessage;
            this._previewMode = previewMode;
            this._isReveal = isReveal;

            this._dictionary = new Dictionary<Int64, ISubmitDocumentViewModel>();
            this._orderIndex = new Dictionary<ISubmitDocumentViewModel, Int32>();
        }

        /// <summary>
        /// アカウントレベル一時利用で動的に変わるかもしれないので、扱いを外出ししただけ
        /// </summary>
        public DateTimeOffset? ExpiryDate
        {
            get { return this._expiryDate; }
            set
            {
                if (this._expiryDate == value)
                {
                    return;
                }

                this._expiryDate = value;
                // Every tile gets the new value, and tiles created later receive it through their
                // constructor.
                foreach (var item in this._dictionary.Values)
                {
                    item.ExpiryDate = this._expiryDate;
                }
            }
        }

        public Boolean IsReveal
        {
            get { return this._isReveal; }
            set
            {
                if (this._isReveal == value)
                {
                    return;
                }

                this._isReveal = value;
                foreach (var item in this._dictionary.Values)
                {
                    item.IsReveal = value;
                }
            }
        }

        public Boolean IsMasked
        {
            get { return this._isMasked; }
            set
            {
                if (this._isMasked == value)
                {
                    return;
                }

                this._isMasked = value;
                foreach (var item in this._dictionary.Values)
                {
                    item.IsMasked = value;
                }
            }
        }

        /// <summary>
        /// Changing the mode touches captions only when name suppression flips, but it always
        /// invalidates the order.
        /// </summary>
        public SubmissionPreviewMode PreviewMode
        {
            get { return this._previewMode; }
            set
            {
                if (this._previewMode == value)
                {
                    return;
                }

                // Only SuppressName hides names; switching between two other modes leaves every
                // caption alone.
                Boolean oldSuppressName = IsNameSuppressed(this._previewMode);
                this._previewMode = value;
                Boolean newSuppressName = IsNameSuppressed(this._previewMode);
                if (oldSuppressName != newSuppressName)
                {
                    foreach (ISubmitDocumentViewModel entry in this._dictionary.Values)
                    {
                        entry.SetCaptionSuppressed(newSuppressName);
                    }
                }

                // Runs even when captions stay the same, because the comparer used for sorting
                // depends on the mode.
                OnOrderChanged();
            }
        }

        /// <summary>
        /// Returns the tile's zero-based display position, or -1 for an object that is not a tile,
        /// a tile not in the collection, or an empty collection.
        /// </summary>
        public Int32 GetItemOrder(Object item)
        {
            EnsureOrderIndex();

            ISubmitDocumentViewModel documentViewModel = item as ISubmitDocumentViewModel;
            if (documentViewModel == null)
            {
                return -1;
            }
            Int32 order;
            if (!this._orderIndex.TryGetValue(documentViewModel, out order))
            {
                return -1;
            }
            return order;
        }

        /// <summary>
        /// Returns null for a negative or too-large position and when there are no tiles, since the
        /// sorted list is then never built.
        /// </summary>
        public Object GetItemAt(Int32 order)
        {
            EnsureOrderIndex();

            if (this._orderList == null || order < 0 || this._orderList.Count <= order)
            {
                return null;
            }
            return this._orderList[order];
        }

        public event EventHandler OrderChanged;

        /// <summary>
        /// Handlers are removed before the base reset, and tiles are disposed only after the list
        /// is empty; the dictionary is cleared last so the loops above can still reach every tile.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (ISubmitDocumentViewModel entry in this._dictionary.Values)
            {
                entry.OrderPropertyChanged -= this.OnOrderPropertyChanged;
            }

            base.ClearItems();
            foreach (ISubmitDocumentViewModel viewModel in this._dictionary.Values)
            {
                viewModel.Dispose();
            }
            this._dictionary.Clear();

            OnOrderChanged();
        }

        /// <summary>
        /// Publisher ids must be unique: Dictionary.Add throws for a repeated id after the base
        /// list has already taken the item, whereas the merge methods look the id up first and
        /// never add a duplicate.
        /// </summary>
        protected override void InsertItem(Int32 index, ISubmitDocumentViewModel item)
        {
            base.InsertItem(index, item);
            this._dictionary.Add(item.PublisherId, item);
            item.OrderPropertyChanged += this.OnOrderPropertyChanged;

            OnOrderChanged();
        }

        protected override void RemoveItem(Int32 index)
        {
            // Read before the base removal, because the index no longer points at this tile
            // afterwards.
            ISubmitDocumentViewModel oldItem = this[index];
            oldItem.OrderPropertyChanged -= this.OnOrderPropertyChanged;

            base.RemoveItem(index);
            this._dictionary.Remove(oldItem.PublisherId);
            oldItem.Dispose();
            
            OnOrderChanged();
        }

        protected override void SetItem(Int32 index, ISubmitDocumentViewModel item)
        {
            ISubmitDocumentViewModel newItem = this[index];
            // When the same instance is assigned again, only the base set runs: there is no
            // rehook, no dispose and no order change. The different tile at that index is
            // replaced and then disposed.
            if (newItem != null)
            {
                if (Object.ReferenceEquals(newItem, item))
                {
                    base.SetItem(index, item);
                    return;
                }
                newItem.OrderPropertyChanged -= this.OnOrderPropertyChanged;
                this._dictionary.Remove(newItem.PublisherId);
            }

            base.SetItem(index, item);
            // Indexer assignment rather than Add, so a replacement that keeps the same publisher
            // id does not throw.
            this._dictionary[item.PublisherId] = item;

            if (newItem != null)
            {
                newItem.Dispose();
            }
            
            // Hooked only after the old tile is disposed and the new one is stored, then a single
            // OrderChanged follows.
            item.OrderPropertyChanged += this.OnOrderPropertyChanged;

            OnOrderChanged();
        }

        private static Boolean IsNameSuppressed(SubmissionPreviewMode mode)
        {
            return mode == SubmissionPreviewMode.SuppressName;
        }

        /// <summary>
        /// Statuses for unknown ids create and append new tiles with the current shared settings;
        /// every listed tile then gets its status, true only for Good. For three new ids, three
        /// adds and three status updates produce one OrderChanged from the finally block.
        /// </summary>
        public void MergeUserStatusInfoList(List<UserStatusInfo> list)
        {
            this._suspendOrderChanged = true;
            try
            {
                foreach (UserStatusInfo info in list)
                {
                    ISubmitDocumentViewModel viewModel;
                    if (!this._dictionary.TryGetValue(info.Id, out viewModel))
                    {
                        viewModel = new SubmitDocumentViewModel(this._eventAggregator, this._resourceLoader, this._safeCommandFactory, this._noteSession, this._clipViewModelFactory, this._operationReporter, this._documentPreviewFunc, this._comparePreviewFunc, this._isPrepareing, info.Id, info.User, this._isScreenSharing, this._syncState, this._submissionMessage, this.ExpiryDate, IsNameSuppressed(this.PreviewMode), this.IsReveal, this.IsMasked, null);
                        this.Add(viewModel);
                    }
                    viewModel.SetStatus(info.Status == RemoteUserStatus.Good);
                }
            }
            finally
            {
                // In finally, so an exception partway through cannot leave notifications
                // suppressed, and the cache is still invalidated for what was merged.
                this._suspendOrderChanged = false;
                this.OnOrderChanged();
            }
        }

        /// <summary>
        /// Same as the list version for a single status, with one OrderChanged at the end.
        /// </summary>
        public void MergeUserStatusInfo(UserStatusInfo info)
        {
            this._suspendOrderChanged = true;
            try
            {
                ISubmitDocumentViewModel viewModel;

                if (!this._dictionary.TryGetValue(info.Id, out viewModel))
                {
                    viewModel = new SubmitDocumentViewModel(this._eventAggregator, this._resourceLoader, this._safeCommandFactory, this._noteSession, this._clipViewModelFactory, this._operationReporter, this._documentPreviewFunc, this._comparePreviewFunc, this._isPrepareing, info.Id, info.User, this._isScreenSharing, this._syncState, this._submissionMessage, this.ExpiryDate, IsNameSuppressed(this.PreviewMode), this.IsReveal, this.IsMasked, null);
                    this.Add(viewModel);
                }
                viewModel.SetStatus(info.Status == RemoteUserStatus.Good);
            }
            finally
            {
                this._suspendOrderChanged = false;
                this.OnOrderChanged();
            }
        }

        /// <summary>
        /// New tiles here are keyed by the document's author id and start with its reply status;
        /// existing tiles only receive the document.
        /// </summary>
        public void MergeSubmittedDocumentInfoList(List<SubmittedDocumentInfo> list)
        {
            this._suspendOrderChanged = true;
            try
            {
                foreach (SubmittedDocumentInfo info in list)
                {
                    ISubmitDocumentViewModel viewModel;
                    if (!this._dictionary.TryGetValue(info.AuthorId, out viewModel))
                    {
                        viewModel = new SubmitDocumentViewModel(this._eventAggregator, this._resourceLoader, this._safeCommandFactory, this._noteSession, this._clipViewModelFactory, this._operationReporter, this._documentPreviewFunc, this._comparePreviewFunc, this._isPrepareing, info.AuthorId, info.Author, this._isScreenSharing, this._syncState, this._submissionMessage, this.ExpiryDate, IsNameSuppressed(this.PreviewMode), this.IsReveal, this.IsMasked, info.ReplyStatus);
                        this.Add(viewModel);
                    }
                    viewModel.UpdateDocument(info);
                }
            }
            finally
            {
                this._suspendOrderChanged = false;
                this.OnOrderChanged();
            }
        }

        /// <summary>
        /// Unlike the list version, this marks the info as new before handing it to the tile.
        /// </summary>
        public void MergeSubmittedDocumentInfo(SubmittedDocumentInfo info)
        {
            this._suspendOrderChanged = true;
            try
            {
                ISubmitDocumentViewModel viewModel;
                if (!this._dictionary.TryGetValue(info.AuthorId, out viewModel))
                {
                    viewModel = new SubmitDocumentViewModel(this._eventAggregator, this._resourceLoader, this._safeCommandFactory, this._noteSession, this._clipViewModelFactory, this._operationReporter, this._documentPreviewFunc, this._comparePreviewFunc, this._isPrepareing, info.AuthorId, info.Author, this._isScreenSharing, this._syncState, this._submissionMessage, this.ExpiryDate, IsNameSuppressed(this.PreviewMode), this.IsReveal, this.IsMasked, info.ReplyStatus);
                    this.Add(viewModel);
                }
                info.IsNewItem = true;
                viewModel.UpdateDocument(info);
            }
            finally
            {
                this._suspendOrderChanged = false;
                this.OnOrderChanged();
            }
        }

        /// <summary>
        /// Any tile property that affects sorting invalidates the shared order.
        /// </summary>
        private void OnOrderPropertyChanged(Object sender, EventArgs e)
        {
            OnOrderChanged();
        }

        private void OnOrderChanged()
        {
            // While suspended, the cache is not cleared either; the merge's finally block clears
            // it once.
            if (this._suspendOrderChanged)
            {
                return;
            }

            this._orderList = null;
            this._orderIndex.Clear();

            EventHandler handler = this.OrderChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds only when tiles exist and either the list or the index is missing, so repeated
        /// lookups between changes reuse one sort.
        /// </summary>
        private void EnsureOrderIndex()
        {
            if (this._dictionary.Count <= 0)
            {
                return;
            }
            if (this._orderList != null && this._orderIndex.Count > 0)
            {
                return;
            }

            IComparer<ISubmitDocumentViewModel> comparer = SubmitDocumentOrderComparers.GetOrderComparer(this.PreviewMode);
            // OrderBy is a stable sort, so tiles the comparer treats as equal keep the
            // dictionary's enumeration order.
            this._orderList = this._dictionary.Values.OrderBy<ISubmitDocumentViewModel, ISubmitDocumentViewModel>(delegate(ISubmitDocumentViewModel entry) { return entry; }, comparer).ToList();

            this._orderIndex.Clear();
            foreach (ISubmitDocumentViewModel entry in this._orderList)
            {
                // The current count is the next position, so tiles sorted as A, B, C map to 0, 1
                // and 2.
                this._orderIndex.Add(entry, this._orderIndex.Count);
            }
        }

        /// <summary>
        /// Returns the cached list itself rather than a copy, or null when there are no tiles;
        /// callers must not modify it, since later lookups read the same list.
        /// </summary>
        public IEnumerable<ISubmitDocumentViewModel> GetOrder()
        {
            EnsureOrderIndex();
            return this._orderList;
        }
    }
}
