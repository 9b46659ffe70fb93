/*
 * Maps a row of the SQLite DocumentAnnotationThumbnails table. Each row is a thumbnail for one
 * frame of a document at a given ThumbnailSize, found through the indexed LocalDocumentId. It also
 * carries a Generation number and a NotExist flag. Extension reads back lower-cased.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    [Table("DocumentAnnotationThumbnails")]
    public sealed class LocalDocumentAnnotationThumbnail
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
                // The invariant culture keeps the result the same on every locale; a null value
                // never reaches this call.
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }

        public long Generation { get; set; }
        
        public bool NotExist { get; set; }
    }
}
