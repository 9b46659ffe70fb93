using System.Collections.Generic;
using Windows.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
	/// <summary>
	/// 画像ファイルの画面内容。
	/// </summary>
	public sealed class PictureContent : IContent, IAssetHolder
	{

		/// <summary>
		/// Immutable; the size and image file are fixed when the content is created.
		/// </summary>
		public PictureContent(Size size, AssetFile imageFile)
		{
			_size = size;
			_imageFile = imageFile;
		}


		/// <summary>
		/// サイズ
		/// </summary>
		/// <value>サイズ</value>
		public Size Size
		{
			get { return _size; }
		}

		public IContent Clone()
		{
			// The file reference is shared and only the wrapper object is new.
			return new PictureContent(_size, _imageFile);
		}


		/// <summary>
		/// 画像ファイル
		/// </summary>
		public AssetFile ImageFile
		{
			get
			{
				return _imageFile;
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
				// Yields nothing when there is no image, rather than yielding a null item.
				if (ImageFile==null) yield break;
				yield return ImageFile;
			}
		}

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly AssetFile _imageFile;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly Size _size;
	}
}
