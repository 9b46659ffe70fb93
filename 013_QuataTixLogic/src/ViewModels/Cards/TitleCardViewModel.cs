/*
 * Wraps a title card's model and is the card type here that keeps its own background, a color and
 * a brush stored on the card's content. Each background setter does nothing when there is no
 * content or the value is unchanged. Otherwise it writes the content, marks the card dirty and
 * raises both Backcolor and Background, so bindings to either re-read the content. The card always
 * reports valid content, and PrepareAsync hands this object to DXTitleViewLayerProvider.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;


namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed class TitleCardViewModel : CardViewModel, IDXTitleSource, IBackgroundHolder,IDXTitleLayerSource
	{
		readonly TitleCard _card;



		/// <param name="card">たいとるカードのデータ。</param>
		/// <param name="cardContainer">この ViewModel が所属するたいとるカードのコンテナ。</param>
		public TitleCardViewModel(TitleCard card, ICardContainer cardContainer)
			: base(card, cardContainer)
		{
			_card = card;
		}



		/// <summary>
		/// The tool guide shows only while the title gadget has no text.
		/// </summary>
		public override bool ShowTitleToolGuide => TitleGadget.HasNoText;
		public override bool HasBackground => true;



		public override string CardName
		{
			get
			{
				// Unlike picture and video cards, the name always comes from the localized default
				// title.
				var title = CardContainer.ResourceLoader.GetString("Code_DefaultTitleCardName");
				return GetCardNameFromTitle(title);

			}
		}


		// たいとるカードは空っぽでも _card.Content==null にはならないことになっているので null チェックは不要だと思うが念の為に入れておく。
		public override Windows.UI.Color Backcolor => _card.Content?.Backcolor ?? Windows.UI.Colors.Transparent;
		/// <summary>
		/// Silently ignored when the card has no content.
		/// </summary>
		public void SetBackcolor(Windows.UI.Color color)
		{
			if (_card.Content == null) return;
			if (_card.Content.Backcolor == color) return;
			_card.Content.Backcolor = color;
			SetDirty();
			OnPropertyChanged("Backcolor");
			OnPropertyChanged("Background");
		}



		public override SolidColorBrush Background => _card.Content?.Background;
		public void SetBackground(SolidColorBrush brush)
		{
			if (_card.Content == null) return;
			// This compares the brush reference, not its color, so a new brush with the same color
			// still counts as a change.
			if (_card.Content.Background == brush) return;
			_card.Content.Background = brush;
			SetDirty();
			OnPropertyChanged("Backcolor");
			OnPropertyChanged("Background");
		}



		/// <summary>
		/// Always valid, even for an empty title card, so it never has to wait on a file.
		/// </summary>
		public override bool IsValidContent => true;



		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress)
		{
			return await DXTitleViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}



		public override CardViewModel ReId()
		{
			return new TitleCardViewModel((TitleCard)_card.ReId(), CardContainer);
		}
	}
}
