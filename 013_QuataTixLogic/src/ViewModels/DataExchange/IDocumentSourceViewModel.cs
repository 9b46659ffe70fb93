/*
 * States what a preview source must supply: a document id, an attachment, a page view, an optional
 * placeholder image and an asynchronous load. PrepareDocumentDataAsync takes a cancellation token
 * and reports download progress as AmountOfDataTransferred.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Documents;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using System;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>適合するサムネールを持つドキュメントプレビューのエクイプメントを表すインターフェースを定義する。</summary>
    public interface IDocumentSourceViewModel
    {
        long DocumentId { get; }

        DocumentAttachment Attachment { get; }

        /// <summary>
        /// Being an ICollectionView, its CurrentItem marks the page a bound view is showing.
        /// </summary>
        ICollectionView DocumentView { get; }

        /// <returns>生成されている仮画像があれば true を返し、なければ false を返す。</returns>
        bool TryGetPreparingImage(out BitmapImage image);

        /// <summary>ドキュメントの情報を読み込みを開始する。</summary>
        /// <param name="cancellationToken">非同期処理を抜けるための検査に使う。</param>
        /// <param name="downloadProgress">ダウンロードの進捗を通知するための Progress。</param>
        /// <returns>ドキュメント情報の読み込みのタスクを返す。</returns>
        Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
