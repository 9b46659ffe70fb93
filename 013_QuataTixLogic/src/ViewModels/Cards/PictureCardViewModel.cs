/*
 * Wraps a picture card's model for the card editor, exposes its picture content and serves its
 * image file to the DX rendering layer. Replacing Content marks the card dirty and re-raises the
 * properties that depend on it. The card has no background of its own, so the background members
 * return fixed empty values. PrepareAsync passes this object, as the image source, to
 * DXImageViewLayerProvider.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation.IO;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;


namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed class PictureCardViewModel : CardViewModel, IDXImageSource
	{
		readonly PictureCard  _card;



		/// <param name="card">ぴくちゃカードのデータ。</param>
		/// <param name="cardContainer">この ViewModel が所属するぴくちゃカードのコンテナ。</param>
		public PictureCardViewModel(PictureCard card, ICardContainer cardContainer)
			: base(card, cardContainer)
		{
			_card = card;
		}



		public PictureContent Content
		{
			get { return _card.Content; }
			set
			{
				// Setting the same content again returns early, so the card is not marked dirty
				// and no notifications fire.
				if (_card.Content == value) return;
				_card.Content = value;
				SetDirty();
				OnPropertyChanged("Content");
				// Size and validity come from the content, so they are re-announced with it.
				OnPropertyChanged("ContentSize");
				OnPropertyChanged("TitleCanvasSize");
				OnPropertyChanged("IsValidContent");
			}
		}



		public override bool HasBackground => false;
		public override Windows.UI.Color Backcolor => Windows.UI.Colors.Transparent;
		public override Windows.UI.Xaml.Media.SolidColorBrush Background => null;



		public override string CardName
		{
			get
			{
				// Each null-conditional step turns a missing description into null, which falls
				// through to the default name.
				var name = _card.Content.ImageFile.Asset.Description?.Trim()?.EscapeInvalidFileNameChars();
				// Names longer than 20 characters are cut: a 26-character description keeps its
				// first 20. A description that is empty after trimming also uses the default.
				if (!string.IsNullOrEmpty(name)) return name.Length > 20 ? name.Substring(0, 20) : name;
				var title = CardContainer.ResourceLoader.GetString("Code_DefaultPictureCardName");
				return GetCardNameFromTitle(title);
			}
		}



		public bool HasImage
		{
			get { return true; }
		}



		public async Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress)
		{
			// With no image file this throws before any file resolution is attempted.
			if (!IsValidContent) throw new FileNotFoundException();
			return await ResolveAssetFileAsync(Content.ImageFile, cancellationToken, downloadProgress);
		}



		public PlaceholderIcon ImagePlaceholderIcon => null;
		/// <summary>
		/// Valid only when both the content and its ImageFile are non-null.
		/// </summary>
		public override bool IsValidContent => Content?.ImageFile != null;



		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress)
		{
			return await DXImageViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}



		public override CardViewModel ReId()
		{
			// Builds a fresh view model over the re-identified model, in the same container.
			return new PictureCardViewModel((PictureCard)_card.ReId(), CardContainer);
		}
	}
}
