/*
 * Builds an audio card from a local storage file. The file is first registered as an asset through
 * the held user transaction. The file is then opened so its audio duration can be read, and the
 * card is assembled around that asset and duration. The transaction lives as long as the
 * dispenser: CommitAsync commits it and DisposeAsync disposes it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using DravoNiaDX;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// アクセサリ（音楽）カードを調製し、配る人。
    /// </summary>
    public sealed class AudioCardDispenser : DravoNia.Foundation.IAsyncDisposable
    {
        /// <summary>
        /// Disposed by DisposeAsync, so its lifetime ends with the dispenser's.
        /// </summary>
        private readonly IUserTransaction _userTransaction;

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="userTransaction">サインイン済みユーザーのトランザクション。</param>
        public AudioCardDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        /// <returns>Task object.</returns>
        public async Task DisposeAsync()
        {
            await _userTransaction.DisposeAsync();
        }

        private async Task<QuataTix.Models.Assets.Asset> PrepareAssetAsync(StorageFile file, CancellationToken cancellationToken)
        {
            // The asset is registered inside the transaction, so it is committed only when
            // CommitAsync runs; the second argument is passed as null.
            var asset = await _userTransaction.RegisterLocalAssetFileAsync(file, null, cancellationToken);

            return asset;
        }

        public async Task<AudioCard> PayoutAsync(StorageFile file, Color background, Size windowSize, CancellationToken cancellationToken)
        {
            // Registration happens before the file is opened, so a failure or cancellation here
            // leaves no stream open.
            var asset = await PrepareAssetAsync(file, cancellationToken);
            var author = _userTransaction.SignedInUser.PersonalUser.ToTag();
            
            // The cancellation token covers only opening the file; the stream is disposed as the
            // method returns, so the card keeps the duration but not the stream.
            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
            {
                // The same duration is used for the content and for the card's DurationSeconds, so
                // the two agree.
                var duration = new MediaReader(stream, MediaStreamTypes.Audio).DurationSeconds;
                // The registered asset becomes the content's file, tying the card to what
                // CommitAsync will persist.
                var content = new AudioContent(windowSize, background, 0, duration, 1, false, new AssetFile(asset, 0, false));
                var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize));
                var titleGadget = new TitleGadget()
                {
                    Forecolor = Colors.Black,
                    HorizontalAlignment = Windows.UI.Xaml.TextAlignment.Left,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top
                };
                var card = new AudioCard()
                {
                    DurationSeconds = duration,
                    Author = author,
                    Content = content,
                    TitleGadget = titleGadget,
                    DrawnGadget = drawnGadget
                };

                return card;
            }
        }

        /// <summary>
        /// DisposeAsync does not commit, so the transaction must be committed here for the
        /// registration to be kept.
        /// </summary>
        public Task CommitAsync() => _userTransaction.CommitAsync();
    }
}
