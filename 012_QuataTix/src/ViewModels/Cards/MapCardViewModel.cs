/*
 * Presents a map card to the UI, with every flag derived from the card's map content rather than
 * stored separately. Assigning Content updates the card, marks it dirty and raises change
 * notifications for each dependent property. An empty card shows the map tool guide and counts as
 * valid content. A non-empty card is valid only when it has a snapshot file, and that snapshot
 * becomes the image that PrepareAsync hands to the image layer provider.
 */
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
    public sealed class MapCardViewModel : CardViewModel, IDXImageLayerSource
    {
        #region Fields
        // ----------------
        private readonly MapCard _card;
        #endregion

        #region Constructor, Destructor
        // ----------------

        public MapCardViewModel(MapCard card, ICardContainer cardContainer)
            : base(card, cardContainer)
        {
            _card = card;
        }

        #endregion

        #region Project Public
        // ----------------

        public override bool ShowMapToolGuide
        {
            get { return this.IsEmpty; }
        }

        #endregion

        #region Public
        // ----------------

        public MapContent Content
        {
            get { return _card.Content; }
            set
            {
                // Skipping an equal value keeps the card clean and avoids a burst of needless
                // change notifications.
                if (object.Equals(_card.Content, value)) { return; }
                _card.Content = value;
                this.SetDirty(true);
                this.OnPropertyChanged("Content");
                // Every property below computes from Content, so each must be notified here or
                // bound views would show stale state.
                this.OnPropertyChanged("ContentSize");
                this.OnPropertyChanged("TitleCanvasSize");
                this.OnPropertyChanged("InitialLayout");
                this.OnPropertyChanged("IsEmpty");
                this.OnPropertyChanged("ShowMapToolGuide");
                this.OnPropertyChanged("HasContentWithSnapshots");
                this.OnPropertyChanged("HasContentWithoutSnapshots");
                this.OnPropertyChanged("HasImage");
                this.OnPropertyChanged("HasMapContent");
                this.OnPropertyChanged("IsValidContent");
            }
        }

        public override bool HasMapContent
        {
            get { return !this.IsEmpty; }
        }

        public bool IsEmpty
        {
            // Null content and content reporting IsEmpty are treated alike, so the other getters
            // can rely on this single check.
            get { return this.Content == null || this.Content.IsEmpty; }
        }

        public bool HasContentWithoutSnapshots
        {
            get
            {
                if (this.IsEmpty) { return false; }
                return this.Content.SnapshotFile == null;
            }
        }

        public bool HasContentWithSnapshots
        {
            get
            {
                if (this.IsEmpty) { return false; }
                return this.Content.SnapshotFile != null;
            }
        }

        /// <summary>
        /// A new MapLayout is built on each read from the current region, mode and annotations. It
        /// is null for an empty card.
        /// </summary>
        public MapLayout InitialLayout
        {
            get
            {
                if (this.IsEmpty) { return null; }
                return new MapLayout(this.Content.Region, this.Content.Mode, this.Content.Annotations);
            }
        }

        public override bool HasBackground
        {
            get { return false; }
        }

        public override Color Backcolor
        {
            get { return Colors.Transparent; }
        }

        public override SolidColorBrush Background
        {
            get { return null; }
        }

        public override string CardName
        {
            get
            {
                // The localized default name is passed to the base helper, which derives the shown
                // card name from it.
                var title = this.CardContainer.ResourceLoader.GetString("Code_DefaultMapCardName");
                return this.GetCardNameFromTitle(title);
            }
        }
        
        public bool HasImage
        {
            get { return this.HasContentWithSnapshots; }
        }

        public async Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Non-empty content without a snapshot fails this check, so callers get
            // FileNotFoundException instead of a null asset lookup.
            if (!this.IsValidContent) { throw new System.IO.FileNotFoundException(); }
            var file = await this.ResolveAssetFileAsync(this.Content.SnapshotFile, cancellationToken, downloadProgress);
            return file;
        }

        public PlaceholderIcon ImagePlaceholderIcon
        {
            get { return PlaceholderIcons.Map; }
        }

        public override bool IsValidContent
        {
            get
            {
                // An empty map is acceptable. For example, null content gives true, but content
                // with a region and no SnapshotFile gives false.
                if (this.IsEmpty) { return true; }
                return this.Content?.SnapshotFile != null;
            }
        }

        public async override Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The view model passes itself as the image source, so the provider works from this
            // card's snapshot data.
            var imageProvider = await DXImageViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
            return imageProvider;
        }

        public override CardViewModel ReId()
        {
            // The card is re-identified and wrapped in a fresh view model that shares the same
            // container.
            return new MapCardViewModel((MapCard)_card.ReId(), this.CardContainer);
        }

        #endregion
    }
}
