using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// アセット交換のためのセッションクラスです。
    /// </summary>
    internal sealed class AssetUploadPackage : IAssetUploadPackage
    {
        #region プロパティ

        /// <summary>
        /// 交換対象のコンテンツファイルを取得または設定します。
        /// </summary>
        public IStorageFile Content { get; set; }

        /// <summary>
        /// 交換対象のサムネイルファイル群を取得または設定します。
        /// </summary>
        public IEnumerable<IStorageFile> Thumbnails { get; set; }

        /// <summary>
        /// 再交換対象のアセットIDを取得または設定します。
        /// 再交換をしない場合は<c>null</c>。
        /// </summary>
        public Guid? ReUploadTargetId { get; set; }

        #endregion
    }
}
