/*
 * Pairs an Asset with a frame index and a thumbnail flag, and also acts as a dictionary from
 * ThumbnailSize to string. Every dictionary member forwards to one private Dictionary that the
 * constructor creates empty, so a new instance starts with Count 0 and entries are added
 * afterwards through Add or the indexer. Asset, FrameIndex and HasThumbnail are set once in the
 * constructor and cannot be changed from outside, while the dictionary contents stay mutable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoNia.UI;

namespace QuataTix.Logic.Models.Assets
{
	/// <summary>
	/// アセットを表わす。
	/// </summary>
	public sealed class AssetFile : IDictionary<ThumbnailSize, string>
	{
		/// <summary>
		/// アセットを取得する。
		/// </summary>
        public Asset Asset { get; private set; }

		/// <summary>
		/// フレームのインデックスを取得する。
		/// </summary>
        public uint FrameIndex { get; private set; }


		/// <summary>
		/// サムネイルがあるかどうかを取得する。
        /// アセットの種類が画像の場合は、サムネイルの有無ではなく、画像ファイルの有無を表わす。
		/// </summary>
        public bool HasThumbnail { get; private set; }


        /// <summary>
        /// サムネイル画像とサイズで関連付けた辞書。
        /// </summary>
        private readonly IDictionary<ThumbnailSize, string> _thumbnails;

        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="asset">アセット</param>
        /// <param name="frameIndex">フレームのインデックス</param>
        /// <param name="hasThumbnail">サムネイルがあるかどうか</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="asset"/>が<see langword="null"/>の場合</exception>
        public AssetFile(Asset asset, uint frameIndex, bool hasThumbnail)
        {
            // A null asset is rejected here, because LocalAssetFileEqualityComparer reads
            // Asset.LocalId directly.
            if (asset == null)
            {
                throw new ArgumentNullException("asset");
            }
            this.Asset = asset;
            this.FrameIndex = frameIndex;
            this.HasThumbnail = hasThumbnail;

            // Each AssetFile owns its own dictionary, and no other instance shares it.
            this._thumbnails = new Dictionary<ThumbnailSize, string>();
        }

        public IEnumerator<KeyValuePair<ThumbnailSize, string>> GetEnumerator()
        {
            return _thumbnails.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// This follows Dictionary's pair-based Add, so a size that is already present throws
        /// ArgumentException.
        /// </summary>
        public void Add(KeyValuePair<ThumbnailSize, string> item)
        {
            _thumbnails.Add(item);
        }

        public void Clear()
        {
            _thumbnails.Clear();
        }

        public bool Contains(KeyValuePair<ThumbnailSize, string> item)
        {
            return _thumbnails.Contains(item);
        }

        public void CopyTo(KeyValuePair<ThumbnailSize, string>[] array, int arrayIndex)
        {
            _thumbnails.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// An entry is removed only when both the size and the stored string match. Use Remove(key)
        /// to drop an entry by size alone.
        /// </summary>
        public bool Remove(KeyValuePair<ThumbnailSize, string> item)
        {
            return _thumbnails.Remove(item);
        }

        public int Count
        {
            get { return _thumbnails.Count; }
        }

        public bool IsReadOnly
        {
            // This is always false for the Dictionary created in the constructor.
            get { return _thumbnails.IsReadOnly; }
        }

        /// <summary>
        /// A duplicate size throws ArgumentException, whereas the indexer setter overwrites the
        /// existing entry.
        /// </summary>
        public void Add(ThumbnailSize key, string value)
        {
            _thumbnails.Add(key, value);
        }

        public bool ContainsKey(ThumbnailSize key)
        {
            return _thumbnails.ContainsKey(key);
        }

        public bool Remove(ThumbnailSize key)
        {
            return _thumbnails.Remove(key);
        }

        public bool TryGetValue(ThumbnailSize key, out string value)
        {
            return _thumbnails.TryGetValue(key, out value);
        }

        public string this[ThumbnailSize key]
        {
            // A missing size throws KeyNotFoundException. TryGetValue avoids the exception.
            get { return _thumbnails[key]; }
            set { _thumbnails[key] = value; }
        }

        public ICollection<ThumbnailSize> Keys
        {
            // This is the underlying dictionary's live key view, so later additions and removals
            // show through it.
            get { return _thumbnails.Keys; }
        }

        public ICollection<string> Values
        {
            get { return _thumbnails.Values; }
        }
    }
}
