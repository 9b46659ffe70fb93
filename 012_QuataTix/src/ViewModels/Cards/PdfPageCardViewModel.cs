/*
 * Wraps a PDF page card so it can be shown as a DX PDF page layer. The card model holds the
 * content, and this view model passes its changes and dirty state to bindings. PrepareAsync hands
 * the view model itself to the layer provider as its source. The provider then reads PageIndex and
 * calls GetPdfFileAsync to resolve, and possibly download, the PDF file.
 */
namespace QuataTix.ViewModels.Cards
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using Models.Cards;
    using Models.Cards.Contents;
    using Services.Remote;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Media;
    using DravoNia.UI.DX;

    public sealed class PdfPageCardViewModel : CardViewModel, IDXPdfPageLayerSource
    {
        private readonly PdfPageCard _card;

        public PdfPageCardViewModel(PdfPageCard card, ICardContainer cardContainer) : base(card, cardContainer)
        {
            _card = card;
        }

        public PdfPageContent Content
        {
            get { return _card.Content; }
            set
            {
                // Assigning equal content returns early, so the card is not marked dirty and no
                // change notifications are raised.
                if (Equals(_card.Content, value)) return;

                _card.Content = value;
                SetDirty(true);

                OnPropertyChanged();
                // The size, title canvas size and validity values depend on the content, so
                // bindings to them are told to refresh too.
                OnPropertyChanged(nameof(ContentSize));
                OnPropertyChanged(nameof(TitleCanvasSize));
                OnPropertyChanged(nameof(IsValidContent));
            }
        }

        /// <summary>
        /// A PDF page card draws no background: no flag, a transparent colour and a null brush.
        /// </summary>
        public override bool HasBackground
        {
            get { return false; }
        }

        public override Windows.UI.Color Backcolor
        {
            get { return Windows.UI.Colors.Transparent; }
        }

        public override SolidColorBrush Background
        {
            get { return null; }
        }

        public override string CardName
        {
            get
            {
                // The asset description is trimmed and escaped for file names; a null description
                // becomes null through the null-conditional chain and falls through to the default
                // name.
                var pdfFileName = Content.PdfFile.Asset.Description?.Trim()?.EscapeInvalidFileNameChars();

                if (!string.IsNullOrEmpty(pdfFileName))
                {
                    const int nameLengthMax = 20;

                    // Truncation happens after escaping, for example
                    // "Quarterly_Report_Final_v2.pdf" (29 characters) becomes
                    // "Quarterly_Report_Fin".
                    return pdfFileName.Length > nameLengthMax ? pdfFileName.Substring(0, nameLengthMax) : pdfFileName;
                }

                // ファイル名を取得できなかった場合 or ファイル名が空だった場合
                var defaultCardName = CardContainer.ResourceLoader.GetString("Code_DefaultPdfCardName");

                return GetCardNameFromTitle(defaultCardName);
            }
        }

        public override bool IsValidContent
        {
            get
            {
                // Null content and content without a PDF file both count as invalid.
                return Content?.PdfFile != null;
            }
        }

        public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // This view model is passed as the layer source, so the provider reads PageIndex and
            // GetPdfFileAsync from it.
            var provider = await DXPdfPageViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);

            return provider;
        }

        public override CardViewModel ReId()
        {
            // The clone with a new id is wrapped in a new view model sharing the same card
            // container.
            var cardCloneWithNewId = _card.ReId();

            return new PdfPageCardViewModel((PdfPageCard) cardCloneWithNewId, CardContainer);
        }

        #region IDXPdfPageLayerSource implementation

        public uint PageIndex => Content.PageIndex;

        public async Task<StorageFile> GetPdfFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Invalid content fails with FileNotFoundException before any asset resolution or
            // download starts.
            if (!IsValidContent) throw new FileNotFoundException();

            var pdfFile = await ResolveAssetFileAsync(Content.PdfFile, cancellationToken, downloadProgress);

            return pdfFile;
        }

        #endregion IDXPdfPageLayerSource implementation
    }
}
