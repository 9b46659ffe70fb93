/*
 * Drives the later pages of the add-course dialog: picking a subject once a user group is chosen,
 * loading subject-name suggestions, resolving name clashes with existing subjects, and confirming
 * the addition. ShowSelectSubjectPageFromSelectUserGroupPage fetches the subjects the user does
 * not own in the group and routes to either the subject list or the new-subject page.
 * NewSubjectPageViewModel.LoadSuggestionList retries until it has stored the suggestion names,
 * then signals an event that marks them as ready. ResolveConflictPageViewModel turns each clashing
 * subject into a list item whose click passes a CourseEntry to a submit callback.
 * ConfirmAddCoursePageViewModel shows such an entry and runs an async submit, and both page
 * classes take their back navigation as a delegate from the dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Common;
// Logging APIs are provided from the DravoNia.Logging namespace.
using DravoNia.Logging;
using QuataTix.Logic.Models.Cards.Metadata;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    /// <summary>
    /// 科目追加ダイアログの ViewModel
    /// </summary>
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel
    {
        /// <summary>
        /// 科目一覧を表示
        /// </summary>
        /// <param name="userGroup">ユーザーグループ単体の情報</param>
        /// <param name="userGroupCode">講義コード</param>
        public async Task ShowSelectSubjectPageFromSelectUserGroupPage(RemoteUserGroup userGroup, string userGroupCode) =>
            await _funcExecutor.RunAsync(async ct =>
            {
                // Declared outside the using block so the fetched list is still in scope after the
                // processing state has ended.
                List<LocalSubject> subjects;
                // The processing state covers only the remote fetch; it is disposed before either
                // page is shown, so navigation happens after the progress indicator has been
                // released.
                using (ShowProgressState.BeginProcessing())
                    subjects = await _userSession.ListNotOwnSubjectsByUserGroupAsync(userGroup, ct);
                // When the group has no subjects the user doesn't already own, a list would be
                // empty, so the dialog goes straight to new-subject entry with a blank name
                // instead.
                if (subjects.Count > 0)
                    ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
                else
                    ShowNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, String.Empty);
            });

        /// <summary>
        /// コース検索の途中経過を表す ViewModel のためのクラス
        /// </summary>
        private sealed partial class NewSubjectPageViewModel : ISuggestionPageViewModel, IGoBackSupport
        {
            /// <summary>
            /// 科目名のサジェスション処理
            /// </summary>
            /// <param name="ct">キャンセル状態を伝達するトークン</param>
            /// <returns>処理状態を伝達する Task</returns>
            public async Task LoadSuggestionList(CancellationToken ct)
            {
                // Counts failed attempts and is passed to the backoff delay, so the first failure
                // waits with 0, the second with 1, and so on; it is never reset, because the
                // method returns after the first success.
                var retryCount = 0;
                // Loops until the suggestions load or the token is cancelled; there is no retry
                // limit.
                for (; ; )
                {
                    // Each attempt, including the first, waits until the network monitor reports
                    // availability, so attempts are not wasted while offline.
                    await _networkStatusMonitor.WaitAvailableAsync(ct);
                    try
                    {
                        // The result is kept in a field rather than returned, because readers wait
                        // on the ready event instead of awaiting this method.
                        _suggestionNames = await _userSession.ListSubjectSuggestionNamesAsync(_userGroup.GroupId, ct);
                        // Set only after the field is assigned, so anything released by the event
                        // sees the loaded names.
                        _suggestionReadiedEvent.Set();
                        // Leaves the loop on success, which skips the backoff delay below.
                        break;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is rethrown so it ends the loop; otherwise the general
                        // catch below would log it and retry.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is only logged as a warning, and the loop goes on to
                        // delay and try again.
                        Log.Warn(ex);
                    }
                    // This delay also observes the token, so cancellation during the wait ends the
                    // method as well.
                    await ExponentialBackoff.DelayAsync(retryCount, ct);
                    retryCount++;
                }
            }
        }

        /// <summary>
        /// コース検索の途中経過を表す ViewModel のためのクラス
        /// </summary>
        private sealed class ResolveConflictPageViewModel : ISelectItemPageViewModel, IGoBackSupport
        {
            readonly IResourceLoader _resourceLoader;
            readonly RemoteUserGroup _userGroup;
            /// <summary>
            /// Kept so that Message can choose its text from the same lists that the constructor
            /// used to build Items.
            /// </summary>
            readonly RemoteSameNameSubjects _sameNameSubjects;
            readonly Action _goBack;

            /// <summary>
            /// ResolveConflictPageViewModel のインスタンスを初期化する
            /// </summary>
            /// <param name="safeCommandFactory">安全な ICommand を生成するオブジェクト</param>
            /// <param name="resourceLoader">リソースローダー（テスト用）</param>
            /// <param name="processState">処理中状態</param>
            /// <param name="userGroup">講義情報</param>
            /// <param name="userGroupCode">講義コード</param>
            /// <param name="subjectName">選択した科目</param>
            /// <param name="sameNameSubjects">科目一覧</param>
            /// <param name="submit">科目を追加確認を要求</param>
            /// <param name="goBack">前の画面に戻る</param>
            public ResolveConflictPageViewModel(
                ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, IProcessState processState,
                RemoteUserGroup userGroup, string userGroupCode,
                string subjectName, RemoteSameNameSubjects sameNameSubjects,
                Action<CourseEntry> submit, Action goBack)
            {
                _resourceLoader = resourceLoader;
                _userGroup = userGroup;
                _sameNameSubjects = sameNameSubjects;
                _goBack = goBack;

                // Other teachers' subjects take priority: if any exist, only they are listed and
                // each click submits an OtherTeacherSubject entry; the user's own subjects are
                // listed only when no other teacher's subject shares the name.
                if (sameNameSubjects.Others.Count > 0)
                {
                    // ToList materializes the items once, so each row and its command are created
                    // a single time rather than on every enumeration.
                    Items = sameNameSubjects.Others.Select<RemoteOtherTeachersSubject, IListItemViewModel>(
                        entry => new ListItemViewModel
                        {
                            ItemText = CreateItemText(subjectName, entry),
                            ClickCommand = safeCommandFactory.FromSyncHandler(processState, () =>
                                submit(new CourseEntry(
                                    CourseEntryType.OtherTeacherSubject, userGroup, userGroupCode,
                                    new RemoteSubject(entry.SubjectId, subjectName))), null)
                        }).ToList();
                }
                else if (sameNameSubjects.Mine.Count > 0)
                {
                    // Each row submits a MySubject entry that pairs the existing subject ID with
                    // the typed subject name.
                    Items = sameNameSubjects.Mine.Select<RemoteMySubject, IListItemViewModel>(
                        entry => new ListItemViewModel
                        {
                            ItemText = CreateItemText(subjectName, entry),
                            ClickCommand = safeCommandFactory.FromSyncHandler(processState, () =>
                                submit(new CourseEntry(
                                    CourseEntryType.MySubject, userGroup, userGroupCode,
                                    new RemoteSubject(entry.SubjectId, subjectName))), null)
                        }).ToList();
                }
                else
                {
                    // With both lists empty there is no conflict to resolve, so this page cannot
                    // be built for that case.
                    throw new ArgumentException();
                }
            }

            /// <summary>
            /// Puts the subject name, three spaces, then the teacher names joined by commas; for
            /// example "Math" with teachers A and B gives "Math   A, B".
            /// </summary>
            static string CreateItemText(string subjectName,
                RemoteOtherTeachersSubject otherTeachersSubject) =>
                $"{subjectName}   {String.Join(", ", otherTeachersSubject.Teachers.Select(entry => entry.Name))}";

            /// <summary>
            /// For the user's own subject, lists the names of the user groups it is already linked
            /// to, using the same three-space and comma layout.
            /// </summary>
            static string CreateItemText(string subjectName,
                RemoteMySubject mySubject) =>
                $"{subjectName}   {String.Join(", ", mySubject.CourseUserGroup.Select(entry => entry.UserGroup.GroupName))}";

            /// <summary>
            /// ページのタイトル
            /// </summary>
            public string Title => _resourceLoader.GetString("Code_SelectExistingSubject");

            /// <summary>
            /// ページのサブタイトル（講義名）
            /// </summary>
            public string Subtitle => _userGroup.GroupName;

            /// <summary>
            /// ページにメッセージが有る場合は true
            /// </summary>
            public bool HasMessage => true;

            /// <summary>
            /// ページのメッセージ
            /// </summary>
            public string Message => _sameNameSubjects.Others.Count > 0 ?
                _resourceLoader.GetString("Code_SelectOtherTeachersSubject") :
                _resourceLoader.GetString("Code_SelectYourSubject");

            /// <summary>
            /// ページのアイテムの一覧
            /// </summary>
            public IEnumerable<IListItemViewModel> Items { get; }

            /// <summary>
            /// 前の画面に戻ることを依頼する
            /// </summary>
            public void GoBack() => _goBack();
        }

        /// <summary>
        /// 科目の判定の確定後の確認画面の ViewModel
        /// </summary>
        private sealed class ConfirmAddCoursePageViewModel : IConfirmAddCoursePageViewModel, IGoBackSupport
        {
            readonly IResourceLoader _resourceLoader;
            readonly CourseEntry _courseEntry;
            /// <summary>
            /// May be null or empty; HasComment reports false in that case so the page can hide the
            /// comment.
            /// </summary>
            readonly string _comment;
            readonly Action _goBack;

            /// <summary>
            /// ConfirmAddCoursePageViewModel のインスタンスを初期化する
            /// </summary>
            /// <param name="safeCommandFactory">安全な ICommand を生成するオブジェクト</param>
            /// <param name="resourceLoader">リソースローダー（テスト用）</param>
            /// <param name="processState">処理中状態</param>
            /// <param name="courseEntry">ユーザーグループと科目の選択情報</param>
            /// <param name="comment">教員ユーザーのコメント</param>
            /// <param name="goBack">前の画面に戻る</param>
            public ConfirmAddCoursePageViewModel(
                ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, IProcessState processState,
                Func<CourseEntry, Task> submit, CourseEntry courseEntry, string comment, Action goBack)
            {
                _resourceLoader = resourceLoader;
                _courseEntry = courseEntry;
                _comment = comment;
                _goBack = goBack;
                // The command is built once and captures this page's entry; the handler awaits
                // submit, so the async handler finishes only when the submission does.
                SubmitCommand = safeCommandFactory.FromAsyncHandler(processState, async () => await submit(courseEntry), null);
            }

            /// <summary>
            /// ページのタイトル
            /// </summary>
            public string Title => _courseEntry.EntryType == CourseEntryType.OtherTeacherSubject ?
                _resourceLoader.GetString("Code_ConfirmJoinSubject") :
                _resourceLoader.GetString("Code_ConfirmAddSubject");

            /// <summary>
            /// ページのサブタイトル（講義名）
            /// </summary>
            public string Subtitle => String.Empty;

            /// <summary>
            /// ページにメッセージが有る場合は true
            /// </summary>
            public bool HasMessage => true;

            /// <summary>
            /// ページのメッセージ
            /// </summary>
            public string Message => _courseEntry.EntryType == CourseEntryType.OtherTeacherSubject ?
                _resourceLoader.GetString("Code_JoinFollowingSubject") :
                _resourceLoader.GetString("Code_AddFollowingSubject");

            /// <summary>
            /// ユーザーグループの名前
            /// </summary>
            public string UserGroupName => _courseEntry.UserGroup.GroupName;

            /// <summary>
            /// 科目の名前
            /// </summary>
            public string SubjectName => _courseEntry.Subject.SubjectName;

            /// <summary>
            /// 科目を追加確認を要求する ICommand を返す
            /// </summary>
            public ICommand SubmitCommand { get; }

            /// <summary>
            /// 科目を追加確認ボタンのラベル
            /// </summary>
            public string SubmitLabel => _courseEntry.EntryType == CourseEntryType.OtherTeacherSubject ?
                _resourceLoader.GetString("Code_Join") :
                _resourceLoader.GetString("Code_Add");

            /// <summary>
            /// コメントがあれば true
            /// </summary>
            public bool HasComment => !String.IsNullOrEmpty(_comment);

            /// <summary>
            /// コメント
            /// </summary>
            public string Comment => _comment;

            /// <summary>
            /// 前の画面に戻ることを依頼する
            /// </summary>
            public void GoBack() => _goBack();
        }
    }
}
