/*
 * Keeps the signed-in user's local notes for one course in step with the server's note headers,
 * and runs clip asset synchronization inside a locked connection and transaction. The note import
 * first calls SetMissingToAllNotesAsync, then walks the remote headers in order: it inserts notes
 * it does not know, and for known notes it refreshes the name and order and clears IsMissing.
 * Local-only notes are then ordered after the remote ones, notes still missing are reserved for
 * deletion, and _awakeEvent is set. The returned flag reports whether any insert, rename, reorder
 * or deletion reservation happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Local;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザ コンテキストの実装クラスです。
    /// </summary>
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// クリップ内のアセットを同期します。
        /// </summary>
        /// 
        /// <param name="cardClip">
        /// 同期対象のカードクリップ。
        /// </param>
        /// 
        /// <param name="cancellationToken">
        /// キャンセル トークン。
        /// </param>
        /// 
        /// <returns>
        /// 処理終了を表す非同期オブジェクト。
        /// </returns>
        /// 
        async Task SynchronizeAssetInClipAsync(CardClip cardClip, CancellationToken cancellationToken)
        {
            // The connection lock is held and the transaction stays open for the whole inner sync.
            // CommitAsync is reached only when the connection overload finishes without throwing.
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connectionHandle.BeginTransactionAsync())
            {
                await SynchronizeAssetInClipAsync(connectionHandle.Connection, cardClip, cancellationToken);
                await transaction.CommitAsync();
            }
        }

        /// <summary>
        /// コース内 見出しの取得
        /// </summary>
        /// 
        /// <param name="connection">
        /// コネクション。
        /// </param>
        /// 
        /// <param name="localCourseId">
        /// コースを一意に特定するローカルID
        /// </param>
        /// 
        /// <param name="remoteNoteHeaders">
        /// サーバから取ってきた見出し情報
        /// </param>
        ///
        /// 
        /// <returns>
        /// 変更があったかどうか
        /// </returns>
        /// 
        public async Task<bool> ImportNotesConditionallyAsync(SQLiteConnection connection, Guid localCourseId, List<RemoteNoteHeader> remoteNoteHeaders)
        {
            // This must run before the loop. Matched notes clear IsMissing below, and
            // ReserveMissingNotesDeletingAsync at the end relies on that result.
            await connection.SetMissingToAllNotesAsync(_signedInUser, localCourseId);

            var innerModified = false;

            for (var noteIndex = 0; noteIndex < remoteNoteHeaders.Count; noteIndex++)
            {
                var remoteNoteHeader = remoteNoteHeaders[noteIndex];

                // A note is matched by remote id together with the signed-in user's server URI and
                // user serial. The same remote id under another server or user is therefore a
                // different note.
                var localNote = await connection.FindAsync<LocalNote>(entry => entry.RemoteId == remoteNoteHeader.NoteId
                              && entry.ServerUri == _signedInUser.ServerInformation.UriString
                              && entry.UserSerial == _signedInUser.PersonalUser.Id);

                if (localNote == null)
                {
                    // Order is one-based from the header position, so the first header (index 0)
                    // gets Order 1.
                    localNote = new LocalNote
                    {
                        LocalId = Guid.NewGuid(),
                        LocalCourseId = localCourseId,
                        Name = remoteNoteHeader.NoteName,
                        RemoteId = remoteNoteHeader.NoteId,
                        Version = remoteNoteHeader.Version,
                        LastAccessedAt = DateTime.UtcNow,
                        Order = (int)(noteIndex + 1),
                        ServerUri = _signedInUser.ServerInformation.UriString,
                        UserSerial = _signedInUser.PersonalUser.Id
                    };

                    await connection.InsertAsync(localNote);
                    innerModified = true;
                    continue;
                }

                // Deleted notes are skipped without an update, so their IsMissing is not cleared
                // here.
                if (localNote.IsDeleted)
                {
                    continue;
                }

                // The name is taken from the server only when the remote version is newer. A name
                // difference at an equal version is ignored.
                if (localNote.Version < remoteNoteHeader.Version)
                {
                    if (localNote.Name != remoteNoteHeader.NoteName)
                    {
                        localNote.Name = remoteNoteHeader.NoteName;
                        innerModified = true;
                    }
                }
				if(localNote.Order != (int)(noteIndex + 1))
                {
                    localNote.Order = (int)(noteIndex + 1);
                    innerModified = true;
                }
                // UpdateAsync runs for every matched note even when nothing changed, so that
                // IsMissing is written back. innerModified tracks only the name and order changes.
                localNote.IsMissing = false;
                await connection.UpdateAsync(localNote);
            }

            var localOnlyServerNotes = await connection.ListOnlyLocalNotesInCourseAsync(_signedInUser, localCourseId);
            if (localOnlyServerNotes.Any())
            {
                for (var index = 0; index < localOnlyServerNotes.Count; index++)
                {
                    var hitLocalNote = localOnlyServerNotes[index];
                    // Local-only notes follow the remote ones. With 3 remote headers, the first
                    // local-only note (index 0) gets Order 4.
                    var computeOrder = remoteNoteHeaders.Count + index + 1;
                    if (hitLocalNote.Order != computeOrder)
                    {
                        hitLocalNote.Order = computeOrder;
                        innerModified = true;
                    }

                    await connection.UpdateAsync(hitLocalNote);
                }
            }

            // なければマークする。
            if (0 < await connection.ReserveMissingNotesDeletingAsync(_signedInUser))
            {
                // A positive count of reserved notes counts as a change.
                innerModified = true;
            }

            // The event is set on every call, whether or not anything changed.
            _awakeEvent.Set();
            return innerModified;
        }
    }
}
