/*
 * Builds the layer provider for a title view: a solid colour background layer bound to the source,
 * no video, and drawn, annotation and narration data loaded once up front. Instances come only
 * from PrepareAsync. For invalid content it falls back to the invalid-content provider; otherwise
 * it loads the data in order before calling the private constructor.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNiaDX;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.DX 
{
	/// <summary>
	/// タイトルビュー用レイヤープロバイダです。
	/// </summary>
	public sealed class DXTitleViewLayerProvider : DXViewLayerProvider<IDXTitleLayerSource> 
	{
		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		/// <param name="source">レイヤーのコンテンツのデータソースです。</param>
		/// <param name="narrationFile">ナレーションファイルです。</param>
		/// <param name="drawnDataProvider">描画データプロバイダです。</param>
		/// <param name="annotationDataProvider">注釈データプロバイダです。</param>
		private DXTitleViewLayerProvider(IDXTitleLayerSource source, NarrationFile narrationFile,
			IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider) : 
			base(source, narrationFile, drawnDataProvider, annotationDataProvider, true) 
		{

		}

		/// <summary>
		/// ビデオの使用可否を取得します。
		/// </summary>
		public sealed override bool UseVideo
		{
			get { return false; }
		}

		/// <summary>
		/// 背景レイヤーを作成します。
		/// </summary>
		/// <param name="transit">デバイザブルリソースの共有情報です。</param>
		/// <param name="cancellationToken">キャンセルトークンです。</param>
		/// <returns>背景レイヤーが返されます。</returns>
		protected sealed override Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken)
		{
			// The layer is sized to the source's content size, and its Color is bound to the
			// source's Background property, so later changes to that property reach the layer
			// without rebuilding it.
			var layer = new DXColorLayer(transit, Source.ContentSize);

			BindingOperations.SetBinding(layer, DXColorLayer.ColorProperty, new Binding
			{
				Source = Source,
				Path = new PropertyPath("Background"), 
			});

			return Task.FromResult((DXPlayer)layer);
		}

		/// <summary>
		/// 背景レイヤーを解放します。
		/// </summary>
		/// <param name="layer">背景レイヤーです。</param>
		protected sealed override void OnReleaseBackgroundLayer(DXPlayer layer)
		{
			// Clearing the bound value detaches the layer from the source before it is released.
			layer.SafeClearValue(DXColorLayer.ColorProperty);
		}

		public static async Task<IDXViewLayerProvider> PrepareAsync(IDXTitleLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// Invalid content gets a placeholder provider, with the text at back as on a title
			// card.
			if (!source.IsValidContent)
				return await DXInvalidViewLayerProvider.PrepareAsync(source, cancellationToken, progress, isTextAtBack: true);

			var drawnDataProvider = await source.GetContentDrawnDataAsync(cancellationToken, progress);
			// Each provider is wrapped right after it is obtained, so the using block owns it
			// while the later awaits can still throw or be cancelled; Detach at the end passes
			// both to the new provider instead.
			var drawnDataProviderDetachable = Detachable.Attach(drawnDataProvider);
			using (drawnDataProviderDetachable)
			{
				var annotationDataProvider = await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress);
				var annotationDataProviderDetachable = Detachable.Attach(annotationDataProvider);
				using (annotationDataProviderDetachable)
				{
					var narrationFile = await source.TryGetNarrationFileAsync(cancellationToken, progress);
					return new DXTitleViewLayerProvider(source, narrationFile,
						drawnDataProviderDetachable.Detach(), annotationDataProviderDetachable.Detach());
				}
			}
		}
	}
}
