/*
 * Maps a locally cached asset to the SQLite table Assets, keyed by LocalId. LocalUri, ServerUri
 * and RemoteId are indexed, so rows can be looked up by local path, by server, or by remote
 * identity.
 */
using DravoNia.UI;
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    // リモートサーバ上のアセットはローカル上のものと等しくならない。
    // -- リモートサーバからローカルにダウンロードする時点で Exif から返還される DateTime などが検証され、無効な値を含まないものへと置き換わることがあるから。
    // それゆえ、リモートとローカルのアセットは EqualsHasCode の実装をもたない。
    // リモートサーバからローカルにダウンロードする場合や、リモートサーバにローカルからアップロードする場合では、
    // 必ずキャッシュに書き込みされた後になるので、等価性は保たれる。
    [Table("Assets")]
    public sealed class LocalAsset
    {
        /// <summary>
        /// Holds the extension as assigned. The Extension getter lowercases it on each read.
        /// </summary>
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// sqlite-net reads property getters when writing rows, so the extension is persisted in
        /// lowercase whatever case was assigned.
        /// </summary>
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }

        [Indexed]
        public string LocalUri { get; set; }

        public DateTime LocalModifiedAt { get; set; }

        public long LocalOwner { get; set; }

        [Indexed]
        public string ServerUri { get; set; }

        /// <summary>
        /// Unlike the document and course tables, the remote identifier here is a Guid rather than
        /// a long.
        /// </summary>
        [Indexed]
        public Guid RemoteId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime LastAccessedAt { get; set; }
    }
}
