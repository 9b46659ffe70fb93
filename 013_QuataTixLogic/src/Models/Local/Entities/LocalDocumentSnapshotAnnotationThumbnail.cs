/*
 * Maps a row of the SQLite DocumentSnapshotAnnotationThumbnails table. Each row is tied to a
 * document through LocalDocumentId and to one of its snapshots through SnapshotId, and both
 * columns are indexed. Rows are told apart by frame index and ThumbnailSize, and each has a
 * NotExist flag but no Generation column. Extension reads back lower-cased, and null stays null.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    [Table("DocumentSnapshotAnnotationThumbnails")]
    public sealed class LocalDocumentSnapshotAnnotationThumbnail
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

        public bool NotExist { get; set; }
    }
}
