/*
 * Defines the data behind a document preview by extending the update-trackable document source and
 * DX thumbnail source contracts. It adds the note session, publisher, material and asset identity,
 * export naming, frame-position operations and an asynchronous save of a changed card.
 * MaterialName is the only settable property. Nothing here fixes an order among the three
 * frame-index methods.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IDocumentPreviewSourceViewModel
    : IUpdateTrackableDocumentSourceViewModel, IDXThumbnailSource
    {
        INoteSession NoteSession { get; }

        KnownScreenRectProxy OriginRectProxy { get; }

        RemoteUser Publisher { get; }

        bool IsMaterial { get; }
        string MaterialName { get; set; }

        bool IsAsset { get; }

        string FileExtension { get; }

        string DefaultExportFileName { get; }

        bool HasMultipleFrames { get; }

        CardClipViewModel DocumentData { get; }

        /// <summary>
        /// Takes no arguments and returns void, so the saved index is held inside the
        /// implementation rather than by the caller.
        /// </summary>
        void SaveCurrentFrameIndex();

        void ResetCurrentFrameIndex();

        void HandleCurrentFrameChanged();

        void DesignateAuthorToPresenter();

        void EndAuthorPresentation();

        /// <param name="cardViewModel">情報の変更を要求する Card。</param>
        /// <param name="cancellationToken">非同期処理を抜けるための検査に使う。</param>
        /// <param name="showProgressState">進捗表示の処理状態。</param>
        /// <param name="uploadProgress">保存の進捗を通知するための Progress。</param>
        /// <returns>タスクを返す。</returns>
        Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress);
    }
}
