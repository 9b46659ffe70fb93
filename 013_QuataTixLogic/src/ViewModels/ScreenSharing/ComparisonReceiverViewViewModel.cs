/*
 * Drives the receiver side of a shared comparison view. Each Show call parses screen size, grid
 * shape, extent height and scroll offset from a command. It then reconciles the Documents list
 * against the command's items, reusing view models from the shared ScreenSharingDocumentCache. A
 * dictionary keyed by document id mirrors Documents so each item is found without a scan.
 * Ready-state events from every listed document are forwarded as IsReadiedChanged. Close
 * unsubscribes from the documents and empties both collections without disposing them, because the
 * cache still owns those instances.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.ViewModels;
using QuataTix.Logic.ViewModels.CourseDataProvider;
using Microsoft.Practices.Prism.Mvvm;
using Windows.Foundation;
using System.Collections.Generic;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ComparisonReceiverViewViewModel
        : BindableBase, IDisposable, IComparisonReceiverViewViewModel
    {
        private readonly ScreenSharingDocumentCache _documentCache;
        private readonly ObservableCollection<ScreenSharingDocumentViewModel> _documents;
        /// <summary>
        /// This map must hold exactly the documents in _documents, and every add or remove below
        /// touches both.
        /// </summary>
        private readonly Dictionary<long, ScreenSharingDocumentViewModel> _index;
        private double _verticalOffset;
        private GridSize _gridSize;
        private Size _extentSize;
        private double _screenWidth;
        private double _screenHeight;
        private bool _isShowing;
        private DateTime _layoutTimestamp;

        public ComparisonReceiverViewViewModel(
            ScreenSharingDocumentCache documentCache)
        {
            this._documentCache = documentCache;
            this._documents = new ObservableCollection<ScreenSharingDocumentViewModel>();
            this._index = new Dictionary<long, ScreenSharingDocumentViewModel>();
            this.LayoutTimestamp = DateTime.UtcNow;
        }

        public bool IsShowing
        {
            get { return this._isShowing; }
            private set { this.SetProperty(ref this._isShowing, value); }
        }

        public double ScreenWidth
        {
            get { return this._screenWidth; }
            private set { this.SetProperty(ref this._screenWidth, value); }
        }

        public double ScreenHeight
        {
            get { return this._screenHeight; }
            private set { this.SetProperty(ref this._screenHeight, value); }
        }

        public double VerticalOffset
        {
            get { return this._verticalOffset; }
            private set { this.SetProperty(ref this._verticalOffset, value); }
        }

        public GridSize GridSize
        {
            get { return this._gridSize; }
            private set { this.SetProperty(ref this._gridSize, value); }
        }

        public Size ExtentSize
        {
            get { return this._extentSize; }
            private set { this.SetProperty(ref this._extentSize, value); }
        }

        public ObservableCollection<ScreenSharingDocumentViewModel> Documents
        {
            get { return this._documents; }
        }

        /// <summary>
        /// All on an empty list is true, so the view counts as readied when no documents are shown.
        /// </summary>
        public bool IsReadied
        {
            get { return this._documents.All(entry => entry.IsDocumentReadied); }
        }

        public event EventHandler IsReadiedChanged;

        /// <summary>
        /// This does not check which document changed. Listeners re-read IsReadied to learn the
        /// combined state.
        /// </summary>
        private void OnDocumentReadyStateChanged(object sender, EventArgs e)
        {
            if (this.IsReadiedChanged == null)
            {
                return;
            }
            this.IsReadiedChanged(this, EventArgs.Empty);
        }

        public void Show(ScreenSharingCommandParser command)
        {
            this.ScreenWidth = command.ParseScreenWidth(this.ScreenWidth);
            this.ScreenHeight = command.ParseScreenHeight(this.ScreenHeight);

            var anonymous = command.ParseAnonymous();
            var comparison = command.ParseComparisonCommand();

            var columnCount = comparison.ParseColumnCount();
            var rowCount = comparison.ParseRowCount();
            this.GridSize = new GridSize(columnCount, rowCount);

            var height = comparison.ParseHeight();
            this.ExtentSize = new Size(this.ScreenWidth, height);

            var verticalOffset = comparison.ParseScrollOffset();
            this.VerticalOffset = verticalOffset;

            var items = comparison.ParseItems();
            // A command with no item list clears every document. An item list that is present but
            // empty takes the other branch and removes them all as missing.
            if (items != null)
            {
                // This is a mark-and-sweep pass. Every current entry is marked missing, each
                // listed item unmarks or adds its entry, and whatever is still marked is removed
                // afterwards.
                foreach (var entry in this._documents)
                {
                    entry.IsMissing = true;
                }

                foreach (var item in items)
                {
                    var documentId = item.ParseDocument();
                    ScreenSharingDocumentViewModel entry;
                    // Only unknown ids go to the cache, which may return an instance used by an
                    // earlier Show. Subscribing happens only here, so an entry is never subscribed
                    // twice.
                    if (!this._index.TryGetValue(documentId, out entry))
                    {
                        var authorId = item.ParseAuthor();
                        entry = this._documentCache.Get(documentId, authorId, anonymous);
                        entry.ReadyStateChanged += this.OnDocumentReadyStateChanged;
                        this._index.Add(documentId, entry);
                        this._documents.Add(entry);
                    }
                    entry.IsMissing = false;

                    var order = item.ParseOrder();
                    entry.Order = order;

                    var pageIndex = item.ParsePage();
                    entry.MovePage(pageIndex);
                }

                // ToList takes a snapshot first, because removing from _documents while
                // enumerating it would throw.
                foreach (var entry in this._documents.Where(entry => entry.IsMissing).ToList())
                {
                    // Entries are only unsubscribed here, not disposed, because the cache still
                    // owns them.
                    entry.ReadyStateChanged -= this.OnDocumentReadyStateChanged;
                    this._documents.Remove(entry);
                    this._index.Remove(entry.DocumentId);
                }
            }
            else
            {
                foreach (var entry in this._documents)
                {
                    entry.ReadyStateChanged -= this.OnDocumentReadyStateChanged;
                }
                this._documents.Clear();
                this._index.Clear();
            }

            // The timestamp changes on every Show, even when no other property changes value.
            this.LayoutTimestamp = DateTime.UtcNow;
            this.IsShowing = true;
        }

        /// <summary>
        /// The documents stay alive in ScreenSharingDocumentCache. Only the event hookups and the
        /// local lists are released.
        /// </summary>
        public void Close()
        {
            this.IsShowing = false;

            foreach (var entry in this._documents)
            {
                entry.ReadyStateChanged -= this.OnDocumentReadyStateChanged;
            }
            this._documents.Clear();
            this._index.Clear();
        }

        public void Dispose()
        {
            this.Close();
        }

        public DateTime LayoutTimestamp
        {
            get { return this._layoutTimestamp; }
            private set { this.SetProperty(ref this._layoutTimestamp, value); }
        }
    }
}
