/*
 * Turns a file into a narration gadget inside a transaction supplied by the caller. PayoutAsync
 * registers the file under "narration", wraps the resulting asset in an AssetFile and sets the
 * gadget's start time. CommitAsync and DisposeAsync both pass straight through to that same
 * transaction.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Gadgets;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    /// <summary>
    /// このまま使わなかった場合はトランザクションをロールバックするので、ロールバックされて問題の無い初期化後に開始したトランザクションを渡すこと。
    /// </summary>
    public sealed class NarrationGadgetDispenser 
        : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public NarrationGadgetDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        public async Task<NarrationGadget> PayoutAsync(double startSeconds, StorageFile file, CancellationToken cancellationToken)
        {
            // The registration and move run within the held transaction, so whether they persist
            // depends on that transaction being committed.
            Asset asset = await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, "narration", cancellationToken);
            AssetFile narrationFile = new AssetFile(asset, 0, false);
            NarrationGadget gadget = new NarrationGadget
            {
                NarrationFile = narrationFile,
                StartSeconds = startSeconds,
            };

            return gadget;
        }

        /// <summary>
        /// トランザクションをコミットします。
        /// このクラス経由で作成した情報を、後続の処理でも使用する場合はトランザクションをコミットしてください。
        /// </summary>
        public Task CommitAsync()
        {
            return _userTransaction.CommitAsync();
        }

        /// <summary>
        /// Disposes the transaction given to the constructor, whether or not CommitAsync was called
        /// first.
        /// </summary>
        public async Task DisposeAsync()
        {
            await _userTransaction.DisposeAsync();
        }
    }
}
