/*
 * Reads, renames and schedules deletion of the user's locally stored notes, and writes a note's
 * card clip to that note's folder. Each database step first takes the local database service's
 * connection lock. Renames and delete reservations run in a transaction that is committed before
 * the awake event is set. Note files are serialized to a temporary JSON file and then moved into
 * the note folder.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Hubs;
using QuataTix.Logic.Net;
using QuataTix.Logic.Net.Session;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Cards;
using QuataTix.Logic.Cards.Writers;
using QuataTix.Logic.Models.Accounts;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Serialization;
using QuataTix.Logic.Serialization.Sorters;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Sets;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
  public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
  {
    public async Task<LocalNoteView> FindNoteViewAsync(Guid noteId, CancellationToken cancellationToken)
    {
      using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
      {
        return await db.Connection.GetNoteViewAsync(noteId);
      }
    }

    public async Task<LocalNote> FindLastAccessedNoteAsync(CancellationToken cancellationToken)
    {
      using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
      {
        // The lookup is limited to the signed-in user held by this context.
        return await db.Connection.FindLastAccessedNoteAsync(_signedInUser);
      }
    }

    public async Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken)
    {
      using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
      {
        LocalNote result;
        using (var tran = await db.BeginTransactionAsync())
        {
          result = await db.Connection.RenameNoteAsync(noteId, newName);
          await tran.CommitAsync();
        }
        // Set only after the commit succeeds; if the rename or the commit throws, the event stays
        // unset.
        _awakeEvent.Set();
        return result;
      }
    }

    public async Task ReserveNoteDeleteAsync(Guid noteId, CancellationToken cancellationToken)
    {
      using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
      using (var tran = await db.BeginTransactionAsync())
      {
        await db.Connection.ReserveNoteDeletingAsync(noteId);
        await tran.CommitAsync();
      }
      // Set after both the transaction and the connection lock have been released; a failing
      // reservation skips it.
      _awakeEvent.Set();
    }
    
    private async Task SaveNoteFileAsync(Guid noteId, CardClip cardClip, CancellationToken cancellationToken)
    {
      using (var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(".json", cancellationToken))
      {
        // Writing to a temporary file first means the note folder only receives the file after it
        // has been fully serialized.
        using (var outStream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
        {
          await CardClipSerializer.SerializeNoteAsync(cardClip, outStream, false, cancellationToken);
          // Flushing before the stream closes and the file is moved ensures buffered bytes reach
          // the file.
          await outStream.FlushAsync().AsTask(cancellationToken);
        }
        await _localDataRepository.MoveToNoteFolderAsync(noteId, tempFile.Ref, cancellationToken);
        Log.DebugFormat("Saved note file. Id={0}", noteId);
        // Reached only after a successful move; on any earlier exception the using block disposes
        // the still-attached temporary file.
        tempFile.Detach();
      }
    }
  }
}
