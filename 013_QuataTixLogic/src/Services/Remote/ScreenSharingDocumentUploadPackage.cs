/*
 * Mutable property bag implementing IScreenSharingDocumentUploadPackage for a screen-sharing
 * document upload. Nothing is validated, so unset references stay null and numbers stay zero until
 * the caller fills them in.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class ScreenSharingDocumentUploadPackage : IScreenSharingDocumentUploadPackage
    {
        #region Implementation of IScreenSharingDocumentUploadPackage

        public long CourseId { get; set; }

        /// <summary>
        /// Holds the asset GUIDs together with the course ID and frame count; the class does not
        /// check any of them against the content.
        /// </summary>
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
