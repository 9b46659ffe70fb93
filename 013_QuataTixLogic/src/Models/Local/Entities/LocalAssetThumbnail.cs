/*
 * Maps a row of the SQLite AssetThumbnails table. Each row is one thumbnail of an asset, linked by
 * the indexed LocalAssetId and told apart by frame index and ThumbnailSize. Extension reads back
 * in invariant lower case, and null stays null.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    [Table("AssetThumbnails")]
    public sealed class LocalAssetThumbnail
    {

        /// <summary>
        /// ローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// このサムネイルが保存されているアセットのローカルIDを取得または設定します。
        /// </summary>
        [Indexed]
        public Guid LocalAssetId { get; set; }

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
                // With this, "JPG" and "jpg" compare equal when read back.
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }
        
    }
}
