/*
 * Runs the add-course dialog from opening to finish. ShowAsync stores the session and note proxy
 * and opens the user-group page. SubmitEntryAsync creates the subject and course through the
 * session, selects the course, notifies the open note, and shows the completion messages before it
 * submits the result. When the entry has a group code, two more dialogs follow: one shows the code
 * and one explains how to add members. OnClosedAsync cancels and drains both executors, clears the
 * buffered page content and drops the session.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.ViewModels;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.SelectNote;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;

namespace QuataTix.Logic.ViewModels.SelectNote
{
	public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
	{
		public async Task SubmitEntryAsync(CourseEntry entry)
		{
			await this._funcExecutor.RunAsync(async (ct) =>
			{
				LocalCourseView localCourse;
				// The using scope keeps the progress state to the create call alone, and it ends
				// before any completion dialog appears.
				using (this.ShowProgressState.BeginProcessing())
				{
					localCourse = await this._userSession.CreateSubjectAndCourseAsync(
						entry.Subject.SubjectName,
						entry.UserGroup,
						ct);
				}

				// 作成したコースを選択する
				this._userSession.SelectCourse(localCourse);
				await this._currentNote.OnNotifyCourseAddedAsync();
				await this.ShowCompletedMessageAsync(entry);

				// Submit is reached only after every follow-up dialog has been awaited.
				this.Submit(localCourse);
			});
		}
		private async Task ShowCompletedMessageAsync(CourseEntry entry)
		{
			var completedCommands = new List<IDialogCommand>();
			// With a group code the button reads Next, since more dialogs follow. Otherwise it
			// reads Ok.
			if (!string.IsNullOrEmpty(entry.UserGroupCode))
			{
				completedCommands.Add(new ResourceDialogCommand()
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Next"),
					});
			}
			else
			{
				completedCommands.Add(new ResourceDialogCommand()
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok"),
					});
			}

			// Joining another teacher's subject gets the join wording. Every other entry type gets
			// the add wording. Both formats take the group name, then the subject name.
			if (entry.EntryType == CourseEntryType.OtherTeacherSubject)
			{
				await this._messageDialogService.ShowResourceAsync(
					new ResourceStringResolver("Code_FinishJoinSubjectFormat",
						entry.UserGroup.GroupName, entry.Subject.SubjectName),
					completedCommands);
			}
			else
			{
				await this._messageDialogService.ShowResourceAsync(
					new ResourceStringResolver("Code_FinishAddSubjectFormat",
						entry.UserGroup.GroupName, entry.Subject.SubjectName),
					completedCommands);
			}

			if (!string.IsNullOrEmpty(entry.UserGroupCode))
			{
				await this.ShowUserGroupCodeDialogAsync(new RemoteUserGroupEx(entry.UserGroup, entry.UserGroupCode));
				await this.ShowHowToAddUserGroupMemberDialogAsync();
			}
		}
		private async Task ShowUserGroupCodeDialogAsync(RemoteUserGroupEx userGroup)
		{
			await this._groupCodeDialogViewModel.ShowAsync(userGroup, async (ct) =>
			{
				// The count callback returns 0 once OnClosedAsync has cleared the session.
				if (this._userSession == null)
					return 0;
				return await this._userSession.CountUsersInGroupAsync(userGroup.GroupId, ct);
			});
		}
		private async Task ShowHowToAddUserGroupMemberDialogAsync()
		{
			// The flag is raised only while the how-to dialog is open. The finally block lowers it
			// even if the dialog throws.
			this._appealAttendanceListButton.Value = true;
			try
			{
				await this._howToAddUserGroupMemberDialogViewModel.ShowAsync();
			}
			finally
			{
				this._appealAttendanceListButton.Value = false;
			}
		}

		public async Task SelectUserGroupAsync(RemoteUserGroup userGroup)
		{
			await this.SelectUserGroupAsync(userGroup, null);
		}

		public async Task<DialogResult<LocalCourseView>> ShowAsync(IUserSession userSession, ICurrentNoteProxy currentNote)
		{
			return await this.ShowDialogAsync(() =>
			{
				// Session and note are assigned inside the callback given to ShowDialogAsync,
				// before the first page is shown.
				this._userSession = userSession;
				this._currentNote = currentNote;

				this.ShowSelectUserGroupPage();
			});
		}
		public async Task OnClosedAsync()
		{
			this._appealAttendanceListButton.Value = false;

			// Each executor is cancelled and then awaited with FlushAsync before the fields below
			// are cleared.
			this._listExecutor.CancelAll();
			await this._listExecutor.FlushAsync();

			this._funcExecutor.CancelAll();
			await this._funcExecutor.FlushAsync();

			for (int i = 0; i < this._doubleBufferedContents.Length; ++i)
			{
				this._doubleBufferedContents[i] = null;
			}

			this._userSession = null;
			// The note is reset to NotOpened rather than to null.
			this._currentNote = CurrentNoteProxy.NotOpened;
		}
	}
}
