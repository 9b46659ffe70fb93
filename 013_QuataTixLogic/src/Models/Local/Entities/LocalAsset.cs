/*
 * Maps a row of the SQLite Assets table. Each asset has a GUID primary key, and the local path,
 * server and remote ID columns are indexed for lookups. Extension keeps whatever value was
 * assigned, but its getter returns that value in lower case.
 */
using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    /// <summary>
    /// アセットに関する情報を表わします。
    /// </summary>
    [Table("Assets")]
    public sealed class LocalAsset
    {
        /// <summary>
        /// アセットのローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// アセットの説明を取得または設定します。
        /// </summary>
        public string Description { get; set; }

        private string _extension;

        /// <summary>
        /// アセットのファイル拡張子を取得または設定します。
        /// </summary>
        public string Extension
        {
            get
            {
                // The null check comes first because calling ToLowerInvariant on null would throw,
                // so an unset extension reads back as null.
                if (_extension == null)
                {
                    return null;
                }
                // The invariant culture gives the same result on any device locale, for example
                // "PNG" reads back as "png".
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }

        /// <summary>
        /// アセットが保存されているローカルパスを取得または設定します。
        /// </summary>
        [Indexed]
        public string LocalUri { get; set; }

        /// <summary>
        /// アセットのローカルファイルが最後に修正された日時を取得または設定します。
        /// </summary>
        public DateTime LocalModifiedAt { get; set; }

        /// <summary>
        /// アセットの所有者を取得または設定します。
        /// </summary>
        public long LocalOwner { get; set; }

        [Indexed]
        public string ServerUri { get; set; }

        [Indexed]
        public Guid RemoteId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime LastAccessedAt { get; set; }
    }
}
