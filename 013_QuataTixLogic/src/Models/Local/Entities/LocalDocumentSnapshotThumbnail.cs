/*
 * Maps a row of the SQLite DocumentSnapshotThumbnails table. A row is the thumbnail for one frame
 * of a document snapshot at a given ThumbnailSize, located through the indexed LocalDocumentId and
 * SnapshotId columns. The row's own GUID is the primary key. Extension is stored as given but read
 * back in invariant lower case, with null left as null.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    [Table("DocumentSnapshotThumbnails")]
    public sealed class LocalDocumentSnapshotThumbnail
    {

        /// <summary>
        /// ローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// このサムネイルが保存されているドキュメントのローカルIDを取得または設定します。
        /// </summary>
        [Indexed]
        public Guid LocalDocumentId { get; set; }

        /// <summary>
        /// サムネイルが保存されているドキュメントのスナップショットを取得または設定します。
        /// </summary>
        [Indexed]
        public long SnapshotId { get; set; }

        public int FrameIndex { get; set; }

        public DravoNia.UI.ThumbnailSize ThumbnailSize { get; set; }


        private string _extension;

        /// <summary>
        /// サムネイルのファイル拡張子を取得または設定します。
        /// </summary>
        public string Extension
        {
            get
            {
                if (_extension == null)
                {
                    return null;
                }
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }
        
    }
}
