/*
 * Carries everything one distribution exchange needs as settable properties: the course, an
 * optional document group, the referenced asset IDs, the frame count the server received, the
 * content and thumbnail files, and a per-layer annotation package. It has no logic of its own, and
 * callers fill it before handing it on.
 */
using Windows.Storage;
using System.Collections.Generic;
using System;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// 配信交換のためのセッションクラスです。
    /// </summary>
    public sealed class DistributeUploadPackage : IDistributeUploadPackage
    {
        #region プロパティ

        public long CourseId { get; set; }

        public long? DocumentGroupId { get; set; }

        #endregion

        #region IDistributeParametersの実装

        /// <summary>
        /// 交換対象のアセット参照を取得または設定します。
        /// </summary>
        public IEnumerable<Guid> AssetReference { get; set; }

        /// <summary>
        /// サーバーが受け取ったフレーム枚数を取得または設定します。
        /// </summary>
        public int FrameCount { get; set; }

        #endregion

        #region IAssetUploadPackageの実装

        /// <summary>
        /// 交換対象のコンテンツファイルを取得または設定します。
        /// </summary>
        public IStorageFile Content { get; set; }

        /// <summary>
        /// 交換対象のサムネイルファイル群を取得または設定します。
        /// </summary>
        public IEnumerable<IStorageFile> Thumbnails { get; set; }

        #endregion

        #region IAnnotationLayerParametersの実装

        /// <summary>
        /// Holds the per-index canvas sizes and thumbnails, which are read back through TryGetAt.
        /// </summary>
        public IAnnotationLayerUploadPackage Annotations { get; set; }

        #endregion
    }
}
