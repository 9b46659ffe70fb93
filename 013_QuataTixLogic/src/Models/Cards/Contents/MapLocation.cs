namespace QuataTix.Logic.Models.Cards.Contents
{
	/// <summary>
	/// コンテンツにおける地図上の地点を表わす。
	/// </summary>
	public sealed class MapLocation : System.IEquatable<MapLocation>
    {
        /// <summary>
        /// 内部値として緯度を保持する。
        /// </summary>
        private readonly double _latitude;

        /// <summary>
        /// 内部値として経度を保持する。
        /// </summary>
        private readonly double _longitude;

        /// <summary>
        /// 他のオブジェクトと等しいかどうか。
        /// </summary>
        /// <param name="other">他のオブジェクト</param>
        /// <returns>真なら等しい</returns>
        public bool Equals(MapLocation other)
        {
            // A null argument is never equal, so that x.Equals(null) stays false even though the
            // class defines ==.
            if ((object)other == null)
            {
                return false;
            }
            // Same reference short-cut, which also makes an instance equal to itself when a
            // coordinate is NaN, since the numeric test below fails for NaN.
            if ((object)this == other)
            {
                return true;
            }
            // double.Epsilon is the smallest positive double, so both differences must be below
            // it. This amounts to exact equality and keeps Equals consistent with GetHashCode.
            return System.Math.Abs(_latitude - other._latitude) < double.Epsilon && System.Math.Abs(_longitude - other._longitude) < double.Epsilon;
        }

        /// <summary>
        /// ハッシュ値を取得する。
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // * binds tighter than ^, so this is (lat hash * 397) xor lon hash. Swapping latitude
            // and longitude then usually gives a different hash.
            return _latitude.GetHashCode() * 397 ^ _longitude.GetHashCode();
        }

        /// <summary>
        /// ==演算子を定義する。
        /// </summary>
        /// <param name="left">左辺値</param>
        /// <param name="right">右辺値</param>
        /// <returns>等しいかどうか</returns>
        public static bool operator ==(MapLocation left, MapLocation right)
        {
            // object.Equals handles null on either side before calling the overridden Equals, so
            // (null == null) is true.
            return object.Equals(left, right);
        }

        /// <summary>
        /// !=演算子を定義する。
        /// </summary>
        /// <param name="left">左辺値</param>
        /// <param name="right">右辺値</param>
        /// <returns>等しくないかどうか</returns>
        public static bool operator !=(MapLocation left, MapLocation right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="latitude">緯度</param>
        /// <param name="longitude">経度</param>
        public MapLocation(double latitude, double longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }

		/// <summary>
		/// 緯度を取得する。
		/// </summary>
        public double Latitude
        {
            get { return _latitude; }
        }

		/// <summary>
		/// 経度を取得する。
		/// </summary>
        public double Longitude
        {
            get { return _longitude; }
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
            // The type test keeps other types and subclasses of object from being cast, so they
            // compare unequal.
            return (obj is MapLocation) && Equals((MapLocation)obj);
        }
    }
}
