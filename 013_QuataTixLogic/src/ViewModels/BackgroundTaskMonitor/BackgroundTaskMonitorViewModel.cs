/*
 * Turns status events from a background-task monitor service into bindable properties for a status
 * display: one network, server and notification message, plus an upload state for notes and for
 * share, submit, distribute and material tickets. Subscribe attaches the service's events and
 * Unsubscribe detaches them; the _isSubscribed flag makes each take effect only once per
 * transition. Network, server and notification events only raise change notifications, and the
 * message is computed from the service's current flags when it is read. Publish events are routed
 * by ticket type to one handler per kind, which sets the queue count, progress and in-progress
 * flag through private setters that also notify dependent properties. A completed publish either
 * passes its exception to the exception handling service or, if it was not cancelled, shows a
 * success message.
 */
#region Using Directives

using DravoNia;
using DravoNia.UI;
using System;
using System.Diagnostics.Contracts;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

#endregion

namespace QuataTix.Logic.ViewModels.BackgroundTaskMonitor
{
    /// <summary>
    /// バックグランドタスクの状態を表示するためのビューモデルです
    /// </summary>
    public sealed class BackgroundTaskMonitorViewModel : BindableBase, IBackgroundTaskMonitorViewModel
    {
        #region Fields

        /// <summary>
        /// Receives the Exception from any failed publish completion; on that path no success
        /// message is shown.
        /// </summary>
        private readonly IExceptionHandlingService _exceptionHandlingService;
        /// <summary>
        /// Looks up the resource keys used for the texts in NetworkStatusMessage.
        /// </summary>
        private readonly IResourceLoader _resourceLoader;
        /// <summary>
        /// Source of every event handled here, and of the network, server and notification state
        /// that the two network-status properties read.
        /// </summary>
        private readonly IBackgroundTaskMonitorService _taskMonitorService;

        /// <summary>
        /// Guards Subscribe and Unsubscribe against repeating. While it is false,
        /// HasNetworkStatusMessage is false and NetworkStatusMessage stays at its last value.
        /// </summary>
        private bool _isSubscribed; // 初期値はfalse

        /// <summary>
        /// Besides gating note progress, this flag feeds the network-status properties: once the
        /// notification task is connected or subscribed, it decides whether the "saving note" text
        /// is shown.
        /// </summary>
        private bool _isNoteUploading; //初期値はfalse
        /// <summary>
        /// Raw progress value. NoteUploadPercentage reads it only while _isNoteUploading is true,
        /// and the other percentage fields below follow the same pattern.
        /// </summary>
        private double _noteUploadPercentage; // 初期値は、0%

        private bool _isShareInProgress; // 初期値はfalse
        private double _shareUploadPercentage; // 初期値は、0%
        private int _shareQueuedCount; // 初期値は0

        private bool _isDistributeInProgress; // 初期値はfalse
        private double _distributeUploadPercentage; // 初期値は、0%
        private int _distributeQueuedCount; // 初期値は0

        private bool _isSubmitInProgress; // 初期値はfalse
        private double _submitUploadPercentage; // 初期値は、0%
        private int _submitQueuedCount; // 初期値は0

        private bool _isMaterialInProgress; // 初期値はfalse
        private double _materialUploadPercentage; // 初期値は、0％
        private int _materialQueuedCount; // 初期値は0

        /// <summary>
        /// Cache for NetworkStatusMessage. Each branch that finds a message writes it here, and it
        /// is returned unchanged when no branch applies or while unsubscribed.
        /// </summary>
        private string _lastNetworkStatusMessage;

        /// <summary>
        /// Share and distribute completions both use _showSendSucceeded and _sendSucceededMessage,
        /// so three flag and message pairs cover four ticket kinds.
        /// </summary>
        private bool _showSubmitSucceeded; // 初期値はfalse
        private bool _showSendSucceeded; // 初期値はfalse
        private bool _showPostMaterialSucceeded; // 初期値はfalse

