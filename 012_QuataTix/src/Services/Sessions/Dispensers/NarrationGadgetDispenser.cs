/*
 * Stores a narration audio file as a user asset and wraps it in a gadget that keeps the start
 * time, volume and mute state. The asset goes through the shared user transaction, which the
 * caller commits with CommitAsync and releases with DisposeAsync.
 */
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards.Gadgets;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Services.Sessions.Dispensers
{
    public sealed class NarrationGadgetDispenser : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public NarrationGadgetDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        public async Task<NarrationGadget> PayoutAsync(
            double startSeconds, float sourceVolume, bool isMuted,
            StorageFile file, CancellationToken cancellationToken)
        {
            var asset = await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, "narration", cancellationToken);

            // Narration has no thumbnails, unlike map content, so its asset file is marked without
            // one at frame index 0.
            var assetFile = new AssetFile(asset, frameIndex: 0, hasThumbnail: false);
            // The arguments are copied as given; nothing here checks the range of the start time
            // or the volume.
            var g = new NarrationGadget()
            {
                NarrationFile = assetFile,
                StartSeconds = startSeconds,
                SourceVolume = sourceVolume,
                IsMuted = isMuted,
            };

            return g;
        }

        public Task CommitAsync()
        {
            return _userTransaction.CommitAsync();
        }

        public async Task DisposeAsync()
        {
            await _userTransaction.DisposeAsync();
        }
    }
}
