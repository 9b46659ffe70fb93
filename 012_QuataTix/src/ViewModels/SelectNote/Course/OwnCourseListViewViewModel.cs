/*
 * Shows the teacher's own courses and adds an edit mode for deleting them. Grouping and loading
 * are delegated to OwnCourseGroupViewModelCollection, which receives most of the constructor
 * arguments. BeginDelete and EndEdit switch ViewMode and IsEditing together. DeleteAsync asks for
 * confirmation and then deletes the course. If the course is used by other teachers, it offers to
 * leave the subject instead. After either path it notifies the current note and reloads the
 * groups. Header, subtitle and message members return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using ResourceStringResolver = QuataTix.Services.ResourceStringResolver;

namespace QuataTix.ViewModels.SelectNote.Course
{
	public sealed class OwnCourseListViewViewModel : BindableBase,
		IOwnCourseListViewViewModel
	{
		readonly ICurrentNoteProxy _currentNote;
		readonly IAsyncCommand<CompatListViewItem> _deleteCommand;
		readonly OwnCourseGroupViewModelCollection _itemGroups;
		readonly IMessageDialogService _messageDialogService;
		readonly IResourceLoader _resourceLoader;
		readonly ProcessState _showProgressState;
		readonly IUserSession _userSession;
		bool _isEditing;

		public OwnCourseListViewViewModel(IResourceLoader resourceLoader, IMessageDialogService messageDialogService, ISafeCommandFactory safeCommandFactory, ProcessState processState,
			ProcessState showProgressState, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, Func<Task> showOtherCourseFunc, Func<Task> showArchiveCourseFunc,
			Func<Task<bool>> addCourseFunc, Func<Task<bool>> joinUserGroupFunc, bool isCourseOnly, string title)
		{
			_resourceLoader = resourceLoader;
			_messageDialogService = messageDialogService;
			_showProgressState = showProgressState;
			_userSession = userSession;
			_currentNote = currentNote;
			Title = title;
			var emptyMessage = new StringViewModel();
			EmptyMessage = emptyMessage;
			LoadingState = new ProcessState();
			_itemGroups = new OwnCourseGroupViewModelCollection(resourceLoader, safeCommandFactory, LoadingState, processState, emptyMessage, userSession, currentNote,
				selectFunc, showOtherCourseFunc, showArchiveCourseFunc, addCourseFunc, joinUserGroupFunc, isCourseOnly, ChangedEventSources.Empty);
			// Both edit commands and the delete command are built on the same processState.
			BeginDeleteCommand = safeCommandFactory.FromSyncHandler(processState, BeginDelete);
			EndEditCommand = safeCommandFactory.FromSyncHandler(processState, EndEdit);
			// Delete item command
			_deleteCommand = safeCommandFactory.FromAsyncHandler<CompatListViewItem>(processState, DeleteAsync);
		}

		public async Task DisposeAsync()
		{
			// Only the group collection owns resources that need disposing here.
			await _itemGroups.DisposeAsync();
		}

		public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

		private void EndEdit()
		{
			// アイテム編集:編集モード終了
			ViewMode.Mode = CompatListViewMode.ItemClick;
			IsEditing = false;
		}

		private void BeginDelete()
		{
			ViewMode.Mode = CompatListViewMode.SingleSelectDelete;
			IsEditing = true;
		}

		private async Task DeleteAsync(CompatListViewItem item)
		{
			// Items whose content is not a CourseViewModel are ignored; this return is outside the
			// try, so their selection is left untouched.
			var course = item.Content as CourseViewModel;
			if (course == null)
				return;
			// The finally clears the row's selection on every outcome, including cancel, a failed
			// call, or a successful delete.
			try
			{
				// confirm
				var commands =
					new List<QuataTix.Services.IDialogCommand>
					{
						new ResourceDialogCommand
						{
							// Ids are booleans so the dialog result can be cast to bool: Cancel
							// yields false, Delete yields true.
							Id = false,
							Label = new ResourceStringResolver("Code_Cancel"),
							CommandType = DialogCommandType.Cancel
						},
						new ResourceDialogCommand
						{
							Id = true,
							Label = new ResourceStringResolver("Code_Delete")
						}
					};
				// Group name and subject name joined by a space, for example "3-A Math"; reused as
				// the text of the leave-subject dialogs.
				var message = course.Course.UserGroupName + " " + course.Course.SubjectName;
				var result = await
					this._messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteCourse"),
						new StaticStringProvider(message), commands);
				// A null result, meaning no command was chosen, is treated the same as Cancel.
				if (result == null || !(bool) result)
					return;

				// courseDelete
				try
				{
					// The using ends the progress state whether the delete completes or throws.
					using (this._showProgressState.BeginProcessing())
					{
						await this._userSession.DeleteCourseAsync(course.Course.RemoteCourseId, System.Threading.CancellationToken.None);
					}
				}
				catch (CourseUsedByOtherTeachersException)
				{
					// service subject check;
					List<LocalUserGroup> subjects;
					// Reached only when the delete fails with CourseUsedByOtherTeachersException;
					// any other exception propagates. The groups sharing this subject decide which
					// dialog is shown.
					using (this._showProgressState.BeginProcessing())
					{
						subjects =
							await
								this._userSession.ListUserGroupsBySubjectAsync(course.Course.RemoteSubjectId, System.Threading.CancellationToken.None);
					}
					var leaveSubjectCommands = new List<QuataTix.Services.IDialogCommand>
					{
						new ResourceDialogCommand
						{
							Id = false,
							Label = new ResourceStringResolver("Code_Cancel"),
							CommandType =  DialogCommandType.Cancel
						},
						new ResourceDialogCommand
						{
							Id = true,
							Label = new ResourceStringResolver("Code_LeaveSubject")
						} 
					};
					// More than one group means the subject is used elsewhere. For a course in
					// group A with groups A, B and C returned, the message lists B and C under the
					// leave notice.
					if (subjects.Count > 1)
					{
						// has subjects
						var builder = new StringBuilder();
						builder.AppendLine(this._resourceLoader.GetString("Code_CanNotDeleteSubjectByOtherTeacherUsing"));
						builder.AppendLine();
						builder.AppendLine(this._resourceLoader.GetString("Code_LeaveWithFollowingSubject"));
						foreach (var subject in subjects)
						{
							// Skips the course's own group, matched by local id, so only the other
							// groups are listed.
							if (subject.LocalId == course.Course.LocalUserGroupId) continue;
							builder.Append("     ● ").Append(subject.Name).Append(" ").Append(course.Course.SubjectName).
								AppendLine();
						}
						var leaveSubjectResult =
							await
								this._messageDialogService.ShowAsync(builder.ToString(), message, leaveSubjectCommands);
						if (leaveSubjectResult == null || !(bool) leaveSubjectResult)
							return;
					}
					else
					{
						// With at most one group there is nothing to list, so only the short
						// resource message is shown.
						var leaveSubjectResult =
							await
								this._messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_CanNotDeleteSubjectByOtherTeacherUsing"),
									new StaticStringProvider(message), leaveSubjectCommands);
						if (leaveSubjectResult == null || !(bool) leaveSubjectResult)
							return;
					}
					// teacher leave subject
					using (this._showProgressState.BeginProcessing())
					{
						// Runs only after the user confirms leaving; the flow then falls through
						// to the same reload as a successful delete.
						await this._userSession.LeaveSubjectAsync(course.Course.RemoteSubjectId, System.Threading.CancellationToken.None);
					}
				}

				// notify page reload
				await this._currentNote.OnNotifyCourseDeletedAsync(course.Course.LocalCourseId);
				this._itemGroups.ReloadItems();
			}
			finally
			{
				// reset selected
				course.IsSelected = false;
			}
		}

		public IEnumerable<IListItemGroupViewModel> ItemGroups
		{
			get { return _itemGroups; }
		}

		public string Title { get; }
		public string Subtitle
		{
			get
			{
				// Subtitle, message and header button are fixed as empty or absent for this list.
				return string.Empty;
			}
		}
		public bool HasMessage
		{
			get { return false; }
		}
		public string Message
		{
			get { return string.Empty; }
		}
		public IStringViewModel EmptyMessage { get; }
		public ProcessState LoadingState { get; }

		public bool IsEditing
		{
			get { return _isEditing; }
			private set { SetProperty(ref _isEditing, value); }
		}

		public ICommand BeginDeleteCommand { get; }
		public ICommand EndEditCommand { get; }
		public ICommand ItemDeleteCommand
		{
			get { return _deleteCommand; }
		}

		public bool HasHeaderButton
		{
			get { return false; }
		}

		public string HeaderButtonText
		{
			get { return string.Empty; }
		}

		public ICommand HeaderButtonClickCommand
		{
			// No header button exists here, so this command is null.
			get { return null; }
		}

		public bool IsCourseAddingSupported
		{
			get
			{
				try
				{
					// Any exception from the capability lookup is logged and reported as adding
					// being unsupported, so the getter never throws.
					var capabilities = _userSession.SignedInUser.GetCapabilities();
					return capabilities.IsCourseAddingSupported;
				}
				catch (Exception e)
				{
					Log.Warn(e);
					// ignore
					return false;
				}
			}
		}
	}
}
