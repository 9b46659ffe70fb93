/*
 * Pairs an asset with a frame index and a has-thumbnail flag, and acts as a map from ThumbnailSize
 * to string by passing every dictionary call to a private Dictionary that the constructor creates
 * empty. The asset, frame index and flag are fixed at construction, and only the thumbnail map
 * changes afterwards. The flag is stored exactly as given and is never checked against what the
 * map holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoNia.UI;

namespace QuataTix.Models.Assets
{
    public sealed class AssetFile
        : IDictionary<ThumbnailSize, string>
    {
        private readonly Asset _asset;
        private readonly uint _frameIndex;
        private readonly bool _hasThumbnail;
        private readonly IDictionary<ThumbnailSize, string> _thumbnails;

        public AssetFile(
            Asset asset,
            uint frameIndex,
            bool hasThumbnail)
        {
            // A null asset is refused here, so Asset is never null afterwards; the local comparer
            // reads Asset.LocalId without checking for null.
            if (asset == null)
            {
                throw new ArgumentNullException("asset");
            }
            _asset = asset;
            _frameIndex = frameIndex;
            _hasThumbnail = hasThumbnail;
            // Each instance gets its own empty map, which fills only through Add or the indexer.
            _thumbnails = new Dictionary<ThumbnailSize, string>();
        }

        public Asset Asset
        {
            get { return _asset; }
        }

        public uint FrameIndex
        {
            get { return _frameIndex; }
        }

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both walk the same pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<KeyValuePair<ThumbnailSize,string>> Members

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
            // Reports the inner map's setting, which is false for the Dictionary built in the
            // constructor.
            get { return _thumbnails.IsReadOnly; }
        }

        public IEnumerator<KeyValuePair<ThumbnailSize, string>> GetEnumerator()
        {
            return _thumbnails.GetEnumerator();
        }

        #endregion

        #region IDictionary<ThumbnailSize,string> Members

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the size already has an entry; the indexer
        /// setter replaces instead.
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
            // Reading a size with no entry throws KeyNotFoundException; TryGetValue returns false
            // instead.
            get { return _thumbnails[key]; }
            set { _thumbnails[key] = value; }
        }

        public ICollection<ThumbnailSize> Keys
        {
            get { return _thumbnails.Keys; }
        }

        public ICollection<string> Values
        {
            get { return _thumbnails.Values; }
        }

        public bool HasThumbnail
        {
            get { return _hasThumbnail; }
        }
        #endregion
    }
}
