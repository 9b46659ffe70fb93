/*
 * Implements the pages of a dialog for adding a course. A nested page view model lists the user's
 * groups. From that list the user can open a group's subject list, select a group and delete it,
 * or start creating a new group from the header button. The outer dialog records the visible page
 * in Index, and Index drives StackDepth, CanGoBack and the back command. ShowAsync repeats the
 * group-name dialog, gets an authorization token and subject info from the session, then acts on
 * the user's role in the group: it shows a help message, finishes at once, or shows a course list
 * and possibly a code dialog. Each path that completes a course ends in ShowCompletedMessageAsync,
 * which joins or records the group, raises the finished result and shows a confirmation.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Recipients;
using QuataTix.Logic.Properties;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.SelectNote
{
	public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
	{
		/// <summary>
		/// Holds what ShowCompletedMessageAsync needs to finish a course: the kind of entry, the
		/// group, the subject and a group code. The code may be String.Empty, as in the course-list
		/// path of ShowAsync.
		/// </summary>
		private sealed class CourseEntry
		{
			public CourseEntry(CourseEntryType entryType, RemoteUserGroup userGroup, string userGroupCode, RemoteSubject subject)
			{
				this.EntryType = entryType;
				this.UserGroup = userGroup;
				this.UserGroupCode = userGroupCode;
				this.Subject = subject;
			}

			public RemoteUserGroup UserGroup { get; }
			public RemoteSubject Subject { get; }
			public CourseEntryType EntryType { get; }
			public string UserGroupCode { get; }
		}

		private sealed partial class SelectUserGroupPageViewModel : BindableBase, ISelectUserGroupPageViewModel
		{
			private sealed class ItemGroupCollection : System.Collections.ObjectModel.ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
			{
				private readonly IProcessState _loadingState;
				private readonly StringViewModel _emptyMessage;
				private readonly IProcessState _processState;
				private readonly ISafeCommandFactory _safeCommandFactory;
				private readonly QuataTix.Logic.Services.Sessions.IUserSession _userSession;
				private readonly Func<RemoteUserGroup, Task> _showSubjectList;
				private readonly IBooleanViewModel _isSelecting;
				private readonly IChangedEventSource _changedEventSource;
				private readonly SerialExecutor _serialExecutor;

				/// <summary>
				/// The constructor starts the first load, so every field that LoadItems and Create
				/// read is assigned before the call at the end.
				/// </summary>
				public ItemGroupCollection(ISafeCommandFactory safeCommandFactory, QuataTix.Logic.Services.Sessions.IUserSession userSession, IProcessState processState, IProcessState loadingState, StringViewModel emptyMessage, SerialExecutor serialExecutor, Func<RemoteUserGroup, Task> showSubjectList, IBooleanViewModel isSelecting, IChangedEventSource changedEventSource)
				{
					this._loadingState = loadingState;
					this._emptyMessage = emptyMessage;
					this._processState = processState;
					this._safeCommandFactory = safeCommandFactory;
					this._userSession = userSession;
					this._showSubjectList = showSubjectList;
					this._isSelecting = isSelecting;
					this._changedEventSource = changedEventSource;
					this._serialExecutor = serialExecutor;

					this.LoadItems();
				}

				/// <summary>
				/// Each group row gets its own command that passes that group to showSubjectList
				/// and runs under the shared processState.
				/// </summary>
				private System.Windows.Input.ICommand CreateClickCommand(RemoteUserGroup userGroup)
				{
					return this._safeCommandFactory.FromAsyncHandler(_processState, async () => {
						await this._showSubjectList(userGroup);
					});
				}

				/// <summary>
				/// This is async void, so callers cannot await it and it does not throw to them;
				/// failures are handled inside. The loading state stays active for the whole call,
				/// including the awaited fetch.
				/// </summary>
				public async void LoadItems()
				{
					using (this._loadingState.BeginProcessing())
					{
						// Cancels any load still running, so only the newest call fills the list;
						// the cancelled call ends in the OperationCanceledException catch below
						// and changes nothing.
						this._serialExecutor.CancelAll();

						try
						{
							await this._serialExecutor.RunAsync(async ct => {
								this._emptyMessage.Clear();

								var entries = await this._userSession.ListUserGroupAsync(ct);

								// The list is cleared only after the fetch returns, so the old
								// rows stay visible until new data arrives. On a failed fetch they
								// are not cleared.
								this.Clear();

								// With zero groups no group row is added and the empty message
								// stays cleared, since the catch block is the only place that sets
								// it.
								if (entries.Count > 0)
								{
									this.Add(ListItemGroupViewModel.Create(entries.Select(this.Create).ToList()));
								}
							});
						}
						catch (System.OperationCanceledException)
						{
						}
						catch (Exception ex)
						{
							Log.Warn(ex);

							// The exception text becomes the empty-list message, so a load error
							// is shown where the list would be.
							this._emptyMessage.Value = ex.Message;
						}
					}
				}

				private IListItemViewModel Create(RemoteUserGroup entry)
				{
					// All rows share the same selecting flag and change source, so a selection
					// change in any row reaches _changedEventSource_Changed. Tag keeps the group
					// so that GetSelected and DeleteAsync can recover it.
					return new ListItemViewModel<RemoteUserGroup>(this._isSelecting, this._changedEventSource)
					{
						HasNext = true,
						ItemText = entry.GroupName,
						ClickCommand = CreateClickCommand(entry),
						CanSelecting = true,
						Tag = entry,
					};
				}
			}

			private readonly IMessageDialogService _messageDialogService;
			private readonly IResourceLoader _resourceLoader;
			private readonly QuataTix.Logic.Services.Sessions.IUserSession _userSession;

			private readonly ItemGroupCollection _itemGroups;
			private readonly IProcessState _showProgressState;
			private readonly BooleanViewModel _isSelecting;
			private readonly IAsyncCommand _deleteCommand;
			private readonly ChangedEventSource _changedEventSource;

			private bool _isDeleting;

			private readonly IAsyncCommand _headerButtonClickCommand;

			public SelectUserGroupPageViewModel(
				ISafeCommandFactory safeCommandFactory,
				IMessageDialogService messageDialogService,
				IResourceLoader resourceLoader,
				QuataTix.Logic.Services.Sessions.IUserSession userSession,
				IProcessState processState,
				IProcessState showProgressState,
				SerialExecutor serialExecutor,
				Func<RemoteUserGroup, Task> showSubjectList,
				Func<Task> createNewUserGroup)
			{
				this._messageDialogService = messageDialogService;
				this._resourceLoader = resourceLoader;
				this._userSession = userSession;
				this._showProgressState = showProgressState;

				// LoadingState and the empty message must exist before ItemGroupCollection is
				// built, because its constructor starts loading with them.
				this.LoadingState = new ProcessState();
				var emptyMessage = new StringViewModel();

				this.EmptyMessage = emptyMessage;
				this._isSelecting = new BooleanViewModel();
				this._isSelecting.ValueChanged += this._isSelecting_ValueChanged;
				this._changedEventSource = new ChangedEventSource();

				this._itemGroups = new ItemGroupCollection(safeCommandFactory, userSession,
					processState, this.LoadingState, emptyMessage, serialExecutor, showSubjectList, this._isSelecting, this._changedEventSource);

				this.BeginDeleteCommand = safeCommandFactory.FromSyncHandler(processState, this.BeginDelete);
				this.EndEditCommand = safeCommandFactory.FromSyncHandler(processState, this.EndEdit);
				this._deleteCommand = safeCommandFactory.FromAsyncHandler(processState, this.DeleteAsync, () => this.CanDelete);
				// The create-group button is disabled while rows are selectable;
				// _isSelecting_ValueChanged refreshes this whenever the flag flips.
				this._headerButtonClickCommand = safeCommandFactory.FromAsyncHandler(processState, createNewUserGroup, () => !this._isSelecting.Value);
				this._changedEventSource.Changed += this._changedEventSource_Changed;
			}

			private void _isSelecting_ValueChanged(object sender, EventArgs e)
			{
				this._headerButtonClickCommand.RaiseCanExecuteChanged();
			}

			/// <summary>
			/// Selection changes matter only in delete mode, where they decide CanDelete; outside
			/// it CanDelete is false anyway.
			/// </summary>
			private void _changedEventSource_Changed(object sender, EventArgs e)
			{
				if (this._isDeleting)
				{
					this._deleteCommand.RaiseCanExecuteChanged();
				}
			}

			private void BeginDelete()
			{
				this._isSelecting.Value = true;
				this.IsDeleting = true;
			}

			private void EndEdit()
			{
				this._isSelecting.Value = false;
				this.IsDeleting = false;
			}

			/// <summary>
			/// Takes the first selected item of the first group only; LoadItems adds at most one
			/// group, so that group holds every row. The result is null when nothing is selected or
			/// the item is not a ListItemViewModel&lt;RemoteUserGroup&gt;.
			/// </summary>
			private ListItemViewModel<RemoteUserGroup> GetSelected()
			{
				return this._itemGroups.Select(itemGroup =>
					itemGroup.Items.FirstOrDefault(item => item.IsSelected)).FirstOrDefault() as ListItemViewModel<RemoteUserGroup>;
			}

			private async Task DeleteAsync()
			{
				var selected = GetSelected();

				if (selected != null)
				{
					// The progress indicator covers only the server delete; leaving edit mode and
					// the reload happen after it closes.
					using (this._showProgressState.BeginProcessing())
					{
						await _userSession.DeleteUserGroupAsync(selected.Tag);
					}

					// Delete mode is left only after a successful delete. If DeleteUserGroupAsync
					// throws, the code skips these lines and delete mode stays on.
					this.EndEdit();
					// Reloads the list so the deleted group disappears. The call is not awaited,
					// because LoadItems is async void.
					this._itemGroups.LoadItems();
				}
			}

			public IEnumerable<IListItemGroupViewModel> ItemGroups => this._itemGroups;

			public ProcessState LoadingState { get; }

			public string Title => this._resourceLoader.GetString("Code_AddCourseTitle");
			public string Subtitle => string.Empty;
			public bool HasMessage => true;
			public string Message => this._resourceLoader.GetString("Code_SelectGroupToAddCourse");
			public IStringViewModel EmptyMessage { get; }

			public IBooleanViewModel IsSelecting => this._isSelecting;
			public bool HasHeaderButton => true;
			public string HeaderButtonText => this._resourceLoader.GetString("Code_CreateNewGroup");
			public System.Windows.Input.ICommand HeaderButtonClickCommand => this._headerButtonClickCommand;
			public System.Windows.Input.ICommand BeginDeleteCommand { get; }
			public System.Windows.Input.ICommand EndEditCommand { get; }
			public System.Windows.Input.ICommand DeleteCommand => this._deleteCommand;

			/// <summary>
			/// Delete is allowed only in delete mode with at least one row selected. For example,
			/// in delete mode with no row selected it returns false.
			/// </summary>
			public bool CanDelete
			{
				get
				{
					if (!this._isDeleting)
						return false;

					return this._itemGroups.Any(group => group.Items.Any(item => item.IsSelected));
				}
			}

			public bool IsDeleting
			{
				get
				{
					return this._isDeleting;
				}
				private set
				{
					// SetProperty returns true only on an actual change, so the delete command is
					// refreshed only when the mode flips.
					if (SetProperty(ref this._isDeleting, value))
					{
						this._deleteCommand.RaiseCanExecuteChanged();
					}
				}
			}
		}

		/// <summary>
		/// The guard skips notifications when the page is unchanged. Otherwise the two dependent
		/// properties and the back command's enabled state are refreshed together.
		/// </summary>
		private PageIndex Index
		{
			get
			{
				return this._index;
			}
			set
			{
				if (this._index == value)
					return;

				this._index = value;
				this.OnPropertyChanged("StackDepth");
				this.OnPropertyChanged("CanGoBack");
				this._goBackCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Alternates between the two content slots by depth: depth 0 gives slot 1, depth 1 gives
		/// slot 0, depth 2 gives slot 1 again.
		/// </summary>
		private int GetBufferIndex(int stackDepth)
		{
			return (stackDepth + 1) % 2;
		}

		public ProcessState ProcessState { get; }

		public ProcessState ShowProgressState { get; }

		public int StackDepth => PageIndexToStackDepth(this.Index);

		/// <summary>
		/// True whenever Index is anything but the enum's zero value.
		/// </summary>
		public bool CanGoBack => this.Index != default(PageIndex);

		public System.Windows.Input.ICommand GoBackCommand => this._goBackCommand;

		public System.Windows.Input.ICommand CancelCommand { get; }

		public IPageContentViewModel Content1 => this._doubleBufferedContents[0];

		public IPageContentViewModel Content2 => this._doubleBufferedContents[1];

		public IQueryTextDialogViewModel GroupNameDialogViewModel => this._groupNameDialogViewModel;

		public IUserGroupCodeDialogViewModel GroupCodeDialogViewModel => this._groupCodeDialogViewModel;

		private bool _GoBackCommand_Executing()
		{
			return this.CanGoBack;
		}

		/// <summary>
		/// The course list and the group-name dialog go back to the group list, and the code page
		/// goes back to the group-name dialog. Any other page leaves Index unchanged.
		/// </summary>
		private async Task _GoBackCommand_ExecutedAsync(System.Threading.CancellationToken ct)
		{
			switch (this.Index)
			{
				case PageIndex.GroupCourseList:
				case PageIndex.GroupNameDialog:
					this.Index = PageIndex.SelectUserGroup;
					break;
				case PageIndex.GroupCode:
					this.Index = PageIndex.GroupNameDialog;
					break;
				default:
					// Do nothing
					break;
			}
		}

		private async Task ShowCompletedMessageAsync(CourseEntry entry)
		{
			using (this.ShowProgressState.BeginProcessing())
			{
				// A joined group is joined with the subject name and the entered code. For the
				// user's own group the subject is added to recent views and then added by group
				// id. Any other type skips straight to finishing.
				switch (entry.EntryType)
				{
					case CourseEntryType.JoinedGroup:
						await this._userSession.JoinUserGroupAsync(entry.UserGroup, entry.Subject.Name, entry.UserGroupCode);
						break;
					case CourseEntryType.MyGroup:
						await this._userSession.AddRecentlyViewedAsync(entry.UserGroup, entry.Subject.Name);
						await this._userSession.AddSubjectAsync(entry.UserGroup.Id, entry.Subject.Name);
						break;
					default:
						break;
				}

				// The finished result is raised while progress is still shown; the confirmation
				// message below appears only after the progress scope ends.
				RaiseFinished(() => {
					return this._currentNote.CreateLocalCourseViewAsync(new RemoteUserGroupEx(entry.UserGroup, entry.Subject));
				});
			}

			await this._messageDialogService.ShowMessageAsync(string.Format(this._resourceLoader.GetString(StringResourceKeys.Code_JoinCourse_Completed), entry.Subject.Name));
		}

		private async Task ShowUserGroupCodeDialogAsync(RemoteUserGroupEx userGroup)
		{
			// Clears the previous input before each use, so a code typed earlier is not submitted
			// again.
			this.GroupCodeDialogViewModel.Reset();
			this.GroupCodeDialogViewModel.SubjectName = userGroup.Subject.Name;

			this.Index = PageIndex.GroupCode;

			while (true)
			{
				var result = await this.GroupCodeDialogViewModel.ShowAsync();

				// Returns to the group list whether the user submitted or cancelled; both branches
				// then leave the loop, so the dialog is shown once per call.
				this.Index = PageIndex.SelectUserGroup;

				if (result == DialogResult.SubmitButton)
				{
					var entry = new CourseEntry(CourseEntryType.JoinedGroup, userGroup.UserGroup, this.GroupCodeDialogViewModel.Value, userGroup.Subject);

					// Complete!
					await this.ShowCompletedMessageAsync(entry);

					break;
				}
				else
				{
					// User cancel.
					break;
				}
			}
		}

		private async Task ShowHowToAddUserGroupMemberDialogAsync()
		{
			// The help text is formatted with the course-selection page URI, uses an empty title,
			// and labels the primary button with the to-webpage string.
			await this._messageDialogService.ShowMessageAsync(string.Format(
				this._resourceLoader.GetString(StringResourceKeys.Code_GroupCode_HowToAddUserGroupMember),
				this._quatatixSelectCoursePageUri), "", primaryButtonText: this._resourceLoader.GetString(StringResourceKeys.Common_ToWebpage));
		}

		public async Task<DialogResult<LocalCourseView>> ShowAsync(QuataTix.Logic.Services.Sessions.IUserSession userSession, ICurrentNoteProxy currentNote)
		{
			while (true)
			{
				// Each pass shows the group-name page again. A continue below therefore asks for
				// the name again, and a break ends the dialog.
				var result = await base.ShowAsync();

				if (result == DialogResult.SubmitButton)
				{
					var groupName = this._groupNameDialogViewModel.QueryText;
					// The group name is written into recipients JSON that is used twice: as query
					// parameters on the return URI and, escaped, on the search request.
					var recipients = new SubjectSearchQueryRecipients(SubjectSearchQueryRecipients.KEY).WriteJsonObject(RecipientsJsonProperties.GroupName, groupName);
					var returnUri = quatatixSelectCoursePageUri.WriteQueryParameters(recipients);

					var authorization = await userSession.NewAuthorization.WithReturnUri(returnUri).SendAsync(
						quatatixSubjectSearchUri + "?" + recipients.EscapedRecipients);

					// When the response does not report success the outer loop runs again and shows the
					// group-name dialog once more. It does not go on to read the token.
					if (!await authorization.GetJsonBooleanPropertyAsync("success", false))
						continue;

					var token = await authorization.GetJsonStringPropertyAsync("token");

					// A blank or missing token ends the dialog with no message.
					if (string.IsNullOrWhiteSpace(token))
						break;

					// Get subject entries from groupName
					var userGroup = new RemoteUserGroup(token);

					var subjectInfo = await userSession.GetSubjectInfoAsync(userGroup);

					if (subjectInfo.Subjects == null || subjectInfo.Subjects.Length == 0)
					{
						await this._messageDialogService.ShowMessageAsync(this._resourceLoader.GetString(StringResourceKeys.Code_GroupCode_NotFound), string.Empty);
						break;
					}
					else
					{
						// A subject whose name equals the typed group name counts as already
						// added, so the user is told and asked for a name again.
						var hasSameName = subjectInfo.Subjects.Any(item => item.Name == this._groupNameDialogViewModel.QueryText);

						if (hasSameName)
						{
							await this._messageDialogService.ShowMessageAsync(this._resourceLoader.GetString(StringResourceKeys.Code_AlreadyAddedGroupName));
							continue;
						}
						else
						{
							RemoteSubject subject;
							
							// A single subject is used directly; several subjects open a picker,
							// and cancelling the picker ends the dialog.
							if (subjectInfo.Subjects.Length == 1)
							{
								subject = subjectInfo.Subjects[0];
							}
							else
							{
								var dialog = await userSession.CreateUserGroupSelectViewDialogAsync(OwnerPage, subjectInfo.Subjects);
								
								var createNoteDialogResult = await dialog.ShowAsync();

								if (createNoteDialogResult != DialogResult.SubmitButton)
									break;
								else
									subject = dialog.Source;
							}

							var userGroupEx = new RemoteUserGroupEx(userGroup, subject);

							var userGroupCode = await userSession.GetUserGroupCodeAsync(userGroup);

							// Owners and editors get instructions for adding members instead of
							// joining. Group members finish at once as MyGroup. Any other role
							// falls through to the course list.
							if (userGroupCode.Role == "owner" || userGroupCode.Role == "editor")
							{
								await this.ShowHowToAddUserGroupMemberDialogAsync();
								break;
							}
							else if (userGroupCode.Role == "group_member")
							{
								var entry = new CourseEntry(CourseEntryType.MyGroup, userGroup, userGroupCode.Code, subject);

								await this.ShowCompletedMessageAsync(entry);

								break;
							}
							else
							{
								this.Index = PageIndex.GroupCourseList;

								_groupCourseListPageViewModel.GroupName = this._groupNameDialogViewModel.QueryText;

								// Every branch in this loop breaks, so the course list is shown
								// once per pass.
								while (true)
								{
									await _groupCourseListPageViewModel.SetEntriesAsync(subjectInfo.Subjects);

									var groupCourseListResult = await _groupCourseListPageViewModel.ShowAsync();

									if (groupCourseListResult == DialogResult.SubmitButton)
									{
										// Counts the unchecked items before the first checked one,
										// which gives the index of the first checked course. For
										// checks [false, false, true] it is 2. If none is checked
										// it equals Count, which selects the code-dialog branch.
										var subjectIndex = _groupCourseListPageViewModel.CourseIds.TakeWhile(item => !item.IsChecked).Count();

										if (subjectIndex < _groupCourseListPageViewModel.CourseIds.Count)
										{
											// The index is applied to subjectInfo.Subjects, the
											// array passed to SetEntriesAsync above.
											var entry = new CourseEntry(CourseEntryType.JoinedGroup, userGroup, String.Empty, subjectInfo.Subjects[subjectIndex]);

											// Complete!
											await this.ShowCompletedMessageAsync(entry);

											break;
										}
										else
										{
											// Returns to the group list before the code dialog,
											// which itself switches Index to the code page.
											this.Index = PageIndex.SelectUserGroup;

											await this.ShowUserGroupCodeDialogAsync(userGroupEx);
											break;
										}
									}
									else
									{
										// User cancel.
										break;
									}
								}
							}
						}
					}
				}
				else
				{
					// User cancel.
					break;
				}
			}

			return DialogResult.Canceled<LocalCourseView>();
		}

		protected override async Task OnReleaseDialogAsync()
		{
			// The message appears only when the unread count is positive; the count is turned into
			// its quantity string before formatting.
			if (this._unreadMessageCount > 0)
			{
				await this._messageDialogService.ShowMessageAsync(string.Format(this._resourceLoader.GetString(StringResourceKeys.Code_JoinCourse_WithUnreadMessage),
					this._resourceLoader.GetQuantityString(StringResourceKeys.Quantity_UnreadMessageCount, this._unreadMessageCount)));
			}
		}
	}
}
