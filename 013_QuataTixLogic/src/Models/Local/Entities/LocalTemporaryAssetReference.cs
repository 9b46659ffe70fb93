/*
 * Maps a row of the SQLite TemporaryAssetReferences table. Each row links an asset to the note
 * that holds it through two indexed GUID columns. It also records whether that note has used
 * saving and whether the reference is being uploaded.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    [Table("TemporaryAssetReferences")]
    public sealed class LocalTemporaryAssetReference
    {
        /// <summary>
        /// ローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// アセットのローカルIDを取得または設定します。
        /// </summary>
        [Indexed]
        public Guid LocalAssetId { get; set; }
        
        /// <summary>
        /// アセットが保存されているノートのローカルIDを取得または設定します。ノートが変わると削除対象になります。
        /// </summary>
        [Indexed]
        public Guid LocalNoteId { get; set; }

        /// <summary>
        /// このアセットが保存されているノートが保存機能を使用したかどうかを取得または設定します。無断に参照しないようにするため、使用した場合にアップロードされるようにします。
        /// </summary>
        public bool IsSaveExperienced { get; set; }

        public bool IsUploading { get; set; }

    }
}
