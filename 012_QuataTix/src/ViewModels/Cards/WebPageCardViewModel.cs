/*
 * Presents a web page card whose content is a URI plus an optional snapshot image, and supplies
 * the DX view and image layer interfaces from that snapshot. Most derived flags hang off
 * IsUriEmpty. An empty URI shows the web tool guide and counts as valid, while a set URI needs a
 * snapshot file to be valid or to have an image. The Content setter is the single write path and
 * re-raises notifications for all of those derived properties. The card draws no background of its
 * own.
 */
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Remote;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
    public sealed class WebPageCardViewModel : CardViewModel, IDXImageLayerSource, IDXViewSource, IDXViewLayerSource
	{
        private readonly WebPageCard _card;

        public WebPageCardViewModel(WebPageCard card, ICardContainer cardContainer)
            : base(card, cardContainer)
        {
            _card = card;
        }

        public override bool HasWebContent
        {
            get { return !IsUriEmpty; }
        }
        public override bool ShowWebToolGuide
        {
            get { return IsUriEmpty; }
        }

        public bool IsUriEmpty
        {
            get
            {
	            // Null content and content with a null Uri both count as empty.
	            var content = Content;
				if (content?.Uri == null)
					return true;

                return false;
            }
        }

        public WebPageContent Content
        {
            get { return _card.Content; }
            set
            {
                if (Equals(_card.Content, value))
                    return;

                _card.Content = value;
                SetDirty(true);

                OnPropertyChanged();
                OnPropertyChanged(nameof(ContentSize));
				OnPropertyChanged(nameof(TitleCanvasSize));
				OnPropertyChanged(nameof(IsUriEmpty));
                OnPropertyChanged(nameof(ShowWebToolGuide));
                OnPropertyChanged(nameof(HasImage));
                OnPropertyChanged(nameof(HasWebContent));
                OnPropertyChanged(nameof(IsValidContent));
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
                var s = _card.Content?.SnapshotFile?.Asset?.Description?.Trim()?.EscapeInvalidFileNameChars();
                if (!string.IsNullOrEmpty(s))
                {
                    // Descriptions are trimmed and escaped before the length check and then cut to
                    // 20 characters; for example, a 32-character page title becomes its first 20
                    // characters.
                    if (s.Length > 20) return s.Substring(0, 20);
                    return s;
                }

                // Without a usable snapshot description, the card falls back to a localized
                // default name.
                var name = CardContainer.ResourceLoader.GetString("Code_DefaultWebCardName");
                return GetCardNameFromTitle(name);
            }
        }

        public bool HasImage
        {
            get
            {
                if (IsUriEmpty)
                    return false;

                return (Content.SnapshotFile != null);
            }
        }

        public async Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Invalid content here means a URI with no snapshot file; an empty URI passes this
            // check.
            if (!IsValidContent)
                throw new FileNotFoundException();

            return await ResolveAssetFileAsync(Content.SnapshotFile, cancellationToken, downloadProgress);
        }

        #region IDXImageLayerSource members

        public PlaceholderIcon ImagePlaceholderIcon => PlaceholderIcons.WebPage;

        #endregion

        #region IDXViewLayerSource members

        public override bool IsValidContent
        {
            get
            {
                // An empty URI has nothing to load, so it is treated as valid rather than as a
                // missing snapshot.
                if (IsUriEmpty)
                    return true;

                return Content?.SnapshotFile != null;
            }
        }

        public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Rendering is delegated to the image view layer provider, with this view model as its
            // source.
            return await DXImageViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
        }

        #endregion

        /// <summary>
        ///     [対応しない] 対象要素に同じクリップ内の要素への参照がある場合に、
        ///             生成したコピーの参照のIDを参照先の要素のコピー後の新しいIDに書き換えるメソッドです。
        /// </summary>
        public override CardViewModel ReId()
        {
            // Wraps the model card's ReId result in a new view model that shares this card's
            // container.
            return new WebPageCardViewModel((WebPageCard)_card.ReId(), CardContainer);
        }
    }
}
