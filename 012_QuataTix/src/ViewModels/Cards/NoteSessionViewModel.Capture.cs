using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX.Cards.Contents;
using DravoNiaDX.Cards.Contents.MapInternal;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.Services.Sessions.Transferring;
using QuataTix.Workings;
using Prism.Mvvm;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// カードを作成します。
        /// </summary>
        /// <param name="capture">捕獲器。</param>
        /// <param name="entranceSpot">入り口のスポット名。</param>
        /// <param name="cancellationToken">中止トークン。</param>
        /// <returns>カードです。</returns>
        public async Task<CardViewModel> CaptureWebPageAsync(IWebViewCapture capture, string entranceSpot, CancellationToken cancellationToken)
        {
            // Every capture takes the session semaphore first, so a card is never built or edited
            // while another step of this session is running; the token is disposed after the wait
            // is released.
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // The session may have been unloaded while waiting for the semaphore, so this
                // check comes after the wait; callers get null when no session is loaded.
                if (!IsSessionLoaded) return null;

                // Content is built before the dispenser is prepared, so a cancelled or failed
                // capture never opens a dispenser.
                var content = await CreateWebPageContentAsync(capture, cancellationToken);
                using (var dispenser = await Session.PrepareWebPageCardAsync())
                {
                    var card = await dispenser.PayoutAsync(content);
                    // Only a missing entrance spot starts editing from the session; a tapped spot
                    // starts editing there instead.
                    return AddCard(card, entranceSpot,
                        entranceSpot == null); // 入り口を新規作成する場合だけ、セッションから変更を開始（スポットのタップは、セッションから編集を開始）
                }
            }
        }

        /// <summary>
        /// Webページカードにコンテンツを適用します。
        /// </summary>
        /// <param name="viewModel">Webページカードビューモデル。</param>
        /// <param name="capture">捕獲器。</param>
        /// <param name="cancellationToken">中止トークン。</param>
        public async Task ApplyCaptureWebPageContentAsync(WebPageCardViewModel viewModel, IWebViewCapture capture, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // The content is replaced inside the semaphore, so no other session step sees the
                // card while it changes.
                viewModel.Content = await CreateWebPageContentAsync(capture, cancellationToken);
            }
        }

        /// <summary>
        /// マップカードを作成します。
        /// </summary>
        /// <param name="mapView">マップビュー。</param>
        /// <param name="entranceSpot">入り口のスポット名。</param>
        /// <returns>カードです。</returns>
        public async Task<CardViewModel> CaptureMapAsync(Views.IMapView mapView, string entranceSpot)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                // As with web pages, the loaded check runs only after the semaphore is held.
                if (!IsSessionLoaded) return null;

                var windowSize = _windowInformationService.GetCurrentWindowSize();

                using (var dispenser = await Session.PrepareMapCardAsync())
                {
                    // The map card is paid out from the window size alone; the map view passed in
                    // is not read here.
                    var card = await dispenser.PayoutAsync(windowSize);
                    return AddCard(card, entranceSpot,
                        entranceSpot == null); // 入り口を新規作成する場合だけ、セッションから変更を開始（スポットのタップは、セッションから編集を開始）
                }
            }
        }

        /// <summary>
        /// マップコンテンツを作成します。
        /// </summary>
        /// <param name="mapView">マップビュー。</param>
        /// <param name="cancellationToken">中止トークン。</param>
        /// <returns>コンテンツです。</returns>
        public async Task<MapContent> CreateMapContentAsync(Views.IMapView mapView, CancellationToken cancellationToken)
        {
            // Each temporary file, stream and edit result is registered here as soon as its task
            // starts, so a failure at any step releases everything created so far.
            using (var disposables = new AsyncDisposables())
            {
                TemporaryFile thumbTemp = null;
                TemporaryFile sampleTemp = null;
                TemporaryFile templateTemp = null;
                IRandomAccessStream thumbStream = null;
                IRandomAccessStream sampleStream = null;
                IRandomAccessStream templateStream = null;

                try
                {
                    {
                        var task = _temporaryFiles.TryAddNewFile();
                        disposables.Add(task, x => thumbTemp = x);

                        var task2 = _temporaryFiles.TryAddNewFile();
                        disposables.Add(task2, x => sampleTemp = x);

                        var task3 = _temporaryFiles.TryAddNewFile();
                        disposables.Add(task3, x => templateTemp = x);

                        // All three temporary files must exist before any stream is opened; the
                        // template stream is opened later, only when no earlier content matches.
                        await Task.WhenAll(task, task2, task3);
                    }
                    {
                        var task = thumbTemp.File.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken);
                        disposables.Add(task, x => thumbStream = x);

                        var task2 = sampleTemp.File.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken);
                        disposables.Add(task2, x => sampleStream = x);

                        await Task.WhenAll(task, task2);
                    }

                    // 現在のマップレイアウト
                    MapLayout layout;
                    // The map view is read under the session semaphore, so both thumbnails and the
                    // layout come from the same view state.
                    using (var token = _semaphoreContext.GetToken())
                    using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                    {
                        // サムネイル画像データ
                        await mapView.SaveThumbnailAsync(thumbStream, 320.0);
                        // サンプル画像データ
                        await mapView.SaveThumbnailAsync(sampleStream, 960.0);
                        // The layout id is what ties this capture to content already applied to a
                        // card.
                        layout = mapView.BuildMapLayout(cancellationToken);
                    }

                    using (var dispenser = await Session.PrepareMapContentAsync())
                    {
                        // テンプレートを探す
                        MapContent content = null;
                        // This loop runs at most once; break is used as an early exit so the
                        // template path is skipped when earlier content is found.
                        while (true)
                        {
                            // 前回反映した内容を検索
                            var mapContent = Session.Models.Cards.OfType<MapCard>()
                                .SelectMany(c => c.Content?.OfType<MapContent>() ?? new MapContent[0])
                                .Select(c => c as MapContentModel).FirstOrDefault(c => c != null && c.HasId(layout.Id));
                            // Content that already carries this layout id is reused and only its
                            // map is edited, instead of pasting a fresh template.
                            if (mapContent != null)
                            {
                                // コンテンツを差し替える
                                content = dispenser.NewContent(mapContent);
                                {
                                    // 仮想フォルダから
                                    var task = dispenser.EditMap(content, layout, thumbStream);
                                    disposables.Add(task, x => x.Dispose());

                                    await Task.WhenAll(task);
                                }
                                break;
                            }

                            // テンプレートのファイルを書き出し
                            {
                                var task = templateTemp.File.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken);
                                disposables.Add(task, x => templateStream = x);

                                await Task.WhenAll(task);
                            }

                            // テンプレート
                            {
                                // The template file is chosen by the layout's map source type plus
                                // the template extension, so each source type needs its own
                                // packaged template.
                                var task = Package.GetFileAsync(Constants.MapTemplatesPath, new[] { MapTemplateKind.Template }, layout.MapSourceType + Constants.MapTemplateFilenameExtension, templateStream, cancellationToken);
                                disposables.Add(task, x => x.Returned());

                                await Task.WhenAll(task);
                            }
                            // テンプレートに一致
                            {
                                var task = dispenser.PasteMapContent(content, templateStream);
                                disposables.Add(task, x => x.Dispose());

                                await Task.WhenAll(task);
                            }
                            // 現在のマップレイアウトに差し替え
                            {
                                var task = dispenser.EditMap(content, layout, thumbStream);
                                disposables.Add(task, x => x.Dispose());

                                await Task.WhenAll(task);
                            }
                            break;
                        }
                        // サンプル
                        {
                            var task = dispenser.EditSample(content, sampleStream);
                            disposables.Add(task, x => x.Dispose());

                            await Task.WhenAll(task);
                        }
                        // 仮想フォルダまたはテンプレートから現在のマップレイアウトに切り替えただけ時のためにサムネイルのキャッシュを一掃
                        {
                            // Preview thumbnails are cleared so a switch to the current layout
                            // from earlier content or a template is not shown with a stale cached
                            // image.
                            var task = _temporaryFileCaching.ClearAsync(TemporaryFileCachingKinds.Preview);
                            disposables.Add(task, x => x.Dispose());

                            await Task.WhenAll(task);
                        }

                        // コンテンツを返す
                        disposables.Clear();
                        return content;
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including cancellation, is logged and turns into null, so
                    // callers must treat null as no content.
                    Activity.Log.Error("マップのコンテンツが期待したタイプやデータを使用出来ずにパースエラーとして中断しました。", e);
                    return null;
                }
            }
        }
    }
}
