/*
 * Prepares a page-card dispenser for a local PDF: it begins a transaction on the note, loads the
 * PDF, and then either registers the file as a new asset or reuses an asset already found for it.
 * The transaction is detached and passed into the returned dispenser together with the asset and
 * the loaded document.
 */
using System;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// ローカルに保存された PDF ファイルから、ノートに追加するカードを生成します。
    /// </summary>
    public sealed class PdfPageCardsDispenser
        : System.IDisposable
    {
        private readonly IUserContext _userContext;
        /// <summary>
        /// Id of the note the transaction is begun on; both dispenser kinds also receive it.
        /// </summary>
        private readonly System.Guid _localNoteId;

        public PdfPageCardsDispenser(IUserContext userContext, System.Guid localNoteId)
        {
            _userContext = userContext;
            _localNoteId = localNoteId;
        }

        /// <summary>
        /// ページ割り当ての準備をします。
        /// </summary>
        public async Task<IPdfPageCardDispenser> PrepareAsync(StorageFile file, CancellationToken cancellationToken)
        {
            var transaction = await // ★ Awaitables はネストで危険なため、やや重複部分が出ますが Try or Using サポートを参考にした実装にしています。
                Awaitables.Using(async () => // ★ ネストする場合は using のインスタンスが明示的に Dispose されないため、Dispose のメソッドだけでも明示的にコールすること。
                {
                    return await _userContext.BeginTransactionAsync(_localNoteId, cancellationToken);
                })
                .ProcessWithDetachableAsync<IPdfPageCardDispenser>(async (a) =>
                {
                    // The PDF is loaded before the asset lookup, so both branches hand the same
                    // loaded document to their dispenser.
                    var document = await Windows.Data.Pdf.PdfDocument
                        .LoadFromFileAsync(file)
                        .AsTask(cancellationToken);

                    var asset = await a.Ref.FindAssetFromLocalFileAsync(file, cancellationToken);
                    // A null result means the file has no asset yet, so it is registered with no
                    // tag and a fresh dispenser is built; otherwise the found asset is reused.
                    if (asset is null)
                    {
                        // 今回は BoardHandler（ノート編集の方）と同じようにタグを付けないことにします。
                        var registered = await a.Ref.RegisterLocalAssetFileAsync(file, null, cancellationToken);
                        return new PdfPageCardDispenser(_userContext, _localNoteId, a.Detach(), registered, document);
                    }
                    else
                    {
                        return new RecyclePdfPageCardDispenser(_userContext, _localNoteId, a.Detach(), asset, document);
                    }
                 });

            // Despite its name, this holds the dispenser returned by the callback, not the
            // transaction.
            return transaction;
        }

        public void Dispose()
        {
        }
    }
}
