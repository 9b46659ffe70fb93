/*
 * Records a canvas size and a thumbnail file for each layer index, so that a later layer exchange
 * can look them up by index. Add writes the index into a set and the two values into dictionaries
 * keyed by that same index. TryGetAt checks the set first and reads both dictionaries only when
 * the index is present, and Count reports the size of the set.
 */
using System;
using System.Collections.Generic;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// レイヤ交換のためのセッションクラスです。
    /// </summary>
    public sealed class AnnotationLayerUploadPackage :
        IAnnotationLayerUploadPackage
    {
        /// <summary>
        /// This is the membership set that TryGetAt checks before it indexes either dictionary, and
        /// Add keeps both dictionaries keyed by every index it holds.
        /// </summary>
        private readonly HashSet<int> _index;
        private readonly Dictionary<int, Windows.Foundation.Size> _canvasSizes;
        private readonly Dictionary<int, Windows.Storage.IStorageFile> _thumbnails;

        /// <summary>
        /// <see cref="AnnotationLayerUploadPackage"/>クラスのインスタンスを初期化します。
        /// </summary>
        public AnnotationLayerUploadPackage()
        {
            _index = new HashSet<int>();
            _canvasSizes = new Dictionary<int, Windows.Foundation.Size>();
            _thumbnails = new Dictionary<int, Windows.Storage.IStorageFile>();
        }

        #region メソッド

        /// <summary>
        /// 後の操作に指定されたインデックスを記録しておきます。
        /// </summary>
        public void Add(int index,
            Windows.Foundation.Size canvasSize, Windows.Storage.IStorageFile thumbnail)
        {
            // A repeated index is not rejected here, because HashSet.Add just returns false, but
            // the dictionary Add below then throws ArgumentException, so the first stored size and
            // thumbnail stay in place.
            _index.Add(index);
            _canvasSizes.Add(index, canvasSize);
            // A null thumbnail can be stored, and TryGetAt then returns true with a null
            // thumbnail.
            _thumbnails.Add(index, thumbnail);
        }

        /// <summary>
        /// 記録されているインデックスからレイヤ交換時に必要な情報を抽出します。
        /// </summary>
        /// <param name="index">対象となるインデックス。</param>
        /// <param name="canvasSize">コンテンツキャンバスのサイズ。</param>
        /// <param name="thumbnail">レイヤ交換に同封するサムネイルファイル。
        /// 存在しない場合は<c>null</c>。</param>
        /// <returns>指定されたインデックスが記録されている場合に<c>true</c>。
        /// それ以外の場合は<c>false</c>。</returns>
        public bool TryGetAt(int index,
            out Windows.Foundation.Size canvasSize,
            out Windows.Storage.IStorageFile thumbnail)
        {
            if (!_index.Contains(index))
            {
                // Out parameters must be set on every path, so an index that was never added
                // yields a zero size and a null thumbnail.
                canvasSize = default(Windows.Foundation.Size);
                thumbnail = null;
                return false;
            }

            canvasSize = _canvasSizes[index];
            thumbnail = _thumbnails[index];
            return true;
        }

        /// <summary>
        /// 記録されているインデックス件数を取得します。
        /// </summary>
        public int Count => _index.Count;

        #endregion
    }
}
