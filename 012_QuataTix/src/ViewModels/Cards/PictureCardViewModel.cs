/*
 * Exposes a picture card model to the UI and to the DX image renderer. Reads and writes go
 * straight through to the wrapped PictureCard. Replacing its content marks the card dirty and
 * refreshes the size and validity properties that bindings read. The view model hands itself to
 * the image layer provider as the IDXImageLayerSource. The image file is fetched through the base
 * ResolveAssetFileAsync, and only when the content holds an image file.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Remote;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// 画像カードのビューモデルです。
	/// </summary>
	public sealed class PictureCardViewModel : CardViewModel, IDXImageLayerSource
	{
		/// <summary>
		/// Same instance the base class receives, kept with its concrete type so the picture
		/// content can be reached without casting.
		/// </summary>
		private readonly PictureCard _card;

		/// <summary>
		/// 画像カードのビューモデルの新しいインスタンスを生成します。
		/// </summary>
		/// <param name="card">生成元となる画像カードのモデル。</param>
		/// <param name="cardContainer">カードコンテナ。</param>
		public PictureCardViewModel(PictureCard card, ICardContainer cardContainer) : base(card, cardContainer)
		{
			_card = card;
		}

		/// <summary>
		/// カードのコンテンツを取得または設定します。
		/// </summary>
		public PictureContent Content
		{
			get { return _card.Content; }
			set
			{
				// Skipping an equal value keeps the card from being marked dirty and avoids
				// redundant notifications when the same content is assigned again.
				if (Equals(_card.Content, value)) return;
				_card.Content = value;
				SetDirty(true);
				OnPropertyChanged();
				// ContentSize, TitleCanvasSize and IsValidContent are raised too, so views bound
				// to them refresh after the content is swapped; IsValidContent reads Content
				// directly.
				OnPropertyChanged(nameof(ContentSize));
				OnPropertyChanged(nameof(TitleCanvasSize));
				OnPropertyChanged(nameof(IsValidContent));
			}
		}

		/// <summary>
		/// このカードが背景を持つかどうかを取得します。
		/// </summary>
		public override bool HasBackground => false;

		/// <summary>
		/// バックカラーを取得します。
		/// </summary>
		public override Color Backcolor => Colors.Transparent;

		/// <summary>
		/// バックグラウンドを取得します。
		/// </summary>
		public override SolidColorBrush Background => null;

		/// <summary>
		/// カードの名前を取得します。
		/// </summary>
		public override string CardName
		{
			get
			{
				// 説明文から名前を作ります。
				// 説明文が空の場合は、あらかじめ決められた文字列からカード名を作ります。
				var desc = _card.Content.ImageFile.Asset.Description?.Trim().EscapeInvalidFileNameChars();
				// A description that is null, or empty after trimming and escaping, falls back to
				// the localized default name.
				if (!string.IsNullOrEmpty(desc))
				{
					// Names are capped at 20 characters; for example, a 32-character description
					// keeps only its first 20.
					return desc.Length <= 20 ? desc : desc.Substring(0, 20);
				}
				var defaultCardTitle = CardContainer.ResourceLoader.GetString("Code_DefaultPictureCardName");
				return GetCardNameFromTitle(defaultCardTitle);
			}
		}

		/// <summary>
		/// 画像が存在するかどうかを返します。
		/// </summary>
		public bool HasImage => true;

		/// <summary>
		/// カードの描画用の画像ファイルを取得します。
		/// </summary>
		/// <param name="cancellationToken">中止を要求するキャンセル通知を伝達するためのトークン。</param>
		/// <param name="downloadProgress">カードの画像が未ダウンロードの場合、ダウンロードに伴う進捗状態を通知するプロバイダ。</param>
		/// <returns>コンテンツを含むファイルの操作を表す、開始されたタスク。</returns>
		public async Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Without content or an image file there is nothing to resolve, so
			// FileNotFoundException is thrown instead of calling the resolver.
			if (!IsValidContent)
			{
				throw new FileNotFoundException();
			}
			return await ResolveAssetFileAsync(Content.ImageFile, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// カードのイメージのプレースホルダ表示用アイコンを取得します。
		/// </summary>
		public PlaceholderIcon ImagePlaceholderIcon => null;

		/// <summary>
		/// カードのコンテンツが有効かどうかを取得します。
		/// </summary>
		public override bool IsValidContent => Content?.ImageFile != null;

		/// <summary>
		/// カードのビューアを表示するために必要最小限の準備をします。
		/// <para>画像コンテンツを読み込みます。</para>
		/// </summary>
		/// <param name="cancellationToken">中止を要求するキャンセル通知を伝達するためのトークン。</param>
		/// <param name="downloadProgress">リモートデータが未ダウンロードの場合、ダウンロードに伴う進捗状態を通知するプロバイダ。</param>
		/// <returns>リソースの準備を表す、開始されたタスク。</returns>
		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// 画像レイヤを作成
			var imageLayer = await DXImageViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);

			return imageLayer;
		}

		public override CardViewModel ReId()
		{
			// Wraps the re-identified card in a new view model in the same container; the cast
			// throws InvalidCastException if ReId returns something other than a PictureCard.
			return new PictureCardViewModel((PictureCard)_card.ReId(), CardContainer);
		}
	}
}
