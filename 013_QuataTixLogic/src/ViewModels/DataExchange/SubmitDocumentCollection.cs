/*
 * Keeps one document view model per publisher id in an observable collection and merges remote
 * user-status and submitted-document records into it, creating a view model the first time an id
 * appears. Collection-wide settings (expiry, reveal, masking, preview mode) are stored here,
 * handed to each new view model and pushed to existing ones when they change. A display order is
 * built lazily by sorting with a comparer chosen from the preview mode, then cached as a list plus
 * a view-model-to-position map. Any change that can affect that order clears the cache through
 * OnOrderChanged, which also raises OrderChanged. The merge methods hold those notifications back
 * and raise a single one at the end.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.DataExchange {

	public sealed class SubmitDocumentCollection: ObservableCollection<ISubmitDocumentViewModel>, IGridLayoutViewOrderResolver {
		private readonly IEventAggregator _eventAggregator;
		private readonly IResourceLoader _resourceLoader;
		private readonly ISafeCommandFactory _safeCommandFactory;
		private readonly INoteSession _noteSession;
		private readonly ICardClipViewModelFactory _clipViewModelFactory;
		private readonly IFullscreenDocumentOperationReporter _operationReporter;
		private readonly Func<IDocumentPreviewSourceViewModel, Task> _documentPreviewFunc;
		private readonly Func<IDocumentPreviewSourceViewModel, Task> _comparePreviewFunc;
		private readonly IBooleanViewModel _isPrepareing;
		private readonly BooleanViewModel _isScreenSharing;
		private readonly ScreenSharingSyncState _syncState;
		private readonly IReference<string> _submissionMessage;

		/// <summary>
		/// Keyed by each item's PublisherId and kept in step with the list by the Insert, Remove,
		/// Set and Clear overrides. Adding a second item with an existing key throws here.
		/// </summary>
		private readonly IDictionary<long, ISubmitDocumentViewModel> _dictionary;
		/// <summary>
		/// Maps each view model to its position in _orderList; rebuilt together with _orderList and
		/// emptied whenever the order is invalidated.
		/// </summary>
		private readonly IDictionary<ISubmitDocumentViewModel, int> _orderIndex;

		private bool _isMasked;

		public SubmitDocumentCollection(
			IEventAggregator eventAggregator,
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			INoteSession noteSession,
			ICardClipViewModelFactory clipViewModelFactory,
			IFullscreenDocumentOperationReporter operationReporter,
			Func<IDocumentPreviewSourceViewModel, Task> documentPreviewFunc,
			Func<IDocumentPreviewSourceViewModel, Task> comparePreviewFunc,
			IBooleanViewModel isPrepareing,
			BooleanViewModel isScreenSharing,
			ScreenSharingSyncState syncState,
			IReference<string> submissionMessage,
			DateTimeOffset? expiryDate,
			SubmissionPreviewMode previewMode,
			bool isReveal,
			bool isMasked
		) {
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

			this._dictionary = new Dictionary<long, ISubmitDocumentViewModel>();
			this._orderIndex = new Dictionary<ISubmitDocumentViewModel, int>();
		}

		private DateTimeOffset? _expiryDate;
		public DateTimeOffset? ExpiryDate {
			get {
				return this._expiryDate;
			}
			set {
				// Returning on an unchanged value avoids a pass over every view model. The same
				// guard is used by the other settings below.
				if (this._expiryDate == value) return;
				this._expiryDate = value;

				foreach (var viewModel in this._dictionary.Values) {
					viewModel.ExpiryDate = this._expiryDate;
				}
			}
		}

		private bool _isReveal;
		public bool IsReveal {
			get {
				return this._isReveal;
			}
			set {
				if (this._isReveal == value) return;
				this._isReveal = value;

				foreach (var viewModel in this._dictionary.Values) {
					viewModel.IsReveal = value;
				}
			}
		}

		public bool IsMasked {
			get {
				return this._isMasked;
			}
			set {
				if (this._isMasked == value) return;
				this._isMasked = value;

				foreach (var viewModel in this._dictionary.Values) {
					viewModel.IsMasked = value;
				}
			}
		}

		private SubmissionPreviewMode _previewMode;
		public SubmissionPreviewMode PreviewMode {
			get {
				return this._previewMode;
			}
			set {
				if (this._previewMode == value) return;

				// Captions only need pushing when the name-suppressed state flips, but the order
				// cache is always cleared because the comparer is chosen by preview mode.
				var oldIsNameSuppressed = IsNameSuppressed(this._previewMode);
				this._previewMode = value;
				var newIsNameSuppressed = IsNameSuppressed(this._previewMode);

				if (oldIsNameSuppressed != newIsNameSuppressed) {
					foreach (var viewModel in this._dictionary.Values) {
						viewModel.SetCaptionSuppressed(newIsNameSuppressed);
					}
				}

				OnOrderChanged();
			}
		}

		/// <summary>
		/// Returns the item's position in the sorted order, or -1 if the item is not a document
		/// view model or is not in the current order.
		/// </summary>
		public int GetItemOrder(object item) {
			this.EnsureOrderIndex();
			var entry = item as ISubmitDocumentViewModel;
			if (entry == null) return -1;

			int order;
			if (this._orderIndex.TryGetValue(entry, out order)) {
				return order;
			}
			return -1;
		}

		/// <summary>
		/// Returns null for an out-of-range position, and also when no order has been built, for
		/// example after the collection was cleared.
		/// </summary>
		public object GetItemAt(int order) {
			this.EnsureOrderIndex();

			if (this._orderList == null) return null;
			if (order < 0 || this._orderList.Count <= order) return null;

			return this._orderList[order];
		}

		public event EventHandler OrderChanged;

		/// <summary>
		/// Handlers are detached before the base clear so that no order callbacks arrive while the
		/// list is being emptied. Disposal happens only after the items have left the list.
		/// </summary>
		protected sealed override void ClearItems() {
			foreach (var item in this._dictionary.Values) {
				item.OrderPropertyChanged -= OnOrderPropertyChanged;
			}

			base.ClearItems();

			foreach (var item in this._dictionary.Values) {
				item.Dispose();
			}
			this._dictionary.Clear();

			OnOrderChanged();
		}
		protected sealed override void InsertItem(int index, ISubmitDocumentViewModel item) {
			base.InsertItem(index, item);

			// Add throws if another item already uses this PublisherId, so callers look the id up
			// first, as the merge methods do.
			this._dictionary.Add(item.PublisherId, item);
			item.OrderPropertyChanged += OnOrderPropertyChanged;

			OnOrderChanged();
		}
		protected sealed override void RemoveItem(int index) {
			var item = this[index];
			item.OrderPropertyChanged -= OnOrderPropertyChanged;

			base.RemoveItem(index);

			this._dictionary.Remove(item.PublisherId);
			item.Dispose();

			OnOrderChanged();
		}
		/// <summary>
		/// Putting the same instance back only forwards to the base, with no resubscription and no
		/// order change. Otherwise the old item is unhooked and unkeyed, and it is disposed only
		/// after it has been replaced in the list.
		/// </summary>
		protected sealed override void SetItem(int index, ISubmitDocumentViewModel item) {
			ISubmitDocumentViewModel oldItem = this[index];
			if (oldItem != null) {
				if (oldItem == item) {
					base.SetItem(index, item);
					return;
				}

				oldItem.OrderPropertyChanged -= OnOrderPropertyChanged;
				this._dictionary.Remove(oldItem.PublisherId);
			}

			base.SetItem(index, item);

			// Uses the indexer rather than Add, so an existing entry with the same key is
			// overwritten instead of causing a throw.
			this._dictionary[item.PublisherId] = item;
			if (oldItem != null) {
				oldItem.Dispose();
			}

			item.OrderPropertyChanged += OnOrderPropertyChanged;
			OnOrderChanged();
		}

		private static bool IsNameSuppressed(SubmissionPreviewMode mode) {
			return mode == SubmissionPreviewMode.SuppressName;
		}

		/// <summary>
		/// Each record either updates the view model already stored under its id or creates one
		/// with the collection's current settings. A status of Good maps to true and every other
		/// status to false. Order notifications are suspended so that a list of n records raises
		/// OrderChanged once rather than once per added item.
		/// </summary>
		public void MergeUserStatusInfoList(List<UserStatusInfo> list) {
			this._suspendOrderChanged = true;
			try {
				foreach (var userState in list) {
					ISubmitDocumentViewModel viewModel;
					if (!this._dictionary.TryGetValue(userState.Id, out viewModel)) {
						viewModel = new SubmitDocumentViewModel(
							this._eventAggregator,
							this._resourceLoader,
							this._safeCommandFactory,
							this._noteSession,
							this._clipViewModelFactory,
							this._operationReporter,
							this._documentPreviewFunc,
							this._comparePreviewFunc,
							this._isPrepareing,
							userState.Id,
							userState.User,
							this._isScreenSharing,
							this._syncState,
							this._submissionMessage,
							this.ExpiryDate,
							IsNameSuppressed(this.PreviewMode),
							this.IsReveal,
							this.IsMasked
						);

						this.Add(viewModel);
					}

					viewModel.SetStatus(userState.Status == RemoteUserStatus.Good);
				}
			} finally {
				// Runs in finally so that the flag is reset and the cache invalidated even when a
				// record throws partway through the list.
				this._suspendOrderChanged = false;
				OnOrderChanged();
			}
		}
		public void MergeUserStatusInfo(UserStatusInfo info) {
			this._suspendOrderChanged = true;
			try {
				ISubmitDocumentViewModel viewModel;
				if (!this._dictionary.TryGetValue(info.Id, out viewModel)) {
					viewModel = new SubmitDocumentViewModel(
						this._eventAggregator,
						this._resourceLoader,
						this._safeCommandFactory,
						this._noteSession,
						this._clipViewModelFactory,
						this._operationReporter,
						this._documentPreviewFunc,
						this._comparePreviewFunc,
						this._isPrepareing,
						info.Id,
						info.User,
						this._isScreenSharing,
						this._syncState,
						this._submissionMessage,
						this.ExpiryDate,
						IsNameSuppressed(this.PreviewMode),
						this.IsReveal,
						this.IsMasked
					);

					this.Add(viewModel);
				}

				viewModel.SetStatus(info.Status == RemoteUserStatus.Good);
			} finally {
				this._suspendOrderChanged = false;
				OnOrderChanged();
			}
		}
		/// <summary>
		/// Same merge pattern, keyed by the document's author id and followed by an UpdateDocument
		/// call on the matched or new view model.
		/// </summary>
		public void MergeSubmittedDocumentInfoList(List<SubmittedDocumentInfo> list) {
			this._suspendOrderChanged = true;
			try {
				foreach (var info in list) {
					ISubmitDocumentViewModel viewModel;
					if (!this._dictionary.TryGetValue(info.AuthorId, out viewModel)) {
						viewModel = new SubmitDocumentViewModel(
							this._eventAggregator,
							this._resourceLoader,
							this._safeCommandFactory,
							this._noteSession,
							this._clipViewModelFactory,
							this._operationReporter,
							this._documentPreviewFunc,
							this._comparePreviewFunc,
							this._isPrepareing,
							info.AuthorId,
							info.Author,
							this._isScreenSharing,
							this._syncState,
							this._submissionMessage,
							this.ExpiryDate,
							IsNameSuppressed(this.PreviewMode),
							this.IsReveal,
							this.IsMasked
						);

						this.Add(viewModel);
					}

					viewModel.UpdateDocument(info);
				}
			} finally {
				this._suspendOrderChanged = false;
				OnOrderChanged();
			}
		}
		public void MergeSubmittedDocumentInfo(SubmittedDocumentInfo info) {
			this._suspendOrderChanged = true;
			try {
				ISubmitDocumentViewModel viewModel;
				if (!this._dictionary.TryGetValue(info.AuthorId, out viewModel)) {
					viewModel = new SubmitDocumentViewModel(
						this._eventAggregator,
						this._resourceLoader,
						this._safeCommandFactory,
						this._noteSession,
						this._clipViewModelFactory,
						this._operationReporter,
						this._documentPreviewFunc,
						this._comparePreviewFunc,
						this._isPrepareing,
						info.AuthorId,
						info.Author,
						this._isScreenSharing,
						this._syncState,
						this._submissionMessage,
						this.ExpiryDate,
						IsNameSuppressed(this.PreviewMode),
						this.IsReveal,
						this.IsMasked
					);

					this.Add(viewModel);
				}

				viewModel.UpdateDocument(info);
			} finally {
				this._suspendOrderChanged = false;
				OnOrderChanged();
			}
		}

		private void OnOrderPropertyChanged(object sender, EventArgs e) {
			OnOrderChanged();
		}


		private bool _suspendOrderChanged;
		private IList<ISubmitDocumentViewModel> _orderList;
		/// <summary>
		/// While suspended, neither the cache is cleared nor the event raised, so the merge methods
		/// must call this again after resetting the flag.
		/// </summary>
		private void OnOrderChanged() {
			if (this._suspendOrderChanged) return;

			this._orderList = null;
			this._orderIndex.Clear();

			var handler = this.OrderChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// With no items, nothing is built and _orderList keeps its current value, which is null
		/// after any order invalidation. A rebuild numbers entries by the map's growing count, so a
		/// sort result of A, B, C gives A→0, B→1, C→2.
		/// </summary>
		private void EnsureOrderIndex() {
			if (this._dictionary.Count <= 0) return;

			// An empty map also forces a rebuild, which covers the case where the map was cleared
			// while the list was not.
			if (this._orderList == null || this._orderIndex.Count <= 0) {
				var comparer = SubmitDocumentOrderComparers.GetOrderComparer(this.PreviewMode);
				this._orderList = this._dictionary.Values
					.OrderBy(entry => entry, comparer)
					.ToList();

				this._orderIndex.Clear();
				foreach (var entry in this._orderList) {
					this._orderIndex.Add(entry, this._orderIndex.Count);
				}
			}
		}
		/// <summary>
		/// May return null when the collection is empty. The result is the cached list itself, so
		/// callers should not change it.
		/// </summary>
		public IEnumerable<ISubmitDocumentViewModel> GetOrder() {
			this.EnsureOrderIndex();
			return this._orderList;
		}
	}

}
