using System.Collections.Generic;
using Windows.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
	/// <summary>
	/// PDFのページ。
	/// </summary>
	public sealed class PdfPageContent : IContent, IAssetHolder
	{

		/// <summary>
		/// The page index is zero-based by its name and is not checked against the page count here.
		/// </summary>
		public PdfPageContent(Size size, uint pageIndex, AssetFile pdfFile)
		{
			_size = size;
			_pageIndex = pageIndex;
			_pdfFile = pdfFile;
		}


		/// <summary>
		/// サイズ
		/// </summary>
		public Size Size
		{
			get { return _size; }
		}

		public IContent Clone()
		{
			// All fields are read-only, so the clone shares the same file reference.
			return new PdfPageContent(_size, _pageIndex, _pdfFile);
		}





		/// <summary>
		/// PDFページのインデックス
		/// </summary>
		public uint PageIndex
		{
			get
			{
				return _pageIndex;
			}
		}

		/// <summary>
		/// PDFファイル
		/// </summary>
		public AssetFile PdfFile
		{
			get
			{
				return _pdfFile;
			}
		}

		/// <summary>
		/// アセットと依存関係がある場合、反復子を取得します。
		/// </summary>
		/// <value>アセットの反復子</value>
		public IEnumerable<AssetFile> Assets
		{
			get
			{
				// With no PDF file attached there are no assets to report.
				if (PdfFile == null) yield break;
				yield return PdfFile;
			}
		}

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly uint _pageIndex;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly Size _size;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly AssetFile _pdfFile;
	}
}
