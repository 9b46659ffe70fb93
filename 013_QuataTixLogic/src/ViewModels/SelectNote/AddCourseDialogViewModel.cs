/*
 * Drives a multi-step dialog in which a teacher picks or creates a user group, picks, creates or
 * resolves a same-name subject, confirms, and registers that course on the server. Each ShowXxx
 * method builds one page view model and hands it callbacks that build the next or previous page,
 * so navigation is a chain of closures carrying the group, group code and subject list forward.
 * SetContent puts each page into one of two buffer slots chosen from the depth that
 * PageIndexToStackDepth gives for its PageIndex, then updates Index. Server calls run while
 * ProcessState and ShowProgressState tokens are held, and _userSession is used for every request.
 * Every confirm page ends in SubmitCourseAsync, which registers the course, refreshes _currentNote
 * from the session's courses and calls TrySuccessButtonAsync.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.ViewModels;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.DataAccess;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.Selectors;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.SelectNote
{
	//教師メニューの［科目を追加する］ボタンから開けるダイアログ
	public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>
		, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
	{
		//このダイアログで使われるリソース一式
		private readonly IResourceLoader _resourceLoader;
		//サーバーやデータベースのアクセス用コマンドを生成するためのファクトリ
		private readonly ISafeCommandFactory _safeCommandFactory;
		//メッセージダイアログ表示要求サービス
		private readonly IMessageDialogService _messageDialogService;
		//現在のネットワーク状態
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		//グループ参加方法示すダイアログ仕様
		private readonly QuataTix.Logic.ViewModels.Common.DialogViewModel _howToAddUserGroupMemberDialogViewModel;
		//みんなのノートから授業を探すボタンで使うコントローラ
		private readonly BooleanViewModel _appealAttendanceListButton;

		/// <summary>
		/// Starts as CurrentNoteProxy.NotOpened in the constructor; the three submit methods
		/// refresh it with FetchNoteAsync and call NotifyShiftUsedCourse after a successful
		/// registration.
		/// </summary>
		private ICurrentNoteProxy _currentNote;

		/// <summary>
		/// Built with ProcessState as its guard and CanGoBack as its condition, so it does nothing
		/// while a processing token is held or when going back is not allowed.
		/// </summary>
		private readonly ISyncCommand _goBackCommand;
		//前進/後退が繰り返し発生するのでダブルバッファで応答性を上げる
		private readonly IPageContentViewModel[] _doubleBufferedContents;
		//ListPageNavigation
		private readonly SerialExecutor _listExecutor;
		/// <summary>
		/// Second serial queue, separate from _listExecutor; both new-subject submit methods run
		/// their whole body through it.
		/// </summary>
		private readonly SerialExecutor _funcExecutor;
		/// <summary>
		/// Built once in the constructor with the Code_TypeNewGroupName resource string as its
		/// prompt.
		/// </summary>
		private readonly QueryTextDialogViewModel _groupNameDialogViewModel;
		/// <summary>
		/// Built once in the constructor from the shared command factory and resource loader.
		/// </summary>
		private readonly UserGroupCodeDialogViewModel _groupCodeDialogViewModel;
		/// <summary>
		/// Current page; SetContent writes it only after the buffer slot holds the new page, and
		/// GoBack turns it back into a depth to find the visible slot.
		/// </summary>
		private PageIndex _index;
		//サーバーと接続する際のセッション
		private IUserSession _userSession;

		//ページ番号をスタックの深さに変換する
		private static int PageIndexToStackDepth(AddCourseDialogViewModel.PageIndex pageIndex)
		{
			// Depth counts the steps from the group page along the path named by the value.
			// Example: SelectUserGroup → SelectSubject → NewSubject → ResolveConflict → Confirm
			// gives 1, 2, 3, 4, 5.
			switch (pageIndex)
			{
				// The group list is the root of every path; unknown values also fall back to this
				// depth of 1 in the default branch.
				case PageIndex.SelectUserGroup:
					return 1;
				case PageIndex.SelectSubject:
					return 2;
				// Confirm and NewSubject reached from the subject list are siblings with the same
				// depth of 3, so they map to the same buffer slot.
				case PageIndex.Confirm_FromSelectSubject:
					return 3;
				case PageIndex.NewSubject_FromSelectSubject:
					return 3;
				case PageIndex.Confirm_FromNewSubject_FromSelectSubject:
					return 4;
				case PageIndex.ResolveConflict_FromNewSubject_FromSelectSubject:
					return 4;
				case PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject:
					return 5;
				// Paths that skip the subject list are one step shorter, so every page on them is
				// one depth lower than its FromSelectSubject counterpart.
				case PageIndex.NewSubject_FromSelectUserGroup:
					return 2;
				case PageIndex.Confirm_FromNewSubject_FromSelectUserGroup:
					return 3;
				case PageIndex.ResolveConflict_FromNewSubject_FromSelectUserGroup:
					return 3;
				case PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectUserGroup:
					return 4;
				default:
					return 1;
			}
		}

		//初期化
		public AddCourseDialogViewModel(
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			IMessageDialogService messageDialogService,
			INetworkStatusMonitor networkStatusMonitor,
			QuataTix.Logic.ViewModels.Common.DialogViewModel howToAddUserGroupMemberDialogViewModel,
			BooleanViewModel appealAttendanceListButton)
		{
			//依存を保存
			_resourceLoader = resourceLoader;
			_safeCommandFactory = safeCommandFactory;
			_messageDialogService = messageDialogService;
			_networkStatusMonitor = networkStatusMonitor;
			_howToAddUserGroupMemberDialogViewModel = howToAddUserGroupMemberDialogViewModel;
			_appealAttendanceListButton = appealAttendanceListButton;

			//現在のノートは未オープン
			_currentNote = CurrentNoteProxy.NotOpened;

			//処理状態の初期化
			ProcessState = new ProcessState();
			// Taken together with ProcessState around each server call in this class. ProcessState
			// is the guard for the cancel and back commands, so those commands are ignored while a
			// request is running.
			ShowProgressState = new ProcessState();

			//バッファの初期化
			_doubleBufferedContents = new IPageContentViewModel[2];

			//キャンセルボタン、処理中状態なら無視される
			CancelCommand = safeCommandFactory.FromSyncHandler(ProcessState, Cancel, null);

			//戻るボタンを使うと処理中状態なら無視される、戻れるかどうか調べてから使う
			_goBackCommand = safeCommandFactory.FromSyncHandler(ProcessState, GoBack, () => this.CanGoBack);

			//非同期実行キュー
			_listExecutor = new SerialExecutor();
			// _listExecutor is passed into the group and new-subject pages, while _funcExecutor is
			// used only by the two new-subject submit methods.
			_funcExecutor = new SerialExecutor();

			//グループの新規登録用のダイアログ
			_groupNameDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, resourceLoader.GetString("Code_TypeNewGroupName"), null);
			//グループコード用のダイアログ
			_groupCodeDialogViewModel = new UserGroupCodeDialogViewModel(safeCommandFactory, resourceLoader);
		}

		//戻るボタン
		private void GoBack()
		{
			// Uses the current Index, so back is sent to the page in the visible slot.
			int stackDepth = PageIndexToStackDepth(Index);
			// If the page in that slot does not implement IGoBackSupport, the null-conditional
			// call does nothing.
			int index = GetBufferIndex(stackDepth);
			(this._doubleBufferedContents[index] as IGoBackSupport)?.GoBack();
		}

		/// <summary>
		/// Always called last by a ShowXxx method, after the page view model has been built with
		/// its callbacks.
		/// </summary>
		private void SetContent(PageIndex index, IPageContentViewModel value)
		{
			//新しいバッファインデックスを計算
			int stackDepth = PageIndexToStackDepth(index);
			// The slot comes from the target page's depth, not from a toggle, so a page replaces
			// whichever page used the same slot.
			int newBufferIndex = GetBufferIndex(stackDepth);

			//バッファに入れる
			this._doubleBufferedContents[newBufferIndex] = value;

			//プロパティ変更通知
			if (newBufferIndex == 0)
			{
				// Only the property for the written slot is raised; the other slot keeps its page
				// and raises nothing.
				OnPropertyChanged("Content1");
			}
			else
			{
				// Every slot index other than 0 is treated as the second buffer.
				OnPropertyChanged("Content2");
			}

			//最後にページ番号を変える
			this.Index = index;
		}

		//ユーザーグループ選択画面に遷移
		private void ShowSelectUserGroupPage()
		{
			//遷移先のベースモデルを作成
			var model = new SelectUserGroupPageViewModel(
				this._safeCommandFactory,
				this._messageDialogService,
				this._resourceLoader,
				this._userSession,
				this.ProcessState,
				this.ShowProgressState,
				this._listExecutor,
				//ユーザーグループが押された
				async userGroup =>
				{
					//科目を取得する
					List<LocalSubject> subjects;
					// The using blocks dispose both tokens on every exit, including the early
					// return after an error.
					using (this.ProcessState.GetProcessingToken())
					using (this.ShowProgressState.GetProcessingToken())
					{
						// Loads the subjects of the tapped group before any page change, so a
						// failed request leaves the group list on screen.
						RemoteHttpResult<RemoteSubjects> result = await this._userSession.GetSubjectsAsync(userGroup.GroupId);
						if (!result.IsSucceeded)
						{
							// The server failure is turned into a message with the resource
							// loader; no navigation follows.
							await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
							return;
						}

						// The converted list is captured by later closures, so going back to the
						// subject page reuses it without another request.
						subjects = result.Value.Subjects.Select(entry => LocalSubject.Create(entry)).ToList();
					}

					//科目選択画面に進む
					ShowSelectSubjectPage(userGroup, userGroup.GroupCode, subjects);

					//探すのをやめた気持ちを送信
					if (this._appealAttendanceListButton.Value)
					{
						// Sent only when the appeal flag is set, and only after moving to the
						// subject page, outside the processing tokens.
						await this._userSession.RegistInformationAppealSettingAsync(
							RemoteButtonSetting.RecordAppeal(QuataTix.Logic.Models.Remote.RemoteUserType.Teacher,
									QuataTix.Logic.Models.Remote.RemoteAppealButtonType.AppealAttendanceListButtonType,
									QuataTix.Logic.Models.Remote.RemoteAppealButtonStatus.Cancel));
						// Cleared after sending so that later selections do not send the Cancel
						// status again.
						this._appealAttendanceListButton.Value = false;
					}
				},
				//新規でユーザーグループを作成
				() => this.CreateNewUserGroupAsync()
				);
			// Depth 1; the group page is rebuilt from scratch each time this method runs.
			SetContent(PageIndex.SelectUserGroup, model);
		}

		//ユーザーグループを新規に登録
		private async Task CreateNewUserGroupAsync()
		{
			//最終的なグループ名
			string subjectName;
			{
				//ダイアログで名前の入力を求める
				var viewModel = new NewUserGroupDialogViewModel(
					_safeCommandFactory,
					_resourceLoader,
					this._networkStatusMonitor,
					this._userSession,
					this.ProcessState,
					this.ShowProgressState
				);

				//ダイアログを開く
				var result = await this.ShowAsync(viewModel);
				// Only the Normal result goes on to register a group; every other result ends the
				// method with nothing created.
				switch (result.DialogResult)
				{
					// Opens the how-to dialog and ends without registering a group.
					case NoteDialogResult.Create_HowToAddUserGroupMember: // 招待者が席にいない方法をとる
						// 招待者が席にいない場合の招待方法を読む
						await this._howToAddUserGroupMemberDialogViewModel.OpenAsync();
						return;
					// result.Value holds the name typed in the dialog; it is applied after
					// registration by renaming the group.
					case NoteDialogResult.Normal: // 招待者が席にいる方法をとる
						// ここで受け取る結果の designatedName は申請値（サーバーからのレスポンス後の値と異なる）
						subjectName = result.Value;
						break;
					// Covers cancel and any other result; nothing is sent to the server.
					default:
						return;
				}

				//探すのをやめた気持ちを送信
				if (this._appealAttendanceListButton.Value)
				{
					// Here the appeal Cancel is sent before the group is registered, unlike the
					// group-tap path where it follows navigation.
					await this._userSession.RegistInformationAppealSettingAsync(
						RemoteButtonSetting.RecordAppeal(QuataTix.Logic.Models.Remote.RemoteUserType.Teacher,
								QuataTix.Logic.Models.Remote.RemoteAppealButtonType.AppealAttendanceListButtonType,
								QuataTix.Logic.Models.Remote.RemoteAppealButtonStatus.Cancel));
					this._appealAttendanceListButton.Value = false;
				}
			}

			//ユーザーグループを登録してグループコードを受け取る
			RemoteUserGroup userGroup;
			string userGroupCode;
			// A fresh pair of tokens is taken for each server call, so they are released between
			// steps while dialogs are shown.
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			{
				// The group is first registered under the Code_DefaultGroupName resource string,
				// not under the typed name.
				RemoteHttpResult<RemoteUserGroup> result = await this._userSession.RegisterUsersGroupAsync(this._resourceLoader.GetString("Code_DefaultGroupName"));
				if (!result.IsSucceeded)
				{
					// On failure no group exists yet, so the method just reports and ends.
					await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
					return;
				}
				// The registered group and its code are kept for the rename, the code dialog and
				// the subject page.
				userGroup = result.Value;
				userGroupCode = result.Value.GroupCode;
			}

			//入力されたグループ名を登録
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			{
				// Renames the new group to the typed name. If this fails, the method returns and
				// the group stays registered under the default name.
				RemoteHttpResult result = await this._userSession.ChangeUserGroupNameAsync(userGroup.GroupId, string.Empty, subjectName);
				if (!result.IsSucceeded)
				{
					await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
					return;
				}
			}

			//グループコード入力画面に進む
			var codeDialogViewModel = new BindableUserGroupCodeDialogViewModel(_safeCommandFactory, _resourceLoader, userGroupCode);
			// Shows the server-issued code. Any result other than Normal ends here, with the group
			// already created and renamed.
			var codeDialogResult = await this.ShowAsync(codeDialogViewModel);
			if (codeDialogResult.DialogResult != NoteDialogResult.Normal)
			{
				return;
			}

			//科目を取得する
			List<LocalSubject> subjects;
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			{
				// Subjects are fetched by the new group's id only after the code dialog was
				// accepted.
				RemoteHttpResult<RemoteSubjects> result = await this._userSession.GetSubjectsAsync(userGroup.GroupId);
				if (!result.IsSucceeded)
				{
					await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
					return;
				}

				subjects = result.Value.Subjects.Select(entry => LocalSubject.Create(entry)).ToList();
			}

			// Passes the code from registration, not any value returned by the code dialog.
			ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
		}

		//ユーザーグループを選択して、グループ情報をダイアログに返す
		private async Task SelectUserGroupAsync(RemoteUserGroup userGroup, string userGroupCode)
		{
			//グループコードを入力させ、同時にグループコードを変更できるようにする
			var viewModel = new BindableUserGroupCodeDialogViewModel(_safeCommandFactory, _resourceLoader, userGroupCode);
			// Unlike the dialog in CreateNewUserGroupAsync, this one lets the code be changed.
			viewModel.CanChangeGroupCode = true;
			var result = await this.ShowAsync(viewModel);
			// On cancel nothing is fetched; on Normal the returned code replaces the parameter and
			// is passed forward to the subject page.
			if (result.DialogResult != NoteDialogResult.Normal)
			{
				return;
			}
			//このコードは登録すべきコード
			userGroupCode = result.Value;

			//科目を取得する
			List<LocalSubject> subjects;
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			{
				// Same fetch as the group-tap path, but run after the code dialog.
				RemoteHttpResult<RemoteSubjects> subjectsResult = await this._userSession.GetSubjectsAsync(userGroup.GroupId);
				if (!subjectsResult.IsSucceeded)
				{
					await this._messageDialogService.ShowAsync(subjectsResult.GetFailedCause(this._resourceLoader));
					return;
				}
				subjects = subjectsResult.Value.Subjects.Select(entry => LocalSubject.Create(entry)).ToList();
			}

			//科目選択画面に進む
			ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
		}

		//入力して追加ボタンを選んだ最初の状態に遷移
		private void ShowSelectSubjectPage(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects)
		{
			//遷移先のベースモデルを作成
			var model = new SelectSubjectPageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				userGroup,
				userGroupCode,
				subjects,
				//科目が選ばれた
				entry =>
				{
					// Choosing a listed subject goes to the confirm page only after the subject
					// detail has been loaded from the server.
					return this.ShowConfirmPageFromSelectSubjectPageAsync(entry, subjects);
				},
				//新しい科目を作る
				selectedGroup =>
				{
					//新しい画面に遷移
					this.ShowNewSubjectPageFromSelectSubjectPage(selectedGroup, userGroupCode, subjects, string.Empty);
				},
				//戻るボタン
				() =>
				{
					// Back from the subject list rebuilds the group page rather than restoring the
					// old one.
					this.ShowSelectUserGroupPage();
				}
			);
			// Depth 2.
			SetContent(PageIndex.SelectSubject, model);
		}

		//科目を作成する画面に遷移
		private void ShowNewSubjectPageFromSelectSubjectPage(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects, string initialSubjectName)
		{
			// initialSubjectName fills the name field: an empty string when coming from the
			// subject list, or the previous name when coming back from a later page.
			var model = new NewSubjectPageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this._networkStatusMonitor,
				this._userSession,
				this.ProcessState,
				userGroup,
				initialSubjectName,
				newSubjectName => this.SubmitNewSubjectNameFromSelectSubjectPageAsync(userGroup, userGroupCode, subjects, newSubjectName),
				this._listExecutor,
				() =>
				{
					// Back returns to the subject list with the same captured group, code and
					// subjects.
					this.ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
				}
			);
			// Depth 3.
			SetContent(PageIndex.NewSubject_FromSelectSubject, model);
		}

		//科目を作成する画面に遷移
		private void ShowNewSubjectPageFromSelectUserGroupPage(RemoteUserGroup userGroup, string userGroupCode, string initialSubjectName)
		{
			// Same page as above, but without a subject list, so its back action goes to the group
			// page.
			var model = new NewSubjectPageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this._networkStatusMonitor,
				this._userSession,
				this.ProcessState,
				userGroup,
				initialSubjectName,
				newSubjectName => this.SubmitNewSubjectNameFromSelectUserGroupPageAsync(userGroup, userGroupCode, newSubjectName),
				this._listExecutor,
				() =>
				{
					this.ShowSelectUserGroupPage();
				}
			);
			// Depth 2.
			SetContent(PageIndex.NewSubject_FromSelectUserGroup, model);
		}

		//科目名を入れて次へボタンの結果
		private async Task SubmitNewSubjectNameFromSelectSubjectPageAsync(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects, string subjectName)
		{
			//科目の登録を試み、新規科目だったら結果を表示して、
			//既存科目だったら科目名の入力に戻る

			//登録前_funcExecutorを通して他の並列実行がないことを確認
			await this._funcExecutor.ExecuteAsync(async () =>
			{
				//先にネットワーク状態を取得
				string siteName = await this._networkStatusMonitor.GetSiteNameWhenNetworkAvailableAsync();

				//科目を登録して結果を受け取る
				RemoteHttpResult<RemoteNewSubject> newSubject;
				// Registration runs inside the _funcExecutor body, so both tokens stay held until
				// the server answers.
				using (this.ProcessState.GetProcessingToken())
				using (this.ShowProgressState.GetProcessingToken())
				{
					// The server both creates the subject and reports which case applied in
					// RegisterType.
					newSubject = await this._userSession.RegisterNewSubjectAsync(userGroup.GroupId, subjectName);
					if (!newSubject.IsSucceeded)
					{
						//通信エラーの場合はエラー表示
						await this._messageDialogService.ShowAsync(newSubject.GetFailedCause(this._resourceLoader));
						// A failed request leaves the new-subject page on screen with its typed
						// name.
						return;
					}
				}

				//登録の結果で分岐
				switch (newSubject.Value.RegisterType)
				{
					// Created: no same-name subject exists anywhere, so the method goes straight
					// to the confirm page.
					case RemoteRegisterType.Created: //他のグループも含めて初登録された
						//続行
						break;
					// NewToMine: same-name subjects exist in other groups, so the teacher chooses
					// on the conflict page instead.
					case RemoteRegisterType.NewToMine: //自分のみが初登録された（同名科目は他グループにある）
						//同名のグループ名を表示するモデルに渡す
						ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(
							userGroup,
							userGroupCode,
							subjects,
							subjectName,
							newSubject.Value.SameNameSubjects);
						return;
					// Any other RegisterType is treated as a duplicate in the same group. After
					// the message, the subject list is shown again and the typed name is dropped.
					default: //同一グループ内で同名科目を作ろうとしている
						//入力フォームを表示して変更させる
						await this._messageDialogService.ShowAsync(
							this._resourceLoader.GetString("AddCourseDialogViewModel_EditNewSubject_Title"),
							this._resourceLoader.GetString("AddCourseDialogViewModel_EditNewSubject_Message"));

						//科目選択画面に戻る
						this.ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
						return;
				}

				//科目IDと科目名をサーバーに登録するEntryを作り、選択科目に設定して遷移
				string commentJoinSubject = GetCommentJoinSubject(subjectName, userGroup.GroupId, new List<RemoteUserGroup>() { userGroup });
				// Typed MySubject with the server's new SubjectId, so SubmitCourseAsync later
				// sends it to SubmitMySubjectAsync.
				var result = new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, LocalSubject.Create(newSubject.Value.SubjectId, subjectName));
				//確認画面に進む
				this.ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(result, subjects, commentJoinSubject);
			});
		}

		//科目名を入れて次へボタンの結果
		private async Task SubmitNewSubjectNameFromSelectUserGroupPageAsync(RemoteUserGroup userGroup, string userGroupCode, string subjectName)
		{
			//科目の登録を試み、新規科目だったら結果を表示して、
			//既存科目だったら科目名の入力に戻る

			//登録前_funcExecutorを通して他の並列実行がないことを確認
			await this._funcExecutor.ExecuteAsync(async () =>
			{
				//先にネットワーク状態を取得
				string siteName = await this._networkStatusMonitor.GetSiteNameWhenNetworkAvailableAsync();

				//科目を登録して結果を受け取る
				RemoteHttpResult<RemoteNewSubject> newSubject;
				using (this.ProcessState.GetProcessingToken())
				using (this.ShowProgressState.GetProcessingToken())
				{
					// Same registration as the subject-list variant; only the pages it leads to
					// differ.
					newSubject = await this._userSession.RegisterNewSubjectAsync(userGroup.GroupId, subjectName);
					if (!newSubject.IsSucceeded)
					{
						//通信エラーの場合はエラー表示
						await this._messageDialogService.ShowAsync(newSubject.GetFailedCause(this._resourceLoader));
						return;
					}
				}

				//登録の結果で分岐
				switch (newSubject.Value.RegisterType)
				{
					case RemoteRegisterType.Created: //他のグループも含めて初登録された
						//続行
						break;
					// Without a subject list, the conflict page built here goes back to the
					// new-subject page that has the group page as its parent.
					case RemoteRegisterType.NewToMine: //自分のみが初登録された（同名科目は他グループにある）
						//同名のグループ名を表示するモデルに渡す
						ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(
							userGroup,
							userGroupCode,
							subjectName,
							newSubject.Value.SameNameSubjects);
						return;
					// The duplicate case returns to the group page, because this path has no
					// subject list to return to.
					default: //同一グループ内で同名科目を作ろうとしている
						//入力フォームを表示して変更させる
						await this._messageDialogService.ShowAsync(
							this._resourceLoader.GetString("AddCourseDialogViewModel_EditNewSubject_Title"),
							this._resourceLoader.GetString("AddCourseDialogViewModel_EditNewSubject_Message"));

						//グループ選択画面に戻る
						this.ShowSelectUserGroupPage();
						return;
				}

				//科目IDと科目名をサーバーに登録するEntryを作り、選択科目に設定して遷移
				string commentJoinSubject = GetCommentJoinSubject(subjectName, userGroup.GroupId, new List<RemoteUserGroup>() { userGroup });
				// The confirm page reached from here has depth 3, one less than on the
				// subject-list path.
				var result = new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, LocalSubject.Create(newSubject.Value.SubjectId, subjectName));
				//確認画面に進む
				this.ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(result, commentJoinSubject);
			});
		}

		//競合解消画面に遷移
		private void ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects, string subjectName, RemoteSameNameSubjects sameNameSubjects)
		{
			// Choosing on the conflict page leads to the confirm page; back reopens the
			// new-subject page prefilled with subjectName.
			var model = new ResolveConflictPageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				userGroup,
				userGroupCode,
				subjectName,
				sameNameSubjects,
				//選択科目済みにして確認ボタンを表示
				(entry) =>
				{
					//確認画面に進む
					this.ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(entry, subjects, sameNameSubjects);
				},
				() =>
				{
					this.ShowNewSubjectPageFromSelectSubjectPage(userGroup, userGroupCode, subjects, subjectName);
				}
			);
			// Depth 4.
			SetContent(PageIndex.ResolveConflict_FromNewSubject_FromSelectSubject, model);
		}

		//競合解消画面に遷移
		private void ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(RemoteUserGroup userGroup, string userGroupCode, string subjectName, RemoteSameNameSubjects sameNameSubjects)
		{
			// The picked entry and the already loaded sameNameSubjects go to the confirm page, so
			// no extra request is made.
			var model = new ResolveConflictPageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				userGroup,
				userGroupCode,
				subjectName,
				sameNameSubjects,
				//選択科目済みにして確認ボタンを表示
				(entry) =>
				{
					//確認画面に進む
					this.ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(entry, sameNameSubjects);
				},
				() =>
				{
					this.ShowNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, subjectName);
				}
			);
			// Depth 3.
			SetContent(PageIndex.ResolveConflict_FromNewSubject_FromSelectUserGroup, model);
		}

		//他の教師の科目と結合するとき用のコメントを作る
		private string GetCommentJoinSubject(string subjectName, long targetUserGroupId, List<RemoteUserGroup> otherUserGroups)
		{
			// Counts entries whose GroupId differs from the target. An empty list or a list
			// containing only the target gives 0.
			bool hasOthers = otherUserGroups.Count(entry => entry.GroupId != targetUserGroupId) > 0;
			//他のユーザーグループがなければ
			if (!hasOthers)
			{
				// No other groups means no comment; the confirm page then receives an empty
				// string.
				return string.Empty;
			}

			//他のユーザーグループがあればコメントを作る
			StringBuilder sb = new StringBuilder();
			// One header line from Code_CommentJoinSubject, then one line per other group.
			sb.AppendLine(this._resourceLoader.GetString("Code_CommentJoinSubject"));
			foreach (var entry in otherUserGroups)
			{
				//対象外のユーザーグループを見つける
				if (entry.GroupId != targetUserGroupId)
				{
					// Example: target 10 and groups 10 "A", 20 "B", 30 "C" with subject "Math"
					// give the lines "     ● B Math" and "     ● C Math" after the header.
					sb.Append("     ● ").Append(entry.GroupName).Append(" ").Append(subjectName).AppendLine();
				}
			}
			return sb.ToString();
		}

		//自分の既存科目に追加するとき用のコメントを作る
		private string GetCommentAddSubject(string subjectName, long targetUserGroupId, List<RemoteUserGroup> otherUserGroups)
		{
			// Same counting and layout as GetCommentJoinSubject; only the header resource differs
			// (Code_CommentAddSubject).
			bool hasOthers = otherUserGroups.Count(entry => entry.GroupId != targetUserGroupId) > 0;
			//他のユーザーグループがなければ
			if (!hasOthers)
			{
				return string.Empty;
			}

			//他のユーザーグループがあればコメントを作る
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(this._resourceLoader.GetString("Code_CommentAddSubject"));
			foreach (var entry in otherUserGroups)
			{
				//対象外のユーザーグループを見つける
				if (entry.GroupId != targetUserGroupId)
				{
					sb.Append("     ● ").Append(entry.GroupName).Append(" ").Append(subjectName).AppendLine();
				}
			}
			return sb.ToString();
		}

		//確認画面に遷移
		private async Task ShowConfirmPageFromSelectSubjectPageAsync(CourseEntry courseEntry, List<LocalSubject> subjects)
		{
			//選択した科目について詳細を取得する
			RemoteHttpResult<RemoteSameNameSubjectDetail> subjectDetail;
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			{
				// Loads detail for the chosen group and subject; on failure the subject list stays
				// visible.
				subjectDetail = await this._userSession.GetSameNameSubjectDetailAsync(courseEntry.UserGroup.GroupId, courseEntry.Subject.SubjectId);
				if (!subjectDetail.IsSucceeded)
				{
					await this._messageDialogService.ShowAsync(subjectDetail.GetFailedCause(this._resourceLoader));
					return;
				}
			}

			//教師間結合に関するコメントを作る
			string comment = string.Empty;
			// Only MySubject and OtherTeacherSubject build a comment; any other type keeps the
			// empty string.
			switch (courseEntry.EntryType)
			{
				case CourseEntryType.MySubject:
					// Lists the other groups that already share this teacher's subject, using the
					// Mine part of the detail.
					comment = GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, subjectDetail.Value.Mine.CourseUserGroup.Select(entry => entry.UserGroup).ToList());
					break;
				case CourseEntryType.OtherTeacherSubject:
					// Takes the entry in Others whose SubjectId matches; LINQ First throws
					// InvalidOperationException if none matches.
					comment = GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, subjectDetail.Value.Others.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
					break;
			}

			// Every confirm page sends its entry to SubmitCourseAsync; only its back action
			// differs.
			var model = new ConfirmAddCoursePageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				selectedEntry => this.SubmitCourseAsync(selectedEntry),
				courseEntry,
				comment,
				//戻るボタン
				() =>
				{
					//１つ前の段階に遷移
					this.ShowSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects);
				}
			);
			// Depth 3.
			SetContent(PageIndex.Confirm_FromSelectSubject, model);
		}

		//確認画面に遷移
		private void ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(CourseEntry courseEntry, List<LocalSubject> subjects, string comment)
		{
			//確認画面に進む
			var model = new ConfirmAddCoursePageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				selectedEntry => this.SubmitCourseAsync(selectedEntry),
				courseEntry,
				comment,
				//戻るボタン
				() =>
				{
					//１つ前の段階に遷移
					this.ShowNewSubjectPageFromSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects, courseEntry.Subject.SubjectName);
				}
			);
			SetContent(PageIndex.Confirm_FromNewSubject_FromSelectSubject, model);
		}

		//確認画面に遷移
		private void ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(CourseEntry courseEntry, List<LocalSubject> subjects, RemoteSameNameSubjects sameNameSubjects)
		{
			// Builds the comment from the sameNameSubjects passed in from the conflict page
			// instead of asking the server again.
			string comment = string.Empty;
			switch (courseEntry.EntryType)
			{
				case CourseEntryType.MySubject:
					// First throws if Mine has no entry with the chosen SubjectId.
					comment = GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Mine.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
					break;
				case CourseEntryType.OtherTeacherSubject:
					comment = GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Others.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
					break;
			}

			//確認画面に進む
			var model = new ConfirmAddCoursePageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				selectedEntry => this.SubmitCourseAsync(selectedEntry),
				courseEntry,
				comment,
				//戻るボタン
				() =>
				{
					//１つ前の段階に遷移
					this.ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects, courseEntry.Subject.SubjectName, sameNameSubjects);
				}
			);
			// Depth 5, the deepest page.
			SetContent(PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject, model);
		}

		//確認画面に遷移
		private void ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(CourseEntry courseEntry, string comment)
		{
			//確認画面に進む
			var model = new ConfirmAddCoursePageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				//追加ボタン
				selectedEntry => this.SubmitCourseAsync(selectedEntry),
				courseEntry,
				comment,
				//戻るボタン
				() =>
				{
					//１つ前の段階に遷移
					this.ShowNewSubjectPageFromSelectUserGroupPage(courseEntry.UserGroup, courseEntry.UserGroupCode, courseEntry.Subject.SubjectName);
				}
			);
			// Depth 3.
			SetContent(PageIndex.Confirm_FromNewSubject_FromSelectUserGroup, model);
		}

		//確認画面に遷移
		private void ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(CourseEntry courseEntry, RemoteSameNameSubjects sameNameSubjects)
		{
			// Same comment rules as the subject-list variant, but back goes to the conflict page
			// that leads to the group page.
			string comment = string.Empty;
			switch (courseEntry.EntryType)
			{
				case CourseEntryType.MySubject:
					comment = GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Mine.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
					break;
				case CourseEntryType.OtherTeacherSubject:
					comment = GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Others.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
					break;
			}

			//確認画面に進む
			var model = new ConfirmAddCoursePageViewModel(
				this._safeCommandFactory,
				this._resourceLoader,
				this.ProcessState,
				//追加ボタン
				selectedEntry => this.SubmitCourseAsync(selectedEntry),
				courseEntry,
				comment,
				//戻るボタン
				() =>
				{
					//１つ前の段階に遷移
					this.ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(courseEntry.UserGroup, courseEntry.UserGroupCode, courseEntry.Subject.SubjectName, sameNameSubjects);
				}
			);
			// Depth 4.
			SetContent(PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectUserGroup, model);
		}

		//科目に決定したとき
		private async Task SubmitCourseAsync(CourseEntry entry)
		{
			// Picks the server call by entry type; a type matching no case does nothing and the
			// method completes normally.
			switch (entry.EntryType)
			{
				case CourseEntryType.OtherTeacherSubject:
					await this.SubmitOtherTeacherSubjectAsync(entry);
					break;
				case CourseEntryType.MySubject:
					await this.SubmitMySubjectAsync(entry);
					break;
				// NewSubject uses the same RegisterCourseAsync call as MySubject.
				case CourseEntryType.NewSubject:
					await this.SubmitNewSubjectAsync(entry);
					break;
			}
			return;
		}

		//他の教師の科目に決定したとき
		private async Task SubmitOtherTeacherSubjectAsync(CourseEntry entry)
		{
			// Besides the two processing tokens, the appeal button is disabled until the block
			// ends.
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			using (_appealAttendanceListButton.GetDisabledToken())
			{
				//先にネットワーク状態を取得
				string trialSiteName = await this._networkStatusMonitor.GetSiteNameWhenNetworkAvailableAsync();

				//科目登録
				RemoteHttpResult result = await this._userSession.RegisterCourseWithGroupCodeAsync(
					entry.UserGroup.GroupId,
					entry.Subject.SubjectId,
					entry.UserGroupCode);

				//エラーだったら表示して戻る
				if (!result.IsSucceeded)
				{
					// On failure nothing is stored locally and the confirm page stays on screen.
					await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
					return;
				}

				//ローカルストレージにデータを登録
				await this._currentNote.FetchNoteAsync(this._userSession.IsLoggedIn, trialSiteName, this._userSession, entries => entries.UpdateCoursesAsync(value: this._userSession.Value.Courses));

				//教室に行くボタンを点灯させるメッセージ
				this._currentNote.NotifyShiftUsedCourse();

				// Called without await, so the using blocks release their tokens without waiting
				// for it.
				this.TrySuccessButtonAsync();
			}
		}

		//自分の既存科目に決定したとき
		private async Task SubmitMySubjectAsync(CourseEntry entry)
		{
			// Same sequence as SubmitOtherTeacherSubjectAsync, but RegisterCourseAsync is called
			// without the group code.
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			using (_appealAttendanceListButton.GetDisabledToken())
			{
				//先にネットワーク状態を取得
				string trialSiteName = await this._networkStatusMonitor.GetSiteNameWhenNetworkAvailableAsync();

				//科目登録
				RemoteHttpResult result = await this._userSession.RegisterCourseAsync(
					entry.UserGroup.GroupId,
					entry.Subject.SubjectId);

				//エラーだったら表示して戻る
				if (!result.IsSucceeded)
				{
					await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
					return;
				}

				//ローカルストレージにデータを登録
				await this._currentNote.FetchNoteAsync(this._userSession.IsLoggedIn, trialSiteName, this._userSession, entries => entries.UpdateCoursesAsync(value: this._userSession.Value.Courses));

				//教室に行くボタンを点灯させるメッセージ
				this._currentNote.NotifyShiftUsedCourse();

				this.TrySuccessButtonAsync();
			}
		}

		//新しい科目に決定したとき
		private async Task SubmitNewSubjectAsync(CourseEntry entry)
		{
			// Identical in its steps to SubmitMySubjectAsync.
			using (this.ProcessState.GetProcessingToken())
			using (this.ShowProgressState.GetProcessingToken())
			using (_appealAttendanceListButton.GetDisabledToken())
			{
				//先にネットワーク状態を取得
				string trialSiteName = await this._networkStatusMonitor.GetSiteNameWhenNetworkAvailableAsync();

				//科目登録
				RemoteHttpResult result = await this._userSession.RegisterCourseAsync(
					entry.UserGroup.GroupId,
					entry.Subject.SubjectId);

				//エラーだったら表示して戻る
				if (!result.IsSucceeded)
				{
					await this._messageDialogService.ShowAsync(result.GetFailedCause(this._resourceLoader));
					return;
				}

				//ローカルストレージにデータを登録
				await this._currentNote.FetchNoteAsync(this._userSession.IsLoggedIn, trialSiteName, this._userSession, entries => entries.UpdateCoursesAsync(value: this._userSession.Value.Courses));

				//教室に行くボタンを点灯させるメッセージ
				this._currentNote.NotifyShiftUsedCourse();

				this.TrySuccessButtonAsync();
			}
		}
	}
}
