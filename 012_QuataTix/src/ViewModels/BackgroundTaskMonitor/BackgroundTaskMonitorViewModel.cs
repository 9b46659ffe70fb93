/*
 * Turns events from a background-task monitor service into bindable properties for a view: a
 * network status banner, queue counts and upload progress for each kind of upload, and success
 * messages. Subscribe attaches handlers to five service events, and Unsubscribe detaches them.
 * Publish notifications are routed by ticket type to a handler that updates the queued count,
 * percentage and in-progress flag for share, submit, distribute or material uploads. Derived
 * values such as IsXUploading and XUploadPercentage are computed in their getters, so each setter
 * also raises PropertyChanged for the values that read its field. The _isSubscribed flag gates
 * both network status getters and makes repeated Subscribe or Unsubscribe calls do nothing.
 */
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Publishes;
using QuataTix.Services;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using DravoNia.UI;

namespace QuataTix.ViewModels.BackgroundTaskMonitor
{
    public sealed class BackgroundTaskMonitorViewModel : BindableBase, IBackgroundTaskMonitorViewModel
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IResourceLoader _resourceLoader;

        /// <summary>
        /// Source of the network, server and notification-task state that the status getters read,
        /// and of the events that drive every private setter below.
        /// </summary>
        private readonly IBackgroundTaskMonitorService _taskMonitorService;

        /// <summary>
        /// Each upload kind keeps three fields: a queued count, a percentage and an in-progress
        /// flag. The getters combine these into the Is...Uploading and ...UploadPercentage values.
        /// </summary>
        private int _distributeQueuedCount;

        private double _distributeUploadPercentage;
        private bool _isDistributeInProgress;

        private bool _isMaterialInProgress;
        private bool _isNoteUploading;

        private bool _isShareInProgress;

        private bool _isSubmitInProgress;

        /// <summary>
        /// True between Subscribe and Unsubscribe. While false, the network status getters do not
        /// query the service.
        /// </summary>
        private bool _isSubscribed;
        /// <summary>
        /// Cached text that NetworkStatusMessage returns whenever it does not pick a new message,
        /// such as while unsubscribed or during a healthy connection without a note upload.
        /// </summary>
        private string _lastNetworkStatusMessage;
        private int _materialQueuedCount;
        private double _materialUploadPercentage;
        private double _noteUploadPercentage;
        private int _shareQueuedCount;

        private double _shareUploadPercentage;
        private bool _showPostMaterialSucceeded;
        private bool _showSendSucceeded;
        private bool _showSubmitSucceeded;
        private int _submitQueuedCount;

        private double _submitUploadPercentage;
        private string _submitSucceededMessage;
        private string _sendSucceededMessage;
        private string _postMaterialSucceededMessage;

        public BackgroundTaskMonitorViewModel(IResourceLoader resourceLoader,
            IExceptionHandlingService exceptionHandlingService, IBackgroundTaskMonitorService taskMonitorService)
        {
            // Starts empty so the message getter has a non-null value before any status has been
            // evaluated.
            _lastNetworkStatusMessage = string.Empty;
            _resourceLoader = resourceLoader;
            _exceptionHandlingService = exceptionHandlingService;
            _taskMonitorService = taskMonitorService;
        }

