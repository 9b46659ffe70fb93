using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
	partial class UserContext : IResourceResolver, IDocumentResolver, IDocumentPublisher
	{

		private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(
			StorageFile srcFile, Guid dstNoteId, CancellationToken cancellationToken)
		{
			// The new note is written to a temporary file first, so a failed or cancelled write
			// never leaves a partial file in the note folder.
			TemporaryFile tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
			try
			{
				using (var source = await srcFile.OpenReadAsync())
				using (var dest = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
				{
					var note = await QuataTix.Serializing.CardClipDeserializer.DeserializeNoteAsync(
						source, (uint)source.Size, owned: false, readOnly: false, cancellationToken: cancellationToken);
					await QuataTix.Serializing.CardClipSerializer.SerializeNoteAsync(note, dest, owned: false, cancellationToken: cancellationToken);
					// The stream is flushed before it is closed so that the move below sees the
					// full content.
					await dest.FlushAsync().AsTask(cancellationToken);
				}

				await this._localDataRepository.SaveNoteFileAsync(dstNoteId, tempFile.Ref, cancellationToken);
				// Detach only after the move succeeds; the finally block then disposes the
				// temporary file, and this is meant to keep the moved file.
				tempFile.Detach();
			}
			finally
			{
				await tempFile.DisposeAsync();
			}
		}

		private async Task<LocalCourseNoteView> MaybePullBackupAndAddNoteAsync(
			Guid noteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			using (var handle = await this._localDatabaseManager.RentConnectionHandleAsync(cancellationToken))
			using (var transaction = handle.Connection.BeginTransaction())
			{
				var note = await this._localDataRepository.GetNoteAsync(transaction, noteId, cancellationToken);
				var noteCourseInfo = await this._localDataRepository.GetNoteCourseInfoAsync(
					transaction, note.Domain.Id, cancellationToken);
				var noteInfo = await this._localDataRepository.GetNoteInfoAsync(transaction, noteId, cancellationToken);

				// A backup is pulled either when configured for every migration or when the note
				// has not changed since it was last opened.
				if (this._applicationLocalConfig.DoesPullBackupForEveryMigration || noteInfo.LastModDateTime <= noteInfo.LastOpenDateTime)
				{
					if (note.RemoteNoteId == null)
					{
						// With no remote id, the alert depends on whether every course has sailed,
						// meaning no new course could be added.
						if (this._remoteFaye.CoursesView.Courses.All(course => course.HasSailed == true))
						{
							await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpNoPermissionToAddNewCourse);
						}
						else
						{
							await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpBecauseInconsistentNoteData);
						}
						return null;
					}

					LocalCourseNoteView noteCourseView;
					// If the remote note has no local course view yet, one is created from the
					// remote head; if that fails, nothing is written.
					if (!this._remoteFaye.CoursesView.TryCreateLocalNoteView(note.RemoteNoteId.Value, out noteCourseView))
					{
						var remoteNoteHead = await this._remoteClientService.GetNoteHeadAsync(this._signedInUser, note.RemoteNoteId.Value, cancellationToken);
						bool isCreated = await this.TryAddNoteCourseFromRemoteNoteHeadAndUpdateCoursesViewAsync(remoteNoteHead, cancellationToken);
						if (!isCreated)
						{
							if (remoteNoteHead.HasSailed == true)
							{
								await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpProhibitToChangeSailingCourse);
							}
							else
							{
								await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpBecauseInconsistentNoteData);
							}
							return null;
						}

						this._applicationHistory.TrailUserAction(UserActions.NoteCoursesCreated);
					}

					// A sailed local course may only be matched to a remote course that has also
					// sailed.
					if(noteCourseInfo.HasSailed == true && noteCourseView.HasSailed != true)
					{
						await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotBackUpProhibitToChangeSailingCourse);
						return null;
					}

					TemporaryFile temporaryNoteFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
					try
					{
						using (var response = await this._remoteClientService.DownloadNoteAsync(
							this._signedInUser, noteCourseView.RemoteNoteId, temporaryNoteFile.Ref, cancellationToken, downloadProgress))
						{
							var tuple = await this._DownloadCardClipAsync(
								temporaryNoteFile.Ref, serverHeadVersion: null, checkIsModified: false, cancellationToken: cancellationToken);
							var serverNote = tuple.Item2;
							// The downloaded server copy replaces the local note file while the
							// transaction is still open, so the record updates below commit
							// together.
							await this.SaveNoteFileAsync(handle.Connection, note.LocalId, serverNote, cancellationToken);
						}
					}
					finally
					{
						await temporaryNoteFile.DisposeAsync();
					}

					// The note record is rebuilt from only its source and domain, so any other
					// fields take their defaults.
					note = new LocalNote
					{
						Source = note.Source,
						Domain = note.Domain,
					};
					note.Domain.Id = noteCourseInfo.Id;
					note.RemoteNoteId = noteId;
					await this._localDataRepository.UpdateNoteAsync(transaction, note, cancellationToken);

					noteInfo = new LocalNoteInfo
					{
						LocalNoteId = noteId,
						LastOpenDateTime = noteInfo.LastOpenDateTime,
						LastModDateTime = DateTimeOffset.Now,
					};
					await this._localDataRepository.UpdateNoteInfoAsync(transaction, noteInfo, cancellationToken);

					// Every earlier return leaves without a commit, so nothing in the transaction
					// is kept unless this point is reached.
					transaction.Commit();

					this._applicationHistory.TrailUserAction(UserActions.NoteDataBackedUp);
					return noteCourseView;
				}
				else
				{
					// When no backup is pulled, a sailed course must have a remote id and an
					// unsailed one must not; any other pairing is reported as possibly
					// inconsistent data.
					if((noteCourseInfo.HasSailed == true) != (note.RemoteNoteId != null))
					{
						await this._noteEditor.ShowAlertAsync(note.Name + "\n" + this._localizedResourcesAccessor.NoteManagementResources.AlertResources.CannotReadBecauseNoteDataMaybeInconsistent);
						return null;
					}
				}

				return null;
			}
		}
	}
}
