using System.Collections.Generic;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
    /// <summary>
    /// 地図タイルのコンテンツを表します。
    /// </summary>
    public sealed class MapContent : IContent, IAssetHolder
    {
        #region Fields

        /// <summary>
        /// Every field is readonly; only the list behind Annotations can change after construction.
        /// </summary>
        private readonly bool _isEmpty;
        private readonly MapMode _mode;
        private readonly MapRegion _region;
        private readonly Size _size;
        private readonly AssetFile _snapshotFile;
        private readonly List<MapAnnotation> _annotations;

        #endregion

        #region Constructors

        /// <summary>
        /// 指定した大きさで、<see cref="IsEmpty"/> に <c>true</c> を指定し、<see cref="Mode"/> に <see cref="MapMode"/>.<see cref="MapMode.Standard"/> を指定し、<see cref="Region"/> に表示座標が (0, 0)、縮小率が (0, 0) である <see cref="MapRegion"/> を指定し、<see cref="SnapshotFile"/> に <c>null</c> を指定し、<see cref="Annotations"/> に 空の <c>List(MapAnnotation)</c> を指定してインスタンスを初期化します。
        /// </summary>
        /// <param name="size">タイルの大きさ。</param>
        public MapContent(Size size)
            : this(true, size, MapMode.Standard, new MapRegion(new MapLocation(0.0, 0.0), new MapLocation(0.0, 0.0)), null,
                new List<MapAnnotation>())
        {
        }

        /// <summary>
        /// 指定した大きさと <see cref="IsEmpty"/>、<see cref="Mode"/>、<see cref="Region"/>、<see cref="SnapshotFile"/>、<see cref="Annotations"/> でインスタンスを初期化します。
        /// </summary>
        /// <param name="size">タイルの大きさ。</param>
        /// <param name="mode">表示モード。</param>
        /// <param name="region">表示倍率と座標。</param>
        /// <param name="snapshotFile">表示している画像。</param>
        /// <param name="annotations">ピンの情報。</param>
        public MapContent(Size size, MapMode mode, MapRegion region, AssetFile snapshotFile,
            List<MapAnnotation> annotations)
            : this(false, size, mode, region, snapshotFile, annotations)
        {
        }

        /// <summary>
        /// 指定した大きさと <see cref="IsEmpty"/>、<see cref="Mode"/>、<see cref="Region"/>、<see cref="SnapshotFile"/>、<see cref="Annotations"/> でインスタンスを初期化します。
        /// </summary>
        /// <param name="isEmpty">地図ファイルに地図情報がない場合には <c>true</c>。それ以外の場合は <c>false</c>。</param>
        /// <param name="size">タイルの大きさ。</param>
        /// <param name="mode">表示モード。</param>
        /// <param name="region">表示倍率と座標。</param>
        /// <param name="snapshotFile">表示している画像。</param>
        /// <param name="annotations">ピンの情報。</param>
        public MapContent(bool isEmpty, Size size, MapMode mode, MapRegion region, AssetFile snapshotFile,
            List<MapAnnotation> annotations)
        {
            // The list is stored as passed, so the caller and this instance share it.
            _isEmpty = isEmpty;
            _mode = mode;
            _region = region;
            _size = size;
            _snapshotFile = snapshotFile;
            _annotations = annotations;
        }

        #endregion

        #region Properties

        /// <summary>
        /// タイルの大きさを取得します。
        /// </summary>
        public Size Size
        {
            get { return _size; }
        }

        /// <summary>
        /// このインスタンスの複製を返します。
        /// </summary>
        /// <returns>クローンされた <see cref="IContent"/>。</returns>
        public IContent Clone()
        {
            // The clone gets its own pin list, but the MapAnnotation objects inside are shared, so
            // edits to one pin appear in both.
            return new MapContent(_isEmpty, _size, _mode, _region, _snapshotFile,
                new List<MapAnnotation>(_annotations));
        }

        /// <summary>
        /// 表示座標とスケールの情報を取得します。
        /// </summary>
        public MapRegion Region
        {
            get { return _region; }
        }

        /// <summary>
        /// ピンの情報を取得します。
        /// </summary>
        public List<MapAnnotation> Annotations
        {
            // The list is returned directly, so callers can add or remove pins on this instance.
            get { return _annotations; }
        }

        /// <summary>
        /// 表示モードを取得します。
        /// </summary>
        public MapMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// 表示している画像を取得します。
        /// </summary>
        public AssetFile SnapshotFile
        {
            get { return _snapshotFile; }
        }

        /// <summary>
        /// コンテンツが使用しているアセットファイルを取得します。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // A missing snapshot yields an empty sequence.
                if (SnapshotFile != null)
                {
                    yield return SnapshotFile;
                }
            }
        }

        /// <summary>
        /// 地図ファイルに地図情報がない場合には <c>true</c>。それ以外の場合は <c>false</c>。
        /// </summary>
        public bool IsEmpty
        {
            get { return _isEmpty; }
        }

        #endregion
    }
}
