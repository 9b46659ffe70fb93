using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.ViewModels.Cards;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// How much of a submitted document is available.
    /// </summary>
    public enum SubmitDocumentSouceType
    {
        /// <summary>
        /// No document.
        /// </summary>
        Null,
        /// <summary>
        /// Only the first page is loaded.
        /// </summary>
        FirstPage,
        /// <summary>
        /// All pages are loaded.
        /// </summary>
        Fullset,
    }

    /// <summary>
    /// Gives pages, thumbnails and thumbnail cache of one submitted document.
    /// </summary>
    public interface ISubmitDocumentSouce
    {
        SubmitDocumentSouceType SouceType { get; }

        bool HasDocument { get; }

        /// <summary>
        /// True when the document can be marked as read.
        /// </summary>
        bool CanMakeAsRead { get; }

        long DocumentId { get; }

        string FileExtension { get; }

        CardClipViewModel DocumentViewModel { get; }

        ICollectionView DocumentView { get; }

        /// <summary>
        /// Returns to the first page.
        /// </summary>
        void ResetCurrentFrameIndex();

        /// <summary>
        /// FrameCount is the page count; CurrentFrameIndex is zero-based, and CurrentFrameNumber
        /// starts from 1, so index 0 is page 1.
        /// </summary>
        int FrameCount { get; }

        int CurrentFrameIndex { get; }

        int CurrentFrameNumber { get; }

        /// <summary>ドキュメント画像本体のサイズを取得する。</summary>
        Windows.Foundation.Size ContentSize { get; }



        // Thumbnail image

        bool HasThumbnailImage { get; }

        /// <summary>指定したサイズで DocumentView.CurrentItem のサムネイルの読み込みを開始する。</summary>
        /// <param name="imageRendererHost">ビットマップの描画を処理するのに使う imageRenderHost を指定する。</param>
        /// <param name="renderSize">サムネイルのサイズを指定する。</param>
        /// <param name="isFilling">Area2D#isFilling を指定する。</param>
        /// <param name="cancellationToken">非同期処理を抜けるための検査に使う。</param>
        /// <param name="progress">進捗を通知するための Progress。</param>
        /// <returns>サムネイルのレンダリング処理のタスク。</returns>
        Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Windows.Foundation.Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress);

        /// <summary>指定したサイズで DocumentView.CurrentItem のサムネイルの読み込みを開始する。</summary>
        /// <param name="imageRendererHost">ビットマップの描画を処理するのに使う imageRenderHost を指定する。</param>
        /// <param name="level">BitmapImage を認識するためのファイル名に修飾する文字列を指定する。</param>
        /// <param name="cancellationToken">非同期処理を抜けるための検査に使う。</param>
        /// <param name="progress">進捗を通知するための Progress。</param>
        /// <returns>サムネイルのレンダリング処理のタスク。</returns>
        Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress);

        /// <summary>サムネイルのキャッシュの取得を試みる。</summary>
        /// <param name="renderSize">サムネイルのサイズを指定する。</param>
        /// <param name="isFilling">Area2D#isFilling を指定する。</param>
        /// <param name="requiredLevel">要求するレベルを受け取る変数。失敗した場合に使うことができる。</param>
        /// <param name="dstLevel">適応するレベルを受け取る変数。</param>
        /// <param name="dstImage">画像を受け取る変数。</param>
        /// <returns>成功した場合 true を返す。</returns>
        bool TryGetThumbnailCacheImage(Windows.Foundation.Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage);

        /// <summary>サムネイルのキャッシュの取得を試みる。</summary>
        /// <param name="requiredLevel">要求するレベルを指定する。</param>
        /// <param name="dstLevel">適応するレベルを受け取る変数。</param>
        /// <param name="dstImage">画像を受け取る変数。</param>
        /// <returns>成功した場合 true を返す。</returns>
        bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage);

        /// <summary>
        /// 指定した描画サイズと必要とされるフィリングオプションを満たす MipmapLevel を推定する。
        /// </summary>
        /// <param name="renderSize">推定の基準となる描画サイズを指定する。</param>
        /// <param name="isFilling">フィリングの有無を指定する。</param>
        /// <returns>推定した MipmapLevel を返す。</returns>
        MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling);

        /// <summary>
        /// Handles an updated thumbnail for the page at index; returns true when it was applied.
        /// </summary>
        bool HandleThumbnailUpdate(int index);

        /// <summary>
        /// Moves the current page back into range after pages change; returns true if it moved.
        /// </summary>
        bool AdjustCurrentPage();

        /// <summary>
        /// ユーザーが明確にドキュメントを閉じる操作を行う場合を除き、
        /// プログラムが直接閉じなければならない場合はこのメソッドが使用される。
        /// ユーザーのアクションから間接的に閉じる場合はこのメソッドは使用されない。
        /// </summary>
        void Close();
    }
}
