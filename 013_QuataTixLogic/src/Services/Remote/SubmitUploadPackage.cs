/*
 * Mutable property bag implementing ISubmitUploadPackage for submitted work, holding the course,
 * asset references, frame count, content, thumbnails and annotations. Nothing is validated, so
 * unset references stay null.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class SubmitUploadPackage : ISubmitUploadPackage
    {
        #region Implementation of ISubmitUploadPackage

        /// <summary>
        /// Zero until it is set.
        /// </summary>
        public long CourseId { get; set; }

        public IEnumerable<Guid> AssetReference { get; set; }

        /// <summary>
        /// フレーム数
        /// </summary>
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
        /// 提出物注釈アップロードパッケージ。
        /// </summary>
        public IAnnotationLayerUploadPackage Annotations { get; set; }
        #endregion
    }
}
