/*
 * Caches one BitmapImage per MipmapLevel. The Level100 image is held by a strong reference and
 * stays alive as long as the cache does. Every other level is held through a WeakReference, so the
 * garbage collector may reclaim it, after which Restore reports it missing and removes the dead
 * entry. Timestamp records when the current contents were started, and Clear replaces it while
 * dropping every entry at once. Enumeration yields Level100 first, if set, then each weak entry
 * whose image is still alive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards.Imaging;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.Models.Cards.Imaging
{
    /// <summary>
    /// <see cref="BitmapImage"/> をレベル別に保持するミップマップのキャッシュを表します。
    /// </summary>
    public sealed class MipmapCache : IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>>
    {
        #region Fields

        /// <summary>
        /// Count of MipmapLevel values, computed once and used only as the dictionary's initial
        /// capacity.
        /// </summary>
        private static readonly int LevelCount = Enum.GetValues(typeof(MipmapLevel)).Length;

        private readonly Dictionary<MipmapLevel, WeakReference<BitmapImage>> _cacheOver100;
        private DateTime _timestamp;
        /// <summary>
        /// Strong reference, so this image is not collected while the cache holds it.
        /// </summary>
        private BitmapImage _cache100;

        #endregion

        #region Constructors

        /// <summary>
        /// 指定した年月日時を基準にインスタンスを初期化します。
        /// </summary>
        /// <param name="timestamp">キャッシュの作成時刻を表す <see cref="DateTime"/> 構造体。</param>
        public MipmapCache(DateTime timestamp)
        {
            _timestamp = timestamp;
            _cacheOver100 = new Dictionary<MipmapLevel, WeakReference<BitmapImage>>(LevelCount);
        }

        #endregion

        #region Methods

        /// <summary>
        /// キャッシュをクリアし、作成時刻を更新します。
        /// </summary>
        /// <param name="timestamp">キャッシュの作成時刻を表す <see cref="DateTime"/> 構造体。</param>
        public void Clear(DateTime timestamp)
        {
            _timestamp = timestamp;
            _cacheOver100.Clear();
            _cache100 = null;
        }

        /// <summary>
        /// キャッシュの作成時刻を取得します。
        /// </summary>
        public DateTime Timestamp
        {
            get { return _timestamp; }
        }

        /// <summary>
        /// キャッシュから指定したレベルの画像を復元します。
        /// </summary>
        /// <param name="level">復元する画像のレベル。</param>
        /// <returns>キャッシュに指定したレベルの画像が存在した場合は、その画像を表す <see cref="BitmapImage"/> オブジェクト。キャッシュに指定したレベルの画像が存在しない場合は <c>null</c>。</returns>
        public BitmapImage Restore(MipmapLevel level)
        {
            // Level100 never goes into the dictionary; the result is null when nothing was stored
            // for it.
            if (level == MipmapLevel.Level100)
            {
                return _cache100;
            }

            WeakReference<BitmapImage> reference;
            if (!_cacheOver100.TryGetValue(level, out reference))
            {
                return null;
            }

            BitmapImage image;
            // The target has been collected, so the dead entry is removed and the level is
            // reported as missing.
            if (!reference.TryGetTarget(out image))
            {
                // GC済み弱参照を削除
                _cacheOver100.Remove(level);
                return null;
            }

            return image;
        }

        /// <summary>
        /// 指定したレベルの画像を格納します。
        /// </summary>
        /// <param name="level">格納する画像のレベル。</param>
        /// <param name="image">格納する画像を表す <see cref="BitmapImage"/> オブジェクト。</param>
        public void Store(MipmapLevel level, BitmapImage image)
        {
            if (level == MipmapLevel.Level100)
            {
                // Storing null here clears the Level100 image.
                _cache100 = image;
                return;
            }

            // Replaces any earlier reference for the level; the image itself is held only weakly.
            _cacheOver100[level] = new WeakReference<BitmapImage>(image);
        }

        /// <summary>
        /// キャッシュされている <see cref="BitmapImage"/> 画像の列挙子を返します。
        /// </summary>
        /// <returns><see cref="KeyValuePair{TKey, TValue}"/> を要素として持つ <see cref="IEnumerator{T}"/> オブジェクト。</returns>
        public IEnumerator<KeyValuePair<MipmapLevel, BitmapImage>> GetEnumerator()
        {
            if (_cache100 != null)
            {
                yield return new KeyValuePair<MipmapLevel, BitmapImage>(MipmapLevel.Level100, _cache100);
            }

            foreach (var pair in _cacheOver100)
            {
                BitmapImage viewer;
                // Collected entries are skipped here but, unlike in Restore, not removed.
                if (pair.Value.TryGetTarget(out viewer))
                {
                    yield return new KeyValuePair<MipmapLevel, BitmapImage>(pair.Key, viewer);
                }
            }
        }

        /// <summary>
        /// The non-generic form forwards to the typed enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
