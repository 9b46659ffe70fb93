/*
 * Works out a stored note's sync state against its remote copy and reads note archives downloaded
 * from the remote service. The two public queries each hold the local database connection lock for
 * their whole run, load the LocalNote by id, and decide from its flags, remote id and version
 * number. The remote check also asks the remote client service, as the signed-in user, for the
 * note's latest version. The deserializer opens the downloaded zip archive, takes a version number
 * from an optional "version" entry in place of the caller's, decodes the "body" entry as a
 * compressed clip, and returns both as a pair.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Serializing;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
  /// <summary>
  ///   ユーザユーザに紐づけられるコンテキストの情報を表現するクラスです。
  /// </summary>
  public sealed partial class UserContext : IUserContext
  {
    #region Update Collection

    /// <summary>
    ///   ユーザユーザのコンテキスト上に格納されているノートの競合状態を取得します。
    /// </summary>
    /// <param name="noteId">対象となるノートの識別子</param>
    /// <param name="cancellationToken">処理を取り消すための情報</param>
    /// <returns>ノートの競合状態</returns>
    public async Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId,
      CancellationToken cancellationToken)
    {
      // The using block releases the lock on every path, including the early returns and a
      // throwing GetAsync.
      using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
      {
        var localNote = await handle.Connection.GetAsync<LocalNote>(noteId);
        // IsModified is read only for a conflicted note: not conflicted gives Normal whatever
        // IsModified says; conflicted and unmodified gives NewVersionAvailable; conflicted and
        // modified gives VersionConflict.
        if (!localNote.IsConflicted)
          return NoteConflictState.Normal;

        // Check whether the note is modified and unsubmitted version exists. 
        if (!localNote.IsModified)
          return NoteConflictState.NewVersionAvailable;

        // Otherwise, the note is conflicted.
        return NoteConflictState.VersionConflict;
      }
    }

    #endregion

    #region サーバ上の最新のバージョンを検索

    /// <summary>
    ///   ユーザユーザのリモートサービス上にノートの最新バージョンが公開されているかどうかを判断します。
    /// </summary>
    /// <param name="noteId">対象のノートの識別子</param>
    /// <param name="cancellationToken">処理を取り消すための情報</param>
    /// <returns>
    ///   リモートサービス上に最新のバージョンがある場合は true、
    ///   ローカルのコンテキストに最新の情報が格納されているか、
    ///   リモートサービスへの接続が失敗した場合は false
    /// </returns>
    public async Task<bool> HasRecentVersionInRemoteAsync(Guid noteId,
      CancellationToken cancellationToken)
    {
      // The lock stays held across the remote call below, so other work that takes this lock waits
      // on the network round trip too.
      using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
      {
        var localNote = await handle.Connection.GetAsync<LocalNote>(noteId);

        // リモートの方もノートが削除されていたらダウンロードしない
        if (localNote.RemoteId == 0 || localNote.IsMissing)
        {
          // リモートにないのでダウンロードしない
          return false;
        }

        // A null result covers both a note missing on the remote and a failed request, and both
        // end in false.
        var latestRemoteVersion = await _remoteClientService.TryGetNoteVersionAsync(
          _signedInUser, localNote.RemoteId, cancellationToken);
        if (latestRemoteVersion == null)
        {
          // リモートにない、または通信に失敗したかで
          // ダウンロードしない
          return false;
        }

        // Equal versions mean no download: remote 5 and local 5 give false, while remote 6 and
        // local 5 give true.
        if (latestRemoteVersion.Value <= localNote.Version)
        {
          // リモートの最新よりもローカルの最新のバージョン以上なので、
          // ダウンロードしない（ダウンロードしても無駄）
          return false;
        }

        // 通信できて、リモートが新しいのでダウンロードが必要
        return true;
      }
    }

    #endregion

    #region リモートからダウンロード
    
    /// <summary>
    ///   リモートからダウンロードしたファイルを読み込み、クリップを復元します。
    /// </summary>
    /// <param name="downloadedFile">リモートからダウンロードし、変換が完了したファイル</param>
    /// <param name="headVersion">メタデータから取得したノートの先頭に記された更新回数</param>
    /// <param name="checkCompatibility">互換性チェックを行うかどうか</param>
    /// <param name="cancellationToken">処理を取り消すための情報</param>
    /// <returns>ダウンロードした情報</returns>
    private static async Task<Tuple<long, CardClip>> DeserializeClipFileAsync(IStorageFile downloadedFile,
      long headVersion, bool checkCompatibility, CancellationToken cancellationToken)
    {
      // The archive is opened with leaveOpen set, and the outer using closes the underlying stream
      // afterwards.
      using (var stream = await downloadedFile.OpenStreamForReadAsync())
      using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
      {
        // NOTE 新しいフォーマットでは version 要素からバージョン情報を得ます
        if (archive.Entries.Any(entry => string.Equals(entry.FullName, "version", StringComparison.OrdinalIgnoreCase)))
        {
          var versionEntry = archive.GetEntry("version");
          using (var versionEntryStream = versionEntry.Open())
          using (var versionEntryReader = new DataReader(versionEntryStream.AsInputStream()))
          {
            long number;
            // Loads the entry's full uncompressed length into the reader so the whole text can be
            // read in one call.
            var acceptedSize = await versionEntryReader.LoadAsync(unchecked((uint)versionEntry.Length)).AsTask(cancellationToken);
            var messageBase64 = versionEntryReader.ReadString(acceptedSize);
            // Text that does not parse as an invariant-culture integer leaves the caller's
            // headVersion in place; "42" would replace it with 42.
            if (long.TryParse(messageBase64, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
              headVersion = number;
          }
        }

        // NOTE 新しいフォーマットまたは古いフォーマットで body 要素を特定します
        var bodyEntry = archive.GetEntry("body");
        using (var bodyEntryStream = bodyEntry.Open())
        {
          // The body is decoded with the compressed flag set, and its whole length is passed as
          // the size to read.
          var clip = await CardClipDeserializer.DeserializeNoteAsync(bodyEntryStream.AsInputStream(),
            unchecked((uint)bodyEntry.Length), compressed: true, checkCompatibility: checkCompatibility, cancellationToken: cancellationToken);
          // The first item is the version to record for the note, and the second is the restored
          // clip.
          return new Tuple<long, CardClip>(headVersion, clip);
        }
      }
    }

    #endregion
  }
}