        /// <summary>
        /// Checks run in the same order as NetworkStatusMessage so the flag and the text agree. For
        /// example, network up, server up and status Subscribed give false unless a note is
        /// uploading. Status Connecting gives true.
        /// </summary>
        public bool HasNetworkStatusMessage
        {
            get
            {
                if (!_isSubscribed)
                    return false;

                if (!_taskMonitorService.IsNetworkAvailable)
                    return true;
                if (!_taskMonitorService.IsServerAvailable)
                    return true;

                // Only Connected and Subscribed count as a healthy notification link. In that case
                // the banner shows only for a note upload, and every other status shows it.
                switch (_taskMonitorService.NotificationTaskStatus)
                {
                    case NotificationTaskStatus.Connected:
                    case NotificationTaskStatus.Subscribed:
                        return _isNoteUploading;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The getter has a side effect: each branch that picks a resource string also stores it in
        /// _lastNetworkStatusMessage for later reads.
        /// </summary>
        public string NetworkStatusMessage
        {
            get
            {
                // While unsubscribed the text is frozen at its last value, and
                // HasNetworkStatusMessage reports false.
                if (!_isSubscribed)
                    return _lastNetworkStatusMessage;

                if (!_taskMonitorService.IsNetworkAvailable)
                {
                    _lastNetworkStatusMessage = _resourceLoader.GetString("Code_AlertNetworkMissing");
                    return _lastNetworkStatusMessage;
                }
                if (!_taskMonitorService.IsServerAvailable)
                {
                    _lastNetworkStatusMessage = _resourceLoader.GetString("Code_AlertCanNotConnectToServer");
                    return _lastNetworkStatusMessage;
                }

                switch (_taskMonitorService.NotificationTaskStatus)
                {
                    case NotificationTaskStatus.Disconnected:
                    case NotificationTaskStatus.Connecting:
                        _lastNetworkStatusMessage = _resourceLoader.GetString("Code_InfoReconnectingToNotificationServer");
                        return _lastNetworkStatusMessage;

                    case NotificationTaskStatus.Subscribing:
                        _lastNetworkStatusMessage = _resourceLoader.GetString("Code_InfoJoiningToCourse");
                        return _lastNetworkStatusMessage;

                    // Covers Connected, Subscribed and any other status. Without a note upload the
                    // cached text is returned unchanged. For example, after Connecting moves to
                    // Connected, the reconnecting text is still returned, while
                    // HasNetworkStatusMessage becomes false.
                    default:
                        if (_isNoteUploading)
                            _lastNetworkStatusMessage = _resourceLoader.GetString("Code_InfoSavingNote");
                        return _lastNetworkStatusMessage;
                }
            }
        }

        /// <summary>
        /// True while anything is waiting or running. For example, a queue of 0 with an upload in
        /// progress gives true, and a queue of 2 with nothing in progress also gives true.
        /// </summary>
        public bool IsShareUploading
        {
            get
            {
                if (_shareQueuedCount > 0)
                    return true;
                return _isShareInProgress;
            }
        }

        public bool IsShareInProgress
        {
            get { return _isShareInProgress; }
            private set
            {
                // SetProperty returns true only when the value actually changed, so the dependent
                // notifications fire once for each real transition.
                if (SetProperty(ref _isShareInProgress, value))
                {
                    OnPropertyChanged("IsShareUploading");
                    // The percentage getter reads _isShareInProgress, so it must be re-read
                    // whenever the flag flips.
                    OnPropertyChanged("ShareUploadPercentage");
                }
            }
        }

        public bool HasShareQueuedItem
        {
            get { return _shareQueuedCount > 0; }
        }

        public int ShareQueuedCount
        {
            get { return _shareQueuedCount; }
            private set
            {
                // Both dependents read _shareQueuedCount directly and have no setter of their own,
                // so they are notified from here.
                if (SetProperty(ref _shareQueuedCount, value))
                {
                    OnPropertyChanged("IsShareUploading");
                    OnPropertyChanged("HasShareQueuedItem");
                }
            }
        }

        /// <summary>
        /// Returns 0 whenever no share upload is running, so the last percentage from a finished
        /// upload is not shown.
        /// </summary>
        public double ShareUploadPercentage
        {
            get
            {
                if (!_isShareInProgress)
                    return 0;
                return _shareUploadPercentage;
            }
            private set { SetProperty(ref _shareUploadPercentage, value); }
        }

        /// <summary>
        /// Distribute, submit and material use the same pattern as share: Uploading is queued or in
        /// progress, HasQueuedItem is a count above zero, and the percentage is 0 unless in
        /// progress.
        /// </summary>
        public bool IsDistributeUploading
        {
            get
            {
                if (_distributeQueuedCount > 0)
                    return true;
                return _isDistributeInProgress;
            }
        }

        public bool IsDistributeInProgress
        {
            get { return _isDistributeInProgress; }
            private set
            {
                // Notifies both dependents because IsDistributeUploading and
                // DistributeUploadPercentage read this flag.
                if (SetProperty(ref _isDistributeInProgress, value))
                {
                    OnPropertyChanged("IsDistributeUploading");
                    OnPropertyChanged("DistributeUploadPercentage");
                }
            }
        }

        public bool HasDistributeQueuedItem
        {
            get { return _distributeQueuedCount > 0; }
        }

        public int DistributeQueuedCount
        {
            get { return _distributeQueuedCount; }
            private set
            {
                // A change in queue length can switch IsDistributeUploading even when nothing is
                // in progress.
                if (SetProperty(ref _distributeQueuedCount, value))
                {
                    OnPropertyChanged("IsDistributeUploading");
                    OnPropertyChanged("HasDistributeQueuedItem");
                }
            }
        }

        public double DistributeUploadPercentage
        {
            get
            {
                if (!_isDistributeInProgress)
                    return 0;
                return _distributeUploadPercentage;
            }
            private set { SetProperty(ref _distributeUploadPercentage, value); }
        }

        public bool IsSubmitUploading
        {
            get
            {
                if (_submitQueuedCount > 0)
                    return true;
                return _isSubmitInProgress;
            }
        }

        public bool IsSubmitInProgress
        {
            get { return _isSubmitInProgress; }
            private set
            {
                // Notifies SubmitUploadPercentage because its getter hides the stored value while
                // this flag is false.
                if (SetProperty(ref _isSubmitInProgress, value))
                {
                    OnPropertyChanged("IsSubmitUploading");
                    OnPropertyChanged("SubmitUploadPercentage");
                }
            }
        }

        public bool HasSubmitQueuedItem
        {
            get { return _submitQueuedCount > 0; }
        }

        public int SubmitQueuedCount
        {
            get { return _submitQueuedCount; }
            private set
            {
                // A queue of 1 with nothing in progress already makes IsSubmitUploading true.
                if (SetProperty(ref _submitQueuedCount, value))
                {
                    OnPropertyChanged("IsSubmitUploading");
                    OnPropertyChanged("HasSubmitQueuedItem");
                }
            }
        }

        public double SubmitUploadPercentage
        {
            get
            {
                if (!_isSubmitInProgress)
                    return 0;
                return _submitUploadPercentage;
            }
            private set { SetProperty(ref _submitUploadPercentage, value); }
        }

        public bool IsMaterialUploading
        {
            get
            {
                if (_materialQueuedCount > 0)
                    return true;
                return _isMaterialInProgress;
            }
        }

        public bool IsMaterialInProgress
        {
            get { return _isMaterialInProgress; }
            private set
            {
                // The material flag is shared by PostMaterial and PostUnusableMaterial tickets, so
                // either kind drives these properties.
                if (SetProperty(ref _isMaterialInProgress, value))
                {
                    OnPropertyChanged("IsMaterialUploading");
                    OnPropertyChanged("MaterialUploadPercentage");
                }
            }
        }

        public bool HasMaterialQueuedItem
        {
            get { return _materialQueuedCount > 0; }
        }

        public int MaterialQueuedCount
        {
            get { return _materialQueuedCount; }
            private set
            {
                // Both material ticket kinds write this count, so it holds the value from
                // whichever notification arrived last.
                if (SetProperty(ref _materialQueuedCount, value))
                {
                    OnPropertyChanged("IsMaterialUploading");
                    OnPropertyChanged("HasMaterialQueuedItem");
                }
            }
        }

        public double MaterialUploadPercentage
        {
            get
            {
                if (!_isMaterialInProgress)
                    return 0;
                return _materialUploadPercentage;
            }
            private set { SetProperty(ref _materialUploadPercentage, value); }
        }

        /// <summary>
        /// Also re-raises the network status pair because both of those getters read
        /// _isNoteUploading in their healthy-connection branch.
        /// </summary>
        public bool IsNoteUploading
        {
            get { return _isNoteUploading; }
            private set
            {
                if (SetProperty(ref _isNoteUploading, value))
                {
                    OnPropertyChanged("NetworkStatusMessage");
                    OnPropertyChanged("HasNetworkStatusMessage");
                }
            }
        }

        /// <summary>
        /// Shows 0 whenever no note upload is flagged, so the value only means something between
        /// Started and Completed.
        /// </summary>
        public double NoteUploadPercentage
        {
            get
            {
                if (!_isNoteUploading)
                    return 0;
                return _noteUploadPercentage;
            }
            private set { SetProperty(ref _noteUploadPercentage, value); }
        }

        /// <summary>
        /// Unlike the other Show flags this setter is public, so code outside the class can clear
        /// it after the message has been shown.
        /// </summary>
        public bool ShowPostMaterialSucceeded
        {
            get { return _showPostMaterialSucceeded; }
            set { SetProperty(ref _showPostMaterialSucceeded, value); }
        }

        public string PostMaterialSucceededMessage
        {
            get { return _postMaterialSucceededMessage; }
            private set { SetProperty(ref _postMaterialSucceededMessage, value); }
        }

        public bool ShowSendSucceeded
        {
            get { return _showSendSucceeded; }
            private set { SetProperty(ref _showSendSucceeded, value); }
        }

        public string SendSucceededMessage
        {
            get { return _sendSucceededMessage; }
            private set { SetProperty(ref _sendSucceededMessage, value); }
        }

        public bool ShowSubmitSucceeded
        {
            get { return _showSubmitSucceeded; }
            private set { SetProperty(ref _showSubmitSucceeded, value); }
        }

        public string SubmitSucceededMessage
        {
            get { return _submitSucceededMessage; }
            private set { SetProperty(ref _submitSucceededMessage, value); }
        }

        /// <summary>
        /// Calling this twice does nothing the second time, so each handler is attached only once.
        /// </summary>
        public void Subscribe()
        {
            if (_isSubscribed)
                return;
            // The flag is set before anything is raised, so the getters already consult the
            // service when the view re-reads them.
            _isSubscribed = true;

            _taskMonitorService.NetworkStatusChanged += _taskMonitorService_NetworkStateChanged;
            _taskMonitorService.ServerStatusChanged += _taskMonitorService_ServerStatusChanged;
            _taskMonitorService.NotificationTaskStatusChanged += _taskMonitorService_NotificationTaskStatusChanged;
            _taskMonitorService.NoteUploadStatusNotified += _taskMonitorService_NoteUploadStatusNotified;
            _taskMonitorService.PublishStatusNotified += _taskMonitorService_PublishStatusNotified;

            // Forces a re-read because the status getters return different results now that
            // _isSubscribed is true.
            OnPropertyChanged("NetworkStatusMessage");
            OnPropertyChanged("HasNetworkStatusMessage");
        }

        /// <summary>
        /// Ticket types without a handler are ignored. Each handler updates only its own group of
        /// properties, apart from the shared send and material ones.
        /// </summary>
        private void _taskMonitorService_PublishStatusNotified(object sender, PublishTaskEventData args)
        {
            switch (args.TicketType)
            {
                case TicketType.Share:
                    HandleShareStatusNotification(args);
                    break;

                case TicketType.Submit:
                    HandleSubmitStatusNotification(args);
                    break;

                case TicketType.Distribute:
                    HandleDistributeStatusNotification(args);
                    break;

                case TicketType.PostMaterial:
                    HandlePostMaterialNotification(args);
                    break;

                case TicketType.PostUnusableMaterial:
                    HandlePostUnusableMaterialNotification(args);
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Every state first copies the service's queue length, so the count stays correct even for
        /// states that change nothing else.
        /// </summary>
        private void HandlePostMaterialNotification(PublishTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.QueueChanged:
                    MaterialQueuedCount = args.QueuedCount;
                    break;

                case UploadState.Started:
                    MaterialQueuedCount = args.QueuedCount;
                    // The percentage is reset before the flag is set. When the flag change raises
                    // MaterialUploadPercentage, the view then reads 0 rather than the previous
                    // upload's value.
                    MaterialUploadPercentage = 0;
                    IsMaterialInProgress = true;
                    break;

                case UploadState.Progress:
                    MaterialQueuedCount = args.QueuedCount;
                    MaterialUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    // After Started this assignment is a no-op. If a Progress notification arrives
                    // without a Started, it turns the flag on so the percentage becomes visible.
                    IsMaterialInProgress = true;
                    break;

                case UploadState.Completed:
                    MaterialQueuedCount = args.QueuedCount;
                    IsMaterialInProgress = false;

                    // A failed upload is passed to the exception service and never produces a
                    // success message.
                    if (args.Exception != null)
                    {
                        _exceptionHandlingService.HandleException(args.Exception);
                        break;
                    }

                    if (!args.IsCancelled)
                    {
                        // Clearing and then setting the flag makes SetProperty raise a change even
                        // when the flag was still true from an earlier success.
                        ShowPostMaterialSucceeded = false;
                        PostMaterialSucceededMessage = args.SucceededMessage;
                        ShowPostMaterialSucceeded = true;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Differs from PostMaterial in two ways. Progress uses the per-item percentage rather than
        /// the total, and the success message waits for the queue to empty.
        /// </summary>
        private void HandlePostUnusableMaterialNotification(PublishTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.QueueChanged:
                    MaterialQueuedCount = args.QueuedCount;
                    break;

                case UploadState.Started:
                    MaterialQueuedCount = args.QueuedCount;
                    MaterialUploadPercentage = 0;
                    IsMaterialInProgress = true;
                    break;

                case UploadState.Progress:
                    MaterialQueuedCount = args.QueuedCount;
                    MaterialUploadPercentage = args.ProgressInfo.ItemProgressPercentage;
                    IsMaterialInProgress = true;
                    break;

                case UploadState.Completed:
                    MaterialQueuedCount = args.QueuedCount;
                    IsMaterialInProgress = false;

                    if (args.Exception != null)
                    {
                        _exceptionHandlingService.HandleException(args.Exception);
                        break;
                    }

                    // With three items queued, completions reporting QueuedCount 2 and 1 show
                    // nothing, and the one reporting 0 shows the message. A cancelled final item
                    // shows nothing.
                    if (!args.IsCancelled && MaterialQueuedCount == 0)
                    {
                        ShowPostMaterialSucceeded = false;
                        PostMaterialSucceededMessage = args.SucceededMessage;
                        ShowPostMaterialSucceeded = true;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Distribute success reuses the Send message pair, which the share handler also writes.
        /// </summary>
        private void HandleDistributeStatusNotification(PublishTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.QueueChanged:
                    DistributeQueuedCount = args.QueuedCount;
                    break;

                case UploadState.Started:
                    DistributeQueuedCount = args.QueuedCount;
                    DistributeUploadPercentage = 0;
                    IsDistributeInProgress = true;
                    break;

                case UploadState.Progress:
                    DistributeQueuedCount = args.QueuedCount;
                    DistributeUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    IsDistributeInProgress = true;
                    break;

                case UploadState.Completed:
                    DistributeQueuedCount = args.QueuedCount;
                    IsDistributeInProgress = false;

                    if (args.Exception != null)
                    {
                        _exceptionHandlingService.HandleException(args.Exception);
                        break;
                    }

                    // A cancelled distribute clears the in-progress flag but leaves the previous
                    // send message untouched.
                    if (!args.IsCancelled)
                    {
                        // The false-then-true toggle guarantees a change notification even when
                        // ShowSendSucceeded is already true.
                        ShowSendSucceeded = false;
                        SendSucceededMessage = args.SucceededMessage;
                        ShowSendSucceeded = true;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Same flow as distribute, but it writes the submit-specific success pair.
        /// </summary>
        private void HandleSubmitStatusNotification(PublishTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.QueueChanged:
                    SubmitQueuedCount = args.QueuedCount;
                    break;

                case UploadState.Started:
                    SubmitQueuedCount = args.QueuedCount;
                    SubmitUploadPercentage = 0;
                    IsSubmitInProgress = true;
                    break;

                case UploadState.Progress:
                    SubmitQueuedCount = args.QueuedCount;
                    SubmitUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    IsSubmitInProgress = true;
                    break;

                case UploadState.Completed:
                    SubmitQueuedCount = args.QueuedCount;
                    IsSubmitInProgress = false;

                    if (args.Exception != null)
                    {
                        _exceptionHandlingService.HandleException(args.Exception);
                        break;
                    }

                    // A cancelled submit updates only the queue count and the in-progress flag.
                    if (!args.IsCancelled)
                    {
                        ShowSubmitSucceeded = false;
                        SubmitSucceededMessage = args.SucceededMessage;
                        ShowSubmitSucceeded = true;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Same flow as distribute. Its success message lands in the same SendSucceeded pair, so
        /// the later of a share or distribute completion wins.
        /// </summary>
        private void HandleShareStatusNotification(PublishTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.QueueChanged:
                    ShareQueuedCount = args.QueuedCount;
                    break;

                case UploadState.Started:
                    ShareQueuedCount = args.QueuedCount;
                    ShareUploadPercentage = 0;
                    IsShareInProgress = true;
                    break;

                case UploadState.Progress:
                    ShareQueuedCount = args.QueuedCount;
                    ShareUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    IsShareInProgress = true;
                    break;

                case UploadState.Completed:
                    ShareQueuedCount = args.QueuedCount;
                    IsShareInProgress = false;

                    if (args.Exception != null)
                    {
                        _exceptionHandlingService.HandleException(args.Exception);
                        break;
                    }

                    if (!args.IsCancelled)
                    {
                        // Toggling false and then true raises a change even if a distribute
                        // success left the flag set.
                        ShowSendSucceeded = false;
                        SendSucceededMessage = args.SucceededMessage;
                        ShowSendSucceeded = true;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Note uploads have no queue count. Only Started and Completed change IsNoteUploading, so
        /// a Progress without a Started updates the stored value while the getter still returns 0.
        /// </summary>
        private void _taskMonitorService_NoteUploadStatusNotified(object sender, NoteUploadTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.Started:
                    NoteUploadPercentage = 0;
                    IsNoteUploading = true;
                    break;

                case UploadState.Progress:
                    NoteUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    break;

                case UploadState.Completed:
                    // Completed only clears the flag, which also re-raises the network status
                    // pair. This handler takes no exception, cancellation or success steps.
                    IsNoteUploading = false;
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// The three state-change handlers do the same thing: the status getters read the service
        /// live, so raising both names makes the view pull the new state.
        /// </summary>
        private void _taskMonitorService_NotificationTaskStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("NetworkStatusMessage");
            OnPropertyChanged("HasNetworkStatusMessage");
        }

        private void _taskMonitorService_ServerStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("NetworkStatusMessage");
            OnPropertyChanged("HasNetworkStatusMessage");
        }

        private void _taskMonitorService_NetworkStateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("NetworkStatusMessage");
            OnPropertyChanged("HasNetworkStatusMessage");
        }

        /// <summary>
        /// The flag is cleared before detaching and raising, so the view's re-read gets false and
        /// the cached message.
        /// </summary>
        public void Unsubscribe()
        {
            if (!_isSubscribed)
                return;
            _isSubscribed = false;

            _taskMonitorService.NetworkStatusChanged -= _taskMonitorService_NetworkStateChanged;
            _taskMonitorService.ServerStatusChanged -= _taskMonitorService_ServerStatusChanged;
            _taskMonitorService.NotificationTaskStatusChanged -= _taskMonitorService_NotificationTaskStatusChanged;
            _taskMonitorService.NoteUploadStatusNotified -= _taskMonitorService_NoteUploadStatusNotified;
            _taskMonitorService.PublishStatusNotified -= _taskMonitorService_PublishStatusNotified;

            // After this notification HasNetworkStatusMessage reads false, and the banner keeps
            // the last text it had.
            OnPropertyChanged("NetworkStatusMessage");
            OnPropertyChanged("HasNetworkStatusMessage");
        }
    }
}
