/*
 * Maps a row of the SQLite DocumentThumbnails table. A row is the thumbnail for one frame of a
 * document at a given ThumbnailSize, found through the indexed LocalDocumentId. It carries a
 * Generation number next to the Extension, which reads back lower-cased.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    [Table("DocumentThumbnails")]
    public sealed class LocalDocumentThumbnail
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
                // For example "JPG" is returned as "jpg"; a null extension was already returned
                // above, so this call never throws.
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }

        public long Generation { get; set; }
    }
}
