/*
 * Holds a picture as immutable content: a size and the image AssetFile, both fixed at
 * construction. Clone returns a new object with the same size and the same AssetFile reference, so
 * thumbnails added to that file are seen through both copies.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
    /// <summary>
    /// コンテンツとして画像を扱う。
    /// ## Notice ##<br/>
    /// Immutable type
    /// </summary>
    public sealed class PictureContent : IContent, IAssetHolder
    {
        private readonly AssetFile _imageFile;

        private readonly Size _size;

        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <param name="imageFile">画像資源のローカルストレージ上のパス</param>
        public PictureContent(Size size, AssetFile imageFile)
        {
            _size       = size;
            _imageFile  = imageFile;
        }

        /// <summary>
        /// サイズを取得する。
        /// </summary>
        public Size Size
        {
            get { return _size; }
        }

        public IContent Clone()
        {
            return new PictureContent(_size, _imageFile);
        }

        /// <summary>
        /// 画像の資源ファイルを取得する。
        /// </summary>
        public AssetFile ImageFile
        {
            get { return _imageFile; }
        }

        /// <summary>
        /// 扱っているアセットファイルを列挙する。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // Yields zero or one file. When no image file was given, nothing is yielded, so
                // callers that enumerate never see null.
                if (ImageFile != null)
                {
                    yield return ImageFile;
                }
            }
        }
    }
}
