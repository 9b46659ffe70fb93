using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// ノートのアップロードパッケージを実装するクラスです。
    /// </summary>
    internal sealed class NoteUploadPackage : INoteUploadPackage
    {
        /// <summary>
        /// IDを取得または設定します。
        /// </summary>
        public long? NoteId { get; set; }

        /// <summary>
        /// コースIDを取得または設定します。
        /// </summary>
        public long? CourseId { get; set; }

        /// <summary>
        /// バージョンを取得または設定します。
        /// </summary>
        public long Version { get; set; }

        /// <summary>
        /// ノート名を取得または設定します。
        /// </summary>
        public string NoteName { get; set; }

        /// <summary>
        /// ノートファイルを取得または設定します。
        /// </summary>
        public IStorageFile Content { get; set; }

        /// <summary>
        /// 画像素材を取得または設定します。
        /// </summary>
        public IEnumerable<Guid> AssetReference { get; set; }
    }
}
