/*
 * Builds a PDF with one landscape A4 page per card. Each card is rendered to JPEG in its own
 * temporary file at 150 DPI and added to one shared PdfBuilder as a page sized in points. The
 * builder is then saved to a separate temporary .pdf file, which is returned. Progress runs from 0
 * to 100 across the cards, and the cancellation token is passed to rendering and page adding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI.DX;
using QuataTix.Logic.ViewModels.Cards;
using DravoNiaPdf;
using Windows.Foundation;
using Windows.Storage;
using Foundation = DravoNia.Foundation;


namespace QuataTix.Logic.Serializing
{
    /// <summary>
    /// シリーズをPDFに書き出す際のユーティリティです。
    /// </summary>
    public static class CardToPdf
    {

        /// <summary>
        /// カードのコレクションから、PDF の一時ファイルを作成します。
        /// </summary>
        /// <param name="createTemporaryFileAsync">PDF の一時ファイルを作成するためのメソッドを指定します。</param>
        /// <param name="producer">PDF ファイルのプロパティに入力する作成者情報を指定します。</param>
        /// <param name="cards">カードのコレクションを指定します。</param>
        /// <param name="cancellationToken">処理状態をチェックするキャンセル トークンを指定します。</param>
        /// <param name="progress">処理済みのデータ量を割合で報告する IProgress{Double} オブジェクトを指定します。</param>
        public static async Task<TemporaryFile> CreatePdfFileAsync (
            Func<string, Task<TemporaryFile>> createTemporaryFileAsync,
            string producer,
            IList<CardViewModel> cards,
            CancellationToken cancellationToken, IProgress<double> progress)
        {
            // The builder spans the loop and the final save, so every page goes into one document
            // before it is disposed.
            using (var doc = new PdfBuilder (producer)) {

                // A4 規格の用紙サイズを、ポイント単位とピクセル単位で定義します。1ポイントは1インチの72分の1に相当します。

                // The physical paper size of A4 standard is defined in point unit and pixel unit.
                // One point equals 1/72 inches.

                var a4InchSize = new Size (11.692913385826772, 8.267716535433072);

                // Width is the longer side, so pages are landscape, about 841.9 by 595.3 points;
                // the 150 DPI request below is about 1754 by 1240 pixels.
                var a4PointSize = new Size (
                    a4InchSize.Width * 72,
                    a4InchSize.Height * 72);

                // レンダリング品質を確保するために、描画のしきいとなるサイズを 72DPI から 150DPI に引き上げます。

                // In order to ensure rendering quality, the rendering limit size is high from 72DPI to 150DPI.

                var a4ImageReqSize = new Size (
                    a4InchSize.Width * 150,
                    a4InchSize.Height * 150);

                // Each card gets an equal share of 0 to 100; with 4 cards that is 25. An empty
                // list gives infinity here without an exception, skips the loop and reports only
                // 100.
                var progressPerItem = 100.0 / cards.Count;

                var host = new DXImageRendererHost ();
                for (int i = 0; i < cards.Count; i++) {

                    var card = cards[i];
                    // Computed inside the loop, so each card's callbacks report from that card's
                    // own starting point.
                    var percentage = progressPerItem * i;

                    #region Local Function
                    async Task onImageFileProcessingAsync (Foundation.TemporaryFile tempFile)
                    {
                        Size renderSize;

                        using (var stream = await tempFile.Ref.OpenAsync (Windows.Storage.FileAccessMode.ReadWrite)) {

                            var size = await card.RenderToStreamAsync (
                                host, a4ImageReqSize, true,
                                DravoNiaDX.DXImageContainerFormats.Jpeg, stream, cancellationToken,
                                new Progress<AmountOfDataTransferred> ((entry) => {
                                    // Rendering fills the first half of the card's share: the
                                    // third of 4 cards at render 50 reports 50 + 0.5 × 25 × 0.5 =
                                    // 56.25.
                                    progress.Report (percentage + entry.Percentage / 100.0 * progressPerItem * 0.5);
                                }));

                            // The rendered pixel size and the A4 point size go to Math2D.Resize,
                            // whose result is the page size used when adding the image.
                            renderSize = Math2D.Resize (
                                (double)size.Width, (double)size.Height, a4PointSize.Width, a4PointSize.Height);

                            // Flushed and closed before the builder reads the JPEG back by its
                            // path.
                            await stream.FlushAsync ();
                        }

                        await doc.AddJpegImagePageFromFileAsync (renderSize, tempFile.Ref.Path).AsTask (cancellationToken);

                        // The second half of the share is reported all at once after the page is
                        // added.
                        progress.Report (percentage + progressPerItem);
                    }
                    #endregion

                    await Foundation.Awaitables
                        .Using<Foundation.TemporaryFile> (() => createTemporaryFileAsync (".jpg"))
                        .ProcessAsync (onImageFileProcessingAsync);
                }

                progress.Report (100.0);

                // Checked after the loop so that a cancelled run saves no PDF.
                cancellationToken.ThrowIfCancellationRequested ();

                return await Foundation.Awaitables
                    .Using<Foundation.TemporaryFile> (() => createTemporaryFileAsync (".pdf"))
                    .ProcessWithDetachableAsync (async (tempFile) => {

                        await doc.SaveToFileAsync (tempFile.Ref.Ref.Path);

                        // The value from Detach becomes the TemporaryFile that this method
                        // returns.
                        return tempFile.Detach ();
                    });
            }
        }
    }
}
