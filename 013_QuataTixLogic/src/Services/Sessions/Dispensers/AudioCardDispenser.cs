/*
 * Turns a local audio file into a new AudioCard within a user transaction. PayoutAsync registers
 * the file as a local asset, then opens it only long enough to read its duration. It builds the
 * card's content, title and drawing gadgets around that asset and duration. CommitAsync commits
 * the same transaction and DisposeAsync disposes it, so a caller would pay out, then commit, then
 * dispose.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Windows.Foundation;
    using Windows.Storage;
    using Windows.UI;

    using DravoNia.Foundation;
    using DravoNiaDX;
    using QuataTix.Logic.Models.Assets;
    using QuataTix.Logic.Models.Cards;
    using QuataTix.Logic.Models.Cards.Contents;
    using QuataTix.Logic.Models.Cards.Gadgets;

    public sealed class AudioCardDispenser : IAsyncDisposable
    {
        /// <summary>
        /// DisposeAsync disposes this transaction, so it should not be handed to code that outlives
        /// the dispenser.
        /// </summary>
        private readonly IUserTransaction _userTransaction;

        public AudioCardDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        public async Task DisposeAsync()
        {
            await _userTransaction.DisposeAsync();
        }

        private async Task<Asset> PrepareAssetAsync(StorageFile file, CancellationToken cancellationToken)
        {
            return await _userTransaction.RegisterLocalAssetFileAsync(file, null, cancellationToken);
        }

        public async Task<AudioCard> PayoutAsync(StorageFile file, Color background, Size windowSize, CancellationToken cancellationToken)
        {
            // The asset is registered before the file is opened, so a failed or cancelled
            // registration never opens the stream.
            var asset = await PrepareAssetAsync(file, cancellationToken);
            var tag = _userTransaction.SignedInUser.PersonalUser.ToTag();

            using (var input = await file.OpenReadAsync().AsTask(cancellationToken))
            {
                // The duration is read once and passed to both AudioContent and the card's
                // DurationSeconds, so the two always agree.
                var duration = new MediaReader(input, DravoNiaDX.MediaStreamTypes.Audio).DurationSeconds;
                var assetFile = new AssetFile(asset, 0, false);
                var content = new AudioContent(windowSize, background, 0, duration, 1, false, assetFile);
                var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
                var titleGadget = new TitleGadget
                {
                    Forecolor = Colors.Black,
                    HorizontalAlignment = Windows.UI.Xaml.TextAlignment.Left,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top
                };

                var card = new AudioCard
                {
                    DurationSeconds = duration,
                    Author = tag,
                    Content = content,
                    TitleGadget = titleGadget,
                    DrawnGadget = drawnGadget
                };

                // Returning inside the using block disposes the stream on the way out, and the
                // card keeps only the duration read from it.
                return card;
            }
        }

        public Task CommitAsync()
        {
            return _userTransaction.CommitAsync();
        }
    }
}
