using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Logic.Models.Cards.Contents
{
    /// <summary>
    /// 地図の表示モード、表示領域および注記を保持します。
    /// </summary>
    public sealed class MapLayout : System.IEquatable<MapLayout>
    {
        #region Fields

        private readonly MapRegion _region;
        private readonly MapMode _mode;
        private readonly List<MapAnnotation> _annotations;

        #endregion

        #region GetHashCode/(Equals or operator ==/!=)

        /// <summary>
        /// Pins are compared in order, so the same pins in a different order are unequal; the other
        /// list must not be null.
        /// </summary>
        private bool EqualAnnotations(List<MapAnnotation> other)
        {
            if (_annotations.Count != other.Count)
            {
                return false;
            }

            // != uses MapAnnotation's value equality, so separate but equal pin objects match.
            return !_annotations.Where((t, i) => t != other[i]).Any();
        }

        /// <summary>
        /// このインスタンスと別のインスタンスが等価であるかどうかを判定します。
        /// </summary>
        /// <param name="other">このインスタンスと比較する別のインスタンス。</param>
        /// <returns>インスタンスが等価であれば <c>true</c>。それ以外の場合は <c>false</c>。</returns>
        public bool Equals(MapLayout other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The region is compared through Equals and the pins by value and order.
            return Equals(_region, other._region) && _mode == other._mode && EqualAnnotations(other._annotations);
        }

        /// <summary>
        /// 現在のオブジェクトのハッシュ コードを取得します。
        /// </summary>
        /// <returns>このオブジェクトのハッシュ コードを格納する 32 ビット符号付き整数。</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = _region != null ? _region.GetHashCode() : 0;
                result = (result*397) ^ (int) _mode;
                // This hashes the pins by content and order, matching Equals.
                result = (result*397) ^ (_annotations != null ? _annotations.Aggregate(0, (h, a) => (h*397) ^ (a != null ? a.GetHashCode() : 0)) : 0);
                return result;
            }
        }

        /// <summary>
        /// <see cref="MapLayout"/> クラスのインスタンスを等価比較します。
        /// </summary>
        /// <param name="left">比較する左側の <see cref="MapLayout"/>。</param>
        /// <param name="right">比較する右側の <see cref="MapLayout"/>。</param>
        /// <returns>左右のインスタンスが等しければ <c>true</c>。それ以外の場合は <c>false</c>。</returns>
        public static bool operator ==(MapLayout left, MapLayout right)
        {
            // This calls the static object.Equals, which handles nulls before the typed
            // comparison.
            return Equals(left, right);
        }

        /// <summary>
        /// <see cref="MapLayout"/> クラスのインスタンスを不等比較を比較します。
        /// </summary>
        /// <param name="left">比較する左側の <see cref="MapLayout"/>。</param>
        /// <param name="right">比較する右側の <see cref="MapLayout"/>。</param>
        /// <returns>左右のインスタンスが等しくなければ <c>true</c>。それ以外の場合は <c>false</c>。</returns>
        public static bool operator !=(MapLayout left, MapLayout right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 指定した地図領域、地図モードおよび注釈で表示レイアウトインスタンスを初期化します。
        /// </summary>
        /// <param name="region">地図領域。</param>
        /// <param name="mode">地図モード。</param>
        /// <param name="annotations">注釈。</param>
        public MapLayout(MapRegion region, MapMode mode, List<MapAnnotation> annotations)
        {
            _region = region;
            _mode = mode;
            // The pin list is stored as passed and shared with the caller.
            _annotations = annotations;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 地図の表示領域を取得します。
        /// </summary>
        public MapRegion Region
        {
            get { return _region; }
        }

        /// <summary>
        /// 地図の表示モードを取得します。
        /// </summary>
        public MapMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// 地図の注釈を取得します。
        /// </summary>
        public List<MapAnnotation> Annotations
        {
            get { return _annotations; }
        }

        #endregion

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

            return obj is MapLayout && Equals((MapLayout) obj);
        }
    }
}
