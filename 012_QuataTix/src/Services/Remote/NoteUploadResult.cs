using System;
using System.Collections.Generic;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// アップロード結果を表すクラスです。
    /// </summary>
    public sealed class NoteUploadResult
    {
        /// <summary>
        /// <see cref="NoteUploadResult"/>のインスタンスを初期化します。
        /// </summary>
        /// <param name="remoteNoteId">WebServiceから返却されたノートID。</param>
        /// <param name="isConfricted">アップロードしようとしたノートのより新しいバージョンがサーバーにあるかどうか。</param>
        /// <param name="missingAssets">WebServiceが持っていない素材IDのリスト。</param>
        public NoteUploadResult(long remoteNoteId, bool isConfricted, List<Guid> missingAssets)
        {
            RemoteNoteId = remoteNoteId;
            IsConfricted = isConfricted;
            // The list is stored as given, without a copy or a null check. Later changes by the
            // caller show through MissingAssets, and null stays null.
            MissingAssets = missingAssets;
        }

        /// <summary>
        /// Webサービスから返却されたノートIDを取得します。
        /// </summary>
        public long RemoteNoteId { get; }

        /// <summary>
        /// アップロードしようとしたノートのより新しいバージョンがWebサービス上にあるかどうかを判定する値を取得します。
        /// </summary>
        public bool IsConfricted { get; }

        /// <summary>
        /// Webサービスが持っていない素材IDのリストを取得します。
        /// </summary>
        public List<Guid> MissingAssets { get; }
    }
}
