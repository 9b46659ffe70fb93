/*
 * View-model for a drawn card. It exposes the content's background color and brush, and layer
 * preparation is handed to DXDrawnViewLayerProvider. When Content is null, the getters return
 * Transparent or null and the setters do nothing. A setter that changes a value marks the card
 * dirty and raises notifications for both background properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
	public sealed class DrawnCardViewModel : CardViewModel, IDXDrawnLayerSource, IBackgroundHolder
	{
		private readonly DrawnCard _card;
		public DrawnCardViewModel(DrawnCard card, ICardContainer cardContainer)
			: base(card, cardContainer)
		{
			_card = card;
		}

		public override bool ShowDrawnToolGuide
		{
			get
			{
				// The guide is shown only while the card has no content drawn gadget.
				return !this.HasContentDrawnGadget;
			}
		}

		public override string CardName
		{
			get
			{
				// The default name comes from a localized resource and is then passed through the
				// base naming helper.
				var title = this.CardContainer.ResourceLoader.GetString("Code_DefaultDrawnCardName");
				return GetCardNameFromTitle(title);
			}
		}

		public override bool HasBackground
		{
			get { return true; }
		}

		public override Color Backcolor
		{
			get
			{
				if (_card.Content == null) return Colors.Transparent;
				return _card.Content.Backcolor;
			}
		}

		public void SetBackcolor(Color color)
		{
			if (_card.Content == null) return;
			// Setting the same color again returns early, so it neither marks the card dirty nor
			// raises notifications.
			if (Equals(_card.Content.Backcolor, color)) return;
			_card.Content.Backcolor = color;
			SetDirty(true);
			// Both properties read from the same content, so bindings to either one are refreshed.
			OnPropertyChanged("Backcolor");
			OnPropertyChanged("Background");
		}

		public override SolidColorBrush Background
		{
			get
			{
				if (_card.Content == null) return null;
				return _card.Content.Background;
			}
		}

		public void SetBackground(SolidColorBrush brush)
		{
			if (_card.Content == null) return;
			if (Equals(_card.Content.Background, brush)) return;
			_card.Content.Background = brush;
			SetDirty(true);
			OnPropertyChanged("Backcolor");
			OnPropertyChanged("Background");
		}

		#region IDXDrawnLayerSource
		public override bool IsValidContent
		{
			get { return true; }
		}
		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Passes this view-model as the layer source, so the provider reads the background and
			// content through it.
			return await DXDrawnViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}
		#endregion

		public override CardViewModel ReId()
		{
			// Wraps the card's ReId result in a new view-model that shares this container, and the
			// cast assumes that result is a DrawnCard.
			return new DrawnCardViewModel((DrawnCard)_card.ReId(), this.CardContainer);
		}
	}
}
