/*
 * Registers a storage file as an asset under the "naration" category through the given user
 * transaction and wraps it in a NarationGadget with its start time. The dispenser owns the
 * transaction: CommitAsync forwards to it and Dispose disposes it, so callers pay out, then
 * commit, then dispose.
 */
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Gadgets;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class NarationGadgetDispenser : IDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public NarationGadgetDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        public async Task<NarationGadget> PayoutAsync(
            double startSeconds, StorageFile file, CancellationToken cancellationToken)
        {
            // Every payout registers its file in the same transaction, so nothing is committed
            // until CommitAsync is called.
            var asset = await _userTransaction
                .RegisterAndMoveToLocalAssetFolderAsync(file, "naration", cancellationToken);

            var assetFile = new AssetFile(asset, 0, false);

            return new NarationGadget()
            {
                NarationFile = assetFile,
                StartSeconds = startSeconds
            };
        }

        public Task CommitAsync()
        {
            return _userTransaction.CommitAsync();
        }

        public void Dispose()
        {
            _userTransaction.Dispose();
        }
    }
}
