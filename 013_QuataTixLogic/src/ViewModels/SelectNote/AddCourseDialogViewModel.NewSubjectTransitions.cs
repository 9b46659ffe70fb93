/*
 * Checks a subject name typed on the new-subject page against the server and picks the dialog page
 * to show next. Each method checks the user's own subjects, then fetches same-name subjects for
 * the group. From the result it builds a CourseEntry: join another teacher's subject, add to one
 * of the user's own subjects, or create a new one. It then opens a confirm page, or a conflict
 * page when several subjects match. The two methods differ only in which page opened the
 * new-subject page, and the second passes the subject list on.
 */
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Constants;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        /// <summary>
        /// Used when the new-subject page was reached from the user-group selection page; its
        /// result pages lead back along that path.
        /// </summary>
        internal async Task DoAddNewSubjectTransitionWhenSelectTeachers(RemoteUserGroup userGroup, string subjectName, string userGroupCode)
        {
            // A null or empty name does nothing: no server call, no progress display and no page
            // change.
            if (string.IsNullOrEmpty(subjectName))
            {
                return;
            }
            // The server calls and the page choice run inside the executor's callback, and the
            // cancellation token it passes in goes to both remote calls.
            await this._funcExecutor.RunAsync(
            async ct =>
            {
                RemoteSameNameSubjects sameNameSubjects;
                // Progress shows only while the two server calls run and ends before any page
                // opens. If the own-name check throws, the lookup and every page change after it
                // are skipped.
                using (ShowProgressState.BeginProcessing())
                {
                    // 自講座名チェック
                    await this._userSession.ThrowIfExistSameNameOwnSubjectAsync(userGroup, subjectName, ct);
                    sameNameSubjects = await this._userSession.GetSameNameSubjectsAsync(userGroup.GroupId, subjectName, ct);
                }
                // Other teachers' matches come first, so Mine is never looked at while Others has
                // any entry. For example, Others = 1 and Mine = 3 still leads to the join
                // confirmation.
                if (sameNameSubjects.Others.Count > 0)
                {
                    if (sameNameSubjects.Others.Count == 1)
                    {
                        // The confirm message is built from the groups already attached to the
                        // single matching subject.
                        var message = this.GetCommentJoinSubject(subjectName, userGroup.GroupId, sameNameSubjects.Others[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                        // The entry reuses the matching subject's id with the typed name, so
                        // confirming joins that subject rather than creating a new one.
                        this.ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(
                            new CourseEntry(CourseEntryType.OtherTeacherSubject, userGroup, userGroupCode, new RemoteSubject(sameNameSubjects.Others[0].SubjectId, subjectName)),
                            message);
                    }
                    else
                    {
                        // With two or more matches, the whole lookup result goes to the conflict
                        // page so the user can pick one.
                        this.ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(
                            userGroup,
                            userGroupCode,
                            subjectName,
                            sameNameSubjects);
                    }
                }
                else if (sameNameSubjects.Mine.Count > 0)
                {
                    if (sameNameSubjects.Mine.Count == 1)
                    {
                        // Same as the join case, but worded for adding the group to the user's own
                        // subject.
                        var message = this.GetCommentAddSubject(subjectName, userGroup.GroupId, sameNameSubjects.Mine[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                        this.ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(
                            new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, new RemoteSubject(sameNameSubjects.Mine[0].SubjectId, subjectName)),
                            message);
                    }
                    else
                    {
                        // For example, Others = 0 and Mine = 2 reaches this conflict page.
                        this.ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(
                            userGroup,
                            userGroupCode,
                            subjectName,
                            sameNameSubjects);
                    }
                }
                else
                {
                    // With no match on either side, the subject gets id 0 and the confirm page
                    // gets an empty message.
                    this.ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(
                        new CourseEntry(CourseEntryType.NewSubject, userGroup, userGroupCode, new RemoteSubject(0, subjectName)),
                        string.Empty);
                }
            });
        }

        /// <summary>
        /// Used when the new-subject page was reached from the subject selection page; the subjects
        /// list is only passed on to the next page.
        /// </summary>
        internal async Task DoAddNewSubjectTransitionWhenSelectSubject(RemoteUserGroup userGroup, string subjectName, string userGroupCode, List<LocalSubject> subjects)
        {
            // As in the other method, an empty name returns at once.
            if (string.IsNullOrEmpty(subjectName))
            {
                return;
            }
            await this._funcExecutor.RunAsync(
            async ct =>
            {
                RemoteSameNameSubjects sameNameSubjects;
                using (ShowProgressState.BeginProcessing())
                {
                    // 自講座名チェック
                    await this._userSession.ThrowIfExistSameNameOwnSubjectAsync(userGroup, subjectName, ct);
                    // Runs only if the own-name check above did not throw.
                    sameNameSubjects = await this._userSession.GetSameNameSubjectsAsync(userGroup.GroupId, subjectName, ct);
                }
                // The same order applies: Others wins over Mine, and for each, one match opens the
                // confirm page while more open the conflict page.
                if (sameNameSubjects.Others.Count > 0)
                {
                    if (sameNameSubjects.Others.Count == 1)
                    {
                        var message = this.GetCommentJoinSubject(subjectName, userGroup.GroupId, sameNameSubjects.Others[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                        this.ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(
                            new CourseEntry(CourseEntryType.OtherTeacherSubject, userGroup, userGroupCode, new RemoteSubject(sameNameSubjects.Others[0].SubjectId, subjectName)),
                                subjects,
                                message);
                    }
                    else
                    {
                        // The conflict page also receives the subject list so it can return to the
                        // subject selection flow.
                        this.ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(
                            userGroup,
                            userGroupCode,
                            subjects,
                            subjectName,
                            sameNameSubjects);
                    }
                }
                else if (sameNameSubjects.Mine.Count > 0)
                {
                    if (sameNameSubjects.Mine.Count == 1)
                    {
                        var message = this.GetCommentAddSubject(subjectName, userGroup.GroupId, sameNameSubjects.Mine[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                        // The user's single same-name subject is reused by id, with the
                        // add-subject message.
                        this.ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(
                            new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, new RemoteSubject(sameNameSubjects.Mine[0].SubjectId, subjectName)),
                            subjects,
                            message);
                    }
                    else
                    {
                        this.ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(
                            userGroup,
                            userGroupCode,
                            subjects,
                            subjectName,
                            sameNameSubjects);
                    }
                }
                else
                {
                    // A brand-new subject with id 0, an empty message, and the subject list passed
                    // on.
                    this.ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(
                        new CourseEntry(CourseEntryType.NewSubject, userGroup, userGroupCode, new RemoteSubject(0, subjectName)),
                        subjects,
                        string.Empty);
                }
            });
        }
    }
}
