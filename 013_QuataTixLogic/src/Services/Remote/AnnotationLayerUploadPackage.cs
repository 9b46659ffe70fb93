/*
 * Keeps a canvas size and a thumbnail file for each integer index, using a set of indices to
 * decide whether a lookup succeeds. Add writes one index into all three collections in a fixed
 * order, TryGetAt checks the set before reading both dictionaries, and Count reports the set's
 * size.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using QuataTix.Logic.Models.Cards.Wrappers;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public  sealed class AnnotationLayerUploadPackage:IAnnotationLayerUploadPackage
    {
        private readonly HashSet<int> _index;
        private readonly Dictionary<int, Size> _canvasSizes;
        private readonly Dictionary<int, IStorageFile> _thumbnails;

        public AnnotationLayerUploadPackage()
        {
            _index = new HashSet<int>();
            _canvasSizes = new Dictionary<int, Size>();
            _thumbnails = new Dictionary<int,IStorageFile>();
        }

        /// <summary>
        /// A repeated index is ignored by the set but makes the first dictionary Add throw, so the
        /// existing entry is kept and the thumbnail map is never touched.
        /// </summary>
        public void Add(int index,Size canvasSize,IStorageFile thumbnail)
        {
            _index.Add(index);
            _canvasSizes.Add(index, canvasSize);
            _thumbnails.Add(index, thumbnail);
        }

        /// <summary>
        /// A missing index yields false, a default Size and a null thumbnail.
        /// </summary>
        public bool TryGetAt(int index, out Size canvasSize, out IStorageFile thumbnail)
        {
            if (!_index.Contains(index))
            {
                canvasSize = default(Size);
                thumbnail = null;
                return false;
            }

            canvasSize = _canvasSizes[index];
            thumbnail = _thumbnails[index];
            return true;
        }

        public int Count
        {
            get
            {
                return _index.Count;
            }
        }
    }
}
