/*
 * Wraps one downloaded submission as an item on the activity timeline. The constructor stores the
 * activity data and builds ClickCommand through the safe command factory, with ShowPreviewAsync as
 * its handler, so a click passes the stored submission and the hide-author flag to the supplied
 * preview delegate. Text shows the submission message, or the time when the message is blank.
 * WithHeader is the only value that can change after construction, and it raises change
 * notifications.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Globalization.DateTimeFormatting;

namespace QuataTix.ViewModels.DataExchange {
    /// <summary>ダウンロード済み投稿履歴をタイムラインに表示する項目のViewModel。</summary>
    public sealed class SubmissionActivityViewModel : BindableBase, IActivityViewModel, IClickableItem {
        private readonly Func<SubmissionTag, bool, Task> _submissionPreviewFunc;
        private readonly DateTimeOffset _timestamp;
        private readonly SubmissionTag _submission;
        private readonly bool _hideAuthor;
        private bool _withHeader;

        /// <summary>インスタンスを取得します。</summary>
        /// <param name="safeCommandFactory">安全なコマンドを作成するインタフェース。</param>
        /// <param name="submissionPreviewFunc">投稿プレビューの表示アクション。</param>
        /// <param name="activityType">活動の種別。</param>
        /// <param name="from">動作を起こしたユーザー情報。</param>
        /// <param name="timestamp">動作を起こした時刻。</param>
        /// <param name="submission">共有された投稿情報。</param>
        /// <param name="isActive">QuataTixを開いたりして活動中の動作かどうか。</param>
        /// <param name="hideAuthor">投稿者である依頼者を表示しない場合はtrue。表示する場合はfalse。</param>
        public SubmissionActivityViewModel(
            ISafeCommandFactory safeCommandFactory,
            Func<SubmissionTag, bool, Task> submissionPreviewFunc,
            ActivityType activityType,
            RemoteUser from,
            DateTimeOffset timestamp,
            SubmissionTag submission,
            bool isActive,
            bool hideAuthor) {
            _submissionPreviewFunc = submissionPreviewFunc;
            ActivityType = activityType;
            From = from;
            _timestamp = timestamp;
            _submission = submission;
            IsActive = isActive;
            _hideAuthor = hideAuthor;
            // Clicks go through the factory's async wrapper instead of calling the delegate
            // directly, and each item gets its own new ProcessState.
            ClickCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), ShowPreviewAsync, null);
        }

        private async Task ShowPreviewAsync() {
            // With a null preview delegate, a click does nothing instead of throwing.
            if (_submissionPreviewFunc != null)
                await _submissionPreviewFunc(_submission, _hideAuthor);
        }

        /// <summary>メッセージを取得します。</summary>
        public string Text {
            get {
                // A null, empty or whitespace-only message falls back to the timestamp formatted
                // with the "hour minute" template. For example, a message of "  " displays only
                // the time. A new formatter is created on every read.
                return string.IsNullOrWhiteSpace(_submission.Message)
                    ? new DateTimeFormatter("hour minute").Format(_timestamp)
                    : _submission.Message;
            }
        }

        /// <summary>活動の種別を取得します。</summary>
        public ActivityType ActivityType { get; }

        /// <summary>動作を起こしたユーザー情報を取得します。</summary>
        public RemoteUser From { get; }

        /// <summary>動作を受けたユーザー群を取得します。</summary>
        [SuppressMessage("ReSharper", "ReturnTypeCanBeNotNullable")]
        public IEnumerable<RemoteUser> To {
            // This item has no recipients, so the value is null rather than an empty sequence.
            get { return null; }
        }

        /// <summary>新規ユーザーかどうかを取得します。</summary>
        public bool IsNewItem {
            // Submission items are never flagged as new.
            get { return false; }
        }

        /// <summary>データの整合性が取れているか検査します。</summary>
        public void Validate() {
        }

        /// <summary>見出し付きで表示したい場合はtrue。</summary>
        public bool WithHeader {
            get { return _withHeader; }
            // Prism's SetProperty raises PropertyChanged only when the value actually differs.
            set { SetProperty(ref _withHeader, value); }
        }

        /// <summary>動作を起こした時刻を取得します。</summary>
        public DateTimeOffset Timestamp {
            get { return _timestamp; }
        }

        /// <summary>QuataTixを開いたりして活動中の動作かどうかを取得します。</summary>
        public bool IsActive { get; }

        /// <summary>クリック時に実行するコマンドを取得します。</summary>
        public ICommand ClickCommand { get; }

        /// <summary>投稿の通し番号を取得します。</summary>
        public long SubmissionNumber {
            get { return _submission.Number; }
        }

        /// <summary>投稿者である依頼者を表示しない場合はtrue。表示する場合はfalse。</summary>
        public bool HideAuthor {
            // This is the same flag that ShowPreviewAsync passes to the preview delegate.
            get { return _hideAuthor; }
        }
    }
}
