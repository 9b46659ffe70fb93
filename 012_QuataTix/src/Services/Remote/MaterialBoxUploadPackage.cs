using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// 教材箱のアップロードパッケージを実装するクラスです。
    /// </summary>
    public sealed class MaterialBoxUploadPackage : IMaterialBoxUploadPackage
    {
        /// <summary>
        /// 対象コースIDを取得または設定します。
        /// </summary>
        public long CourseId { get; set; }

        /// <summary>
        /// グループIDを取得または設定します。
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// 画像素材を取得または設定します。
        /// </summary>
        public IEnumerable<Guid> AssetReference { get; set; }

        /// <summary>
        /// ノート名を取得または設定します。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// フレーム数を取得または設定します。
        /// </summary>
        public int FrameCount { get; set; }

        /// <summary>
        /// ノートファイルを取得または設定します。
        /// </summary>
        public IStorageFile Content { get; set; }

        /// <summary>
        /// サムネイルファイルのリストを取得または設定します。
        /// </summary>
        public IEnumerable<IStorageFile> Thumbnails { get; set; }

        /// <summary>
        /// アノテーションレイヤーを取得または設定します。
        /// </summary>
        public IAnnotationLayerUploadPackage Annotations { get; set; }

    }
}
