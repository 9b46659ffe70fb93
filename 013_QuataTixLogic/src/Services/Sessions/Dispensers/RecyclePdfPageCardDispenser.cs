/*
 * Hands out PDF page cards for one asset and manages the user transaction they are recorded under.
 * PayoutAsync builds a card for a page from four parts: the page size read from the PdfDocument,
 * an AssetFile carrying whichever thumbnail extensions the current transaction reports, a drawn
 * gadget sized from the page, and a title styled white and bottom-centered. The transaction and
 * the temporary-file collection are shared state. CommitAsync commits but keeps both.
 * CommitAndNewTransactionAsync commits, disposes both and begins a fresh transaction on the same
 * local note, so payouts can continue. DisposeAsync releases whatever is still held.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using QuataTix.Logic.Models.Assets;
    using QuataTix.Logic.Models.Cards;
    using QuataTix.Logic.Models.Cards.Contents;
    using QuataTix.Logic.Models.Cards.Gadgets;
    using QuataTix.Logic.Models.Cards.Metadata;
    using DravoNia.UI;
    using Windows.UI;
    using Windows.UI.Xaml;
    using Windows.Data.Pdf;
    using DravoNia.Foundation;
    using Windows.Foundation;

    /// <summary>
    /// リサイクル方式で PDF ページ画像を付与した付箋紙を支給する支給機構
    /// </summary>
    public sealed class RecyclePdfPageCardDispenser : IPdfPageCardDispenser, IAsyncDisposable
    {
        /// <summary>
        /// ユーザ コンテキスト
        /// </summary>
        private readonly IUserContext _userContext;

        /// <summary>
        /// 局所ノートを識別する値
        /// </summary>
        private readonly Guid _localNoteId;

        /// <summary>
        /// ユーザ トランザクション
        /// </summary>
        /// <remarks>付箋紙に関する操作はすべてこのトランザクションです</remarks>
        private IUserTransaction _userTransaction;

        /// <summary>
        /// PDF ページ画像の元になった PDF ファイル
        /// </summary>
        private readonly Asset _asset;

        /// <summary>
        /// PDF モジュール
        /// </summary>
        private readonly PdfDocument _pdf;

        /// <summary>
        /// 自動的にリソースを解放する施設
        /// </summary>
        private AsyncDisposables<TemporaryFile> _temporaryFiles;

        /// <summary>
        /// RecyclePdfPageCardDispenser クラスのインスタンスを初期化します
        /// </summary>
        /// <param name="userContext">ユーザ コンテキスト</param>
        /// <param name="localNoteId">局所ノートを識別する値</param>
        /// <param name="userTransaction">ユーザ トランザクション</param>
        /// <param name="asset">PDF の元になったファイル</param>
        /// <param name="pdf">PDF 操作モジュール</param>
        public RecyclePdfPageCardDispenser(IUserContext userContext, Guid localNoteId, IUserTransaction userTransaction, Asset asset, PdfDocument pdf)
        {
            _userContext = userContext;
            _localNoteId = localNoteId;
            _userTransaction = userTransaction;
            _asset = asset;
            _pdf = pdf;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// PDF ファイルの総ページ数を取得します
        /// </summary>
        public uint PageCount { get { return _pdf.PageCount; } }

        /// <summary>
        /// 指定されたページの PDF ページの大きさを取得します
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        private Size GetPageSize(uint pageIndex)
        {
            // Each call opens the page again and disposes it as soon as its size is read, so no
            // page object outlives the call.
            using (var page = _pdf.GetPage(pageIndex))
            {
                return page.Size;
            }
        }

        /// <summary>
        /// PDF ページ画像を付与した付箋紙を作成します
        /// </summary>
        /// <param name="pageIndex">元になる PDF ページ</param>
        /// <param name="cancellationToken">取消しトークン</param>
        public async Task<PdfPageCard> PayoutAsync(uint pageIndex, CancellationToken cancellationToken)
        {
            // The author comes from the signed-in user of the transaction held at call time, so
            // cards paid out after a transaction swap take the new transaction's user.
            var author = _userTransaction.SignedInUser.PersonalUser.ToTag();
            var pdfPageSize = GetPageSize(pageIndex);
            var pdfAssetFile = new AssetFile(_asset, pageIndex, true);

            // Thumbnails are optional: a null extension means that size is not registered, and the
            // AssetFile is simply left without it.
            var mediumThumbnailExtension = await _userTransaction.TryGetAssetThumbnailExtension(_asset, ThumbnailSize.Normal, pageIndex);
            if (mediumThumbnailExtension != null)
                pdfAssetFile.Add(ThumbnailSize.Normal, mediumThumbnailExtension);

            var smallThumbnailExtension = await _userTransaction.TryGetAssetThumbnailExtension(_asset, ThumbnailSize.Small, pageIndex);
            if (smallThumbnailExtension != null)
                pdfAssetFile.Add(ThumbnailSize.Small, smallThumbnailExtension);

            var pdfPageContent = new PdfPageContent(pdfPageSize, pageIndex, pdfAssetFile);
            // The drawing canvas is derived from the PDF page size, so the drawn layer matches the
            // page it annotates.
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(pdfPageSize), null);
            var titleGadget = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return new PdfPageCard
            {
                Author = author,
                Content = pdfPageContent,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget
            };
        }

        /// <summary>
        /// 一時ファイルを切り離して、トランザクションをコミットします
        /// </summary>
        public Task CommitAsync()
        {
            // Only the files are detached here; the transaction and collection stay held until
            // DisposeAsync releases them.
            foreach (var temporaryFile in _temporaryFiles)
            {
                temporaryFile.Detach();
            }
            return _userTransaction.CommitAsync();
        }

        /// <summary>
        /// トランザクションをコミットして、入れ替わりの支給機構を準備します
        /// </summary>
        public async Task CommitAndNewTransactionAsync(CancellationToken cancellationToken)
        {
            // Commit comes first, so a failing commit throws before any file is detached or
            // anything is disposed.
            await _userTransaction.CommitAsync();

            foreach (var temporaryFile in _temporaryFiles)
            {
                temporaryFile.Detach();
            }
            await _temporaryFiles.DisposeAsync();
            // Both fields are nulled after disposal so that a later DisposeAsync skips them rather
            // than disposing them twice.
            _temporaryFiles = null;

            await _userTransaction.DisposeAsync();
            _userTransaction = null;

            // The token applies only to beginning the new transaction. If that fails or is
            // cancelled, _userTransaction and _temporaryFiles both stay null, and DisposeAsync
            // then has nothing to release.
            var newUserTransactionTask = _userContext.BeginTransactionAsync(_localNoteId, cancellationToken);
            _userTransaction = await newUserTransactionTask;

            // A fresh empty collection pairs with the new transaction.
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// リソースを開放します
        /// </summary>
        public async Task DisposeAsync()
        {
            // Each resource is checked and cleared separately, so a repeated call, or a call after
            // CommitAndNewTransactionAsync stopped partway, releases only what remains.
            if (_userTransaction != null)
            {
                await _userTransaction.DisposeAsync();
                _userTransaction = null;
            }
            if (_temporaryFiles != null)
            {
                await _temporaryFiles.DisposeAsync();
                _temporaryFiles = null;
            }
        }
    }
}
