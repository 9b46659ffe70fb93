/*
 * Presents one open note session to the UI. It exposes the session header, a course title built
 * from group and subject names, submission and unread counters, and the card clip in Data. The
 * constructor builds a DirtyHandler with a two-second span and two callbacks, AutoSaveDirtyAsync
 * and OnDirtyAsync. It then passes that handler to the factory that creates Data, so the handler
 * must exist first. SuspendDirtyHandlerAsync and ResumeDirtyHandler pause and restart that handler
 * and are meant to be called in pairs. Cards are only added while the session is loaded and not
 * disposed, and regaining window focus or network access refreshes the timeline badge.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.UI;
using QuataTix.ViewModels.Edit;
using QuataTix.Views;
using Microsoft.Graphics.Canvas;
using Prism.Events;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using DravoNia.UI.Desktop;


namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        readonly DirtyHandler _dirtyHandler;
        readonly IExceptionHandlingService _exceptionHandlingService;
        readonly IResourceLoader _resourceLoader;
        readonly IEventAggregator _eventAggregator;
        readonly SemaphoreContext _semaphoreContext = new SemaphoreContext(1, 1);
        readonly IWindowInformationService _windowInformationService;
        readonly INetworkStatusMonitor _networkStatusMonitor;
        readonly TaskRunner _serialExecutor = new TaskRunner(1);
        DateTimeOffset _distributeMaybeWillComingAt;
        /// <summary>
        /// Counter read by DistributeWillComingSoon, which reports true whenever it is above zero.
        /// </summary>
        int _distributeWillComingSoonCount;
        bool _hasSubmissionCompletionCheckMark;
        bool _isDataLoading;
        bool _isSessionLoaded;
        /// <summary>
        /// Starts at DateTime.MinValue so that any real timestamp compares as later than it.
        /// </summary>
        DateTime _lastImmediateSaveTimestamp = DateTime.MinValue;
        int _openSubmissionCount;
        OpenSubmissionInfo _openSubmissionInfo;
        int _openUnsubmittedCount;
        int _recentSubmittedCount;
        DateTimeOffset _shareMaybeWillComingAt;
        /// <summary>
        /// Counter read by ShareWillComingSoon, which reports true whenever it is above zero.
        /// </summary>
        int _shareWillComingSoonCount;
        string _submissionMessage;
        string _submissionTimeLeftText;
        int _unreadDistributedCount;
        int _unreadSharedCount;
        bool _isDataInitialized;
        /// <summary>
        /// Prism subscription tokens for the network-status and window-activation subscriptions;
        /// Prism uses such tokens to unsubscribe.
        /// </summary>
        SubscriptionToken _networkStatusChangedEventToken;
        SubscriptionToken _windowActivationStateChangedEventToken;

        public NoteSessionViewModel(
            IResourceLoader resourceLoader,
            IEventAggregator eventAggregator,
            IExceptionHandlingService exceptionHandlingService,
            IWindowInformationService windowInformationService,
            INetworkStatusMonitor networkStatusMonitor,
            ICardClipViewModelFactory clipViewModelFactory,
            INoteSession session,
            BooleanViewModel isScreenSharing)
        {
            _resourceLoader = resourceLoader;
            _eventAggregator = eventAggregator;
            _exceptionHandlingService = exceptionHandlingService;
            _windowInformationService = windowInformationService;
            _networkStatusMonitor = networkStatusMonitor;
            Session = session;

            // The handler is created before Data because the clip view model factory below takes
            // it as an argument. Reordering these two statements would pass an unassigned handler
            // to the factory.
            _dirtyHandler = DirtyHandler.WithAsyncCallback(TimeSpan.FromSeconds(2),
                AutoSaveDirtyAsync, OnDirtyAsync);

            // The screen-sharing flag is passed through to the clip unchanged; this class does not
            // read it.
            Data = clipViewModelFactory.Create(_dirtyHandler, isScreenSharing);
        }

        public INoteSession Session
        {
            get;
        }

        /// <summary>
        /// Follows Session, SignedInUser and PersonalUser in turn, so each of them must be set
        /// before the role is read.
        /// </summary>
        public Role CurrentRole { get { return Session.SignedInUser.PersonalUser.Role; } }
        /// <summary>
        /// A LocalCourseId equal to Guid.Empty marks a note that belongs to no course.
        /// </summary>
        public bool InCourse { get { return Session.Course.LocalCourseId != Guid.Empty; } }
        public string CourseTitle { get { return GetCourseTitle(Session.Course); } }
        public bool HasSubmissionMessage
        {
            get { return !string.IsNullOrWhiteSpace(_submissionMessage); }
        }
        public string SubmissionMessage
        {
            get { return _submissionMessage; }
            // SetProperty returns true only when the value actually changed, so the dependent Has
            // property is announced only then. The other counter and text setters below follow the
            // same pattern.
            private set
            {
                if (SetProperty(ref _submissionMessage, value))
                    OnPropertyChanged(nameof(HasSubmissionMessage));
            }
        }
        public bool HasSubmissionTimeLeftText
        {
            get { return !string.IsNullOrWhiteSpace(_submissionTimeLeftText); }
        }
        public string SubmissionTimeLeftText
        {
            get { return _submissionTimeLeftText; }
            private set
            {
                if (SetProperty(ref _submissionTimeLeftText, value))
                    OnPropertyChanged(nameof(HasSubmissionTimeLeftText));
            }
        }
        public bool HasSubmissionCompletionCheckMark
        {
            get { return _hasSubmissionCompletionCheckMark; }
            private set { SetProperty(ref _hasSubmissionCompletionCheckMark, value); }
        }
        public bool HasOpenSubmissions
        {
            // Only counts above zero report true, so zero or a negative count both read as false.
            get { return _openSubmissionCount > 0; }
        }
        public int OpenSubmissionCount
        {
            get { return _openSubmissionCount; }
            private set
            {
                if (SetProperty(ref _openSubmissionCount, value))
                    OnPropertyChanged(nameof(HasOpenSubmissions));
            }
        }
        public OpenSubmissionInfo OpenSubmissionInfo
        {
            get { return _openSubmissionInfo; }
        }
        public bool HasOpenUnsubmitted
        {
            get { return _openUnsubmittedCount > 0; }
        }
        public int OpenUnsubmittedCount
        {
            get { return _openUnsubmittedCount; }
            private set
            {
                if (SetProperty(ref _openUnsubmittedCount, value))
                    OnPropertyChanged(nameof(HasOpenUnsubmitted));
            }
        }
        public int UnreadSharedCount
        {
            get { return _unreadSharedCount; }
            private set { SetProperty(ref _unreadSharedCount, value); }
        }
        public int UnreadDistributedCount
        {
            get { return _unreadDistributedCount; }
            private set { SetProperty(ref _unreadDistributedCount, value); }
        }
        public int RecentSubmittedCount
        {
            get { return _recentSubmittedCount; }
            private set { SetProperty(ref _recentSubmittedCount, value); }
        }

        /// <summary>
        ///     ヘッダ情報を取得します。
        /// </summary>
        public LocalCourseNoteView Header
        {
            get { return Session.Header; }
        }

        /// <summary>
        ///     開いているノートを表す <see cref="CardClipViewModel" /> を取得します。
        /// </summary>
        public CardClipViewModel Data
        {
            get;
        }

        /// <summary>
        ///     想定されているデータが全て読み込まれて、クライアント側の変更を保存できる状態か。
        ///     まだ真になったことがない時は、ユーザーによる操作を行わないようにする。
        /// </summary>
        public bool IsSessionLoaded
        {
            // A disposed session reads as not loaded even when the flag has been set, and AddCard
            // refuses to add cards in that state.
            get { return _isSessionLoaded && !Session.IsDisposed; }
        }

        /// <summary>
        ///     データの読み込みが既に終わって、一度は初期化されたか。
        ///     まだ真になったことがない時は、データの読み込み中を表示する。
        /// </summary>
        public bool IsDataInitialized
        {
            get { return _isDataInitialized; }
            private set { SetProperty(ref _isDataInitialized, value); }
        }

        public bool IsDataLoading
        {
            get { return _isDataLoading; }
            private set { SetProperty(ref _isDataLoading, value); }
        }

        public DateTimeOffset DistributeMaybeWillComingAt
        {
            get { return _distributeMaybeWillComingAt; }
            private set { SetProperty(ref _distributeMaybeWillComingAt, value); }
        }

        public bool DistributeWillComingSoon
        {
            get { return _distributeWillComingSoonCount > 0; }
        }

        public DateTimeOffset ShareMaybeWillComingAt
        {
            get { return _shareMaybeWillComingAt; }
            private set { SetProperty(ref _shareMaybeWillComingAt, value); }
        }

        public bool ShareWillComingSoon
        {
            get { return _shareWillComingSoonCount > 0; }
        }

        public string DistributedCardEntranceSpot
        {
            get
            {
                // A Teacher gets "Students"; every other role, including any added later, falls to
                // the default and gets "Teacher".
                switch (CurrentRole)
                {
                    case Role.Teacher:
                        return "Students";
                    default:
                        return "Teacher";
                }
            }
        }

        /// <summary>
        ///     データの更新・保存を一時的に停止します。このメソッドと
        ///     <see cref="ResumeDirtyHandler" /> は <b>対で</b> 呼びたしてください。
        /// </summary>
        public async Task SuspendDirtyHandlerAsync()
        {
            // Must be matched by a later ResumeDirtyHandler call, as the summary above requires.
            await _dirtyHandler.SuspendHandlerAsync();
        }

        /// <summary>
        ///     データの更新・保存を再開します。このメソッドは <see cref="SuspendDirtyHandlerAsync" />
        ///     で一時停止しているデータ保存を再開状態にするだけのメソッドです。データの変更は反映されません。
        /// </summary>
        public void ResumeDirtyHandler()
        {
            // Not awaited and does not flush changes made while suspended, as the summary notes.
            _dirtyHandler.ResumeHandler();
        }

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension)
        {
            return Session.CreateUserTemporaryFileAsync(extension);
        }

        string GetCourseTitle(LocalCourseView course)
        {
            //　授業名がなくサークル名が設定してある時はサークル名
            //　授業名もサークル名も設定してある時はサークル名 + 教科名
            //　授業名もサークル名も設定していない時は『自習』
            //　重複した情報しか登録していない時は1つだけ
            var titleBuilder = new StringBuilder();

            // The group name is appended first, so it always leads the title when present.
            if (course.LocalUserGroupId != Guid.Empty)
            {
                // サークルがある時はサークル名
                titleBuilder.Append(course.UserGroupName);
            }

            if (course.LocalSubjectId != Guid.Empty)
            {
                // 授業名がある時はサークル名 + 教科名

                if (!string.Equals(titleBuilder.ToString(), course.SubjectName))
                {
                    // サークル名が空でない時は区切り文字を入れる。
                    if (titleBuilder.Length > 0)
                        titleBuilder.Append("  ");
                    titleBuilder.Append(course.SubjectName);
                }
            }

            // An empty builder here means neither name was added, or the names that were added
            // were empty. The localized Code_FreeCourse string is then used instead.
            if (titleBuilder.Length <= 0)
            {
                // サークルも授業名もない時は『自習』
                titleBuilder.Append(_resourceLoader.GetString("Code_FreeCourse"));
            }

            return titleBuilder.ToString();
        }

        void SetSubmissionTimeLeft(TimeSpan? timeLeft, bool isCompleted)
        {
            // A missing time or a completed submission clears the text, which also makes
            // HasSubmissionTimeLeftText false.
            if (!timeLeft.HasValue || isCompleted)
            {
                SubmissionTimeLeftText = string.Empty;
                return;
            }

            var t = timeLeft.Value;

            // Branches test the fractional totals but print the whole components. For 1.9 days,
            // TotalDays is above 1, so the plural format shows 1. Exactly one day selects
            // Code_DayLeft. For 90 minutes, TotalHours is 1.5, so Code_HoursLeft shows 1. For 5
            // minutes 7 seconds, the output is "05" and "07". A negative span fails every test and
            // reaches the seconds branch with a negative value.
            if (t.TotalDays > 1)
                SubmissionTimeLeftText = string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_DaysLeft"), t.Days);
            else if (t.TotalDays >= 1)
                SubmissionTimeLeftText = string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_DayLeft"), t.Days);
            else if (t.TotalHours > 1)
                SubmissionTimeLeftText = string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_HoursLeft"), t.Hours);
            else if (t.TotalHours >= 1)
                SubmissionTimeLeftText = string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_HourLeft"), t.Hours);
            else if (t.TotalMinutes >= 1)
                SubmissionTimeLeftText = string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_MinutesSecondsLeft"),
                    t.Minutes.ToString("D2", CultureInfo.CurrentUICulture), t.Seconds.ToString("D2", CultureInfo.CurrentUICulture));
            else
                SubmissionTimeLeftText = string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_SecondsLeft"), t.Seconds);
        }

        void OnWindowActivationStateChanged(bool isActive)
        {
            // Only the transition to active refreshes the badge; deactivation is ignored.
            if (isActive)
            {
                UpdateTimelineBadge();
            }
        }

        void OnNetworkStatusChanged(bool isAvailable)
        {
            // Only regaining the network refreshes the badge; losing it is ignored.
            if (isAvailable)
            {
                UpdateTimelineBadge();
            }
        }

        /// <summary>
        ///     カードを追加します。<b>呼び手がカードの同時追加を防止してください。</b>
        /// </summary>
        CardViewModel AddCard(ICard card, string entranceSpot, bool suspendViewportAdjusting)
        {
            // Returns null rather than throwing when the session is not usable, so callers must
            // check the result.
            if (!IsSessionLoaded)
                return null;

            var viewModel = Data.CreateViewModel(card);
            viewModel.SuspendViewportAdjusting = suspendViewportAdjusting;

            // With a null entrance spot the view model keeps its default entrance transition;
            // otherwise Tradisional is used from the given spot.
            if (entranceSpot != null)
            {
                viewModel.EntranceTransition = CardEntranceTransition.Tradisional;
                viewModel.EntranceSpot = entranceSpot;
            }

            // The view model is configured before Add so the clip receives it with its viewport
            // and entrance settings already set.
            Data.Add(viewModel);

            return viewModel;
        }

        public async Task<CardViewModel> AddMapCardAsync(string entranceSpot = null)
        {
            // Forwards to CaptureMapAsync with null as the first argument and the caller's
            // entrance spot as the second.
            return await CaptureMapAsync(null, entranceSpot);
        }

        public async Task UpdateMapContentAsync(IMapView mapView, MapCardViewModel cardViewModel, CancellationToken cancellationToken)
        {
            // UpdateMapAsync takes the card view model before the map view, the reverse of this
            // method's parameter order.
            await UpdateMapAsync(cardViewModel, mapView, cancellationToken);
        }
    }
}
