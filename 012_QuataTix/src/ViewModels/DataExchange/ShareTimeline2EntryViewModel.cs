/*
 * Presents a document-share timeline entry. It builds one TimelineDocumentPreviewSourceViewModel
 * from the entry's prepared document and author, exposes it as the thumbnail source, and formats
 * the share recipients as a short text and a detailed text. ClickCommand runs ShowPreviewAsync,
 * which passes that same source view model to the injected preview function. The clicked screen
 * rectangle is placed on the source's OriginRectProxy only while that call runs. Validate is
 * forwarded to the source, which advances its validation timestamp.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Formatting;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// 文書共有情報を参照するためのビューモデルです。
    /// </summary>
    public sealed class ShareTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel
    {
        /// <summary>
        /// May be null; in that case a click does nothing.
        /// </summary>
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;

        private readonly ShareTimeline2EntryValue _entryValue;
        private readonly IResourceLoader _resourceLoader;
        private readonly ServerClock _serverClock;
        private readonly TimelineDocumentPreviewSourceViewModel _sourceViewModel;
        private readonly DateTimeOffset _timestamp;

        public ShareTimeline2EntryViewModel(long timelineId, DateTimeOffset timestamp, ActivityType activityType, ShareTimeline2EntryValue entryValue, bool isNewItem, ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _timestamp = timestamp;
            _entryValue = entryValue;
            _serverClock = serverClock;
            _resourceLoader = resourceLoader;
            _documentPreviewFunc = documentPreviewFunc;
            this.TimelineId = timelineId;
            this.ActivityType = activityType;
            this.IsNewItem = isNewItem;
            // The attachment is fixed to Static, with no overriding author and the author not
            // hidden. The source is created once per entry, so card data downloaded for a preview
            // is kept and reused on later clicks.
            _sourceViewModel = new TimelineDocumentPreviewSourceViewModel(entryValue.PreparedDocument, DocumentAttachment.Static, entryValue.ResolvedAuthor, null, false, resourceLoader, clipViewModelFactory, noteSession);

            // The command parameter is the clicked IKnownScreenRect, which is handed straight to
            // ShowPreviewAsync.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), ShowPreviewAsync, null);
        }

        public ICommand ClickCommand { get; }

        public IDXThumbnailSource ThumbnailSource => _sourceViewModel;

        /// <summary>
        /// Uses the entry's DocumentPageCount, not the document FrameCount that the source view
        /// model uses.
        /// </summary>
        public bool HasMultipleFrames => _entryValue.DocumentPageCount > 1;

        public string SendToText
        {
            get
            {
                var receivers = _entryValue.ResolvedShareWith;
                // A null or empty recipient list gives an empty string.
                if (receivers == null || receivers.Count <= 0) return string.Empty;

                var fistName = Formatting.UserNameFormatter.Format(receivers[0]);
                if (receivers.Count == 1) return fistName;
                // Only the first recipient is named. With two recipients, the one-other format
                // receives only the first name. With five, the others format receives the first
                // name and 4.
                if (receivers.Count == 2) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_UserNameWithOneOtherFormat"), fistName);
                return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_UserNameWithOthersFormat"), fistName, receivers.Count - 1);
            }
        }

        public string SendToDetailText
        {
            get
            {
                var receivers = _entryValue.ResolvedShareWith;
                if (receivers == null || receivers.Count <= 0) return string.Empty;

                var sb = receivers.Select(item => Formatting.UserNameFormatter.Format(item));
                // Lists every recipient, one per line, in list order.
                return string.Join("\n", sb);
            }
        }

        #region ITimeline2EntryViewModel

        /// <summary>
        /// Unlike assignment entries, an unresolved author here yields false.
        /// </summary>
        public bool FromTeacher => _entryValue.ResolvedAuthor?.Role == Role.Teacher;

        public string TimestampText => TimelineHelper.GetTimestampText(_resourceLoader, _timestamp, _serverClock.ServerNow);

        public string Title => _entryValue.AuthorDisplayName;

        public long TimelineId { get; }

        public ActivityType ActivityType { get; }

        public bool IsNewItem { get; }

        /// <summary>
        /// カードクリップの参照状態を更新する必要性を確認します。
        /// </summary>
        public void Validate() => _sourceViewModel.Validate();
        #endregion

        private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect)
        {
            if (_documentPreviewFunc != null)
            {
                // Set before awaiting so the preview can read the clicked rectangle while it runs.
                // The finally block clears it even when the preview throws or is canceled, so a
                // later open never sees a stale rectangle.
                _sourceViewModel.OriginRectProxy.Value = knownScreenRect;
                try
                {
                    var args = new DocumentPreviewDialogArgs(_sourceViewModel, true, false, false);
                    await _documentPreviewFunc(args);
                }
                finally
                {
                    _sourceViewModel.OriginRectProxy.Value = null;
                }
            }
        }
    }
}
