using System;
using System.Threading;
using System.Threading.Tasks;

using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;

using DravoNia.Foundation;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// サムネール ソースのインターフェースを提供します。
    /// </summary>
    public interface IThumbnailSource : IUpdateTrackable
    {
        /// <summary>
        /// サムネール画像が存在するかどうかを示す値を取得します。
        /// </summary>
        bool HasThumbnailImage { get; }

        /// <summary>
        /// サムネール画像を非同期に取得します。
        /// </summary>
        /// <param name="renderSize">コンテンツの表示サイズ。</param>
        /// <param name="isFilling">表示サイズいっぱいに描画するかどうか。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="progress">データ転送進捗状況の通知ハンドラー (nullable)。</param>
        Task<BitmapImage> GetThumbnailImageAsync(Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
    }
}
