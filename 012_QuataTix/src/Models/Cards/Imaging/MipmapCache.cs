/*
 * Caches decoded bitmaps of one image at several mipmap levels, tagged with the time the image was
 * loaded. The Level100 bitmap is held strongly, while every other level is held through a weak
 * reference, so the garbage collector may drop those and Restore then returns null. Clear empties
 * all levels and records a new timestamp. Enumeration yields Level100 first, if present, and then
 * only the other levels whose bitmaps are still alive.
 */
namespace QuataTix.Models.Cards.Imaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Windows.UI.Xaml.Media.Imaging;
    using DravoNia.UI;

    /// <summary>
    /// 低解像度から段階的に指定するための画像キャッシュを表します。
    /// </summary>
    public sealed class MipmapCache : IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>>
    {
        /// <summary>最新の更新を表すインスタンスを取得します。</summary>
        private DateTime _timestamp;

        /// <summary>ダウンサンプリング画像を取得します。</summary>
        private readonly Dictionary<MipmapLevel, WeakReference<BitmapImage>> _cacheOver100;

        /// <summary>等倍画像を取得 / 設定します。</summary>
        private BitmapImage _cache100;

        /// <summary>設定可能なレベルの合計を取得します。</summary>
        private static readonly int LevelCount = Enum.GetValues(typeof(MipmapLevel)).Length;

        /// <summary>
        /// MipmapCache クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="timestamp">指定された画像を読み込んだ時刻。</param>
        public MipmapCache(DateTime timestamp)
        {
            _timestamp = timestamp;
            // The capacity is the number of MipmapLevel values, enough for every level, although
            // Level100 is never put in the dictionary.
            _cacheOver100 = new Dictionary<MipmapLevel, WeakReference<BitmapImage>>(LevelCount);
        }

        /// <summary>
        /// すべてのレベルのキャッシュを削除します。
        /// </summary>
        /// <param name="timestamp">指定された画像を読み込んだ時刻。</param>
        public void Clear(DateTime timestamp)
        {
            _timestamp = timestamp;
            _cacheOver100.Clear();
            // Dropping the strong reference lets the full-size bitmap be collected as well.
            _cache100 = null;
        }

        /// <summary>
        /// このキャッシュに登録されている画像の作成時刻を取得します。
        /// </summary>
        public DateTime Timestamp { get { return _timestamp; } }

        /// <summary>
        /// 指定されたレベルのダウンサンプリングされた画像を取得します。
        /// この値が null の場合、そのレベルで保存された画像はありません。
        /// </summary>
        /// <param name="level">参照するレベル。</param>
        /// <returns>画像。</returns>
        public BitmapImage Restore(MipmapLevel level)
        {
            // Level100 is read from its strong field, so it is null only if nothing was stored or
            // Clear was called.
            if (level == MipmapLevel.Level100)
            {
                return _cache100;
            }
            else
            {
                WeakReference<BitmapImage> weakReference;
                if (!_cacheOver100.TryGetValue(level, out weakReference))
                {
                    return null;
                }

                BitmapImage target;
                if (!weakReference.TryGetTarget(out target))
                {
                    // The entry of a collected bitmap is removed, so later lookups of that level
                    // take the missing-key path.
                    _cacheOver100.Remove(level);
                    return null;
                }
                return target;
            }
        }

        /// <summary>
        /// 指定されたレベルの画像を保存します。
        /// </summary>
        /// <param name="level">設定するレベル。</param>
        /// <param name="image">保存する画像。</param>
        public void Store(MipmapLevel level, BitmapImage image)
        {
            if (level == MipmapLevel.Level100)
            {
                // Level100 stays alive until it is replaced or cleared. Storing null here removes
                // it.
                _cache100 = image;
            }
            else
            {
                // Replaces any earlier weak reference for this level. The cache itself does not
                // keep the bitmap alive.
                _cacheOver100[level] = new WeakReference<BitmapImage>(image);
            }
        }

        /// <summary>
        /// インスタンスに対して反復処理を実行できる列挙子を返します。
        /// </summary>
        /// <returns>IEnumerator オブジェクト。</returns>
        public IEnumerator<KeyValuePair<MipmapLevel, BitmapImage>> GetEnumerator()
        {
            if (_cache100 != null)
            {
                yield return new KeyValuePair<MipmapLevel, BitmapImage>(MipmapLevel.Level100, _cache100);
            }

            foreach (var pair in _cacheOver100)
            {
                BitmapImage target;
                // Dead references are skipped here but, unlike in Restore, not removed, because
                // the dictionary must not change while it is being enumerated.
                if (pair.Value.TryGetTarget(out target))
                {
                    yield return new KeyValuePair<MipmapLevel, BitmapImage>(pair.Key, target);
                }
            }
        }

        /// <summary>
        /// コレクションを反復処理する列挙子を返します。
        /// </summary>
        /// <returns>コレクションを反復処理する列挙子。</returns>
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
