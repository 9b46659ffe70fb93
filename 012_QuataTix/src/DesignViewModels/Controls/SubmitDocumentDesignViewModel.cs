/*
 * Implements ISubmitDocumentViewModel, with its members grouped in regions for selection, document
 * source, preview source, thumbnail, layout and caption, and gives it no data and no effects.
 * Every property keeps its default. The Try methods report failure with null or default outputs,
 * the asynchronous methods return an already completed task, and the void methods do nothing. The
 * only mutable members are auto-properties with public setters, such as IsSelected, Order,
 * MaterialName, ExpiryDate, IsMasked and IsReveal, which store a value without notifying anyone.
 * No call changes any other member, whatever the order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.UI.ItemsControls;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.DataExchange;
using Windows.Foundation;
using Storage = Windows.Storage;
using IO = System.IO;
using Color = Windows.UI.Color;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Models.Cards;
using System.Windows.Input;
using DravoNia.UI.DX;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SubmitDocumentDesignViewModel: ISubmitDocumentViewModel
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SubmitDocumentDesignViewModel()
		{
		}

        #region ISelectableItem メンバ
        public IBooleanViewModel IsSelecting { get; private set; }
        public bool CanSelecting { get; private set; }
        public bool IsSelected { get; set; }
		#endregion

        #region IDocumentSourceViewModel メンバ
        public long DocumentId { get; private set; }
        public DocumentAttachment Attachment { get; private set; }
        public ICollectionView DocumentView { get; private set; }
        /// <summary>
        /// Reports that no preparing image exists by setting the out parameter to null and
        /// returning false, so a caller that checks the result never reads an image.
        /// </summary>
        public bool TryGetPreparingImage(out BitmapImage image)
        {
            image = null;
            return false;
        }
        /// <summary>
        /// Returns a completed Task from Task.FromResult(0). No data is fetched, downloadProgress
        /// never receives a report, and the cancellation token is ignored.
        /// </summary>
        public System.Threading.Tasks.Task PrepareDocumentDataAsync(System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return System.Threading.Tasks.Task.FromResult(0);
        }
		#endregion

        #region IDocumentPreviewSourceViewModel メンバ
        public DateTime ContentTimestamp { get; private set; }
        public DateTime ValidationTimestamp { get; private set; }
        public INoteSession NoteSession { get; private set; }
        public KnownScreenRectProxy OriginRectProxy { get; private set; }
        public RemoteUser Publisher { get; private set; }
        public bool IsMaterial { get; private set; }
        public string MaterialName { get; set; }
        public bool IsAsset { get; private set; }
        public string FileExtension { get; private set; }
        public string DefaultExportFileName { get; private set; }
        public bool HasMultipleFrames { get; private set; }
        public CardClipViewModel DocumentData { get; private set; }
        public void SaveCurrentFrameIndex()
        {
        }
        public void ResetCurrentFrameIndex()
        {
        }
        public void HandleCurrentFrameChanged()
        {
        }
        public void DesignateAuthorToPresenter()
        {
        }
        public void EndAuthorPresentation()
        {
        }
        /// <summary>
        /// Completes at once without saving anything. cardViewModel, showProgressState and
        /// uploadProgress are left untouched, so no progress state changes.
        /// </summary>
        public System.Threading.Tasks.Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            return System.Threading.Tasks.Task.FromResult(0);
        }
		#endregion

        #region IDXThumbnailSource メンバ
        public bool HasThumbnailImage { get; private set; }
        /// <summary>
        /// Returns default(MipmapLevel) for any renderSize and isFilling.
        /// </summary>
        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
        {
            return default(MipmapLevel);
        }
        /// <summary>
        /// Both thumbnail cache lookups always miss: every out level is default(MipmapLevel), the
        /// image is null and the result is false, whether the call passes a render size or a
        /// required level.
        /// </summary>
        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, 
            out MipmapLevel requiredLevel, 
            out MipmapLevel dstLevel, 
            out BitmapImage dstImage)
        {
            requiredLevel = default(MipmapLevel);
            dstLevel = default(MipmapLevel);
            dstImage = null;
            return false;
        }
        /// <summary>
        /// This overload likewise ignores requiredLevel.
        /// </summary>
        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, 
            out MipmapLevel dstLevel,
            out BitmapImage dstImage)
        {
            dstLevel = default(MipmapLevel);
            dstImage = null;
            return false;
        }
        /// <summary>
        /// Both GetThumbnailImageAsync overloads return a completed task and never report progress,
        /// so HasThumbnailImage is still false after awaiting them.
        /// </summary>
        public System.Threading.Tasks.Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            return System.Threading.Tasks.Task.FromResult(0);
        }
        public System.Threading.Tasks.Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            return System.Threading.Tasks.Task.FromResult(0);
        }
		#endregion

        #region ILayoutItemSource メンバ
        public Size ContentSize { get; private set; }
        public int Order { get; set; }

        /// <summary>
        /// The event starts with an empty lambda, so raising it never meets a null delegate.
        /// Nothing in this class raises OrderPropertyChanged, even when Order is set.
        /// </summary>
        public event EventHandler OrderPropertyChanged = (a, e) => { };
		#endregion

        #region ICaptionHolder メンバ
        public string Caption { get; private set; }
		#endregion

        #region ISubmitDocumentViewModel メンバ

        public IBooleanViewModel IsPrepareing { get; private set; }

        public long PublisherId { get; }

        public bool IsNewItem { get; private set; }

        public bool HasDocument { get; private set; }

        public bool InSubmission { get; private set; }

        public int FrameCount { get; private set; }

        public int CurrentFrameIndex { get; private set; }
        public int CurrentFrameNumber { get; private set; }

        /// <summary>
        /// Like OrderPropertyChanged, this event starts with an empty handler, and
        /// SetReplyStatusToDone does not raise it.
        /// </summary>
        public event EventHandler OnReplyStatusSetToDone = (a, e) => { };
        
        public ICommand ShowComparePreviewCommand { get; private set; }

        public ICommand ShowDocumentPreviewCommand { get; private set; }

        /// <summary>
        /// ExpiryDate and DocumentTimestamp are nullable and start as null.
        /// </summary>
        public DateTimeOffset? ExpiryDate { get; set; }

        public DateTimeOffset? DocumentTimestamp { get; private set; }

        public bool IsCaptionSuppressed { get; private set; }

        public bool IsMasked { get; set; }

        public int ItemStyleIndex { get; }

        public bool IsVisibleEllapsedText { get; }

        public int ElapsedStyleIndex { get; }

        public string ElapsedText { get; }

        public bool IsVisibleDocument { get; }

        public bool IsReveal { get; set; }

        public bool IsMyDocument { get; }

        /// <summary>
        /// ReplyStatus has no setter, so it stays the enum's default value.
        /// </summary>
        public ReplyStatus ReplyStatus { get; }

        public bool HasBeenSentBack { get; }

        public bool WasHandledByTeacher { get; }

        public bool HasUnsentAnnotation { get; }

        /// <summary>
        /// MakeAsRead, UpdateDocument, SetStatus and SetCaptionSuppressed leave all state
        /// unchanged. For example, IsCaptionSuppressed is still false after
        /// SetCaptionSuppressed(true).
        /// </summary>
        public void MakeAsRead()
        {
        }

        public void UpdateDocument(SubmittedDocumentInfo documentInfo)
        {
        }

        public void SetStatus(bool userStatusIsGood)
        {
        }

        public void SetCaptionSuppressed(bool isSuppressed)
        {
        }
        public void Dispose()
        {
        }

        public void SetReplyStatusToDone()
        {
        }
        #endregion
    }
}
