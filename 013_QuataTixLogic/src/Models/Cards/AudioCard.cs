/*
 * Builds the layer factory lists used to render an audio card as a thumbnail, a full-size image or
 * a video frame. Each list is built in the same order: the content's background colour, an
 * optional title layer, the drawn layer, and the annotation layer when asked for. Drawn and
 * annotation layers come from the resolver and are skipped when it returns null. The video path
 * reuses the image path with forPrinting set to true.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.Models.Cards
{
	public sealed class AudioCard : Card<AudioContent>
	{

		public AudioCard() { }
		public AudioCard(Guid id)
			: base(id) { }


		/// <summary>
		/// Always true, whatever the content holds.
		/// </summary>
		public override bool IsDurationFixed { get { return true; } }


		// インスタンス複製

		public override ICard ReId()
		{
			// The parameterless constructor is used and this.Id is not passed, which is what
			// separates ReId from Clone; CopyTo then fills in the rest of the state.
			var card = new AudioCard();
			this.CopyTo(card);
			return card;
		}
		public override ICard Clone()
		{
			// Passes this.Id so the copy keeps this card's Id.
			var card = new AudioCard(this.Id);
			this.CopyTo(card);
			return card;
		}


		// Dx画像変換

		// サムネイル
		public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// One TransferProgress wraps downloadProgress and is shared by both resolver calls
			// below.
			var transferProgress = new TransferProgress(downloadProgress);

			// Layers are returned in the order they are added here, with the background colour
			// first.
			var layerFactories = new List<IDXLayerFactory>();
			// ベースカラー
			layerFactories.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));
			// タイトルゲージ
			if (this.TitleGadget != null)
				layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));
			// 描き込みゲージ
			var drawnThumbnailLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
			// A null result from the resolver means there is no drawn layer, and it is left out.
			if (drawnThumbnailLayerFactory != null)
				layerFactories.Add(drawnThumbnailLayerFactory);

			// サムネイルに注釈を合成する場合
			if (withAnnotations)
			{
				// Uses the same page tag as the drawn layer, but reads AnnotationGadget with the
				// AnnotationLayer type.
				var annotationThumbnailLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
				if (annotationThumbnailLayerFactory != null)
					layerFactories.Add(annotationThumbnailLayerFactory);
			}
			return layerFactories;
		}
		// サムネイル(再描画、ただし注釈なしで)
		public override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{

			// Nothing is resolved or awaited here. The caller's factory takes the drawn slot and
			// is added as given, and annotations are never added.
			var layerFactories = new List<IDXLayerFactory>();
			// ベースカラー
			layerFactories.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));
			// タイトルゲージ
			if (this.TitleGadget != null)
				layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));
			// 描き込みゲージ
			layerFactories.Add(replacementDrawnLayerFactory);

			// Wraps the list in a completed task because no work was awaited.
			return Task.FromResult<IEnumerable<IDXLayerFactory>>(layerFactories);
		}
		// 画像付加用
		public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			var transferProgress = new TransferProgress(downloadProgress);
			var layerFactories = new List<IDXLayerFactory>();
			// ベースカラー
			layerFactories.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));
			// タイトルゲージ
			if (this.TitleGadget != null)
				layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));
			// 描き込みゲージ
			var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
			if (drawnLayerFactory != null)
				layerFactories.Add(drawnLayerFactory);
			// If withAnnotations is false, only the background, title and drawn layers are
			// returned.
			if (withAnnotations)
			{
				var annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
				if (annotationLayerFactory != null)
					layerFactories.Add(annotationLayerFactory);
			}
			return layerFactories;
		}

		// 動画付加用
		public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// forPrinting is always passed as true for video frames.
			return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
		}
	}
}
