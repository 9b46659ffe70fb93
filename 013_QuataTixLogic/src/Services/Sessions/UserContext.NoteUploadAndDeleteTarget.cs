/*
 * Runs two kinds of background work on the signed-in user's notes: uploading a pending note and
 * removing cached background files. An upload sends the note's assets, then its body, then removes
 * assets the note no longer references. It publishes a task event when it starts and again when it
 * ends. Cleanup runs under the local database connection lock and deletes only files that have no
 * background-file record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Sources;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services.Api;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Persistences;
using QuataTix.Logic.Services.Temporaries;
using QuataTix.Logic.Services.Users;
using Windows.Storage;
using QuataTix.Logic.Models.Assets.Processors.Resolvers;
using QuataTix.Logic.Models.Scopes;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Assets.Processors;
using QuataTix.Logic.Models.Biz;
using Windows.Storage.Streams;
using QuataTix.Logic.Extensions;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken,
		IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		#region Background tasks

		/// <summary>
		/// Returns false when no upload target exists. Otherwise it returns true, or it publishes a
		/// Completed event and rethrows if a step fails or is cancelled.
		/// </summary>
		public async Task<bool> TryUploadAsync([NotNull] CancellationToken cancellationToken)
		{
			UploadingNoteEntry uploadingTarget;
			uploadingTarget = await this.TryGetUplodingTargetAsync(cancellationToken);
			if (uploadingTarget == null)
				return false;

			this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId,
				UploadState.Started));

			Log.DebugFormat("[Begin]Uploading Note {0}({1} / {2})", uploadingTarget.Header.Name,
				uploadingTarget.Header.LocalId, uploadingTarget.Header.RemoteId);

			try
			{
				List<IGrouping<Guid, AssetFile>> uploadingAssetGroup;
				// Assets are grouped and uploaded before the body, so the body goes out only after
				// the asset uploads finish.
				uploadingAssetGroup = await this.GroupUploadingAssetsAsync(uploadingTarget.Body, cancellationToken);
				await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(_ =>
				{
				}));
				await this.UploadNoteBodyAsync(uploadingTarget.Header, uploadingTarget.Body, cancellationToken,
					new Progress<AmountOfDataTransferred>(_ =>
					{
					}));

				Log.DebugFormat("[End]Uploaded Note {0}({1} / {2})", uploadingTarget.Header.Name,
					uploadingTarget.Header.LocalId, uploadingTarget.Header.RemoteId);

				// Unreferenced assets are deleted only after the body upload succeeds. If an
				// earlier step throws, they stay.
				await this.DeleteUnreferencedAssetsAsync(uploadingTarget.Header, cancellationToken);

				this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Completed));
			}
			catch (OperationCanceledException)
			{
				// A cancelled upload is still reported as Completed, marked with IsCancelled.
				this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Completed) { IsCancelled = true });
				throw;
			}
			catch (Exception ex)
			{
				this._backgroundTaskEvent.Publish(new NoteUploadTaskEventData(uploadingTarget.Header.LocalId, UploadState.Completed) { Exception = ex });
				throw;
			}
			return true;
		}

		#endregion

		#region Deleting Temporaries

		[NotNull]
		public async Task<LocalNote> TryGetDeleteTargetNoteAsync([NotNull] CancellationToken cancellationToken)
		{
			using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				// Returns the signed-in user's next delete-target note, or null when none exists.
				return await connection.Connection.PeekDeleteTargetNoteAsync(this._signedInUser);
			}
		}

		[NotNull]
		public async Task<bool> DeleteTemporaryBackgroundsAsync([NotNull] CancellationToken cancellationToken)
		{
			LocalNote note;

			// The lock and a ReadCommitted transaction cover the note lookup and each per-file
			// record check.
			using (var connectionHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			using (var transaction = await connectionHandle.AcquireTransactionAsync(IsolationLevel.ReadCommitted, cancellationToken))
			{
				note = await transaction.Connection.PeekDeleteTargetNoteAsync(this._signedInUser);
				if (note == null) return false;

				// The folder is named by the note's local id in the N format, which is 32 hex
				// digits without hyphens. OpenIfExists creates the folder if it is missing.
				var folder = await this._registeredData.CachedBackgroundsFolder.CreateFolderAsync(note.Key.LocalId.ToString("N"), CreationCollisionOption.OpenIfExists);
				foreach (var file in await folder.GetFilesAsync())
				{
					// The key is an HMAC of the file's full path. A file that still has a record
					// is kept.
					var fileKey = Hmac.ForBytes(file.Path);
					if (await transaction.Connection.FindLocalBackgroundFileAsync(fileKey) != null)
						continue;

					// A file that has already gone is ignored, so the sweep carries on.
					try
					{
						await file.DeleteAsync();
					}
					catch (FileNotFoundException) { }
				}
				await transaction.CommitAsync();
			}
			await this._localDatabaseService.UnlockConnectionAsync();
			return true;
		}

		#endregion
	}
}
