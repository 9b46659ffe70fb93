/*
 * Runs a course-picking dialog that moves through up to five list pages: the user's own courses,
 * other courses, archive years, and the user's own and other courses within one year. Each page
 * view model is built here and given callbacks into this class, so the pages drive forward
 * navigation, while the go-back command follows a fixed reverse path. Pages are held in two slots
 * chosen by stack depth, so the current page and the one next to it can exist together as Content1
 * and Content2. Choosing a course asks for confirmation before the course is passed to Submit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.UI;
using Prism.Windows.AppModel;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Views;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.SelectNote.Course;

namespace QuataTix.ViewModels.SelectNote {
	/// <summary>
	/// 講義選択ダイアログ
	/// ListPageNavigationViewを含む
	/// </summary>
	public class SelectCourseDialogViewModel
		: DialogSource<LocalCourseView>
		, IListPageNavigationDialogViewModel
	{
		readonly IResourceLoader _resourceLoader;
		readonly ISafeCommandFactory _safeCommandFactory;
		readonly IMessageDialogService _messageDialogService;
		readonly IViewSwitch _viewSwitch;

		/// <summary>
		/// Set when the dialog is shown and cleared on release; every page view model built in
		/// between receives it.
		/// </summary>
		IUserSession _userSession;


		enum PageIndex {

			// ユーザーが所属する講義一覧
			OwnCourseList,

			// 教科一覧
			OtherCourseList,

			// 年度一覧
			ArchiveYearList,

			// 年度別 ユーザーが所属する講義一覧
			ArchiveOwnCourseList,

			// 年度別 ユーザーが所属していない講義一覧
			ArchiveOtherCourseList,
		}


		/// <summary>
		/// Gives each page its depth in the navigation stack. The archive course pages sit one and
		/// two levels below the year list, and any unknown value falls back to the top level.
		/// </summary>
		static int PageIndexToStackDepth(PageIndex pageIndex) {

			switch (pageIndex) {
				case PageIndex.OwnCourseList:
					return 1;

				case PageIndex.OtherCourseList:
					return 2;

				case PageIndex.ArchiveYearList:
					return 2;

				case PageIndex.ArchiveOwnCourseList:
					return 3;

				case PageIndex.ArchiveOtherCourseList:
					return 4;

				default:
					return 1;
			}
		}


		PageIndex _index;
		/// <summary>
		/// Two page slots: a page at depth d goes into slot (d + 1) % 2. Depths 1 and 3 share slot
		/// 0, and depths 2 and 4 share slot 1, so moving one level up or down replaces the slot the
		/// current page is not in.
		/// </summary>
		readonly IListPageContentViewModel[] _doubleBufferedContents
			= new IListPageContentViewModel[2];


		public SelectCourseDialogViewModel(
			IResourceLoader resourceLoader
			, ISafeCommandFactory safeCommandFactory
			, IMessageDialogService messageDialogService
			, IViewSwitch viewSwitch) {

			_resourceLoader = resourceLoader;
			_safeCommandFactory = safeCommandFactory;
			_messageDialogService = messageDialogService;
			_viewSwitch = viewSwitch;

			// One ProcessState is passed to both commands and to every page view model built
			// below.
			ProcessState = new DravoNia.Foundation.ProcessState();

			_goBackCommand = safeCommandFactory.FromAsyncHandler(
				ProcessState
				, GoBackAsync
				, () => CanGoBack);

			CancelCommand = safeCommandFactory.FromSyncHandler(
				ProcessState
				, Cancel);

		}


		public async Task<DialogResult<LocalCourseView>> ShowSelectDialogAsync( IUserSession userSession) {

			return await ShowDialogAsync(async (canelToken) => {

				// Stored before the first page is built, because the page constructors read
				// _userSession.
				_userSession = userSession;

				await ShowOwnCoursesAsync();
			});
		}


		/// <summary>
		/// Disposes both slots, awaiting DisposeAsync where a page supports it and otherwise using
		/// IDisposable. An empty slot is passed over, because both casts yield null.
		/// </summary>
		protected override async Task OnReleaseDialogAsync() {

			for (int i = 0; i < _doubleBufferedContents.Length; ++i) {

				var content = _doubleBufferedContents[i];

				var asyncDisposable = content as DravoNia.Foundation.IAsyncDisposable;

				if (asyncDisposable != null) {
					await asyncDisposable.DisposeAsync();
				}
				else {
					(content as IDisposable)?.Dispose();
				}

				_doubleBufferedContents[i] = null;
				content = null;
			}

			_userSession = null;
		}


		public DravoNia.Foundation.ProcessState ProcessState { get; }


		PageIndex Index {
			get { return _index; }
			set {
				// Setting the same page again returns here, so no change notifications are raised.
				if (_index == value) { return; }

				_index = value;

				// StackDepth and CanGoBack are derived from Index, so bindings and the go-back
				// command are told to read them again.
				OnPropertyChanged(nameof(StackDepth));
				OnPropertyChanged(nameof(CanGoBack));
				_goBackCommand.RaiseCanExecuteChanged();
			}
		}


		public int StackDepth { get { return PageIndexToStackDepth(Index); } }


		/// <summary>
		/// Returns to the page one level up. On the top page nothing happens, which matches
		/// CanGoBack being false there.
		/// </summary>
		async Task GoBackAsync() {

			switch (Index) {

				case PageIndex.ArchiveYearList:
					await ShowOwnCoursesAsync();
					break;

				case PageIndex.ArchiveOwnCourseList:
					await ShowArchiveYearsAsync();
					break;

				case PageIndex.ArchiveOtherCourseList: {
					// The year is read from the page being left, so Index must still be at depth
					// 4. In that state FrontContent resolves to slot 1, which holds this page.
					var viewModel = (ArchiveOtherCourseListViewViewModel)FrontContent;
					await ShowArchiveOwnCoursesAsync(viewModel.Year);
				} break;

				case PageIndex.OtherCourseList:
					await ShowOwnCoursesAsync();
					break;

				default:
					break;
			}
		}


		public bool CanGoBack {
			get { return Index != PageIndex.OwnCourseList; }
		}


		readonly IAsyncCommand _goBackCommand;
		public ICommand GoBackCommand { get { return _goBackCommand; } }


		public ICommand CancelCommand { get; }


		int GetBufferIndex(int stackDepth) {
			// Example: depth 3 gives (3 + 1) % 2 = 0, which is exposed as Content1.
			return (stackDepth + 1) % 2;
		}


		/// <summary>
		/// Disposes whatever page already holds the target slot, stores the new page and raises the
		/// matching Content property. It does not change Index; each caller sets Index afterwards.
		/// </summary>
		async Task SetContentAsync( PageIndex index, IListPageContentViewModel value) {

			int stackDepth = PageIndexToStackDepth(index);

			int bufferIndex = GetBufferIndex(stackDepth);

			var content = _doubleBufferedContents[bufferIndex];

			var asyncDisposable = content as DravoNia.Foundation.IAsyncDisposable;

			if (asyncDisposable != null) {
				await asyncDisposable.DisposeAsync();
			}
			else {
				(content as IDisposable)?.Dispose();
			}

			_doubleBufferedContents[bufferIndex] = value;

			OnPropertyChanged(bufferIndex == 0 ? nameof(Content1) : nameof(Content2));
		}


		async Task ShowOwnCoursesAsync() {

			// The page receives callbacks for selecting a course, opening other courses and
			// opening the archive years, which is how forward navigation reaches this class.
			var viewModel = new OwnCourseListViewViewModel(
				_resourceLoader
				, _messageDialogService
				, _safeCommandFactory
				, ProcessState
				, _viewSwitch.ShowProgressRingState
				, _userSession
				, CurrentNoteProxy.NotOpened
				, SelectCourseAsync
				, ShowOtherCoursesAsync
				, ShowArchiveYearsAsync
				, () => Task.FromResult(false)
				, () => Task.FromResult(false)
				, true
				, _resourceLoader.GetString("Code_SelectNoteDestination"));

			await SetContentAsync(PageIndex.OwnCourseList, viewModel);

			// Index is set only after the new page is in its slot, so the depth and the back
			// button change only once the page exists.
			Index = PageIndex.OwnCourseList;
		}


		async Task ShowOtherCoursesAsync() {

			var viewModel = new OtherCourseListViewViewModel(
				_resourceLoader
				, _safeCommandFactory
				, ProcessState
				, _userSession
				, CurrentNoteProxy.NotOpened
				, SelectCourseAsync
				, true);

			await SetContentAsync(PageIndex.OtherCourseList, viewModel);

			Index = PageIndex.OtherCourseList;
		}


		async Task ShowArchiveYearsAsync() {

			var viewModel = new ArchiveYearListViewViewModel(
				_resourceLoader
				, _safeCommandFactory
				, ProcessState
				, _userSession
				, CurrentNoteProxy.NotOpened
				, ShowArchiveOwnCoursesAsync);


			await SetContentAsync(PageIndex.ArchiveYearList, viewModel);

			Index = PageIndex.ArchiveYearList;
		}


		async Task ShowArchiveOwnCoursesAsync( string year) {

			var viewModel = new ArchiveOwnCourseListViewViewModel(
				_resourceLoader
				, _safeCommandFactory
				, ProcessState
				, _userSession
				, CurrentNoteProxy.NotOpened
				, SelectCourseAsync
				, ShowArchiveOtherCoursesAsync
				, year
				, true);

			await SetContentAsync(PageIndex.ArchiveOwnCourseList, viewModel);

			Index = PageIndex.ArchiveOwnCourseList;
		}


		async Task ShowArchiveOtherCoursesAsync( string year) {

			var viewModel = new ArchiveOtherCourseListViewViewModel(
				_resourceLoader
				, _safeCommandFactory
				, ProcessState
				, _userSession
				, CurrentNoteProxy.NotOpened
				, SelectCourseAsync
				, year
				, true);

			await SetContentAsync(PageIndex.ArchiveOtherCourseList, viewModel);

			Index = PageIndex.ArchiveOtherCourseList;
		}


		async Task SelectCourseAsync( LocalCourseView course) {

			// The Id of each button is what the message dialog returns: false for Cancel and true
			// for OK.
			var commands = new List<DialogCommand> {
				new DialogCommand { Id = false, Label= _resourceLoader.GetString("Code_Cancel"), CommandType = DialogCommandType.Cancel },
				new DialogCommand { Id = true, Label = _resourceLoader.GetString("Code_Ok") }
			};

			// A course with an empty LocalCourseId is captioned as the free course; any other
			// course shows its group and subject names.
			var caption = course.LocalCourseId == Guid.Empty
									? _resourceLoader.GetString("Code_FreeCourse")
									: string.Format("{0} {1}", course.UserGroupName, course.SubjectName);

			var text =_resourceLoader.GetString("Code_ConfirmCopyNotesMessage");

			var result = await _messageDialogService.ShowAsync(text, caption, commands);

			var copyNotes = result as bool?;

			// Only the OK button's true submits the course. Cancel or any non-boolean result
			// returns without submitting, and the current page stays in place.
			if(copyNotes == true) {
				Submit(course);
			}
		}


		public IPageContentViewModel Content1 { get { return _doubleBufferedContents[0]; } }


		public IPageContentViewModel Content2 { get { return _doubleBufferedContents[1]; } }


		/// <summary>
		/// The page now on screen, found from the slot for the current Index's depth.
		/// </summary>
		object FrontContent {
			get {
				int bufferIndex = GetBufferIndex(StackDepth);
				return _doubleBufferedContents[bufferIndex];
			}
		}

	}
}
