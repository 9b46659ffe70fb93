/*
 * Renders PDF pages into cards. Each payout renders one page of the held PdfDocument to an
 * in-memory BMP, derives medium and small JPEG thumbnails through temporary files created by the
 * user transaction, and moves them into the asset's thumbnail folder. The temporary files are kept
 * in _temporaryFiles. A commit detaches those files so that the moved files are not deleted, then
 * commits the transaction. CommitAndNewTransactionAsync also swaps in a fresh transaction and
 * collection for the same note. DisposeAsync releases whatever collection and transaction remain.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Thumbnails;
using System;
using System.Threading.Tasks;
using System.Threading;
using Windows.UI.Xaml;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Data.Pdf;
using Windows.Foundation;

namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// PDFカードのディスペンサです。
    /// </summary>
    public sealed class PdfPageCardDispenser : IPdfPageCardDispenser, IAsyncDisposable
    {
        /// <summary>
        /// ユーザー情報を指定して，インスタンスを初期化します。
        /// </summary>
        /// <param name="userContext">使用するユーザー情報です。</param>
        /// <param name="localNoteId">使用する手書きノートIDです。</param>
        /// <param name="userTransaction">保持するユーザートランザクションです。</param>
        /// <param name="asset">対象とするアセットです。</param>
        /// <param name="pdf">対象とするPDFドキュメントです。</param>
        public PdfPageCardDispenser(IUserContext userContext, Guid localNoteId, IUserTransaction userTransaction, Asset asset, PdfDocument pdf)
        {
            // The dispenser holds the transaction and disposes it in DisposeAsync or when it is
            // replaced. The PdfDocument is only read and is never disposed here.
            this._userContext = userContext;
            this._localNoteId = localNoteId;
            this._userTransaction = userTransaction;
            this._asset = asset;
            this._pdf = pdf;
            this._temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// 手書きノート Id
        /// </summary>
        private readonly Guid _localNoteId;

        /// <summary>
        /// Note のユーザー情報を取得または設定します。
        /// </summary>
        private readonly IUserContext _userContext;

        /// <summary>
        /// ユーザートランザクションを取得または設定します。
        /// </summary>
        private IUserTransaction _userTransaction;

        /// <summary>
        /// 対象のアセットを取得または設定します。
        /// </summary>
        private readonly Asset _asset;

        /// <summary>
        /// PDF ドキュメントを取得または設定します。
        /// </summary>
        private readonly PdfDocument _pdf;


        /// <summary>
        /// 使用した一時ファイルの非同期管理辞書を取得します。
        /// </summary>
        private AsyncDisposables<TemporaryFile> _temporaryFiles;

        /// <summary>
        /// PDF のページ数 を取得します。
        /// </summary>
        public uint PageCount
        {
            // Page indices for PayoutAsync are zero-based, from 0 to PageCount - 1.
            get { return this._pdf.PageCount; }
        }


        #region Methods (Private)
        /// <summary>
        /// サムネイルのファイル名を作成し， 一時ファイルのストリームにサムネイルの指定状態で画像を出力します。
        /// </summary>
        /// <param name="fullSizeStream">フルサイズで描画された画像のストリーム</param>
        /// <param name="thumbnailSize">サムネイルのサイズ</param>
        /// <param name="pageIndex">ページ番号</param>
        /// <returns>サムネイルファイル名</returns>
        async Task<string> PrepareThumbnailFileAsync(IRandomAccessStream fullSizeStream, ThumbnailSize thumbnailSize, uint pageIndex, CancellationToken cancellationToken)
        {
            // The transaction creates the file. After the file is resized and moved, Detach passes
            // it to _temporaryFiles, which keeps it until a commit or disposal.
            await Awaitables.Using(() => this._userTransaction.CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessWithDetachableAsync(async (tempFile) =>
            {
                // 指定範囲に画像をリサイズする
                using (var tempStream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                {
                    // This reads fullSizeStream from its current position, so the caller must seek
                    // it to 0 before each call.
                    await ImageUtils.FitWithinAreaAsync(
                        ThumbnailSpecifications.GetThumbnailArea(thumbnailSize),
                        fullSizeStream,
                        BitmapEncoder.JpegEncoderId,
                        tempStream,
                        cancellationToken);
                    // The flush makes sure the JPEG bytes are written before the stream closes and
                    // the file is moved.
                    await tempStream.FlushAsync();
                }

                // 一時ファイルを移動する
                await this._userTransaction.MoveToUserAssetThumbnailFolderAsync(this._asset, tempFile.Ref.Ref, thumbnailSize, pageIndex, cancellationToken);

                // 一時ファイルが廃棄されるまで、使用中リストに登録しておく
                this._temporaryFiles.Add(tempFile.Detach());
            });
            // Only the extension is returned and recorded in the AssetFile. It matches the JPEG
            // encoder used above for both sizes.
            return ".jpg"; // いずれも同拡張子なので
        }
        #endregion


        #region Payout Methods. (Public)
        /// <summary>
        /// PDF ページ カードを支給します。
        /// </summary>
        /// <param name="pageIndex">ページ インデックス</param>
        /// <returns>PDF ページ カード</returns>
        public async Task<PdfPageCard> PayoutAsync(uint pageIndex, CancellationToken cancellationToken)
        {
            // The author comes from the current transaction's signed-in user, so after
            // CommitAndNewTransactionAsync it reflects the new transaction.
            var author = this._userTransaction.SignedInUser.PersonalUser.ToTag();

            var assetFile = new AssetFile(this._asset, pageIndex, true);

            // 画像の書き込みに失敗する前に基本情報を作成しておきたいので、
            // 書き込みの前に、フルフルページ レンダラー プロパティを取得しておく
            var page = this._pdf.GetPage(pageIndex);

            // The size is declared outside the using block so that it survives disposal of the
            // page and can size both the content and the drawing canvas.
            Size pageRealSize;
            using (page)
            using (var bmpStream = new InMemoryRandomAccessStream())
            {
                // PDF ページ サイズ プロパティ
                pageRealSize = page.Size;

                // 各ページの PDF 全体サイズでレンダリング
                var renderOptions = new PdfPageRenderOptions();
                // No destination size is set, so the page renders at its own size as an
                // uncompressed BMP, which is the common source for both thumbnails.
                renderOptions.BitmapEncoderId = BitmapEncoder.BmpEncoderId;
                await page.RenderToStreamAsync(bmpStream, renderOptions);

                // フル サイズ BMP ファイルのストリーム位置を先頭に戻します。
                // ※一度フラッシュ ストリームしておくと、ストリーム位置を戻しても、描画が欠けない
                await bmpStream.FlushAsync();
                // The write leaves the position at the end, and the thumbnail step reads from the
                // current position.
                bmpStream.Seek(0);

                // フル　サイズ BMP ファイルを基準に、JPEG ファイル名を作成しながら、一時ファイルのストリームにサムネイルの指定状態で書き込みます
                assetFile.Add(ThumbnailSize.Medium, await this.PrepareThumbnailFileAsync(bmpStream, ThumbnailSize.Medium, pageIndex, cancellationToken));
                // The medium thumbnail consumed the stream, so it is rewound again before the
                // small one is derived from the same full-size image.
                bmpStream.Seek(0);
                assetFile.Add(ThumbnailSize.Small, await this.PrepareThumbnailFileAsync(bmpStream, ThumbnailSize.Small, pageIndex, cancellationToken));
            }

            // PdfPageContent オブジェクトを作成
            var content = new PdfPageContent(pageRealSize, pageIndex, assetFile);

            // The drawing canvas is derived from the page's real size, so ink lines up with the
            // rendered page.
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(pageRealSize), null);
            // The title is drawn in white, centered along the bottom edge of the card.
            var titleGadget = new TitleGadget
            {
                Forecolor = Windows.UI.Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            // The thumbnails referenced by this card stay tied to the open transaction until
            // CommitAsync or CommitAndNewTransactionAsync runs.
            return new PdfPageCard
            {
                Author = author,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget
            };
        }
        #endregion


        /// <summary>
        /// 支出したカードに必要なすべてのファイルをユーザーフォルダーに移動します。
        /// </summary>
        public Task CommitAsync()
        {
            // コミットで移動したファイルが削除されないよう、デタッチ
            foreach (var file in this._temporaryFiles) file.Detach();

            // The detached entries stay in _temporaryFiles; only DisposeAsync or a later
            // CommitAndNewTransactionAsync releases the collection.
            return this._userTransaction.CommitAsync();
        }

        /// <summary>
        /// 支出したカードに必要なすべてのファイルをユーザーフォルダーに移動し、
        /// 新たに閲覧者IDを非同期で取得し、トランザクションを開始します。
        /// </summary>
        public async Task CommitAndNewTransactionAsync(CancellationToken cancellationToken)
        {
            // Here the commit runs before the files are detached, unlike in CommitAsync, where
            // detaching comes first.
            await this._userTransaction.CommitAsync();

            // コミットで移動したファイルが削除されないよう、デタッチ
            foreach (var file in this._temporaryFiles) file.Detach();

            // The old collection is disposed with every file detached, and then the old
            // transaction is disposed. Each field is nulled right away so that if
            // BeginTransactionAsync throws, DisposeAsync skips the objects already released.
            await this._temporaryFiles.DisposeAsync();
            this._temporaryFiles = null;
            await this._userTransaction.DisposeAsync();
            this._userTransaction = null;

            // 新しい閲覧者 Idとユーザート ランザクション
            this._userTransaction = await this._userContext.BeginTransactionAsync(this._localNoteId, cancellationToken);

            // 新しい一時ファイル名管理辞書
            this._temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// オブジェクトが使用するリソースを、すべて解放します。
        /// </summary>
        public async Task DisposeAsync()
        {
            // The null checks cover a CommitAndNewTransactionAsync that failed partway, and they
            // make a repeated DisposeAsync call do nothing.
            if (this._temporaryFiles != null) await this._temporaryFiles.DisposeAsync();
            if (this._userTransaction != null) await this._userTransaction.DisposeAsync();

            this._temporaryFiles = null;
            this._userTransaction = null;
        }
    }
}
