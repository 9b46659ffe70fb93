/*
 * Builds the ordered layer-factory lists that render a picture card as a thumbnail, a full image
 * or a video frame, and creates copies of the card. Each builder wraps the caller's progress
 * reporter once, then adds layers bottom to top: the picture (or a flat background colour when no
 * image is set), an optional drawn layer, an optional title, and, when asked, an optional
 * annotation layer. Thumbnail builders may restart themselves once at a larger size. The video
 * path reuses the full-image builder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;

namespace QuataTix.Models.Cards
{
	public sealed class PictureCard
		: Card<PictureContent>
	{
		public PictureCard()
		{
			// Both constructors set a default of 5 seconds, and IsDurationFixed returning false
			// leaves that value open to change.
			DurationSeconds = 5d;
		}

		public PictureCard(Guid id)
			: base(id)
		{
			DurationSeconds = 5d;
		}

		#region Overrides of Card<PictureContent>

		public override bool IsDurationFixed => false;

		public override ICard ReId()
		{
			// Builds the copy through the parameterless constructor, so Id is not passed in,
			// unlike Clone; the rest of the state comes from CopyTo.
			var card = new PictureCard();
			CopyTo(card);

			return card;
		}

		public override ICard Clone()
		{
			// Passing Id to the constructor makes the copy carry this card's Id.
			var card = new PictureCard(Id);
			CopyTo(card);

			return card;
		}

		public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// One TransferProgress wraps the caller's reporter, and every resolver call in this
			// method reports through it.
			var transferProgress = new TransferProgress(downloadProgress);

			var layerFactories = new List<IDXLayerFactory>();

			// With no image set, the bottom layer becomes a solid colour of Content.Size, so the
			// remaining layers still have a base to draw on.
			if (Content.ImageFile != null)
			{
				StorageFile storageFile =
					await
						resourceResolver.GetAssetThumbnailFileAsync(Content.ImageFile.Asset, thumbnailSize,
							Content.ImageFile.FrameIndex, cancellationToken, transferProgress);

				// Only Small thumbnails have their pixel size checked; for other sizes the file is
				// used as resolved.
				if (thumbnailSize == ThumbnailSize.Small)
				{
					var imageProperties = await storageFile.Properties.GetImagePropertiesAsync();
					if (ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height))
					{
						// The retry asks for ThumbnailSize.Medium, so the nested call never
						// re-enters this branch and recursion stops after one level. The
						// already-wrapped progress is passed on so both attempts report into one
						// TransferProgress.
						return await GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver,
							ThumbnailSize.Medium, withAnnotations, forPrinting, cancellationToken, transferProgress);
					}
				}

				// The image layer goes first, so every later layer is drawn over it.
				layerFactories.Add(new DXImageLayerFactory(storageFile, Colors.Black));
			}
			else
			{
				layerFactories.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
			}

			{
				// The bare block scopes layerFactory, so the annotation step can reuse the name. A
				// null result means there is no drawn layer and nothing is added.
				var layerFactory =
					await
						resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, DrawnGadget, DocumentPageTag,
							DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
				if (layerFactory != null)
				{
					layerFactories.Add(layerFactory);
				}
			}

			if (TitleGadget != null)
			{
				// The title font family name is looked up by resource key each time a title layer
				// is added.
				layerFactories.Add(new DXTitleLayerFactory(TitleGadget,
					resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
			}

			if (withAnnotations)
			{
				// The annotation layer is added last, above the title. Example: a card with an
				// image, a drawn layer, a title and annotations yields four factories in that
				// order.
				var layerFactory =
					await
						resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, AnnotationGadget,
							DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken,
							transferProgress);
				if (layerFactory != null)
				{
					layerFactories.Add(layerFactory);
				}
			}

			return layerFactories;
		}

		public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			var transferProgress = new TransferProgress(downloadProgress);

			var layerFactories = new List<IDXLayerFactory>();

			if (Content.ImageFile != null)
			{
				StorageFile storageFile =
					await
						resourceResolver.GetAssetThumbnailFileAsync(Content.ImageFile.Asset, thumbnailSize,
							Content.ImageFile.FrameIndex, cancellationToken, transferProgress);

				if (thumbnailSize == ThumbnailSize.Small)
				{
					var imageProperties = await storageFile.Properties.GetImagePropertiesAsync();
					if (ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height))
					{
						// When the retry runs, its list is returned in place of this call's list,
						// so the replacement layer appears only once in the result.
						return await GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver,
							ThumbnailSize.Medium, replacementDrawnLayerFactory, cancellationToken, transferProgress);
					}
				}

				layerFactories.Add(new DXImageLayerFactory(storageFile, Colors.Black));
			}
			else
			{
				layerFactories.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
			}

			// The replacement is added whether or not it is null, and this method never adds an
			// annotation layer.
			layerFactories.Add(replacementDrawnLayerFactory);

			if (TitleGadget != null)
			{
				layerFactories.Add(new DXTitleLayerFactory(TitleGadget,
					resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
			}

			return layerFactories;
		}

		public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			var transferProgress = new TransferProgress(downloadProgress);

			var layerFactories = new List<IDXLayerFactory>();

			if (Content.ImageFile != null)
			{
				// Full images use the original asset rather than a thumbnail, so no scale-up check
				// or retry is needed.
				var storageFile =
					await resourceResolver.GetAssetFileAsync(Content.ImageFile.Asset, cancellationToken, transferProgress);
				layerFactories.Add(new DXImageLayerFactory(storageFile, Colors.Black));
			}
			else
			{
				layerFactories.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
			}

			{
				var layerFactory =
					await
						resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, DrawnGadget, DocumentPageTag,
							DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
				if (layerFactory != null)
				{
					layerFactories.Add(layerFactory);
				}
			}

			if (TitleGadget != null)
			{
				layerFactories.Add(new DXTitleLayerFactory(TitleGadget,
					resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
			}

			if (withAnnotations)
			{
				var layerFactory =
					await
						resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, AnnotationGadget,
							DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken,
							transferProgress);
				if (layerFactory != null)
				{
					layerFactories.Add(layerFactory);
				}
			}

			return layerFactories;
		}

		public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
			=> await GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);

		#endregion
	}
}
