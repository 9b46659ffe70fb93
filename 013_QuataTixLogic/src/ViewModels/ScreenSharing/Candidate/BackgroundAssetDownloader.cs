/*
 * Downloads ahead of time every thumbnail and asset file that the cards of a clip reference, and
 * reports one overall percentage with a message for each step. DownloadAsync collects the cards
 * group by group. It then fetches all small thumbnails, then all medium thumbnails, then the asset
 * files, each through the injected asset resolver. CompositeDownloadProgress sits between the
 * resolver and the caller's progress sink. Before each file the downloader calls Next to open a
 * percentage window, the resolver's transfer reports are scaled into that window, and Finish
 * closes at 100 percent.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services.Sessions;
using DravoNia.Series;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using Windows.Storage;
using QuataTix.Logic.ViewModels.Cards;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Data;
using Faye;
using QuataTix.Logic.Models.Apis.Responses;
using Windows.Security.Cryptography;
using Windows.UI.Core;
using Windows.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel;
using Windows.Security.Cryptography.Core;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Candidate
{
    /// <summary>
    /// Turns per-file transfer progress into overall progress by mapping each file's 0 to 100
    /// percent onto the window between _currentBeginPercentage and _currentEndPercentage.
    /// </summary>
    public sealed class CompositeDownloadProgress : IProgress<AmountOfDataTransferred>
    {
        readonly IProgress<ProgressMessage> _target;

        double _currentBeginPercentage;
        double _currentEndPercentage;
        string _currentMessage;

        public CompositeDownloadProgress(IProgress<ProgressMessage> target, string startMessage)
        {
            _target = target;
            _currentMessage = startMessage;
        }

        /// <summary>
        /// Reports the step that is ending at its end percentage with its own message, then opens a
        /// new window from that end to endPercentage, so the first call reports the start message
        /// at 0.
        /// </summary>
        public void Next(string message, double endPercentage)
        {
            _target.Report(new ProgressMessage(_currentMessage, _currentEndPercentage));
            _currentMessage = message;

            _currentBeginPercentage = _currentEndPercentage;
            _currentEndPercentage = endPercentage;
        }

        public void Finish(string message)
        {
            // Both bounds are pinned to 100, so any Report arriving after Finish still yields 100.
            _currentBeginPercentage = 100.0;
            _currentEndPercentage = 100.0;

            _target.Report(new ProgressMessage(message, 100.0));
        }

        public void Report(AmountOfDataTransferred value)
        {
            // Linear interpolation inside the current window, capped at its end; with begin 10,
            // end 20 and a transfer at 50 percent the result is 10 + 10 * 50 / 100 = 15.
            var progressNum =
                Math.Min(_currentEndPercentage, _currentBeginPercentage + (_currentEndPercentage - _currentBeginPercentage) * value.Percentage / 100.0);

            _target.Report(new ProgressMessage(_currentMessage, progressNum));
        }
    }

    public class BackgroundAssetDownloader
    {
        private readonly IAssetResolver _assetResolver;

        public BackgroundAssetDownloader(IAssetResolver assetResolver)
        {
            _assetResolver = assetResolver;
        }


        public async Task DownloadAsync(CardClip cardClip, CancellationToken cancellationToken, IProgress<ProgressMessage> progress)
        {
            // Starts only at cards that open a group, meaning there is no previous card or the
            // previous one marks a different group, and expands each such start into the cards up
            // to the end of its group.
            var flatten =
                from entry in cardClip
                where entry.Prev == null || entry.Prev.AsDifferentGroup
                from next in entry.EnumerateUntilEndOfGroup()
                select next;

            var assetSource = flatten.SelectMany(card => card.Assets).ToList();

            var fileSource = assetSource.Where(entry => entry.HasThumbnail).ToList();
            // Asset files are deduplicated with RemoteAssetEqualityComparer, while thumbnails keep
            // one entry per card asset so that each frame index is fetched.
            var assets = assetSource.Select(entry => entry.Asset).Distinct(new RemoteAssetEqualityComparer()).ToList();

            // Weights 1, 9 and 90 split 100 percent among the three phases; with 2 thumbnail
            // entries and 3 distinct assets countSum is 2 + 18 + 270 = 290, giving about 0.69,
            // 6.21 and 93.10 percent.
            var countSum = 1.0 * fileSource.Count + 9.0 * fileSource.Count + 90.0 * assets.Count;

            var smallThumbn = 1.0 * fileSource.Count / countSum * 100.0;
            var mediumThumb = 9.0 * fileSource.Count / countSum * 100.0;
            var wholeAssets = 90.0 * assets.Count / countSum * 100.0;

            var compositeProgress = new CompositeDownloadProgress(progress, "Start!");

            var startPercentage = 0.0;

            for(var i=0; i < fileSource.Count; ++i)
            {
                // Each file's window ends at its cumulative share of the phase, and Min keeps
                // rounding from passing 100.
                var progressNum = Math.Min(100.0, startPercentage + smallThumbn / fileSource.Count * (i + 1));
                var fileEntry = fileSource[i];

                compositeProgress.Next($"Downloading small thumbnail. RemoteId={fileEntry.Asset.RemoteId}, FrameIndex={fileEntry.FrameIndex}", progressNum);

                await _assetResolver.GetAssetThumbnailFileAsync(fileEntry.Asset, ThumbnailSize.Small, fileEntry.FrameIndex, cancellationToken, compositeProgress);
            }

            // Each later phase starts where the earlier ones ended.
            startPercentage += smallThumbn;

            for (var i = 0; i < fileSource.Count; ++i)
            {
                var progressNum = Math.Min(100.0, startPercentage + mediumThumb / fileSource.Count * (i + 1));
                var fileEntry = fileSource[i];

                compositeProgress.Next($"Downloading medium thumbnail. RemoteId={fileEntry.Asset.RemoteId}, FrameIndex={fileEntry.FrameIndex}", progressNum);

                await _assetResolver.GetAssetThumbnailFileAsync(fileEntry.Asset, ThumbnailSize.Medium, fileEntry.FrameIndex, cancellationToken, compositeProgress);
            }

            startPercentage += mediumThumb;

            // The phase share is divided by assetSource.Count, so every card asset entry in this
            // loop gets an equal slice.
            for (var i = 0; i < assetSource.Count; ++i)
            {
                var progressNum = Math.Min(100.0, startPercentage + wholeAssets / assetSource.Count * (i + 1));
                var asset = assetSource[i].Asset;

                compositeProgress.Next($"Downloading asset. RemoteId={asset.RemoteId}", progressNum);
                await _assetResolver.GetAssetFileAsync(asset, cancellationToken, compositeProgress);
            }


            compositeProgress.Finish("Completed!");
        }
    }      

}
