/*
 * Keeps an observable list of card view models in step with a CardClip model and with a lookup of
 * the same items by Guid. Loading builds a view model for each card without a Socket and for each
 * card after it in its series. It then indexes them and adds them while _isLoading keeps writes
 * away from the model. Once loaded, every insert, replace, remove or clear on the collection is
 * mirrored into Data and marks DirtyState. The async loader builds the view models on a worker
 * task and adds them to the list in batches on the UI thread, reporting progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Models.Remote;
using NodeExtension = DravoNia.Series.NodeExtension;
using Prism.Events;
using Prism.Windows.AppModel;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// このクラスのオブジェクトは、カードクリップに対応する ViewModel です。
	/// </summary>
	public sealed class CardClipViewModel : ObservableCollection<CardViewModel>, ICardContainer
	{
		public CardClip Data { get; private set; }

		public BooleanViewModel IsVisibleControl {
			get { return _viewSwitch.IsVisibleControl; }
		}
	    public IDirtyState DirtyState { get; }

	    private readonly CardViewModelFactory _cardFactory;

        /// <summary>
        /// Maps each card view model's Id to the item and is kept in step by AddToIndex and the
        /// collection overrides.
        /// </summary>
        private readonly Dictionary<Guid, CardViewModel> _index;

        public bool ContainsKey(Guid key)
        {
            return _index.ContainsKey(key);
        }

        /// <summary>
        /// Throws KeyNotFoundException when no item has the key, so call ContainsKey first when the
        /// Id may be absent.
        /// </summary>
        public CardViewModel this[Guid key]
        {
            get { return _index[key]; }
        }
		private readonly IViewSwitch _viewSwitch;

		public RemoteUser Author { get { return this.ResourceResolver.SignedInUser.PersonalUser; } }

		public ProcessState ShowProgressState { get { return _viewSwitch.ShowProgressBarState; } }

		public IEventAggregator EventAggregator { get; }
		public IMessageDialogService MessageDialogService { get; }
		public IResourceResolver ResourceResolver { get; }
		public IResourceLoader ResourceLoader { get; }
		public BooleanViewModel IsScreenSharing { get; }
		public IExceptionHandlingService ExceptionHandlingService { get; }


		internal CardClipViewModel(
			IEventAggregator eventAggregator,
			IResourceLoader resourceLoader,
			IMessageDialogService messageDialogService,
			IExceptionHandlingService exceptionHandlingService,
			IResourceResolver resourceResolver,
			IViewSwitch viewSwitch,
			IDirtyState dirtyState,
			BooleanViewModel isScreenSharing
			)
		{
            DirtyState = dirtyState;

		    this._viewSwitch = viewSwitch;

			this.IsScreenSharing = isScreenSharing;

            _index = new Dictionary<Guid, CardViewModel>();

			this.EventAggregator = eventAggregator;
			this.ResourceLoader = resourceLoader;
			this.MessageDialogService = messageDialogService;
			this.ExceptionHandlingService = exceptionHandlingService;
			this.ResourceResolver = resourceResolver;

			// The card factory gets this clip, so the card view models it builds can reach the
			// services held here.
			_cardFactory = new CardViewModelFactory(this);
		}

		/// <summary>
		/// While this is true, inserts and replacements leave Data untouched, because the cards
		/// being added already come from it.
		/// </summary>
		private bool _isLoading;

		internal void LoadClip(CardClip data)
		{
			// Data is set to null before Clear so that ClearItems does not empty the model that is
			// about to be loaded.
			this.Data = null;
			Clear();
			_isLoading = true;
			try {
				// Each card without a Socket is followed by the cards of its series, in series
				// order, and each card gets its view model from the factory.
				var original = data.Where(it => it.Socket == null)
					.SelectMany(it => it.EnumerateUntilEndOfSeries())
					.Select(CreateViewModel).ToList();

				// インデックスを整えます。
				foreach (var vm in original) {
                    AddToIndex(vm);
				}

				// コレクションに順番にセットし直します。
				this.Data = data;
				foreach (var vm in original) {
					this.Add(vm);
				}
			}
			finally {
				_isLoading = false;
			}
		}
        
        internal async Task LoadClipAsync(CardClip data, CancellationToken cancellationToken, IProgress<AmountOfData> progress)
        {
            this.Data = null;
            Clear();
            _isLoading = true;
            try
            {
                // Creating the ViewModels, so slow way.
                List<CardViewModel> viewModels = await Task.Run(() => data.Where(it => it.Socket == null)
                    .SelectMany(it => it.EnumerateUntilEndOfSeries())
                    .Select(CreateViewModel).ToList(), cancellationToken);

                // Every item is indexed before any is added to the list, the same as in LoadClip.
                foreach (CardViewModel vm in viewModels)
                {
                    AddToIndex(vm);
                }

                this.Data = data;
                // The adding loop runs on a worker task, and each batch goes to UIThreadDispatcher
                // so the collection itself changes on the UI thread.
                await Task.Run(async () =>
                {
                    Guid uid = Guid.NewGuid();
                    int totalCount = data.Count;
                    int i = 0;
                    // A batch is about a tenth of the clip and never fewer than ten cards. With
                    // 200 cards, division is 20: the first flush comes when the list reaches 21
                    // items (i = 21, threshold 40), and the next comes 20 items later (i = 41).
                    int division = Math.Max(10, totalCount/10);
                    int threshold = division;
                    var list = new List<CardViewModel>();

                    foreach (CardViewModel vm in viewModels)
                    {
                        list.Add(vm);
                        if (i + list.Count > threshold)
                        {
                            i += list.Count;
                            progress.Report(new AmountOfData(uid, (ulong) totalCount, (ulong) i));
                            await UIThreadDispatcher.RunAsync(() =>
                            {
                                foreach (CardViewModel viewModel in list)
                                {
                                    this.Add(viewModel);
                                }
                            });
                            list.Clear();
                            threshold += division;
                        }
                    }
                    // Cancellation is checked only after all full batches are flushed. A cancelled
                    // load keeps those items and skips the last flush and the final report.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Flushes the remainder that is smaller than a batch, then reports the full
                    // count.
                    if (list.Count > 0)
                    {
                        await UIThreadDispatcher.RunAsync(()=>
                        {
                            foreach (CardViewModel viewModel in list)
                            {
                                this.Add(viewModel);
                            }
                        });
                        list.Clear();
                    }
                    progress.Report(new AmountOfData(uid, (ulong) totalCount, (ulong) totalCount));
                }, cancellationToken);
            }
            finally
            {
                _isLoading = false;
            }
        }

        public CardViewModel CreateViewModel(ICard card)
		{
			return _cardFactory.Create(card);
		}

        public void ApplyChanged()
        {
            foreach (var cardViewModel in Items)
            {
                cardViewModel.ApplyChanged();
            }
        }
        
        /// <summary>
        /// Every insert is indexed, whether loading or not. Only inserts made after loading are
        /// passed to Data.Add and mark the clip dirty.
        /// </summary>
        protected override void InsertItem(int index, CardViewModel item)
		{
			AddToIndex(item);
            if (!_isLoading && this.Data != null) {
				DirtyState.SetDirty();
				Data.Add(item.Card);
			}
			base.InsertItem(index, item);
		}

        protected override void SetItem(int index, CardViewModel item)
        {
            // Dictionary.Add throws if the new item's Id is already indexed for a different entry.
            var target = this[index];
            _index.Remove(target.Id);
            _index.Add(item.Id, item);
		    if (!_isLoading && this.Data != null)
		    {
		        DirtyState.SetDirty();
                // The model card is swapped by its position in Data. If the old card is not found
                // there, only a warning is logged, and the view still changes.
                var i = Data.IndexOf(target.Card);
                if (i >= 0)
                {
                    Data[i] = item.Card;
                }
                else
                {
                    Log.Warn("Inner card data missing.");
                }
            }
		    base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			var removed = this[index];
		    _index.Remove(removed.Id);
            // Removal is mirrored to Data whenever Data is set.
            if (this.Data != null)
            {
				DirtyState.SetDirty();
				Data.Remove(removed.Card);
			}
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
            // LoadClip and LoadClipAsync call Clear after setting Data to null, so their Clear
            // never reaches the model.
            _index.Clear();
			if (this.Data != null) {
				DirtyState.SetDirty();
				Data.Clear();
			}
			base.ClearItems();
		}

	    /// <summary>
	    /// An entry with the same Id is overwritten instead of throwing. This lets loading index
	    /// each item a second time, through InsertItem, without error.
	    /// </summary>
	    public void AddToIndex(CardViewModel item)
        {
            if (_index.ContainsKey(item.Id))
            {
                _index[item.Id] = item;
            }
            else
            {
                _index.Add(item.Id, item);
            }
        }
	}
}
