/*
 * Presents a map card as an image source whose image is the map content's snapshot file. Content
 * falls into one of three states: missing or empty, non-empty with a snapshot, or non-empty
 * without one. Most flags are derived from that state. The Content setter replaces the content,
 * marks the card dirty and raises change notices for every property derived from it. The
 * background is fixed as absent, and rendering goes through the image view-layer provider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.DX;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Messaging;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed class MapCardViewModel : CardViewModel, IDXImageSource
    {
        private readonly MapCard _card;
        public MapCardViewModel(MapCard card, ICardContainer cardContainer) : base(card, cardContainer)
        {
            _card = card;
        }

        public override bool ShowMapToolGuide => IsEmpty;

        /// <summary>
        /// Replacing content raises a notice for each property computed from Content, so any new
        /// Content-derived property must be added to this list. An equal value changes nothing and
        /// leaves the dirty flag alone.
        /// </summary>
        public MapContent Content
        {
            get { return _card.Content; }
            set
            {
                if (Equals(_card.Content, value))
                    return;
                _card.Content = value;
                SetDirty(true);
                OnPropertyChanged(nameof(Content));
                OnPropertyChanged(nameof(ContentSize));
                OnPropertyChanged(nameof(TitleCanvasSize));
                OnPropertyChanged(nameof(InitialLayout));
                OnPropertyChanged(nameof(IsEmpty));
                OnPropertyChanged(nameof(ShowMapToolGuide));
                OnPropertyChanged(nameof(HasContentWithSnapshots));
                OnPropertyChanged(nameof(HasContentWithoutSnapshots));
                OnPropertyChanged(nameof(HasImage));
                OnPropertyChanged(nameof(HasMapContent));
                OnPropertyChanged(nameof(IsValidContent));
            }
        }
        public override bool HasMapContent => !IsEmpty;
        /// <summary>
        /// True for null content and for content that reports itself empty.
        /// </summary>
        public bool IsEmpty => Content == null || Content.IsEmpty;
        /// <summary>
        /// This property and HasContentWithSnapshots are mutually exclusive, and both are false
        /// when the card is empty.
        /// </summary>
        public bool HasContentWithoutSnapshots
        {
            get
            {
                if (IsEmpty)
                    return false;
                return Content.SnapshotFile == null;
            }
        }
        public bool HasContentWithSnapshots
        {
            get
            {
                if (IsEmpty)
                    return false;
                return Content.SnapshotFile != null;
            }
        }

        /// <summary>
        /// Builds a new MapLayout on every read from the content's region, mode and annotations.
        /// Returns null when the card is empty.
        /// </summary>
        public MapLayout InitialLayout
        {
            get
            {
                if (IsEmpty)
                    return null;
                return new MapLayout(Content.Region, Content.Mode, Content.Annotations);
            }
        }

        #region Backcolor, Background(always returns default value)

        /// <summary>
        /// Map cards have no background, so these three properties return fixed defaults.
        /// </summary>
        public override bool HasBackground => false;

        public override Color Backcolor => Colors.Transparent;

        public override SolidColorBrush Background => null;

        #endregion

        #region name

        public override string CardName => GetCardNameFromTitle(
            CardContainer.ResourceLoader.GetString("Code_DefaultMapCardName"));
        #endregion

        /// <summary>
        /// An image exists only when non-empty content has a snapshot file.
        /// </summary>
        public bool HasImage => HasContentWithSnapshots;

        /// <summary>
        /// Throws when IsValidContent is false, which means non-empty content without a snapshot.
        /// Otherwise the snapshot file is resolved through the base class with the caller's token
        /// and progress reporter.
        /// </summary>
        public async Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            if (!IsValidContent)
                throw new System.IO.FileNotFoundException();
            return await ResolveAssetFileAsync(Content.SnapshotFile, cancellationToken, downloadProgress).ConfigureAwait(continueOnCapturedContext: false);
        }
        /// <summary>
        /// The map placeholder icon stands in for the image.
        /// </summary>
        public PlaceholderIcon ImagePlaceholderIcon => PlaceholderIcons.Map;

        /// <summary>
        /// An empty card counts as valid, and non-empty content is valid only with a snapshot. For
        /// example, non-empty content with a null SnapshotFile gives false here and true for
        /// HasContentWithoutSnapshots, so the two are always opposites.
        /// </summary>
        public override bool IsValidContent
        {
            get
            {
                if (IsEmpty)
                    return true;
                return Content?.SnapshotFile != null;
            }
        }

        /// <summary>
        /// Passes this view model as the image source, so the provider obtains the picture through
        /// GetImageFileAsync.
        /// </summary>
        public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return await DXImageViewLayerProvider
                .PrepareAsync(this, cancellationToken, downloadProgress)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Wraps the re-identified card in a new view model on the same container. The cast throws
        /// if ReId does not return a MapCard.
        /// </summary>
        public override CardViewModel ReId()
        {
            return new MapCardViewModel((MapCard)_card.ReId(), CardContainer);
        }
    }
}
