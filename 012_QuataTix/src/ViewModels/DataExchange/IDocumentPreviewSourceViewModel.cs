/*
 * Contract for the source behind a document preview. It combines document loading, update tracking
 * and DX thumbnail roles. It adds the note session, the publisher, material and asset details, an
 * export file name, current-frame bookkeeping, presenter control and saving of an edited card.
 */
using DravoNia.UI.Lite;
using DravoNia.UI.DX;
using QuataTix.Services.Sessions;
using Windows.UI.Xaml.Data;
using Windows.Storage;
using System;
using QuataTix.ViewModels.Cards;
using QuataTix.Models.Remote;
using System.Threading.Tasks;
using Windows.UI.Xaml.Media.Imaging;
using System.Threading;
using DravoNia.Foundation;
using QuataTix.Models.Documents;

namespace QuataTix.ViewModels.DataExchange
{
    public interface IDocumentPreviewSourceViewModel :
        IUpdateTrackableDocumentSourceViewModel,
        IDocumentSourceViewModel,
        IUpdateTrackable,
        IDXThumbnailSource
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
        void SaveCurrentFrameIndex();
        void ResetCurrentFrameIndex();
        void HandleCurrentFrameChanged();

        void DesignateAuthorToPresenter();
        void EndAuthorPresentation();
        /// <summary>
        /// Takes a cancellation token, a progress state to show and an upload progress sink, so the
        /// caller controls cancellation and how progress is displayed.
        /// </summary>
        Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress);
    }
}
