/*
 * Treats two AssetFile objects as the same local file when their assets share a LocalId and their
 * frame indices match. Thumbnails and all other Asset fields are ignored.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Assets
{
    /// <summary>
    /// ローカルな資源ファイルの比較を行う補助クラス。
    /// </summary>
    public sealed class LocalAssetFileEqualityComparer : IEqualityComparer<AssetFile>
    {
        /// <summary>
        /// 2つ与えられたローカルな資源ファイルが等しいかどうかを調べる。
        /// </summary>
        /// <param name="x">左辺値</param>
        /// <param name="y">右辺値</param>
        /// <returns>等しければ真</returns>
        public bool Equals(AssetFile x, AssetFile y)
        {
            if (x.Asset.LocalId != y.Asset.LocalId)
            {
                return false;
            }
            return x.FrameIndex == y.FrameIndex;
        }

        /// <summary>
        /// ローカルな資源ファイルのハッシュ値を返す。
        /// </summary>
        /// <param name="obj">ローカルな資源ファイルのオブジェクト</param>
        /// <returns>ローカルな資源ファイルのハッシュ値</returns>
        public int GetHashCode(AssetFile obj)
        {
            // The hash uses the same two fields that Equals compares, so equal files always get
            // equal hashes.
            return (obj.Asset.LocalId.GetHashCode() * 397) ^ (int)obj.FrameIndex;
        }
    }
}
