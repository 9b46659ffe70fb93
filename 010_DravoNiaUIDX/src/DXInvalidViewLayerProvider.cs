/*
 * Builds a view layer provider that shows a flat gray fill instead of real background content.
 * PrepareAsync is the only way to create one, because the constructor is private. It loads the
 * content ink data, the annotation ink data and the narration file from the source and passes them
 * to the base class. The base class later calls CreateBackgroundLayerAsync with a resource transit
 * to get the gray layer.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNiaDX;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// 無効なビューレイヤー情報ソースを使用してプレゼンターを初期化するプロバイダー実装を表します。
    /// </summary>
    public sealed class DXInvalidViewLayerProvider : DXViewLayerProvider<IDXViewLayerSource>
    {
        /// <summary>
        /// 指定したビューレイヤー情報ソースを使用した <see cref="DXInvalidViewLayerProvider"/> を初期化します。
        /// </summary>
        /// <param name="source">ビューレイヤー情報ソース。</param>
        /// <param name="narrationFile">ナレーションファイル。</param>
        /// <param name="drawnDataProvider">ドローキャンバスの描画データプロバイダー。</param>
        /// <param name="annotationDataProvider">アノテーションキャンバスの描画データプロバイダー。</param>
        /// <param name="isTextAtBack">テキストの表示レイヤーを最背面にするかどうか。</param>
        private DXInvalidViewLayerProvider(IDXViewLayerSource source, NarrationFile narrationFile, IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider, bool isTextAtBack) : base(source, narrationFile, drawnDataProvider, annotationDataProvider, isTextAtBack)
        {
        }

        #region DXViewLayerProvider members

        /// <summary>
        /// ビデオを使用する値。
        /// </summary>
        /// <returns>ビデオを使用する場合は true、それ以外の場合は false。</returns>
        public override bool UseVideo
        {
            get
            {
                // Fixed false, because this provider has no video to offer.
                return false;
            }
        }

        /// <summary>
        /// 背景レイヤーを非同期に作成します。
        /// </summary>
        /// <param name="transit">リソース受渡所。</param>
        /// <param name="cancellationToken">非同期の実行を中止するときに使用するキャンセルトークン。</param>
        /// <returns>タスクを表す <see cref="Task{TResult}"/> オブジェクト。</returns>
        /// <exception cref="System.IO.IOException">背景レイヤーの作成に失敗した場合。</exception>
        protected override Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, System.Threading.CancellationToken cancellationToken)
        {
            // The layer is built synchronously and returned as a completed task. It spans
            // Source.ContentSize. The ARGB value is fully opaque with equal red, green and blue
            // channels, which gives a uniform gray.
            return Task.FromResult<DXPlayer>(new DXColorLayer(transit, this.Source.ContentSize)
            {
                Color = new SolidColorBrush(Color.FromArgb(0xFF, 0x55, 0x55, 0x55)),
            });
        }

        #endregion

        /// <summary>
        /// 指定したビューレイヤー情報ソースを使用してプロバイダーを非同期に作成します。
        /// </summary>
        /// <param name="source">ビューレイヤー情報ソース。</param>
        /// <param name="cancellationToken">非同期の実行を中止するときに使用するキャンセルトークン。</param>
        /// <param name="progress">進行状況を受け取るオブジェクト。</param>
        /// <param name="isTextAtBack">テキストの表示レイヤーを最背面にするかどうか。</param>
        /// <returns>タスクを表す <see cref="Task{TResult}"/> オブジェクト。</returns>
        /// <exception cref="System.IO.IOException">ロードに失敗した場合。</exception>
        /// <exception cref="System.InvalidOperationException">読み取れるデータがない場合。</exception>
        /// <exception cref="System.OperationCanceledException">処理が中止された場合。</exception>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> が null の場合。</exception>
        public async static Task<IDXViewLayerProvider> PrepareAsync(IDXViewLayerSource source, System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, bool isTextAtBack = false)
        {
            // Each ink data provider is wrapped by Detachable.Attach inside a using block, so it
            // stays scoped to this method until Detach hands it to the new instance.
            using (var drawnData = Detachable.Attach(await source.GetContentDrawnDataAsync(cancellationToken, progress)))
            using (var annotationData = Detachable.Attach(await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress)))
            {
                // C# evaluates arguments left to right, so the narration file is awaited before
                // either Detach call. If that await throws or is cancelled, neither data provider
                // has been handed off yet. isTextAtBack is passed through unchanged.
                return new DXInvalidViewLayerProvider(source, await source.TryGetNarrationFileAsync(cancellationToken, progress), drawnData.Detach(), annotationData.Detach(), isTextAtBack);
            }
        }
    }
}
