using System;
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
    /// <summary>
    /// 地図上の注釈を表します。
    /// </summary>
    public sealed class MapAnnotation : IEquatable<MapAnnotation>
    {
        #region Methods

        /// <summary>
        /// 指定した <see cref="MapAnnotation"/> オブジェクトが現在のインスタンスと等しいかどうかを判断します。
        /// </summary>
        /// <param name="other">現在のオブジェクトと比較する <see cref="MapAnnotation"/> オブジェクト。</param>
        /// <returns><paramref name="other"/> パラメーターが現在のオブジェクトと同じ場合は <c>true</c>。それ以外の場合は、<c>false</c>。</returns>
        public bool Equals(MapAnnotation other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Location is compared through Equals and Title through ordinal string equality; two
            // null titles count as equal.
            return Equals(Location, other.Location) && string.Equals(Title, other.Title) &&
                   IsTitleModified.Equals(other.IsTitleModified);
        }

        /// <summary>
        /// 現在のオブジェクトのハッシュ コードを取得します。
        /// </summary>
        /// <returns>このオブジェクトのハッシュ コードを格納する 32 ビット符号付き整数。</returns>
        public override int GetHashCode()
        {
            // The hash uses settable properties, so changing an annotation while it is a key in a
            // hashed collection makes it unreachable there.
            unchecked
            {
                var result = Location != null ? Location.GetHashCode() : 0;
                // 397 is an odd prime multiplier; unchecked lets the product wrap on overflow.
                result = (result*397) ^ (Title != null ? Title.GetHashCode() : 0);
                result = (result*397) ^ IsTitleModified.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// <see cref="MapAnnotation"/> クラスのインスタンスを等価比較します。
        /// </summary>
        /// <param name="left">比較する左側の <see cref="MapAnnotation"/>。</param>
        /// <param name="right">比較する右側の <see cref="MapAnnotation"/>。</param>
        /// <returns>左右のインスタンスが等しければ <c>true</c>。それ以外の場合は <c>false</c>。</returns>
        public static bool operator ==(MapAnnotation left, MapAnnotation right)
        {
            // This calls the static object.Equals, which handles nulls and then uses the override,
            // avoiding recursion into this operator.
            return Equals(left, right);
        }

        /// <summary>
        /// <see cref="MapAnnotation"/> クラスのインスタンスを不等比較を比較します。
        /// </summary>
        /// <param name="left">比較する左側の <see cref="MapAnnotation"/>。</param>
        /// <param name="right">比較する右側の <see cref="MapAnnotation"/>。</param>
        /// <returns>左右のインスタンスが等しくなければ <c>true</c>。それ以外の場合は <c>false</c>。</returns>
        public static bool operator !=(MapAnnotation left, MapAnnotation right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Properties

        /// <summary>
        /// 地図上の座標を取得または設定します。
        /// </summary>
        public MapLocation Location { get; set; }

        /// <summary>
        /// 文字列を取得または設定します。
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// <see cref="Title"/> が設定された場合には <c>true</c>。それ以外の場合は <c>false</c>。
        /// </summary>
        public bool IsTitleModified { get; set; }

        /// <summary>
        /// 指定した <see cref="Object"/> が現在の <see cref="Object"/> と等しいかどうかを判断します。
        /// </summary>
        /// <param name="obj">現在の <see cref="Object"/> と比較する <see cref="Object"/>。</param>
        /// <returns>指定した <see cref="Object"/> が現在の <see cref="Object"/> と等しい場合は <c>true</c>。それ以外の場合は <c>false</c>。</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The type check keeps other types unequal before the typed comparison.
            return obj is MapAnnotation && Equals((MapAnnotation) obj);
        }

        #endregion
    }
}
