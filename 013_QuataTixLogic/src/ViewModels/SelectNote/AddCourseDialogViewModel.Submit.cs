/*
 * Drives the submit step of a dialog that adds a course. A course entry first goes to a
 * confirmation page and, once confirmed, is registered according to its entry type.
 * ExecuteSubmitAsync builds the confirmation page and hands it SubmitCourseAsync as the action to
 * run on confirmation. SubmitCoreAsync dispatches an entry to one of three submit methods. Each of
 * those runs in the shared function executor with the progress state held: it creates or joins a
 * course through the user session, selects it, notifies the current note, shows a completion
 * message and finally passes the course to Submit.
 */
namespace QuataTix.Logic.ViewModels.SelectNote
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Models.Local;
    using QuataTix.Logic.Models.Local.Entities;
    using QuataTix.Logic.Models.Local.Views;
    using QuataTix.Logic.Models.Remote;
    using QuataTix.Logic.ViewModels.Common;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;

    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        /// <summary>
        /// courseEntryの登録を実行します。
        /// </summary>
        /// <param name="courseEntry">レクチャー入力値</param>
        /// <param name="subjects">科目マスター情報</param>
        /// <returns>Task</returns>
        private async Task ExecuteSubmitAsync(CourseEntry courseEntry, List<LocalSubject> subjects)
        {
            // The work runs through the function executor, which supplies the cancellation token
            // ct that is passed on to the session calls.
            await this._funcExecutor.RunAsync(async ct =>
            {
                // The comment stays empty for any entry type other than the two handled below, so
                // a new subject reaches the confirmation page without a comment.
                var comment = string.Empty;

                if (courseEntry.EntryType == CourseEntryType.OtherTeacherSubject)
                {
                    // 他の先生が始めた科目
                    using (this.ShowProgressState.BeginProcessing())
                    {
                        // The groups already linked to the subject are fetched from the session so
                        // that the join comment can be built from them together with the chosen
                        // group id.
                        var parallelCheckedUserGroups = await this._userSession.ListUserGroupsBySubjectAsync(courseEntry.Subject.SubjectId, ct);

                        comment = this.GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId,
                            parallelCheckedUserGroups.Select(entry =>
                            {
                                // Only the remote id and the name of each group are carried into
                                // the comment builder.
                                return new RemoteUserGroup(entry.RemoteId, entry.Name);
                            }).ToList());
                    }
                }
                else if (courseEntry.EntryType == CourseEntryType.MySubject)
                {
                    // 自分で始める科目
                    using (this.ShowProgressState.BeginProcessing())
                    {
                        // This is the same lookup as in the join branch, but the result feeds the
                        // add-subject comment instead.
                        var parallelCheckedUserGroups = await this._userSession.ListUserGroupsBySubjectAsync(courseEntry.Subject.SubjectId, ct);

                        comment = this.GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId,
                            parallelCheckedUserGroups.Select(entry =>
                            {
                                return new RemoteUserGroup(entry.RemoteId, entry.Name);
                            }).ToList());
                    }
                }

                // The page receives SubmitCourseAsync as its confirm action and a back action that
                // returns to subject selection, so the registration itself happens only after the
                // user confirms.
                var viewModel = new ConfirmAddCoursePageViewModel(this._safeCommandFactory, this._resourceLoader, this.ProcessState, this.SubmitCourseAsync, courseEntry, comment, () => { this.Back(PageIndex.SelectSubject); });

                // The content switches to the confirmation page only after any group lookup has
                // finished, outside the progress scope.
                this.SetContent(PageIndex.Confirm_FromSelectSubject, viewModel);
            });
        }

        /// <summary>
        /// 任意の科目の登録を実行します。
        /// </summary>
        /// <param name="entry">入力値</param>
        /// <returns>Task</returns>
        private async Task SubmitCoreAsync(CourseEntry entry)
        {
            // An entry type that matches none of the cases falls through, and nothing is
            // submitted.
            switch (entry.EntryType)
            {
                case CourseEntryType.MySubject:
                    await this.SubmitMySubjectAsync(entry);
                    break;

                case CourseEntryType.OtherTeacherSubject:
                    await this.SubmitOtherTeacherSubjectAsync(entry);
                    break;

                // This case and the own-subject case create a new course; the other-teacher case joins an existing subject.
                case CourseEntryType.NewSubject:
                    await this.SubmitNewSubjectAsync(entry);
                    break;
            }
        }

        /// <summary>
        /// 新しい科目の登録を実行します。
        /// </summary>
        /// <param name="entry">入力値</param>
        /// <returns>Task</returns>
        private async Task SubmitNewSubjectAsync(CourseEntry entry)
        {
            await this._funcExecutor.RunAsync(async ct =>
            {
                // The progress scope covers the whole sequence, including the completion message,
                // and is released when the using block ends, even if a step throws.
                using (this.ShowProgressState.BeginProcessing())
                {
                    var localCourse = await this._userSession.CreateCourseAsync(entry.Subject, entry.UserGroup, ct);

                    // The course is selected in the session before the note is notified, so the
                    // notification runs after the selection has changed.
                    this._userSession.SelectCourse(localCourse);

                    await this._currentNote.OnNotifyCourseAddedAsync();

                    await this.ShowCompletedMessageAsync(entry);

                    // Submit receives the course only after the completion message has been
                    // awaited.
                    this.Submit(localCourse);
                }
            });
        }


        /// <summary>
        /// 他の先生の科目の登録を実行します。
        /// </summary>
        /// <param name="entry">入力値</param>
        /// <returns>Task</returns>
        private async Task SubmitOtherTeacherSubjectAsync(CourseEntry entry)
        {
            await this._funcExecutor.RunAsync(async ct =>
            {
                using (this.ShowProgressState.BeginProcessing())
                {
                    // The session's join call takes the place of CreateCourseAsync here, and the
                    // course it returns goes through the same selection and notification steps.
                    var localCourse = await this._userSession.JoinSubjectAsync(entry.Subject, entry.UserGroup, ct);

                    this._userSession.SelectCourse(localCourse);

                    await this._currentNote.OnNotifyCourseAddedAsync();

                    await this.ShowCompletedMessageAsync(entry);

                    this.Submit(localCourse);
                }
            });
        }

        /// <summary>
        /// 自分の科目の登録を実行します。
        /// </summary>
        /// <param name="entry">入力値</param>
        /// <returns>Task</returns>
        private async Task SubmitMySubjectAsync(CourseEntry entry)
        {
            // The sequence is the same as in the other two submit methods; only the session call
            // that produces the course differs.
            await this._funcExecutor.RunAsync(async ct =>
            {
                using (this.ShowProgressState.BeginProcessing())
                {
                    // Unlike the other-teacher path: an own subject gets a new course for the group.
                    var localCourse = await this._userSession.CreateCourseAsync(entry.Subject, entry.UserGroup, ct);

                    this._userSession.SelectCourse(localCourse);

                    await this._currentNote.OnNotifyCourseAddedAsync();

                    await this.ShowCompletedMessageAsync(entry);

                    this.Submit(localCourse);
                }
            });
        }
    }
}
