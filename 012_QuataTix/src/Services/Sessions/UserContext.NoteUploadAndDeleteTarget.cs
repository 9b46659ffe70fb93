/*
 * Picks one pending note, uploads its assets and then its body, deletes assets the note no longer
 * references, and publishes Started, Progress and Completed events keyed by the note's local id. A
 * note's progress counts N+1 items: N asset groups, with the body as the last item. A separate
 * method reads the next note queued for deletion while holding the local database connection lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Events;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Services.Local;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// Returns false without publishing any event when there is no target. Returns true after a
		/// full upload, and rethrows any failure after publishing a Completed event.
		/// </summary>
		public async Task<bool> TryUploadAsync(CancellationToken cancellationToken)
		{
			bool result;
			UploadingNoteEntry uploadingTarget = await this.TryGetUplodingTargetAsync(cancellationToken);
			if (uploadingTarget == null)
			{
				result = false;
			}
			else
			{
				this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Started));
				Log.DebugFormat(Log.Current(), "[Begin]Uploading Note {0}({1} / {2})", new object[]
				{
					uploadingTarget.Header.Name,
					uploadingTarget.Header.LocalId,
					uploadingTarget.Header.RemoteId
				});
				try
				{
					// The number of groups N sets the item total: 3 groups give 4 items, with the
					// body at index 3.
					List<IGrouping<Guid, AssetFile>> assetGroup = await this.GroupUploadingAssetsAsync(uploadingTarget.Body, cancellationToken);
					// The progress callback stamps the asset grouping onto each report and onto
					// the entry, so progress can be read against the full set of groups. Each
					// report is published: the assets take items 0..N-1 of N+1, the body the last.
					await this.UploadAssetsAsync(assetGroup, cancellationToken, new Progress<UploadProgressInfo>(delegate (UploadProgressInfo x)
					{
						x.AssetGroup = assetGroup;
						uploadingTarget.AssetGroup = assetGroup;
						this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Progress) { ProgressInfo = new NamedUploadProgressInfo(uploadingTarget.Header.Name, x.TotalItemCount + 1, x.CurrentItemIndex, x.ItemProgressPercentage) });
					}));
					await this.UploadNoteBodyAsync(uploadingTarget.Header, uploadingTarget.Body, cancellationToken, new Progress<AmountOfDataTransferred>(delegate (AmountOfDataTransferred x)
					{
						uploadingTarget.Total = x;
						// Body progress is item assetGroup.Count of assetGroup.Count + 1, so 2
						// asset groups report item 2 of 3 with the transferred percentage.
						this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Progress) { ProgressInfo = new NamedUploadProgressInfo(uploadingTarget.Header.Name, assetGroup.Count + 1, assetGroup.Count, x.Percentage) });
					}));
					Log.DebugFormat(Log.Current(), "[End]Uploaded Note {0}({1} / {2})", new object[]
					{
						uploadingTarget.Header.Name,
						uploadingTarget.Header.LocalId,
						uploadingTarget.Header.RemoteId
					});
					// Runs only after both uploads finish, so a failed or cancelled upload skips
					// this cleanup.
					await this.DeleteUnreferencedAssetsAsync(uploadingTarget.Header, cancellationToken);
					this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Completed));
				}
				catch (OperationCanceledException)
				{
					// Cancellation is reported as Completed with IsCancelled set rather than as an
					// error, then rethrown.
					this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Completed)
					{
						IsCancelled = true
					});
					throw;
				}
				catch (Exception exception)
				{
					this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Completed)
					{
						Exception = exception
					});
					throw;
				}
				result = true;
			}
			return result;
		}

		public async Task<LocalNote> PeekDeleteTargetAsync(CancellationToken cancellationToken)
		{
			LocalNote result;
			// The using block holds the connection lock only for this query and releases it before
			// returning.
			using (SQLiteConnectionHandle connectionHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				result = await connectionHandle.Connection.PeekDeleteTargetNoteAsync(this._signedInUser);
			}
			return result;
		}
	}
}
