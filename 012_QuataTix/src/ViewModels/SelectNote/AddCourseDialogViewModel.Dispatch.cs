/*
 * Picks the next add-course dialog page for a typed subject name by checking same-named subjects
 * on the server. Both DispatchAsync overloads run the same steps inside _funcExecutor while a
 * progress state is shown: await ThrowIfExistSameNameOwnSubjectAsync, fetch same-name subjects,
 * then open either a confirm page or a resolve-conflict page. Matches in Others are checked before
 * matches in Mine. The overloads differ only in which navigation methods they call, and the second
 * also passes a local subject list along.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote
{
	public sealed partial class AddCourseDialogViewModel : DialogSource<Models.Local.Views.LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
	{
		public async Task DispatchAsync(RemoteUserGroup userGroup, string subjectName, string userGroupCode)
		{
			// A null or empty name returns at once, with no progress shown, no server call and no
			// page change.
			if (string.IsNullOrEmpty(subjectName))
			{
				return;
			}
			// The token provider is disposed only after RunAsync finishes, so the token stays
			// valid for both server calls.
			using (var cancellationToken = _cancellationTokenContext.GetTokenProvider())
			{
				await _funcExecutor.RunAsync(async () =>
				{
					// Disposing this scope ends the progress state on every exit, including the
					// early returns below.
					using (ShowProgressState.BeginProcessing())
					{
						await _userSession.ThrowIfExistSameNameOwnSubjectAsync(userGroup, subjectName, cancellationToken.Token);
						var remoteSameNameSubjects = await _userSession.GetSameNameSubjectsAsync(userGroup.GroupId, subjectName, cancellationToken.Token);
						// Because Others is checked first, a result with entries in both Others
						// and Mine never reaches the Mine branch.
						if (remoteSameNameSubjects.Others.Count > 0)
						{
							if (remoteSameNameSubjects.Others.Count == 1)
							{
								// With exactly one match, the comment is built from the user
								// groups already linked to that subject, and the entry reuses its
								// SubjectId.
								var comment = GetCommentJoinSubject(subjectName, userGroup.GroupId, remoteSameNameSubjects.Others[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
								ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(new CourseEntry(CourseEntryType.OtherTeacherSubject, userGroup, userGroupCode, new RemoteSubject(remoteSameNameSubjects.Others[0].SubjectId, subjectName)), comment);
								return;
							}
							// Two or more matches go to the conflict page with the whole lookup
							// result.
							ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, subjectName, remoteSameNameSubjects);
							return;
						}
						else if (remoteSameNameSubjects.Mine.Count > 0)
						{
							if (remoteSameNameSubjects.Mine.Count == 1)
							{
								// Same as the single Others case, but the entry is typed MySubject
								// and the comment comes from GetCommentAddSubject.
								var comment = GetCommentAddSubject(subjectName, userGroup.GroupId, remoteSameNameSubjects.Mine[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
								ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, new RemoteSubject(remoteSameNameSubjects.Mine[0].SubjectId, subjectName)), comment);
								return;
							}
							ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, subjectName, remoteSameNameSubjects);
							return;
						}
						// No match on either side gives a NewSubject entry with subject id 0 and
						// an empty comment.
						ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(new CourseEntry(CourseEntryType.NewSubject, userGroup, userGroupCode, new RemoteSubject(0, subjectName)), string.Empty);
					}
				}, cancellationToken.Token);
			}
		}

		/// <summary>
		/// Follows the same decision steps as the first overload, handing subjects unchanged to
		/// each SelectSubjectPage navigation method.
		/// </summary>
		public async Task DispatchAsync(RemoteUserGroup userGroup, string subjectName, string userGroupCode, List<LocalSubject> subjects)
		{
			if (string.IsNullOrEmpty(subjectName))
			{
				return;
			}
			using (var cancellationToken = _cancellationTokenContext.GetTokenProvider())
			{
				await _funcExecutor.RunAsync(async () =>
				{
					using (ShowProgressState.BeginProcessing())
					{
						await _userSession.ThrowIfExistSameNameOwnSubjectAsync(userGroup, subjectName, cancellationToken.Token);
						var remoteSameNameSubjects = await _userSession.GetSameNameSubjectsAsync(userGroup.GroupId, subjectName, cancellationToken.Token);
						if (remoteSameNameSubjects.Others.Count > 0)
						{
							if (remoteSameNameSubjects.Others.Count == 1)
							{
								var comment = GetCommentJoinSubject(subjectName, userGroup.GroupId, remoteSameNameSubjects.Others[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
								ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(new CourseEntry(CourseEntryType.OtherTeacherSubject, userGroup, userGroupCode, new RemoteSubject(remoteSameNameSubjects.Others[0].SubjectId, subjectName)), subjects, comment);
								return;
							}
							ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(userGroup, userGroupCode, subjects, subjectName, remoteSameNameSubjects);
							return;
						}
						else if (remoteSameNameSubjects.Mine.Count > 0)
						{
							if (remoteSameNameSubjects.Mine.Count == 1)
							{
								var comment = GetCommentAddSubject(subjectName, userGroup.GroupId, remoteSameNameSubjects.Mine[0].CourseUserGroup.Select(entry => entry.UserGroup).ToList());
								ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, new RemoteSubject(remoteSameNameSubjects.Mine[0].SubjectId, subjectName)), subjects, comment);
								return;
							}
							ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(userGroup, userGroupCode, subjects, subjectName, remoteSameNameSubjects);
							return;
						}
						// Like the first overload, the no-match case uses subject id 0 and an
						// empty comment.
						ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(new CourseEntry(CourseEntryType.NewSubject, userGroup, userGroupCode, new RemoteSubject(0, subjectName)), subjects, string.Empty);
					}
				}, cancellationToken.Token);
			}
		}
	}
}
