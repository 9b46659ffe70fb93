using System.Collections.Generic;

namespace QuataTix.Logic.Models.Assets
{
    /// <summary>
    /// リモート資源の比較を行う補助クラス。
    /// </summary>
    public sealed class RemoteAssetEqualityComparer : IEqualityComparer<Asset>
    {
        /// <summary>
        /// 2つ与えられたリモート資源が等しいかどうかを調べる。
        /// </summary>
        /// <param name="x">左辺値</param>
        /// <param name="y">右辺値</param>
        /// <returns>等しければ真</returns>
        public bool Equals(Asset x, Asset y)
        {
            // Assets are matched only by RemoteId, so two assets with different LocalId but the
            // same RemoteId are treated as one server copy.
            return x.RemoteId == y.RemoteId;
        }

        /// <summary>
        /// リモート資源のハッシュ値を返す。
        /// </summary>
        /// <param name="obj">リモート資源のオブジェクト</param>
        /// <returns>リモート資源のハッシュ値</returns>
        public int GetHashCode(Asset obj)
        {
            // Uses the same key as Equals, so equal assets always hash alike.
            return obj.RemoteId.GetHashCode();
        }
    }
}
