/*
 * Exposes a title card model to the UI and to the DX title renderer. The card has a background,
 * always reports valid content and takes its name from a localized default. Colour and brush
 * changes are written into the card's content, mark the card dirty and raise notifications for
 * both Backcolor and Background. With no content, those changes are ignored and the getters return
 * transparent or null.
 */
using System;
using QuataTix.Models.Cards;
using DravoNia.UI.DX;
using Windows.UI;
using Windows.UI.Xaml.Media;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// タイトルカードのビューモデルです。
	/// </summary>
	public sealed class TitleCardViewModel : CardViewModel, IDXTitleLayerSource, IBackgroundHolder
	{
		/// <summary>
		/// Concrete-typed reference to the same card the base class holds, used to reach the title
		/// content.
		/// </summary>
		private readonly TitleCard _card;

		/// <summary>
		/// タイトルカードのビューモデルの新しいインスタンスを生成します。
		/// </summary>
		/// <param name="card">生成元となるタイトルカードのモデル。</param>
		/// <param name="cardContainer">カードコンテナ。</param>
		public TitleCardViewModel(TitleCard card, ICardContainer cardContainer) : base(card, cardContainer)
		{
			_card = card;
		}

		/// <summary>
		/// タイトルツールガイドグラフを表示するべきかどうかを取得します。
		/// </summary>
		public override bool ShowTitleToolGuide => TitleGadget.HasNoText;

		/// <summary>
		/// このカードが背景を持つかどうかを取得します。
		/// </summary>
		public override bool HasBackground => true;

		/// <summary>
		/// カードの名前を取得します。
		/// </summary>
		public override string CardName
		{
			get
			{
				// No content text is consulted here, so the name always derives from the localized
				// default title.
				var defaultCardTitle = CardContainer.ResourceLoader.GetString("Code_DefaultTitleCardName");
				return GetCardNameFromTitle(defaultCardTitle);
			}
		}

		/// <summary>
		/// バックカラーを取得します。
		/// </summary>
		public override Color Backcolor => _card.Content == null ? Colors.Transparent : _card.Content.Backcolor;

		/// <summary>
		/// バックグラウンドのブラシのバックカラーを設定します。
		/// </summary>
		public void SetBackcolor(Color color)
		{
			// A card without content has nowhere to store the colour, so the call does nothing and
			// nothing is marked dirty.
			if (_card.Content == null) return;
			if (Equals(_card.Content.Backcolor, color)) return;
			_card.Content.Backcolor = color;
			SetDirty(true);
			// Both properties are raised because bindings may read either the colour or the brush;
			// SetBackground raises the same pair.
			OnPropertyChanged(nameof(Backcolor));
			OnPropertyChanged(nameof(Background));
		}

		/// <summary>
		/// バックグラウンドを取得します。
		/// </summary>
		public override SolidColorBrush Background => _card.Content?.Background;

		/// <summary>
		/// バックグラウンドのブラシを設定します。
		/// </summary>
		public void SetBackground(SolidColorBrush brush)
		{
			if (_card.Content == null) return;
			// An equal brush returns early, so reassigning the current brush neither dirties the
			// card nor notifies.
			if (Equals(_card.Content.Background, brush)) return;
			_card.Content.Background = brush;
			SetDirty(true);
			OnPropertyChanged(nameof(Backcolor));
			OnPropertyChanged(nameof(Background));
		}

		/// <summary>
		/// カードのコンテンツが有効かどうかを取得します。
		/// </summary>
		public override bool IsValidContent => true;

		/// <summary>
		/// カードのビューアを表示するために必要最小限の準備をします。
		/// <para>タイトルレイヤを作成します。</para>
		/// </summary>
		/// <param name="cancellationToken">中止を要求するキャンセル通知を伝達するためのトークン。</param>
		/// <param name="downloadProgress">リモートデータが未ダウンロードの場合、ダウンロードに伴う進捗状態を通知するプロバイダ。</param>
		/// <returns>リソースの準備を表す、開始されたタスク。</returns>
		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// The view model itself is the IDXTitleLayerSource passed to the title layer provider.
			return await DXTitleViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}

		public override CardViewModel ReId()
		{
			// The cast requires TitleCard.ReId to return a TitleCard; the new view model stays in
			// the same container.
			return new TitleCardViewModel((TitleCard)_card.ReId(), CardContainer);
		}
	}
}
