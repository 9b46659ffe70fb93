/*
 * Creates a new note in the same course as an existing course note, under a name unused among that
 * course's notes. It reads the source note's view, refreshes and lists the course's notes to
 * choose the name, then in one transaction inserts the note after the highest order, resets the
 * source note's conflict state and moves its file to the new id. The awake event is set after
 * commit.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions
{
	// UserContext
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		public async Task<LocalNoteView> CopyNoteInCourse(Guid noteId, CancellationToken cancellationToken)
		{
			LocalCourseNoteView localCourseNoteView;
			using (SQLiteConnectionHandle handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				localCourseNoteView = await handle.Connection.GetCourseNoteViewAsync(noteId);
			}

			await this.TryUpdateCourseNotesAsync(localCourseNoteView.LocalCourseId, cancellationToken);
			LocalCourseNotesView localCourseNotesView = await this.ListCourseNotesAsync(localCourseNoteView.LocalCourseId, cancellationToken);
			// The name is checked against the listing taken after the update attempt, not against
			// the view read above.
			string noteName = RemoteDataHelper.ToUniqueName(localCourseNoteView.NoteName, localCourseNotesView.Notes.Select(entry => entry.Name));

			LocalNote localNote;
			using (SQLiteConnectionHandle handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			using (SQLiteTransaction transaction = await handle.BeginTransactionAsync())
			{
				int maxNoteOrder = await handle.Connection.MaxNoteOrderInCourseAsync(this._signedInUser, localCourseNoteView.LocalCourseId);
				// Saturates instead of overflowing: a max of 5 gives 6, but a max of
				// Int32.MaxValue stays Int32.MaxValue, so two notes can share that order.
				int newOrder = (maxNoteOrder == Int32.MaxValue) ? Int32.MaxValue : maxNoteOrder + 1;
				DateTime now = DateTime.UtcNow;
				// RemoteId is not set here, so the returned view carries its default value.
				localNote = new LocalNote()
				{
					LocalId = Guid.NewGuid(),
					LocalCourseId = localCourseNoteView.LocalCourseId,
					Name = noteName,
					LastAccessedAt = now,
					IsModified = true,
					ModifiedAt = now,
					ForceUpload = true,
					ForceUploadRequestAt = now,
					Version = 1L,
					Order = newOrder,
					ServerUri = this._signedInUser.ServerInformation.UriString,
					UserSerial = this._signedInUser.PersonalUser.Id
				};
				await handle.Connection.InsertAsync(localNote);
				await handle.Connection.ResetNoteConflictAsync(localCourseNoteView.LocalNoteId);
				await this._localDataRepository.MoveNoteFileAsync(localCourseNoteView.LocalNoteId, localNote.LocalId, cancellationToken);

				await transaction.CommitAsync();
				// Set only after commit, so work woken by the event can see the new row.
				this._awakeEvent.Set();

				return new LocalNoteView()
				{
					LocalNoteId = localNote.LocalId,
					RemoteNoteId = localNote.RemoteId,
					NoteName = localNote.Name
				};
			}
		}
	}
}
