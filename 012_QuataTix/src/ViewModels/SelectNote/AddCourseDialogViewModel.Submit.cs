/*
 * Builds the confirmation page for adding a course and, once the user confirms, creates or joins
 * that course on the server and closes the dialog with the resulting local course view.
 * SetConfirmAddSubjectPageAsync looks up the subject's user groups to build a comment, then shows
 * a ConfirmAddCoursePageViewModel that holds SubmitCourseAsync as its submit callback.
 * SubmitCourseAsync picks a path by entry type. The own-subject and other-teacher paths each
 * create or join the course, select it in the user session, notify the current note, show a
 * completion message and finally call Submit. Each async body runs under a token from the shared
 * cancellation context and through _funcExecutor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>,
        IAddCourseDialogViewModel,
        IListPageNavigationDialogViewModel
    {
        /// <summary>
        /// The subjects list is not used to build the comment. It is only handed to goBack, so the
        /// new-subject page can be rebuilt with the same list.
        /// </summary>
        async Task SetConfirmAddSubjectPageAsync(CourseEntry courseEntry, List<LocalSubject> subjects)
        {
            using (var ctProvider = _cancellationTokenContext.GetTokenProvider())
            {
                var ct = ctProvider.Token;
                await _funcExecutor.RunAsync(async () =>
                {
                    // For any entry type other than the two handled below, such as NewSubject, no
                    // group lookup is made and the comment stays empty.
                    var commentJoinSubject = string.Empty;
                    if (courseEntry.EntryType == CourseEntryType.OtherTeacherSubject)
                    {
                        using (ShowProgressState.BeginProcessing())
                        {
                            // The progress state covers only the server query and is released
                            // before the confirmation page is set.
                            var grouplist = await _userSession.ListUserGroupsBySubjectAsync(courseEntry.Subject.SubjectId, ct);
                            commentJoinSubject =
                                                GetCommentJoinSubject(
                                                    courseEntry.Subject.SubjectName,
                                                    courseEntry.UserGroup.GroupId,
                                                    grouplist.Select(entry => {
                                                                                // Only the remote id and the name of each group are
                                                                                // carried into the comment builder.
                                                                                return new RemoteUserGroup(entry.RemoteId, entry.Name);
                                                                            }).ToList()
                                                );
                        }
                    }
                    else if (courseEntry.EntryType == CourseEntryType.MySubject)
                    {
                        using (ShowProgressState.BeginProcessing())
                        {
                            var gl = await _userSession.ListUserGroupsBySubjectAsync(courseEntry.Subject.SubjectId, ct);
                            // This is the same group lookup as the other-teacher branch, but the
                            // text comes from GetCommentAddSubject instead of
                            // GetCommentJoinSubject.
                            commentJoinSubject =
                                                GetCommentAddSubject(
                                                                courseEntry.Subject.SubjectName,
                                                                courseEntry.UserGroup.GroupId,
                                                                gl.Select(entry =>
                                                                            {
                                                                                return new RemoteUserGroup(entry.RemoteId, entry.Name);
                                                                            })
                                                                            .ToList()
                                                );
                        }
                    }
                    // SubmitCourseAsync is passed as a delegate and not called here, so nothing is
                    // sent to the server until the confirmation page invokes it. The dialog's
                    // ProcessState is shared with that page.
                    var confirmPageViewModel = new ConfirmAddCoursePageViewModel(
                       _safeCommandFactory,
                       _resourceLoader,
                       this.ProcessState,
                       SubmitCourseAsync,
                       courseEntry,
                       commentJoinSubject,
                       goBack: () =>
                       {
                           // Going back returns to the new-subject page with the chosen name
                           // filled in.
                           ShowNewSubjectPageFromSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects, courseEntry.Subject.SubjectName);
                       });
                    SetContent(PageIndex.Confirm_FromSelectSubject, confirmPageViewModel);
                }, ct);
            }
        }

        async Task SubmitCourseAsync(CourseEntry entry)
        {
            switch (entry.EntryType)
            {
                case CourseEntryType.MySubject:
                    await SubmitMySubjectAsync(entry);
                    break;

                case CourseEntryType.OtherTeacherSubject:
                    await SubmitOtherTeacherSubjectAsync(entry);
                    break;

                // A new subject has no id on the server yet: it is created with its course.
                case CourseEntryType.NewSubject:
                    await SubmitAsync(entry);
                    break;

                // For an unknown entry type no request is sent and Submit is never called.
                default:
                    break;
            }
        }

        async Task SubmitMySubjectAsync(CourseEntry entry)
        {
            // Each submission takes its own token provider, which is disposed when the method
            // ends.
            using (var ctProvider = _cancellationTokenContext.GetTokenProvider())
            {
                var ct = ctProvider.Token;
                await _funcExecutor.RunAsync(async () =>
                {
                    LocalCourseView createdCourseViewModel;
                    using (ShowProgressState.BeginProcessing())
                    {
                        // The progress state wraps only the create call. Selection, notification
                        // and the completion message all run after it has been released.
                        createdCourseViewModel = await _userSession.CreateCourseAsync(
                            entry.Subject, entry.UserGroup, ct
                        );
                    }
                    // The new course is selected in the session before the current note is
                    // notified, so the notification follows the selection.
                    _userSession.SelectCourse(createdCourseViewModel);

                    await _currentNote.OnNotifyCourseAddedAsync();

                    await ShowCompletedMessageAsync(entry);

                    // Submit runs last, only after the completion message task has finished, and
                    // hands the created course view back as the dialog result.
                    Submit(createdCourseViewModel);
                }, ct);
            }
        }

        async Task SubmitOtherTeacherSubjectAsync(CourseEntry entry)
        {
            using (var ctProvider = _cancellationTokenContext.GetTokenProvider())
            {
                var ct = ctProvider.Token;
                await _funcExecutor.RunAsync(async () =>
                {
                    LocalCourseView joinedCourseViewModel;
                    using (ShowProgressState.BeginProcessing())
                    {
                        // This joins another teacher's existing subject instead of creating one.
                        // The steps that follow mirror SubmitMySubjectAsync in the same order.
                        joinedCourseViewModel = await _userSession.JoinSubjectAsync(
                            entry.Subject, entry.UserGroup, ct
                        );
                    }
                    _userSession.SelectCourse(joinedCourseViewModel);

                    await _currentNote.OnNotifyCourseAddedAsync();

                    await ShowCompletedMessageAsync(entry);

                    Submit(joinedCourseViewModel);
                }, ct);
            }
        }
    }
}
