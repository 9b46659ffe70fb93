namespace QuataTix.Logic.Models.Cards.Contents
{
	/// <summary>
	/// コンテンツにおける地図上の地域を表わす。
	/// </summary>
	public sealed class MapRegion : System.IEquatable<MapRegion>
    {
        /// <summary>
        /// 内部値として中心座標を保持する。
        /// </summary>
        private readonly MapLocation _center;

        /// <summary>
        /// 内部値としてスパンを保持する。
        /// </summary>
        private readonly MapLocation _span;

        /// <summary>
        /// 他のオブジェクトと等しいかどうか。
        /// </summary>
        /// <param name="other">他のオブジェクト</param>
        /// <returns>真なら等しい</returns>
        public bool Equals(MapRegion other)
        {
            // A null argument is never equal.
            if ((object)other == null)
            {
                return false;
            }
            if ((object)this == other)
            {
                return true;
            }
            // object.Equals lets a null center or span match only another null, and otherwise
            // defers to MapLocation equality.
            return object.Equals(_center, other._center) && object.Equals(_span, other._span);
        }

        /// <summary>
        /// ハッシュ値を取得する。
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // A null part contributes 0, which matches Equals treating two nulls as equal. The
            // center is scaled by 397 so that swapping center and span changes the hash.
            return (_center != null ? _center.GetHashCode() : 0) * 397 ^ (_span != null ? _span.GetHashCode() : 0);
        }

        /// <summary>
        /// ==演算子を定義する。
        /// </summary>
        /// <param name="left">左辺値</param>
        /// <param name="right">右辺値</param>
        /// <returns>等しいかどうか</returns>
        public static bool operator ==(MapRegion left, MapRegion right)
        {
            // object.Equals handles null operands before the virtual Equals is reached.
            return object.Equals(left, right);
        }

        /// <summary>
        /// !=演算子を定義する。
        /// </summary>
        /// <param name="left">左辺値</param>
        /// <param name="right">右辺値</param>
        /// <returns>等しくないかどうか</returns>
        public static bool operator !=(MapRegion left, MapRegion right)
        {
            return !object.Equals(left, right);
        }
        
        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="center">中心の座標を指定</param>
        /// <param name="span">スパンを指定</param>
        public MapRegion(MapLocation center, MapLocation span)
        {
            // Center and span may be null; equality and hashing allow for it.
            _center = center;
            _span = span;
        }

		/// <summary>
		/// 中心となる座標を取得する。
		/// </summary>
        public MapLocation Center
        {
            get { return _center; }
        }

		/// <summary>
		/// 上下左右の幅となるスパンを取得する。
		/// </summary>
        public MapLocation Span
        {
            get { return _span; }
        }

        /// <summary>
        /// 他のオブジェクトと等しいかどうか。
        /// </summary>
        /// <param name="obj">他のオブジェクト</param>
        /// <returns>真なら等しい</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if ((object)this == obj)
            {
                return true;
            }
            // Other types compare unequal instead of being cast.
            return (obj is MapRegion) && Equals((MapRegion)obj);
        }
    }
}
