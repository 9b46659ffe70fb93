/*
 * Builds PDF page cards one page at a time inside an open user transaction, and splits the cards
 * it hands out into transaction batches. PayoutAsync reads the page size from the PDF and asks the
 * transaction for small and medium thumbnail extensions, then wraps them in a PdfPageContent with
 * a canvas and a title sized to match. CommitAsync commits the current transaction and leaves it
 * in place. CommitAndNewTransactionAsync commits, disposes the transaction and the temporary file
 * set, then begins a new transaction for the same note. The dispenser owns both the transaction
 * and the file set, and DisposeAsync releases whichever of them are still held.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Remote;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Foundation;

namespace QuataTix.Services.Sessions.Dispensers
{
    // カードを段階的にレンダリングしていくために分割して取得していい
    public sealed class RecyclePdfPageCardDispenser : IPdfPageCardDispenser, IAsyncDisposable
    {
        /// <summary>
        /// Kept together with _localNoteId so that a fresh transaction can be begun for the same
        /// note after each commit.
        /// </summary>
        readonly IUserContext _userContext;
        readonly Guid _localNoteId;
        /// <summary>
        /// Not readonly because CommitAndNewTransactionAsync replaces it and DisposeAsync clears it
        /// to null.
        /// </summary>
        IUserTransaction _userTransaction;
        readonly Asset _asset;
        readonly Windows.Data.Pdf.PdfDocument _pdf;
        /// <summary>
        /// Replaced by a new set for each transaction, and null once disposed.
        /// </summary>
        AsyncDisposables<TemporaryFile> _temporaryFiles;

        public RecyclePdfPageCardDispenser(IUserContext userContext, Guid localNoteId, IUserTransaction userTransaction, Asset asset, Windows.Data.Pdf.PdfDocument pdf)
        {
            _userContext = userContext;
            _localNoteId = localNoteId;
            _userTransaction = userTransaction;
            _asset = asset;
            _pdf = pdf;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// ページ数を取得します。
        /// </summary>
        public uint PageCount { get { return _pdf.PageCount; } }

        private Size GetPageSize(uint pageIndex)
        {
            // The page is opened and disposed only to read its size, so each call opens it again.
            using (var page = _pdf.GetPage(pageIndex))
            {
                return page.Size;
            }
        }

        /// <summary>
        /// 指定されたインデックスのPDFページのカードを取得する。
        /// </summary>
        public async Task<PdfPageCard> PayoutAsync(uint pageIndex, CancellationToken cancellationToken)
        {
            var userName = _userTransaction.SignedInUser.PersonalUser.ToTag();
            var size = GetPageSize(pageIndex);
            var assetFile = new AssetFile(_asset, pageIndex, true);
            // Either thumbnail extension may be null, and a size is added to assetFile only when
            // one exists, so a page with no thumbnails still yields a card.
            var thumbnail0Extension = await _userTransaction.TryGetAssetThumbnailExtension(_asset, ThumbnailSize.Small, pageIndex);
            if (thumbnail0Extension != null) assetFile.Add(ThumbnailSize.Small, thumbnail0Extension);
            var thumbnail1Extension = await _userTransaction.TryGetAssetThumbnailExtension(_asset, ThumbnailSize.Medium, pageIndex);
            if (thumbnail1Extension != null) assetFile.Add(ThumbnailSize.Medium, thumbnail1Extension);
            var content = new PdfPageContent(size, pageIndex, assetFile);
            // The page size is passed as the window size, so the drawing canvas follows the page's
            // dimensions.
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(size));
            // White text, centred at the bottom, unlike the top-start default in
            // TitleCardDispenser.
            var titleGadget = new TitleGadget
            {
                Forecolor = Windows.UI.Colors.White,
                HorizontalAlignment = Windows.UI.Xaml.TextAlignment.Center,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom,
            };
            var card = new PdfPageCard
            {
                Author = userName,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget,
            };
            return card;
        }

        /// <summary>
        /// このインスタンスが作成したカードを確定する
        /// </summary>
        public Task CommitAsync()
        {
            foreach (var file in _temporaryFiles)
            {
                // ディスペンサで作ったカードが何かしらのプロセスに移ったので正当なファイルになった
                file.Detach();
            }
            // The files are detached before the commit begins, and the commit task is returned
            // without awaiting it.
            return _userTransaction.CommitAsync();
        }

        /// <summary>
        /// このインスタンスが作成したカードを確定して新しいトランザクションを開始する
        /// </summary>
        public async Task CommitAndNewTransactionAsync(CancellationToken cancellationToken)
        {
            // Committing first means a failed commit leaves the files attached and the old
            // transaction in the fields, where DisposeAsync can still release them.
            await _userTransaction.CommitAsync();

            foreach (var file in _temporaryFiles)
            {
                // ディスペンサで作ったカードが何かしらのプロセスに移ったので正当なファイルになった
                file.Detach();
            }

            await _temporaryFiles.DisposeAsync();

            // Cleared between disposal and replacement, so a failure in BeginTransactionAsync
            // leaves nulls that DisposeAsync skips instead of disposing twice.
            _temporaryFiles = null;

            await _userTransaction.DisposeAsync();

            _userTransaction = null;

            _userTransaction = await _userContext.BeginTransactionAsync(_localNoteId, cancellationToken);

            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }
        public async Task DisposeAsync()
        {
            // The fields can be null after a failed CommitAndNewTransactionAsync, and clearing
            // them after disposal makes a second call do nothing.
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
