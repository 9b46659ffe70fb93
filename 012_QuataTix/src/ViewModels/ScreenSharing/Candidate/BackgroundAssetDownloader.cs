/*
 * Downloads the files a card clip needs in three passes (small thumbnails, medium thumbnails, then
 * asset files) and reports one combined percentage. The clip is reduced to entries with no socket
 * or whose socket starts a different group, each expanded to the end of its group.
 * CompositeDownloadProgress sits between the resolver and the caller's progress. Next opens a
 * percentage window for each file, and the resolver's own reports for that file are mapped into
 * the window.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Publishes;
using QuataTix.Services.Sessions;
using QuataTix.Models.Assets;
using DravoNia.Series;

namespace QuataTix.ViewModels.ScreenSharing.Candidate
{
    public class BackgroundAssetDownloader
    {
        private readonly IAssetResolver _assetResolver;

        public BackgroundAssetDownloader(IAssetResolver assetResolver)
        {
            _assetResolver = assetResolver;
        }

        public async Task DownloadAsync(CardClip cardClip, CancellationToken cancellationToken, IProgress<ProgressMessage> progress)
        {
            var cards = cardClip.Where(entry => entry.Socket == null || entry.Socket.AsDifferentGroup).SelectMany(entry => entry.EnumerateUntilEndOfGroup());
            var assetFiles = cards.SelectMany(card => card.Assets).ToList();
            var smallThumbnailAssets = assetFiles.Where(entry => entry.HasThumbnail).ToList();
            var uniqueAssetsHolder = assetFiles.Select(entry => entry.Asset).Distinct(new RemoteAssetEqualityComparer()).ToList();

            // Weights are 1 per small thumbnail, 9 per medium thumbnail and 90 per distinct asset,
            // turned into shares of 100. Example: 2 thumbnails and 1 distinct asset give weights
            // 2, 18 and 90 out of 110. That makes steps of about 1.82, 16.36 and 81.82.
            var smallThumbnailWeight = 1.0 * smallThumbnailAssets.Count;
            var mediumThumbnailWeight = 9.0 * smallThumbnailAssets.Count;
            var assetWeight = 90.0 * uniqueAssetsHolder.Count;
            var totalWeight = smallThumbnailWeight + mediumThumbnailWeight + assetWeight;
            var smallThumbnailStep = smallThumbnailWeight / totalWeight * 100;
            var mediumThumbnailStep = mediumThumbnailWeight / totalWeight * 100;
            var assetStep = assetWeight / totalWeight * 100;

            var progressReporter = new CompositeDownloadProgress(progress, "Start!");

            {
                var begin = 0.0;

                // Each file's window ends at its proportional share of this pass, and Math.Min
                // keeps rounding from passing 100. With 2 thumbnails the windows end at about 0.91
                // and 1.82.
                for (var frameIndex = 0; frameIndex < smallThumbnailAssets.Count; frameIndex++)
                {
                    progressReporter.Next(string.Format("Downloading small thumbnail. RemoteId={0}, FrameIndex={1}", smallThumbnailAssets[frameIndex].Asset.RemoteId, smallThumbnailAssets[frameIndex].FrameIndex), Math.Min(100, begin + smallThumbnailStep / smallThumbnailAssets.Count * (frameIndex + 1)));
                    await _assetResolver.GetAssetThumbnailFileAsync(smallThumbnailAssets[frameIndex].Asset, ThumbnailSize.Small, smallThumbnailAssets[frameIndex].FrameIndex, cancellationToken, progressReporter);
                }
            }

            {
                // The medium pass starts where the small pass ended and walks the same thumbnail
                // list and frame indices.
                var begin = 0.0 + smallThumbnailStep;

                for (var frameIndex = 0; frameIndex < smallThumbnailAssets.Count; frameIndex++)
                {
                    progressReporter.Next(string.Format("Downloading medium thumbnail. RemoteId={0}, FrameIndex={1}", smallThumbnailAssets[frameIndex].Asset.RemoteId, smallThumbnailAssets[frameIndex].FrameIndex), Math.Min(100, begin + mediumThumbnailStep / smallThumbnailAssets.Count * (frameIndex + 1)));
                    await _assetResolver.GetAssetThumbnailFileAsync(smallThumbnailAssets[frameIndex].Asset, ThumbnailSize.Medium, smallThumbnailAssets[frameIndex].FrameIndex, cancellationToken, progressReporter);
                }
            }

            {
                var begin = 0.0 + smallThumbnailStep + mediumThumbnailStep;

                // This pass walks every asset entry, and each entry's window is assetStep divided
                // by the entry count.
                for (var assetIndex = 0; assetIndex < assetFiles.Count; assetIndex++)
                {
                    progressReporter.Next(string.Format("Downloading asset. RemoteId={0}", assetFiles[assetIndex].Asset.RemoteId), Math.Min(100, begin + assetStep / assetFiles.Count * (assetIndex + 1)));
                    await _assetResolver.GetAssetFileAsync(assetFiles[assetIndex].Asset, cancellationToken, progressReporter);
                }
            }

            // With no assets all three passes are skipped and only this 100 percent report is
            // sent.
            progressReporter.Finish("Completed!");
        }
    }

    public sealed class CompositeDownloadProgress : IProgress<AmountOfDataTransferred>
    {
        private readonly IProgress<ProgressMessage> _target;
        /// <summary>
        /// The window of the current file. Begin is the previous file's end, and end is the value
        /// last passed to Next.
        /// </summary>
        private double _currentBeginPercentage;
        private double _currentEndPercentage;
        private string _currentMessage;

        public CompositeDownloadProgress(IProgress<ProgressMessage> target, string startMessage)
        {
            _target = target;
            _currentMessage = startMessage;
        }

        /// <summary>
        /// Reports the previous message at its own endpoint first, then moves the window so that
        /// later Report calls interpolate inside it.
        /// </summary>
        public void Next(string message, double endPercentage)
        {
            // The previous message is reported at its window end to mark that file done. The first
            // call reports the start message at 0.
            _target.Report(new ProgressMessage(_currentMessage, _currentEndPercentage));
            _currentMessage = message;
            _currentBeginPercentage = _currentEndPercentage;
            _currentEndPercentage = endPercentage;
        }

        public void Finish(string message)
        {
            _currentBeginPercentage = 100;
            _currentEndPercentage = 100;
            _target.Report(new ProgressMessage(message, 100));
        }

        public void Report(AmountOfDataTransferred value)
        {
            // Example: a window from 0.91 to 1.82 with a transfer at 50 percent gives about 1.37.
            // Transfers reported above 100 percent are clamped to the window end.
            var percentage = Math.Min(_currentEndPercentage, _currentBeginPercentage + (_currentEndPercentage - _currentBeginPercentage) * value.Percentage / 100.0);
            _target.Report(new ProgressMessage(_currentMessage, percentage));
        }
    }
}
