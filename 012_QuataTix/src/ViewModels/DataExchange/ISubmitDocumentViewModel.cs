/*
 * Describes one submitted document as a selectable, previewable and disposable layout item. It
 * carries frame position, expiry and timestamp, masking and reveal state, reply status and
 * elapsed-time display. New data is pushed in through UpdateDocument and the status setters, and
 * OrderPropertyChanged and OnReplyStatusSetToDone let listeners react. Because it is IDisposable,
 * whoever holds an item must dispose it when the item is dropped.
 */
using DravoNia.UI;
using QuataTix.Models.Local;
using QuataTix.Models.Submissions;
using DravoNia.UI.DX;
using System;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.ViewModels.DataExchange
{
    public interface ISubmitDocumentViewModel :
        QuataTix.UI.ItemsControls.ISelectableItem,
        IDocumentPreviewSourceViewModel,
        IUpdateTrackableDocumentSourceViewModel,
        DravoNia.UI.Lite.ILayoutItemSource,
        System.IDisposable
    {
        IBooleanViewModel IsPrepareing { get; }

        long PublisherId { get; }

        bool IsNewItem { get; }

        bool HasDocument { get; }

        bool InSubmission { get; }

        int FrameCount { get; }

        int CurrentFrameIndex { get; }

        int CurrentFrameNumber { get; }

        System.Windows.Input.ICommand ShowComparePreviewCommand { get; }

        System.Windows.Input.ICommand ShowDocumentPreviewCommand { get; }

        /// <summary>
        /// ExpiryDate, IsMasked and IsReveal are the only settable properties here; every other
        /// change goes through the methods below.
        /// </summary>
        DateTimeOffset? ExpiryDate { get; set; }

        DateTimeOffset? DocumentTimestamp { get; }

        bool IsMasked { get; set; }

        int ItemStyleIndex { get; }


        bool IsVisibleEllapsedText { get; }

        int ElapsedStyleIndex { get; }

        string ElapsedText { get; }

        bool IsVisibleDocument { get; }

        bool IsReveal { get; set; }

        bool IsMyDocument { get; }

        ReplyStatus ReplyStatus { get; }

        bool HasBeenSentBack { get; }

        event EventHandler OrderPropertyChanged;

        void MakeAsRead();

        void UpdateDocument(SubmittedDocumentInfo documentInfo);

        void SetStatus(bool userStatusIsGood);

        void SetCaptionSuppressed(bool isSuppressed);

        void SetReplyStatusToDone();

        event EventHandler OnReplyStatusSetToDone;

        bool WasHandledByTeacher { get; }
    }
}
