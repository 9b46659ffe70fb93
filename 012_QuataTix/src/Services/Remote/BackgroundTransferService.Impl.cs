/*
 * Creates Windows background uploaders and downloaders, reports their progress and reads an
 * upload's response as text. Before the first uploader or downloader is returned, transfers left
 * over from earlier runs are listed and each is attached with an already-cancelled token; this
 * happens at most once per transfer type per process. A volatile flag per type records that the
 * cleanup finished, and a semaphore token keyed by the transfer type serialises concurrent first
 * callers so only one of them does the listing.
 */
namespace QuataTix.Services.Remote
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using Windows.Networking.BackgroundTransfer;
    using Windows.Storage.Streams;

    internal static class BackgroundTransferService
    {
        /// <summary>
        /// Shared by both cleanup methods; the token it hands out depends on the
        /// BackgroundTransferType key, so upload and download cleanups do not wait on each other.
        /// </summary>
        static readonly SemaphoreContext<BackgroundTransferType> SemaphoreContext
            = new SemaphoreContext<BackgroundTransferType>(1, 1);

        static async Task<IReadOnlyList<UploadOperation>> TryGetCurrentUploadsAsync(
            CancellationToken cancellationToken
            )
        {
            try
            {
                var uploads = await BackgroundUploader.GetCurrentUploadsAsync()
                    .AsTask(cancellationToken);

                return uploads;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is passed on rather than logged, so the caller's cleanup stops
                // without setting its done flag and a later call tries again.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                // Null stands for "could not list"; the cleanup treats it like an empty list.
                return null;
            }
        }

        /// <summary>
        /// The try only covers exceptions thrown while starting the attach; a failure that happens
        /// later surfaces through the returned task instead. On such a synchronous failure it
        /// returns null, and the caller skips that operation.
        /// </summary>
        static Task TryAttachUploadAsync(
            UploadOperation operation, CancellationToken cancellationToken
            )
        {
            try
            {
                return operation.AttachAsync()
                    .AsTask(cancellationToken);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// Set only after the upload cleanup has run, or after listing found nothing or failed;
        /// volatile so the unlocked check reads the latest value.
        /// </summary>
        static volatile bool _wasCleanedUpUploads;
        
        [SuppressMessage("Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes", Justification =
            "This method can't wait and can't throw, "
            + "and exceptions are loggable.")]
        static async Task CleanUpPreviousBackgroundUploadsAsync(
            CancellationToken cancellationToken
            )
        {
            // Fast path without taking the semaphore once cleanup is done.
            if (_wasCleanedUpUploads)
            {
                return;
            }

            // The wait is held for the whole using block, so only one caller at a time runs the
            // upload cleanup body.
            using (ISemaphoreToken token = SemaphoreContext.GetToken(
                BackgroundTransferType.Upload
                ))
            using (await ConcurrentRestrictor.WaitAsync(
                token.Semaphore, cancellationToken
                ))
            {
                // Checked again because another caller may have finished the cleanup while this
                // one was waiting.
                if (_wasCleanedUpUploads)
                {
                    return;
                }
                var uploads = await TryGetCurrentUploadsAsync(cancellationToken);
                // A failed listing also sets the flag, so listing is not retried.
                if (uploads == null || uploads.Count <= 0)
                {
                    _wasCleanedUpUploads = true;
                    return;
                }
                using (var cts = new CancellationTokenSource())
                {
                    // The token is cancelled before any attach starts, so each AsTask call cancels
                    // its attach at once. The leftover transfers are therefore stopped instead of
                    // being followed to completion.
                    cts.Cancel();
                    var tasks = new List<Task>(uploads.Count);
                    for (int index = 0; index < uploads.Count; index++)
                    {
                        var task = TryAttachUploadAsync(uploads[index], cts.Token);
                        if (task != null)
                        {
                            tasks.Add(task);
                        }
                    }
                    if (tasks.Count > 0)
                    {
                        try
                        {
                            // Cancellations are the expected result of the cancelled token and are
                            // swallowed; any other fault is logged, and the flag is still set
                            // below.
                            await Task.WhenAll(tasks);
                        }
                        catch (OperationCanceledException) { }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }
                    }
                }
                _wasCleanedUpUploads = true;
            }
        }

        /// <summary>
        /// Cleanup runs first, so the first uploader is created only after leftover uploads have
        /// been handled. A failure in the constructor is logged as critical and rethrown.
        /// </summary>
        public static async Task<BackgroundUploader> CreateBackgroundUploaderAsync(
            CancellationToken cancellationToken
            )
        {
            await CleanUpPreviousBackgroundUploadsAsync(cancellationToken);

            try
            {
                var uploader = new BackgroundUploader();
                return uploader;
            }
            catch (Exception ex)
            {
                Log.Critical(ex);
                throw;
            }
        }

        /// <summary>
        /// Mirrors the upload listing: cancellation propagates, and other failures are logged and
        /// return null.
        /// </summary>
        static async Task<IReadOnlyList<DownloadOperation>> TryGetCurrentDownloadsAsync(
            CancellationToken cancellationToken
            )
        {
            try
            {
                var downloads = await BackgroundDownloader.GetCurrentDownloadsAsync()
                    .AsTask(cancellationToken);

                return downloads;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// As with uploads, only a synchronous failure yields null; later faults arrive through the
        /// task.
        /// </summary>
        static Task TryAttachDownloadAsync(
            DownloadOperation operation, CancellationToken cancellationToken
            )
        {
            try
            {
                return operation.AttachAsync()
                    .AsTask(cancellationToken);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// Download counterpart of the upload flag, written under the Download semaphore token.
        /// </summary>
        static volatile bool _wasCleanedUpDownloads;
        
        [SuppressMessage("Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes", Justification =
            "This method can't wait and can't throw, "
            + "and exceptions are loggable.")]
        static async Task CleanUpPreviousBackgroundDownloadsAsync(
            CancellationToken cancellationToken
            )
        {
            if (_wasCleanedUpDownloads)
            {
                return;
            }

            // The Download key gives a different token, so this can run at the same time as the
            // upload cleanup.
            using (ISemaphoreToken token = SemaphoreContext.GetToken(
                BackgroundTransferType.Download
                ))
            using (await ConcurrentRestrictor.WaitAsync(
                token.Semaphore, cancellationToken
                ))
            {
                if (_wasCleanedUpDownloads)
                {
                    return;
                }
                var downloads = await TryGetCurrentDownloadsAsync(cancellationToken);
                // Null or empty also counts as done, as in the upload cleanup.
                if (downloads == null || downloads.Count <= 0)
                {
                    _wasCleanedUpDownloads = true;
                    return;
                }
                using (var cts = new CancellationTokenSource())
                {
                    // The cancelled token stops each attached download straight away, as described
                    // for uploads.
                    cts.Cancel();
                    var tasks = new List<Task>(downloads.Count);
                    for (int index = 0; index < downloads.Count; index++)
                    {
                        var task = TryAttachDownloadAsync(downloads[index], cts.Token);
                        if (task != null)
                        {
                            tasks.Add(task);
                        }
                    }
                    if (tasks.Count > 0)
                    {
                        try
                        {
                            await Task.WhenAll(tasks);
                        }
                        catch (OperationCanceledException) { }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }
                    }
                }
                _wasCleanedUpDownloads = true;
            }
        }

        /// <summary>
        /// Awaits the one-time download cleanup before constructing; constructor failures are
        /// logged as critical and rethrown.
        /// </summary>
        public static async Task<BackgroundDownloader> CreateBackgroundDownloaderAsync(
            CancellationToken cancellationToken
            )
        {
            await CleanUpPreviousBackgroundDownloadsAsync(cancellationToken);

            try
            {
                var downloader = new BackgroundDownloader();
                return downloader;
            }
            catch (Exception ex)
            {
                Log.Critical(ex);
                throw;
            }
        }

        /// <summary>
        /// A restart is only logged; progress is still reported. Nothing is reported for statuses
        /// other than Running and Completed.
        /// </summary>
        public static void ProvideDownloadProgress(
            DownloadOperation op, IProgress<AmountOfDataTransferred> progress
            )
        {
            if (op.Progress.HasRestarted)
            {
                Log.WarnFormat(Log.Current(), "[Download({0})] Restarted.", op.Guid);
            }
            switch (op.Progress.Status)
            {
                case BackgroundTransferStatus.Running:
                case BackgroundTransferStatus.Completed:
                    ulong totalBytesToReceive = op.Progress.TotalBytesToReceive;
                    // Totals under 100 bytes, including 0, are skipped. For example, a total of 50
                    // produces no report, while a total of 2048 with 512 received reports (guid,
                    // 2048, 512).
                    if (totalBytesToReceive < 100)
                    {
                        return;
                    }
                    ulong bytesReceived = op.Progress.BytesReceived;
                    progress.Report(
                        new AmountOfDataTransferred(
                            op.Guid, totalBytesToReceive, bytesReceived
                            ));
                    break;
            }
        }

        public static void ProvideUploadProgress(
            UploadOperation op, IProgress<AmountOfDataTransferred> progress
            )
        {
            if (op.Progress.HasRestarted)
            {
                Log.WarnFormat(Log.Current(), "[Upload({0})] Restarted.", op.Guid);
            }
            // Unlike downloads, uploads report on every call whatever their status or total,
            // including a total of 0.
            ulong totalBytesToSend = op.Progress.TotalBytesToSend;
            ulong bytesSent = op.Progress.BytesSent;
            progress.Report(
                new AmountOfDataTransferred(
                    op.Guid, totalBytesToSend, bytesSent
                    ));
        }

        public static async Task<string> ReadUploadResultStreamAsStringAsync(
            UploadOperation uploadOperation, CancellationToken cancellationToken
            )
        {
            // The result stream is read from offset 0, so the whole response is returned even if
            // it was read before.
            using (var input = uploadOperation.GetResultStreamAt(0))
            using (var reader = new DataReader(input))
            {
                var builder = new System.Text.StringBuilder();
                var decoder = System.Text.Encoding.UTF8.GetDecoder();
                while (true)
                {
                    // Loads up to 1024 bytes per pass; a return of 0 means the stream has ended
                    // and stops the loop.
                    uint length = await reader.LoadAsync(1024)
                        .AsTask(cancellationToken);
                    if (length <= 0u)
                    {
                        break;
                    }
                    // The bytes are decoded as UTF-8 with state kept across loaded chunks, so a
                    // character split between chunks is joined.
                    var bytes = new byte[length];
                    reader.ReadBytes(bytes);
                    // The count comes first so the buffer can be sized; GetChars then returns the
                    // count actually written and advances the decoder's carried-over state.
                    var chars = new char[decoder.GetCharCount(bytes, 0, bytes.Length)];
                    int charCount = decoder.GetChars(bytes, 0, bytes.Length, chars, 0);
                    builder.Append(chars, 0, charCount);
                }
                return builder.ToString();
            }
        }
        
        /// <summary>
        /// The key for SemaphoreContext tokens, giving uploads and downloads separate cleanup
        /// locks.
        /// </summary>
        private enum BackgroundTransferType
        {
            Upload, Download
        }
    }
}
