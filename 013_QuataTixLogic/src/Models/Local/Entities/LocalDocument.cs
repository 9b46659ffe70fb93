/*
 * Maps a row of the SQLite Documents table. A document is identified locally by a GUID and on the
 * server by the separately indexed ServerUri and RemoteId columns. The row also holds the frame
 * count and the last access time. Extension is stored as given but read back lower-cased.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    /// <summary>
    /// ドキュメントに関する情報を表わします。
    /// </summary>
    [Table("Documents")]
    public sealed class LocalDocument
    {
        /// <summary>
        /// ドキュメントのローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// サーバーの名前を取得または設定します。
        /// </summary>
        [Indexed]
        public string ServerUri { get; set; }


        /// <summary>
        /// サーバー上におけるドキュメントのIDを取得または設定します。
        /// </summary>
        [Indexed]
        public long RemoteId { get; set; }


        private string _extension;

        /// <summary>
        /// ドキュメントの拡張子を取得または設定します。
        /// </summary>
        public string Extension
        {
            get
            {
                // A null extension is returned as is, because ToLowerInvariant on null would
                // throw.
                if (_extension == null)
                {
                    return null;
                }
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }

        /// <summary>
        /// ドキュメントのフレーム数を取得または設定します。
        /// </summary>
        public int FrameCount { get; set; }

        /// <summary>
        /// このドキュメントが最後にアクセスされた日時を取得または設定します。
        /// </summary>
        public DateTime LastAccessedAt { get; set; }
    }
}
