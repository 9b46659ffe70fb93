/*
 * Keeps an observable list of card view models in step with a CardClip model and with a lookup of
 * the same view models by Guid. Loading, sync or async, walks each series from its first card,
 * builds the view models, indexes them, then attaches the clip as Data and fills the list. While
 * this runs, _isLoading stops the insert override from writing the cards back into Data. After
 * loading, each insert, replace, remove or clear on the collection is mirrored onto Data and marks
 * DirtyState. The async path builds the view models off the UI thread, adds them in batches on the
 * UI dispatcher and reports progress per batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;

using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed class CardClipViewModel : ObservableCollection<CardViewModel>, ICardContainer
    {
        private readonly CardViewModelFactory _cardFactory;
        /// <summary>
        /// Maps each view model's Id to the view model; during loading it is filled before the
        /// list, so lookups by Id already work while items are being added.
        /// </summary>
        private readonly Dictionary<Guid, CardViewModel> _index;
        private readonly IViewSwitch _viewSwitch;
        /// <summary>
        /// True only while LoadClip or LoadClipAsync runs; InsertItem and SetItem check it so
        /// loaded cards are not added to Data a second time or counted as edits.
        /// </summary>
        private bool _isLoading;

        internal CardClipViewModel(
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            IMessageDialogService messageDialogService,
            IExceptionHandlingService exceptionHandlingService,
            IResourceResolver resourceResolver,
            IViewSwitch viewSwitch,
            IDirtyState dirtyState,
            BooleanViewModel isScreenSharing)
        {
            this.DirtyState = dirtyState;
            this._viewSwitch = viewSwitch;
            this.IsScreenSharing = isScreenSharing;
            this._index = new Dictionary<Guid, CardViewModel>();

            this.EventAggregator = eventAggregator;
            this.ResourceLoader = resourceLoader;
            this.MessageDialogService = messageDialogService;
            this.ExceptionHandlingService = exceptionHandlingService;
            this.ResourceResolver = resourceResolver;
            // The factory gets this container, so every card view model it creates reaches the
            // shared services through the properties below.
            this._cardFactory = new CardViewModelFactory(this);
        }


        public CardClip Data { get; private set; }
        public BooleanViewModel IsVisibleControl { get { return this._viewSwitch.IsVisibleControl; } }
        public IDirtyState DirtyState { get; }
        public bool ContainsKey(Guid key)
        {
            return this._index.ContainsKey(key);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an Id that is not indexed; call ContainsKey first when
        /// unsure.
        /// </summary>
        public CardViewModel this[Guid key]
        {
            get { return this._index[key]; }
        }

        public Models.Remote.RemoteUser Author { get { return this.ResourceResolver.SignedInUser.PersonalUser; } }
        public ProcessState ShowProgressState { get { return this._viewSwitch.ShowProgressBarState; } }
        public IEventAggregator EventAggregator { get; }
        public IMessageDialogService MessageDialogService { get; }
        public IResourceResolver ResourceResolver { get; }
        public IResourceLoader ResourceLoader { get; }
        public BooleanViewModel IsScreenSharing { get; }
        public IExceptionHandlingService ExceptionHandlingService { get; }

        internal void LoadClip(CardClip data)
        {
            // Data is set to null before Clear so ClearItems empties only the list and index,
            // leaving the previous clip's cards and the dirty state alone.
            this.Data = null;
            this.Clear();

            this._isLoading = true;
            try
            {
                // Starts from each card with no Prev and enumerates its series to the end, so the
                // list holds series one after another.
                var viewModels = data
                    .Where(it => it.Prev == null)
                    .SelectMany(it => it.EnumerateUntilEndOfSeries())
                    .Select(CreateViewModel)
                    .ToList();

                // Indexing before any Add means InsertItem's own AddToIndex call only replaces an
                // existing entry.
                foreach (var viewModel in viewModels)
                {
                    AddToIndex(viewModel);
                }
                this.Data = data;

                foreach (var viewModel in viewModels)
                {
                    this.Add(viewModel);
                }
            }
            finally
            {
                this._isLoading = false;
            }
        }

        internal async Task LoadClipAsync(CardClip data, CancellationToken cancellationToken, IProgress<AmountOfData> progress)
        {
            this.Data = null;
            this.Clear();

            this._isLoading = true;
            try
            {
                // The token is passed only to Task.Run, so it can stop the task from starting but
                // is not checked inside the query.
                var viewModels = await Task.Run<List<CardViewModel>>(() => data
                    .Where(it => it.Prev == null)
                    .SelectMany(it => it.EnumerateUntilEndOfSeries())
                    .Select(CreateViewModel)
                    .ToList(), cancellationToken);

                foreach (var viewModel in viewModels)
                {
                    AddToIndex(viewModel);
                }
                this.Data = data;

                await Task.Run(async () =>
                {
                    // When the number of cards is big, Adding of UI objects
                    // should be separated into many times
                    var guid = Guid.NewGuid();
                    var total = data.Count;
                    var count = 0;
                    // Batch size is a tenth of the cards but at least 10; for 250 cards quanta is
                    // 25, the first batch flushes at 26 pending items (0 + 26 > 25), count becomes
                    // 26 and next 50, and the second flushes after 25 more (26 + 25 > 50).
                    var quanta = Math.Max(10, total / 10);
                    var next = quanta;
                    var list = new List<CardViewModel>();
                    foreach (var viewModel in viewModels)
                    {
                        list.Add(viewModel);

                        if (count + list.Count > next)
                        {
                            count += list.Count;
                            progress.Report(new AmountOfData(guid, (ulong)total, (ulong)count));

                            // Items are added on the UI dispatcher because the collection's change
                            // events reach bound UI; awaiting it keeps list from being cleared
                            // while the dispatched loop still reads it.
                            await UIThreadDispatcher.DispatchAsync(() =>
                            {
                                foreach (var item in list)
                                {
                                    this.Add(item);
                                }
                            });

                            list.Clear();

                            next += quanta;
                        }
                    }

                    // Cancellation is observed only here, after all full batches were added; the
                    // leftover items are then skipped and finally still resets _isLoading.
                    cancellationToken.ThrowIfCancellationRequested();

                    if (0 < list.Count)
                    {
                        await UIThreadDispatcher.DispatchAsync(() =>
                        {
                            foreach (var item in list)
                            {
                                this.Add(item);
                            }
                        });

                        // Complete
                        list.Clear();
                    }

                    // The last report always sets progress to total of total, even when the last
                    // batch was already reported.
                    progress.Report(new AmountOfData(guid, (ulong)total, (ulong)total));
                }, cancellationToken);
            }
            finally
            {
                // Runs only after every batch has been added, so each Add during the async load
                // sees _isLoading as true.
                this._isLoading = false;
            }
        }

        public CardViewModel CreateViewModel(ICard card)
        {
            return this._cardFactory.Create(card);
        }

        public void ApplyChanged()
        {
            foreach (var item in this.Items)
            {
                item.ApplyChanged();
            }
        }

        /// <summary>
        /// With loading finished and a clip attached, the card is added to Data and the clip is
        /// marked dirty before the list raises its change event.
        /// </summary>
        protected override void InsertItem(int index, CardViewModel item)
        {
            AddToIndex(item);
            if (!this._isLoading && this.Data != null)
            {
                this.DirtyState.SetDirty();
                this.Data.Add(item.Card);
            }
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, CardViewModel item)
        {
            var old = this[index];
            this._index.Remove(old.Id);
            // Dictionary.Add throws ArgumentException if another indexed item has the new Id; by
            // then the old Id is already gone from the index.
            this._index.Add(item.Id, item);
            if (!this._isLoading && this.Data != null)
            {
                this.DirtyState.SetDirty();
                // The old card's position in Data is found by IndexOf, and the new card takes that
                // place.
                var oldIndex = this.Data.IndexOf(old.Card);
                if (0 <= oldIndex)
                {
                    this.Data[oldIndex] = item.Card;
                }
                else
                {
                    // Whatever, it should not happen
                    Log.Warn("Inner card data missing.");
                }
            }
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var temp = this[index];
            this._index.Remove(temp.Id);
            // Removal is not gated by _isLoading: whenever Data is attached it updates the model
            // and marks the clip dirty.
            if (this.Data != null)
            {
                this.DirtyState.SetDirty();
                this.Data.Remove(temp.Card);
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            this._index.Clear();
            // During both load methods Data is null here, so loading never clears a clip's cards.
            if (this.Data != null)
            {
                this.DirtyState.SetDirty();
                this.Data.Clear();
            }

            base.ClearItems();
        }

        /// <summary>
        /// Works as an upsert: a second view model with the same Id replaces the first without
        /// error, unlike the Add in SetItem.
        /// </summary>
        public void AddToIndex(CardViewModel item)
        {
            if (this._index.ContainsKey(item.Id))
            {
                this._index[item.Id] = item;
            }
            else
            {
                this._index.Add(item.Id, item);
            }
        }
    }
}
