/*
 * Presents one page of a PDF as a card: the view model wraps a PdfPageCard, exposes its
 * PdfPageContent, and acts as the IDXPdfPageSource handed to the DX page layer provider.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;

using DravoNia.Foundation;
using DravoNia.UI.DX;

using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed class PdfPageCardViewModel : CardViewModel, IDXPdfPageSource
    {
        private readonly PdfPageCard _card;

        public PdfPageCardViewModel(
            PdfPageCard card,
            ICardContainer cardContainer)
            : base(card, cardContainer)
        {
            this._card = card;
        }

        /// <summary>
        /// Hides the base Content; setting an unequal value marks the card dirty and raises change
        /// notices for the properties derived from the content.
        /// </summary>
        public new PdfPageContent Content
        {
            get { return this._card.Content; }
            set
            {
                if (object.Equals(this._card.Content, value)) return;

                this._card.Content = value;
                SetDirty(true);

                OnPropertyChanged();
                OnPropertyChanged(nameof(ContentSize));
                OnPropertyChanged(nameof(TitleCanvasSize));
                OnPropertyChanged(nameof(IsValidContent));
            }
        }

        /// <summary>
        /// A PDF page card draws no background: no fill, a transparent colour and a null brush.
        /// </summary>
        public override bool HasBackground { get { return false; } }

        public override Color Backcolor { get { return Colors.Transparent; } }

        public override SolidColorBrush Background { get { return null; } }

        public override string CardName
        {
            get
            {
                // Content, PdfFile and Asset are read without null checks, so they must be set;
                // only Description may be null.
                var name = this._card.Content.PdfFile.Asset.Description?.Trim()?.EscapeInvalidFileNameChars();

                if (!string.IsNullOrEmpty(name))
                {
                    // The trimmed, escaped description is cut to 20 characters, so a 27-character
                    // description keeps its first 20.
                    return name.Length <= 20 ? name : name.Substring(0, 20);
                }

                // Without a usable description, the localized default PDF card name goes through
                // GetCardNameFromTitle.
                var pageCardTitle = CardContainer.ResourceLoader.GetString("Code_DefaultPdfCardName");
                return GetCardNameFromTitle(pageCardTitle);
            }
        }

        public override bool IsValidContent { get { return this.Content?.PdfFile != null; } }

        /// <summary>
        /// Passes this view model itself as the IDXPdfPageSource, so PageIndex and GetPdfFileAsync
        /// below supply the page.
        /// </summary>
        public override Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Prepare as page
            return DXPdfPageViewLayerProvider.PrepareAsync(
                this,
                cancellationToken, downloadProgress);
        }

        public override CardViewModel ReId()
        {
            return new PdfPageCardViewModel(
                (PdfPageCard)this._card.ReId(),
                this.CardContainer);
        }

        public uint PageIndex { get { return this.Content.PageIndex; } }
        public async Task<StorageFile> GetPdfFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Invalid content fails with FileNotFoundException before any download is attempted.
            if (!IsValidContent) throw new FileNotFoundException();

            return await this.ResolveAssetFileAsync(this.Content.PdfFile, cancellationToken, downloadProgress);
        }
    }
}
