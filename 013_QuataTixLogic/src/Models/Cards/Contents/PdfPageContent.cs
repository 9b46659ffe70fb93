/*
 * Holds one page of a PDF as immutable content: the size, page index and PDF AssetFile are fixed
 * by the constructor and only read afterwards. Clone builds a new instance from the same three
 * values, so the copy refers to the same AssetFile object. Assets yields that file when it is set,
 * which lets callers collect the files a content depends on.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
	/// <summary>
	/// コンテンツとしてPDFの1ページを扱う。
    /// ## Notice ##<br/>
    /// Immutable type
	/// </summary>
	public sealed class PdfPageContent : IContent, IAssetHolder
    {
        private readonly uint _pageIndex;

        private readonly Size _size;

        private readonly AssetFile _pdfFile;

        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <param name="pageIndex">ページのインデックス</param>
        /// <param name="pdfFile">pdfのアセットファイル</param>
        public PdfPageContent(Size size, uint pageIndex, AssetFile pdfFile)
        {
            _size       = size;
            _pageIndex  = pageIndex;
            _pdfFile    = pdfFile;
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
            return new PdfPageContent(_size, _pageIndex, _pdfFile);
        }

		/// <summary>
		/// 扱うページのインデックスを取得する。
		/// </summary>
        public uint PageIndex
        {
            get { return _pageIndex; }
        }

		/// <summary>
		/// 扱うpdfファイルを取得する。
		/// </summary>
        public AssetFile PdfFile
        {
            get { return _pdfFile; }
        }

        /// <summary>
        /// 扱っているアセットファイルを列挙する。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // A null PDF file yields an empty sequence rather than a null element.
                if (PdfFile != null)
                {
                    yield return PdfFile;
                }
            }
        }
    }
}
