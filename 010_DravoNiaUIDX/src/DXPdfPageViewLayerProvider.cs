/*
 * Prepares a view layer provider whose background is one page of a PDF document. PrepareAsync
 * first checks the source: content not flagged valid goes to DXInvalidViewLayerProvider, so the
 * caller gets the gray placeholder instead. For valid content it loads the ink data, opens the PDF
 * file as a PdfDocument and fetches the narration file, then passes all of these to the private
 * constructor. When the base class later asks for the background, the stored document and the
 * source's page index become a DXPdfPageLayer. Text is never placed at the back here, because
 * false is passed to the base constructor.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNiaDX;
using Windows.Data.Pdf;
using Windows.Storage;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// PDF ページのビューレイヤー情報ソースを使用してプレゼンターを初期化する <see cref="DXViewLayerProvider{TSource}"/> の実装クラスを表します。
    /// </summary>
    public sealed class DXPdfPageViewLayerProvider : DXViewLayerProvider<IDXPdfPageLayerSource>
    {
        /// <summary>
        /// PDFドキュメント。
        /// </summary>
        private readonly PdfDocument _pdfDocument = null;

        /// <summary>
        /// 指定したビューレイヤー情報ソースを使用した <see cref="DXPdfPageViewLayerProvider"/> を初期化します。
        /// </summary>
        /// <param name="source">ビューレイヤー情報ソース。</param>
        /// <param name="pdfDocument">PDF ドキュメント。</param>
        /// <param name="narrationFile">ナレーションファイル。</param>
        /// <param name="drawnDataProvider">ドローキャンバスの描画データプロバイダー。</param>
        /// <param name="annotationDataProvider">アノテーションキャンバスの描画データプロバイダー。</param>
        private DXPdfPageViewLayerProvider(IDXPdfPageLayerSource source, PdfDocument pdfDocument, NarrationFile narrationFile, IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider) : base(source, narrationFile, drawnDataProvider, annotationDataProvider, false)
        {
            // Kept so that every CreateBackgroundLayerAsync call builds its layer from this same
            // document.
            _pdfDocument = pdfDocument;
        }

        #region DXViewLayerProvider members

        /// <summary>
        /// ビデオを使用する値。
        /// </summary>
        /// <returns>ビデオを使用する場合は true、それ以外の場合は false。</returns>
        public override bool UseVideo
        {
            get
            {
                // Fixed false, because a PDF page background offers no video.
                return false;
            }
        }

        /// <summary>
        /// 背景レイヤーを非同期に作成します。
        /// </summary>
        /// <param name="transit">リソース受渡所。</param>
        /// <param name="cancellationToken">非同期の実行を中止するときに使用するキャンセルトークン。</param>
        /// <returns>タスクを表す <see cref="Task{TResult}"/> オブジェクト。</returns>
        /// <exception cref="System.IO.IOException">背景レイヤーの作成に失敗した場合。</exception>
        protected override Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, System.Threading.CancellationToken cancellationToken)
        {
            // Each call creates a new page layer, and Source.PageIndex selects which page is
            // drawn.
            return Task.FromResult<DXPlayer>(new DXPdfPageLayer(transit, _pdfDocument, this.Source.PageIndex));
        }

        #endregion

        /// <summary>
        /// 指定したビューレイヤー情報ソースを使用してプロバイダーを非同期に作成します。
        /// </summary>
        /// <param name="source">ビューレイヤー情報ソース。</param>
        /// <param name="cancellationToken">非同期の実行を中止するときに使用するキャンセルトークン。</param>
        /// <param name="progress">進行状況を受け取るオブジェクト。</param>
        /// <returns>タスクを表す <see cref="Task{TResult}"/> オブジェクト。</returns>
        /// <exception cref="System.IO.IOException">ロードに失敗した場合。</exception>
        /// <exception cref="System.InvalidOperationException">読み取れるデータがない場合。</exception>
        /// <exception cref="System.OperationCanceledException">処理が中止された場合。</exception>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> が null の場合。</exception>
        public async static Task<IDXViewLayerProvider> PrepareAsync(IDXPdfPageLayerSource source, System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Checked before anything is loaded, so an invalid source never causes the ink data or
            // the PDF file to be read here.
            if (!source.IsValidContent)
            {
                // false matches the text setting this class passes to its own base constructor.
                return await DXInvalidViewLayerProvider.PrepareAsync(source, cancellationToken, progress, false);
            }
            using (var drawnData = Detachable.Attach(await source.GetContentDrawnDataAsync(cancellationToken, progress)))
            using (var annotationData = Detachable.Attach(await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress)))
            {
                var pdfFile = await source.GetPdfFileAsync(cancellationToken, progress);
                // AsTask with the token lets cancellation stop the WinRT load of the document.
                var pdfDocument = (await PdfDocument.LoadFromFileAsync(pdfFile).AsTask(cancellationToken));
                // The narration await runs before either Detach call, so a failure there leaves
                // both data providers still inside their using blocks.
                return new DXPdfPageViewLayerProvider(source, pdfDocument, (await source.TryGetNarrationFileAsync(cancellationToken, progress)), drawnData.Detach(), annotationData.Detach());
            }
        }
    }
}