        /// <summary>
        /// Holds the SucceededMessage text from the latest successful completion of its kind, and
        /// stays null until the first one.
        /// </summary>
        private string _submitSucceededMessage;
        private string _sendSucceededMessage;
        private string _postMaterialSucceededMessage;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public BackgroundTaskMonitorViewModel(
            IResourceLoader resourceLoader,
            IExceptionHandlingService exceptionHandlingService,
            IBackgroundTaskMonitorService taskMonitorService)
        {
            // Starts empty rather than null, so reading NetworkStatusMessage before any Subscribe
            // returns an empty string.
            _lastNetworkStatusMessage = string.Empty;
            _resourceLoader = resourceLoader;
            _exceptionHandlingService = exceptionHandlingService;
            _taskMonitorService = taskMonitorService;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Tells the view whether a status message should be shown, in the same priority order as
        /// NetworkStatusMessage: network first, then server, then notification task status, then
        /// note upload. Example: with network and server available and status Subscribing, no case
        /// matches, so the getter falls through to true and the message is the course-joining text.
        /// </summary>
        public bool HasNetworkStatusMessage
        {
            get
            {
                // While unsubscribed nothing is shown, even though NetworkStatusMessage still
                // returns the cached text.
                if (_isSubscribed == false) return false;

                if (_taskMonitorService.IsNetworkAvailable == false) return true;
                if (_taskMonitorService.IsServerAvailable == false) return true;

                // Connected and Subscribed are the only statuses that can hide the message. Any
                // other status, including Subscribing, reaches the final return true.
                switch (_taskMonitorService.NotificationTaskStatus)
                {
                    case NotificationTaskStatus.None:
                    case NotificationTaskStatus.Connecting:
                        return true;

                    case NotificationTaskStatus.Connected:
                    case NotificationTaskStatus.Subscribed:
                        // Once connected, the message matters only while a note is uploading.
                        // Otherwise NetworkStatusMessage may still hold an older text, and
                        // returning false here keeps it hidden.
                        return this._isNoteUploading;
                }
                // Reached by Subscribing and by any status value not named in the switch.
                return true;
            }
        }

        /// <summary>
        /// ネットワークや通知サーバーの状態を表す文字列表現を取得します
        /// 
        /// 通信状態などは、粒度が荒く、端末の通信状態もしくは、通知サーバーへの接続状態といった粒度で表現されます。
        /// 例：ネットワーク利用不可、サーバー接続不可、通知サーバーへの再接続中、コースへの参加中、ノート保存中等
        /// 
        /// サーバーへのノート登録など、個別の処理に関連したメッセージは、別のプロパティで表現します。
        /// 
        /// 前回取得したメッセージ文字列を覚えておき、該当するメッセージがない場合はそれを返します
        /// </summary>
        public string NetworkStatusMessage
        {
            // Reading this property has a side effect: each matched branch overwrites
            // _lastNetworkStatusMessage. Example: a read while the network is missing caches the
            // network-missing text. If the next read finds network and server available, the
            // status Connected and no note upload, no branch matches, so that same text is
            // returned again while HasNetworkStatusMessage reads false.
            get
            {
                if (_isSubscribed == false) return _lastNetworkStatusMessage;

                // The checks run in priority order, so a missing network hides any server or
                // notification state.
                if (_taskMonitorService.IsNetworkAvailable == false)
                {
                    _lastNetworkStatusMessage = _resourceLoader.GetString("Code_AlertNetworkMissing");
                    return _lastNetworkStatusMessage;
                }

                if (_taskMonitorService.IsServerAvailable == false)
                {
                    _lastNetworkStatusMessage = _resourceLoader.GetString("Code_AlertCanNotConnectToServer");
                    return _lastNetworkStatusMessage;
                }


                switch (_taskMonitorService.NotificationTaskStatus)
                {
                    case NotificationTaskStatus.None:
                    case NotificationTaskStatus.Connecting:
                        _lastNetworkStatusMessage = _resourceLoader.GetString("Code_InfoReconnectingToNotificationServer");
                        return _lastNetworkStatusMessage;

                    case NotificationTaskStatus.Subscribing:
                        _lastNetworkStatusMessage = _resourceLoader.GetString("Code_InfoJoiningToCourse");
                        return _lastNetworkStatusMessage;

                    // Covers Connected, Subscribed and any other status not named above. Only a
                    // note upload produces a new message here.
                    default:
                        if (this._isNoteUploading)
                        {
                            _lastNetworkStatusMessage = _resourceLoader.GetString("Code_InfoSavingNote");
                            return _lastNetworkStatusMessage;
                        }
                        break;
                }
                // No branch matched, so the previous message is reused rather than cleared.
                return _lastNetworkStatusMessage;
            }
        }

        /// <summary>
        /// 共有のチケットをサーバーにアップしているか、送信待ちの共有がある場合は真となるプロパティです
        /// </summary>
        public bool IsShareUploading { get { return (ShareQueuedCount > 0 || IsShareInProgress); } }

        /// <summary>
        /// 共有のアップロード中を表すbool値を取得または設定する
        /// </summary>
        public bool IsShareInProgress
        {
            get { return _isShareInProgress; }
            private set
            {
                // SetProperty returns true only when the value actually changed, so dependents are
                // notified only then. IsShareUploading and ShareUploadPercentage are computed from
                // this flag and would not refresh in the view without these calls.
                if (SetProperty(ref _isShareInProgress, value))
                {
                    OnPropertyChanged("IsShareUploading");
                    OnPropertyChanged("ShareUploadPercentage");
                }
            }
        }

        /// <summary>
        /// サーバーに送信待ちの共有が１つでもあるとき、真。
        /// </summary>
        public bool HasShareQueuedItem { get { return (this._shareQueuedCount > 0); } }

        /// <summary>
        /// サーバーに送信待ちの共有数を取得または設定する
        /// </summary>
        public int ShareQueuedCount
        {
            get { return _shareQueuedCount; }
            private set
            {
                // IsShareUploading and HasShareQueuedItem both read this count. For example, a
                // count of 2 with no upload in progress makes both true.
                if (SetProperty(ref _shareQueuedCount, value))
                {
                    this.OnPropertyChanged("IsShareUploading");
                    this.OnPropertyChanged("HasShareQueuedItem");
                }
            }
        }

        /// <summary>
        /// 共有アップロードの進捗状況割合を取得または設定する。
        /// 0～100
        /// </summary>
        public double ShareUploadPercentage
        {
            get
            {
                // Returns 0 outside an upload, so a value left over from the last upload is never
                // displayed. The in-progress setter raises a change for this property whenever the
                // flag flips.
                if (IsShareInProgress == false) return 0.0;
                return _shareUploadPercentage;
            }
            private set
            {
                // Stores only the raw value; whether it is shown depends on IsShareInProgress.
                SetProperty(ref _shareUploadPercentage, value);
            }
        }

        /// <summary>
        /// 送信・配布を開始している、あるいはサーバー送信待ち、である場合は真を返すbool値を取得します
        /// </summary>
        public bool IsDistributeUploading { get { return (DistributeQueuedCount > 0 || IsDistributeInProgress); } }

        /// <summary>
        /// Distribute counterpart of IsShareInProgress. Started and Progress notifications set it
        /// true and Completed sets it false, and each change refreshes IsDistributeUploading and
        /// DistributeUploadPercentage.
        /// </summary>
        public bool IsDistributeInProgress
        {
            get { return _isDistributeInProgress; }
            private set
            {
                if (SetProperty(ref _isDistributeInProgress, value))
                {
                    OnPropertyChanged("IsDistributeUploading");
                    OnPropertyChanged("DistributeUploadPercentage");
                }
            }
        }

        /// <summary>
        /// サーバーに送信待ちの配布チケットが１つでもあるとき、真。
        /// </summary>
        public bool HasDistributeQueuedItem { get { return (this._distributeQueuedCount > 0); } }

        /// <summary>
        /// サーバーに送信待ちの配布チケットを取得または設定する
        /// </summary>
        public int DistributeQueuedCount
        {
            get { return _distributeQueuedCount; }
            private set
            {
                if (SetProperty(ref _distributeQueuedCount, value))
                {
                    this.OnPropertyChanged("IsDistributeUploading");
                    this.OnPropertyChanged("HasDistributeQueuedItem");
                }
            }
        }


        /// <summary>
        /// 配布アップロードの進捗状況割合を取得または設定する。
        /// 0～100
        /// </summary>
        public double DistributeUploadPercentage
        {
            get
            {
                if (IsDistributeInProgress == false) return 0.0;
                return _distributeUploadPercentage;
            }
            private set
            {
                SetProperty(ref _distributeUploadPercentage, value);
            }
        }

        /// <summary>
        /// 提出を開始している、あるいはサーバー送信待ち、である場合は真を返すbool値を取得します
        /// </summary>
        public bool IsSubmitUploading { get { return (SubmitQueuedCount > 0 || IsSubmitInProgress); } }

        /// <summary>
        /// Submit counterpart of IsShareInProgress. Each change refreshes IsSubmitUploading and
        /// SubmitUploadPercentage.
        /// </summary>
        public bool IsSubmitInProgress
        {
            get { return _isSubmitInProgress; }
            private set
            {
                if (SetProperty(ref _isSubmitInProgress, value))
                {
                    OnPropertyChanged("IsSubmitUploading");
                    OnPropertyChanged("SubmitUploadPercentage");
                }
            }
        }

        /// <summary>
        /// サーバーに送信待ちの提出チケットが１つでもあるとき、真。
        /// </summary>
        public bool HasSubmitQueuedItem { get { return (this._submitQueuedCount > 0); } }

        /// <summary>
        /// サーバーに送信待ちの提出チケットを取得または設定する
        /// </summary>
        public int SubmitQueuedCount
        {
            get { return _submitQueuedCount; }
            private set
            {
                if (SetProperty(ref _submitQueuedCount, value))
                {
                    this.OnPropertyChanged("IsSubmitUploading");
                    this.OnPropertyChanged("HasSubmitQueuedItem");
                }
            }
        }


        /// <summary>
        /// 提出アップロードの進捗状況割合を取得または設定する。
        /// 0～100
        /// </summary>
        public double SubmitUploadPercentage
        {
            get
            {
                if (IsSubmitInProgress == false) return 0.0;
                return _submitUploadPercentage;
            }
            private set
            {
                SetProperty(ref _submitUploadPercentage, value);
            }
        }

        /// <summary>
        /// 資料を開始している、あるいはサーバー送信待ち、である場合は真を返すbool値を取得します
        /// </summary>
        public bool IsMaterialUploading { get { return (MaterialQueuedCount > 0 || IsMaterialInProgress); } }
        
        /// <summary>
        /// Material counterpart of IsShareInProgress. Each change refreshes IsMaterialUploading and
        /// MaterialUploadPercentage.
        /// </summary>
        public bool IsMaterialInProgress
        {
            get { return _isMaterialInProgress; }
            private set
            {
                if (SetProperty(ref _isMaterialInProgress, value))
                {
                    OnPropertyChanged("IsMaterialUploading");
                    OnPropertyChanged("MaterialUploadPercentage");
                }
            }
        }

        /// <summary>
        /// サーバーに送信待ちの資料が１つでもあるとき、真。
        /// </summary>
        public bool HasMaterialQueuedItem { get { return (this._materialQueuedCount > 0); } }

        /// <summary>
        /// サーバーに送信待ちの資料を取得または設定する
        /// </summary>
        public int MaterialQueuedCount
        {
            get { return _materialQueuedCount; }
            private set
            {
                if (SetProperty(ref _materialQueuedCount, value))
                {
                    this.OnPropertyChanged("IsMaterialUploading");
                    this.OnPropertyChanged("HasMaterialQueuedItem");
                }
            }
        }


        /// <summary>
        /// 資料アップロードの進捗状況割合を取得または設定する。
        /// 0～100
        /// </summary>
        public double MaterialUploadPercentage
        {
            get
            {
                if (IsMaterialInProgress == false) return 0.0;
                return _materialUploadPercentage;
            }
            private set
            {
                SetProperty(ref _materialUploadPercentage, value);
            }
        }

        /// <summary>
        /// ノートのアップロード中を表すbool値を取得する
        /// </summary>
        public bool IsNoteUploading
        {
            get { return _isNoteUploading; }
            private set
            {
                // Changing this flag changes what both network-status properties compute, so both
                // are raised again here. NoteUploadPercentage is not among the raised properties.
                if (SetProperty(ref _isNoteUploading, value))
                {
                    OnPropertyChanged("NetworkStatusMessage");
                    OnPropertyChanged("HasNetworkStatusMessage");
                }
            }
        }

        /// <summary>
        /// ノート更新の進捗状況パーセンテージを取得または設定する。
        /// 0～100.0
        /// </summary>
        public double NoteUploadPercentage
        {
            get
            {
                // Gated the same way as the other percentages: 0 outside an upload.
                if (IsNoteUploading == false) return 0.0;
                return _noteUploadPercentage;
            }
            private set
            {
                SetProperty(ref _noteUploadPercentage, value);
            }
        }



        /// <summary>
        /// 資料のアップロード完了情報を表示するかどうかを取得または設定する。
        /// </summary>
        public bool ShowPostMaterialSucceeded
        {
            // HandlePostMaterialNotification sets this false and then true on each successful
            // completion.
            get { return _showPostMaterialSucceeded; }
            private set
            {
                SetProperty(ref _showPostMaterialSucceeded, value);
            }
        }

        /// <summary>
        /// 資料のアップロード状態を表す文字列表現を取得する
        /// </summary>
        public string PostMaterialSucceededMessage
        {
            // The text comes from the publish event's SucceededMessage, not from the resource
            // loader.
            get { return _postMaterialSucceededMessage; }
            private set
            {
                SetProperty(ref _postMaterialSucceededMessage, value);
            }
        }

        /// <summary>
        /// 送信・配布完了情報を表示するかどうかを取得または設定する。
        /// </summary>
        public bool ShowSendSucceeded
        {
            // Shared by share and distribute completions; whichever of them completes last sets
            // it.
            get { return _showSendSucceeded; }
            private set
            {
                SetProperty(ref _showSendSucceeded, value);
            }
        }

        /// <summary>
        /// 送信（共有）、配布のアップロード状態を表す文字列表現を取得します
        /// </summary>
        public string SendSucceededMessage
        {
            // Holds whichever share or distribute success text arrived last.
            get { return _sendSucceededMessage; }
            private set
            {
                SetProperty(ref _sendSucceededMessage, value);
            }
        }

        /// <summary>
        /// 提出完了情報を表示するかどうかを取得または設定する。
        /// </summary>
        public bool ShowSubmitSucceeded
        {
            // Raised through the same false-then-true toggle as the other success flags.
            get { return _showSubmitSucceeded; }
            private set
            {
                SetProperty(ref _showSubmitSucceeded, value);
            }
        }

        /// <summary>
        /// 提出のアップロード状態を表す文字列表現を取得することができます
        /// </summary>
        public string SubmitSucceededMessage
        {
            get { return _submitSucceededMessage; }
            private set
            {
                SetProperty(ref _submitSucceededMessage, value);
            }
        }

        #endregion プロパティ


        #region メソッド


        /// <summary>
        /// 購読を開始する。
        /// </summary>
        public void Subscribe()
        {
            // Without this guard, a second Subscribe would attach every handler again, and each
            // event would then raise its notifications twice.
            if (_isSubscribed) return;
            _isSubscribed = true;

            // Unsubscribe must remove exactly these same method groups for the detach to take
            // effect.
            _taskMonitorService.NetworkStatusChanged += _taskMonitorService_NetworkStateChanged;
            _taskMonitorService.ServerStatusChanged += _taskMonitorService_ServerStatusChanged;
            _taskMonitorService.NotificationTaskStatusChanged += _taskMonitorService_NotificationTaskStatusChanged;
            _taskMonitorService.NoteUploadStatusNotified += _taskMonitorService_NoteUploadStatusNotified;
            _taskMonitorService.PublishStatusNotified += _taskMonitorService_PublishStatusNotified; 


            // 購読を開始した時点で、ネットワーク情報を表示する必要がある
            this.OnPropertyChanged("NetworkStatusMessage");
            // HasNetworkStatusMessage was false while unsubscribed, so the view needs these
            // notifications to pick up the current state at once rather than at the next service
            // event.
            this.OnPropertyChanged("HasNetworkStatusMessage");            
        }

        /// <summary>
        /// Routes each event by ticket type; a type not listed is ignored. Share and distribute go
        /// to separate handlers, but both end up in the shared send-success properties.
        /// </summary>
        private void _taskMonitorService_PublishStatusNotified(object sender, PublishTaskEventData args)
        {
            switch (args.TicketType)
            {
                case QuataTix.Logic.Models.Publishes.TicketType.Share:
                    this.HandleShareStatusNotification(args);
                    break;

                case QuataTix.Logic.Models.Publishes.TicketType.Submit:
                    this.HandleSubmitStatusNotification(args);
                    break;

                case QuataTix.Logic.Models.Publishes.TicketType.Distribute:
                    this.HandleDistributeStatusNotification(args);
                    break;

                case QuataTix.Logic.Models.Publishes.TicketType.PostMaterial:
                    this.HandlePostMaterialNotification(args);
                    break;
            }
        }

        /// <summary>
        /// Maps UploadState to the queue count, progress and in-progress flag for material tickets;
        /// the other three publish handlers follow the same steps with their own properties. Every
        /// state updates the queue count first, so IsMaterialUploading stays true while items are
        /// still waiting between uploads.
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
                    // The percentage is reset before the flag turns true. The flag's setter raises
                    // a change for the percentage, so in the reverse order the view would briefly
                    // read the previous upload's final value.
                    MaterialUploadPercentage = 0.0;
                    IsMaterialInProgress = true;
                    break;

                case UploadState.Progress:
                    MaterialQueuedCount = args.QueuedCount;
                    // Progress also sets the flag, so a Progress event that arrives without a
                    // prior Started still shows the upload.
                    MaterialUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    IsMaterialInProgress = true;
                    break;

                case UploadState.Completed:
                    MaterialQueuedCount = args.QueuedCount;
                    // The flag is cleared before the outcome is checked, so a failed or cancelled
                    // upload also leaves the progress view.
                    IsMaterialInProgress = false;

                    // On failure the exception goes to the handling service and the success
                    // message is skipped.
                    if (args.Exception != null)
                    {
                        _exceptionHandlingService.HandleException(args.Exception);
                        break;
                    }
                    
                    if (args.IsCancelled == false)
                    {
                        // SetProperty raises a change only when the value differs. Setting false
                        // first makes the final true raise a change even if an earlier success is
                        // still showing, so the view reacts to each new completion.
                        ShowPostMaterialSucceeded = false;
                        PostMaterialSucceededMessage = args.SucceededMessage;
                        ShowPostMaterialSucceeded = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same state mapping as the material handler, applied to distribute tickets. Its success
        /// text goes to the send-success properties it shares with share tickets.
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
                    DistributeUploadPercentage = 0.0;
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

                    if (args.IsCancelled == false)
                    {
                        ShowSendSucceeded = false;
                        SendSucceededMessage = args.SucceededMessage;
                        ShowSendSucceeded = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same state mapping as the material handler, applied to submit tickets, with their own
        /// submit-success properties.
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
                    SubmitUploadPercentage = 0.0;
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

                    if (args.IsCancelled == false)
                    {
                        ShowSubmitSucceeded = false;
                        SubmitSucceededMessage = args.SucceededMessage;
                        ShowSubmitSucceeded = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same state mapping as the material handler, applied to share tickets. A success reuses
        /// ShowSendSucceeded and SendSucceededMessage and replaces any distribute text still
        /// showing.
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
                    ShareUploadPercentage = 0.0;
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

                    if (args.IsCancelled == false)
                    {
                        ShowSendSucceeded = false;
                        SendSucceededMessage = args.SucceededMessage;
                        ShowSendSucceeded = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Note uploads have no queue count and no failure branch. Started resets progress and sets
        /// the flag, Progress only stores the percentage, and Completed clears the flag. A Progress
        /// event before Started is stored but reads as 0 until the flag turns true.
        /// </summary>
        private void _taskMonitorService_NoteUploadStatusNotified(object sender, NoteUploadTaskEventData args)
        {
            switch (args.UploadState)
            {
                case UploadState.Started:
                    NoteUploadPercentage = 0.0;
                    IsNoteUploading = true;
                    break;

                case UploadState.Progress:
                    NoteUploadPercentage = args.ProgressInfo.TotalProgressPercentage;
                    break;

                case UploadState.Completed:
                    IsNoteUploading = false;
                    break;
            }
        }

        /// <summary>
        /// This handler and the two below hold no state of their own. They only make the view
        /// re-read the two network-status properties, which are computed from the service when
        /// read.
        /// </summary>
        private void _taskMonitorService_NotificationTaskStatusChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("NetworkStatusMessage");
            this.OnPropertyChanged("HasNetworkStatusMessage");
        }

        private void _taskMonitorService_ServerStatusChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("NetworkStatusMessage");
            this.OnPropertyChanged("HasNetworkStatusMessage");
        }

        private void _taskMonitorService_NetworkStateChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("NetworkStatusMessage");
            this.OnPropertyChanged("HasNetworkStatusMessage");
        }

        /// <summary>
        /// 購読を解除する。
        /// </summary>
        public void Unsubscribe()
        {
            // Mirrors the Subscribe guard, so detaching twice, or before ever subscribing, does
            // nothing.
            if (_isSubscribed == false) return;
            _isSubscribed = false;

            // Upload counts, flags and success messages keep their current values; only further
            // updates stop.
            _taskMonitorService.NetworkStatusChanged -= _taskMonitorService_NetworkStateChanged;
            _taskMonitorService.ServerStatusChanged -= _taskMonitorService_ServerStatusChanged;
            _taskMonitorService.NotificationTaskStatusChanged -= _taskMonitorService_NotificationTaskStatusChanged;
            _taskMonitorService.NoteUploadStatusNotified -= _taskMonitorService_NoteUploadStatusNotified;
            _taskMonitorService.PublishStatusNotified -= _taskMonitorService_PublishStatusNotified;


            // 購読を解除した時点で、ネットワーク情報を更新する必要がある
            this.OnPropertyChanged("NetworkStatusMessage");
            // With _isSubscribed now false, HasNetworkStatusMessage reads false and
            // NetworkStatusMessage returns the cached text, so the view hides the message.
            this.OnPropertyChanged("HasNetworkStatusMessage");
        }

        #endregion
    }


}
