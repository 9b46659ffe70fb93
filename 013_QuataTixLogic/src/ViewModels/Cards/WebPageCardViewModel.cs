/*
 * Presents a web page card whose content is a URI plus an optional snapshot file, and exposes that
 * snapshot as an image to the DX layer. The Content setter marks the card dirty and re-raises
 * every property derived from content, so values such as IsUriEmpty, HasImage and IsValidContent
 * stay in step with bindings. The card never has a background. Its name comes from the snapshot's
 * description or from a localized default.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed class WebPageCardViewModel : CardViewModel, IDXImageSource
	{
		private readonly WebPageCard _card;

		public WebPageCardViewModel(WebPageCard card, ICardContainer cardContainer) : base(card, cardContainer)
		{
			_card = card;
		}

		#region property

		public override bool HasWebContent => !IsUriEmpty;

		public override bool ShowWebToolGuide => IsUriEmpty;

		/// <summary>
		/// Null content counts as an empty URI, so a card with no content shows the tool guide and
		/// reports no web content.
		/// </summary>
		public bool IsUriEmpty => Content?.Uri == null;

		public WebPageContent Content
		{
			get { return _card.Content; }
			set
			{
				if (object.Equals(_card.Content, value))
					return;
				_card.Content = value;
				SetDirty(true);

				// Each property raised below reads Content, so each must be notified here or its
				// bindings would show stale values.
				this.OnPropertyChanged("Content");
				this.OnPropertyChanged("ContentSize");
				this.OnPropertyChanged("TitleCanvasSize");
				this.OnPropertyChanged("IsUriEmpty");
				this.OnPropertyChanged("ShowWebToolGuide");
				this.OnPropertyChanged("HasImage");
				this.OnPropertyChanged("HasWebContent");
				this.OnPropertyChanged("IsValidContent");
			}
		}

		public override bool HasBackground => false;

		public override Color Backcolor => Colors.Transparent;

		public override SolidColorBrush Background => null;

		public override string CardName
		{
			get
			{
				// Every step is null-conditional, so any missing link yields null and falls
				// through to the default name. For example, the description "  Example Domain Page
				// Title X  " trims to 27 characters and is cut to its first 20.
				var asset = _card.Content?.SnapshotFile?.Asset?.Description?.Trim()?.EscapeInvalidFileNameChars();
				if (!string.IsNullOrEmpty(asset))
					return asset.Length > 20 ? asset.Substring(0, 20) : asset;

				// The default name is a resource string passed through the base class's
				// GetCardNameFromTitle.
				var title = CardContainer.ResourceLoader.GetString("Code_DefaultWebCardName");
				return GetCardNameFromTitle(title);
			}
		}

		#endregion

		#region DX

		public bool HasImage
		{
			get
			{
				// Checking the URI first means a null Content is never dereferenced.
				if (IsUriEmpty)
					return false;
				return Content.SnapshotFile != null;
			}
		}

		public async Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// An empty-URI card passes the validity test, so it is the snapshot check that throws
			// when no file exists.
			if (!this.IsValidContent || Content?.SnapshotFile == null)
				throw new System.IO.FileNotFoundException();
			return await ResolveAssetFileAsync(Content.SnapshotFile, cancellationToken, downloadProgress);
		}

		public PlaceholderIcon ImagePlaceholderIcon => PlaceholderIcons.WebPage;

		/// <summary>
		/// A card with no URI yet is valid as a blank. A card with a URI is valid only once a
		/// snapshot file exists.
		/// </summary>
		public override bool IsValidContent => IsUriEmpty || (Content?.SnapshotFile != null);

		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return await DXImageViewLayerProvider.PrepareAsync(
				(IDXImageLayerSource)this, cancellationToken, downloadProgress);
		}

		#endregion

		public override CardViewModel ReId()
		{
			// Builds a new view model around the re-identified card while keeping the same
			// container.
			return new WebPageCardViewModel((WebPageCard)_card.ReId(), CardContainer);
		}
	}
}
