/*
 * Copies notes into a course and finds or creates the local record for a server document. Notes
 * that were never uploaded or that have local edits are copied on the device: each copy gets a new
 * note row, references to its assets and a copy of its file, all inside one transaction. Notes
 * already on the server without local edits are copied with a single remote call. The local
 * database lock is held for the whole copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using Windows.Storage;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Serializing;

namespace QuataTix.Services.Sessions
{
	/// <summary>
	/// サインイン中のユーザーの行動を管理するコンポーネントを表します。
	/// </summary>
	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// <paramref name="noteIds"/> で指定した <see cref="Local.LocalNote"/> をリネーム・複製します。
		/// </summary>
		/// <param name="noteIds"></param>
		/// <param name="courseId"></param>
		/// <param name="suffix"></param>
		/// <param name="progress"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public async Task PublishCopiedNotesAsync(IList<Guid> noteIds, Guid courseId, string suffix, IProgress<double> progress, CancellationToken cancellationToken)
		{
			var localIds = new HashSet<Guid>(noteIds);

			using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				var localNotes = await connection.Connection.ListNotesAsync(localIds);
				// Only a note with RemoteId 0 or with IsModified set is copied locally, so it
				// keeps its unsent edits. The next line takes the remaining server-only notes.
				var localNotesToModify = localNotes.Where(entry => (entry.RemoteId == 0) || (entry.RemoteId != 0 && entry.IsModified)).ToList();
				var localNotesWithoutModification = localNotes.Where(entry => entry.RemoteId != 0 && !entry.IsModified).ToList();

				// Each local copy counts as one job, and the unmodified group counts by its size
				// with a minimum of one.
				var jobCount = localNotesToModify.Count + Math.Max(1, localNotesWithoutModification.Count);
				if (jobCount == 0)
				{
					return;
				}

				var progressCounter = 0;
				progress.Report((double)progressCounter / jobCount * 100);

				foreach (var target in localNotesToModify)
				{
					using (var transaction = await connection.BeginTransactionAsync())
					{
						// The order is read inside the per-note transaction, so each copy goes
						// after the previous one in the course.
						var count = await connection.Connection.MaxNoteOrderInCourseAsync(_signedInUser, courseId);
						// If the maximum is already int.MaxValue, the copy reuses that value
						// instead of overflowing.
						var order = count == int.MaxValue ? int.MaxValue : count + 1;
						var now = DateTime.UtcNow;
						// The copy is marked modified and ForceUpload with Version 1, so it is
						// treated as new local content.
						var insertedNote = new LocalNote()
						{
							LocalId = Guid.NewGuid(),
							LocalCourseId = courseId,
							Name = string.IsNullOrEmpty(suffix) ? target.Name : $"{target.Name}{suffix}",
							LastAccessedAt = now,
							IsModified = true,
							ModifiedAt = now,
							ForceUpload = true,
							ForceUploadRequestAt = now,
							Version = 1,
							Order = order,
							ServerUri = _signedInUser.ServerInformation.UriString,
							UserSerial = _signedInUser.PersonalUser.Id,
						};

						// The note row is inserted before the asset references that point to its
						// LocalId.
						await connection.Connection.InsertAsync(insertedNote);

						var sourceFile = await _localDataRepository.GetNoteFileAsync(target.LocalId, cancellationToken);
						CardClip clip;
						using (var pdf = await sourceFile.OpenReadAsync())
						{
							clip = await CardClipDeserializer.DeserializeNoteAsync(pdf, (uint) pdf.Size, false, false, cancellationToken);

							await SynchronizeAssetInClipAsync(connection.Connection, clip, cancellationToken);
							// Asset ids are deduplicated, so an asset used by several cards gets a
							// single reference for the new note.
							var registeringAssetIds = clip.SelectMany(entry => entry.Assets).Where(entry => entry.Asset.RemoteId == Guid.Empty).Select(entry => entry.Asset.LocalId).Distinct().ToList();
							foreach (var assetId in registeringAssetIds)
							{
								var asset = new LocalTemporaryAssetReference()
								{
									LocalId = Guid.NewGuid(),
									LocalNoteId = insertedNote.LocalId,
									LocalAssetId = assetId,
									IsSaveExperienced = true,
									IsUploading = false,
								};

								await connection.Connection.InsertAsync(asset);
							}
						}

						// The note file is copied before the commit, so an exception here leaves
						// the transaction uncommitted.
						await _localDataRepository.CopyNoteAsync(target.LocalId, insertedNote.LocalId, cancellationToken);
						
						await transaction.CommitAsync();
					}

					// _awakeEvent is signalled after each committed copy.
					_awakeEvent.Set();
					localIds.Remove(target.LocalId);
					progress.Report((double)(++progressCounter) / jobCount * 100);
				}

				if (localNotesWithoutModification.Count > 0)
				{
					// With Guid.Empty as courseId, the remote copy gets target 0 and no course row
					// is read.
					var targetCourseRemoteId = 0L;
					if (courseId != Guid.Empty)
					{
						var targetCourse = await connection.Connection.GetAsync<LocalCourse>(courseId);
						targetCourseRemoteId = targetCourse.RemoteId;
					}

					// All unmodified notes go in one request by RemoteId, so the progress advances
					// only once for them.
					await _remoteClientService.CopyNotesAsync(_signedInUser, localNotesWithoutModification.Select(entry => entry.RemoteId), targetCourseRemoteId, suffix, cancellationToken);

					foreach (var target in localNotesWithoutModification)
					{
						localIds.Remove(target.LocalId);
					}
					progress.Report((double)(++progressCounter) / jobCount * 100);
				}
			}
		}

		/// <summary>
		/// <paramref name="remoteId"/> で指定したドキュメントのローカル情報を取得・作成します。
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="remoteId"></param>
		/// <param name="extension"></param>
		/// <param name="frameCount"></param>
		/// <returns></returns>
		private async Task<Document> GetOrRegisterDocumentAsync(SQLiteConnection connection, long remoteId, string extension, int frameCount)
		{
			// The match uses both RemoteId and the signed-in server URI, because the same remote
			// id can exist on several servers.
			var localDocument = await connection.FindAsync<LocalDocument>(entry => (entry.RemoteId == remoteId) && (entry.ServerUri == _signedInUser.ServerInformation.UriString));

			if (localDocument == null)
			{
				localDocument = new LocalDocument()
				{
					LocalId = Guid.NewGuid(),
					Extension = extension,
					RemoteId = remoteId,
					ServerUri = _signedInUser.ServerInformation.UriString,
					LastAccessedAt = DateTime.UtcNow,
					FrameCount = frameCount,
				};

				await connection.InsertAsync(localDocument);
			}
			else
			{
				localDocument.Extension = extension;
				// A frameCount of 0 keeps the stored FrameCount.
				if (frameCount != 0)
				{
					localDocument.FrameCount = frameCount;
				}
				localDocument.LastAccessedAt = DateTime.UtcNow;
				await connection.UpdateAsync(localDocument);
			}

			// The returned Document carries the frameCount argument, not the stored value, so it
			// holds 0 when 0 was passed.
			return new Document(localDocument.LocalId, remoteId, extension, frameCount);
		}
	}
}
