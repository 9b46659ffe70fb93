/*
 * Mutable property bag implementing IShareUploadPackage for shared content, adding the SendTo
 * recipient string to the common upload fields. Nothing is validated, so unset references stay
 * null.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class ShareUploadPackage : IShareUploadPackage
    {
        #region Implementation of IShareUploadPackage

        public long CourseId { get; set; }

        /// <summary>
        /// Stored as a plain string; this class does not interpret or check its format.
        /// </summary>
        public string SendTo { get; set; }

        public IEnumerable<Guid> AssetReference { get; set; }

        public int FrameCount { get; set; }

        /// <summary>
        /// アップロードするコンテンツ。
        /// </summary>
        public IStorageFile Content { get; set; }

        /// <summary>
        /// アップロードするサムネイルの一覧。
        /// </summary>
        public IEnumerable<IStorageFile> Thumbnails { get; set; }

        /// <summary>
        /// 受講者画面注釈アップロードパッケージ。
        /// </summary>
        public IAnnotationLayerUploadPackage Annotations { get; set; }
        #endregion
    }
}
