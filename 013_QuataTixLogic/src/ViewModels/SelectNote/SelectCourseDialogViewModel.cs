/*
 * Runs a multi-page course picker shown as a dialog. Each navigation step builds a fresh list view
 * model, puts it in one of two alternating slots exposed as Content1 and Content2, and then
 * updates the current page index. The list view models get callbacks into this class
 * (ShowOtherCoursesAsync, ShowArchiveYearsAsync, SelectCourseAsync and others), so they drive
 * forward navigation while GoBackCommand drives going back. Picking a course asks for confirmation
 * and, on OK, submits it as the dialog result. The commands and list view models share one
 * ProcessState, and both slots and the session are cleared when the dialog is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Logging.StoreApps;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Models.Local.Primitives;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.SelectNote.Course;
using QuataTix.Logic.Views;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote
{
	public class SelectCourseDialogViewModel : DialogSource<LocalCourseView>, IListPageNavigationDialogViewModel
	{
		/// <summary>
		/// The pages of the navigation. PageIndexToStackDepth maps each page to a depth, which sets
		/// both StackDepth and the content slot the page uses.
		/// </summary>
		private enum PageIndex : int
		{
			OwnCourseList,
			OtherCourseList,
			ArchiveYearList,
			ArchiveOwnCourseList,
			ArchiveOtherCourseList,
		}

		private readonly IResourceLoader _resourceLoader;
		private readonly ISafeCommandFactory _safeCommandFactory;
		private readonly IMessageDialogService _messageDialogService;
		private readonly IViewSwitch _viewSwitch;
		private IUserSession _userSession;
		private PageIndex _index = PageIndex.OwnCourseList;
		/// <summary>
		/// Two slots, so consecutive depths alternate between them: depths 1 and 3 use slot 0 and
		/// depths 2 and 4 use slot 1. The page being left stays in its slot while the new page
		/// fills the other.
		/// </summary>
		private readonly IListPageContentViewModel[] _doubleBufferedContents = new IListPageContentViewModel[ 2 ];
		private readonly IAsyncCommand _goBackCommand;

		/// <summary>
		/// OtherCourseList and ArchiveYearList both map to depth 2, so they share a slot and
		/// replace each other. Unknown values fall back to depth 1.
		/// </summary>
		private static int PageIndexToStackDepth( PageIndex pageIndex )
		{
			switch( pageIndex )
			{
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

		public SelectCourseDialogViewModel( IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService,
			IViewSwitch viewSwitch )
		{
			this._resourceLoader = resourceLoader;
			this._safeCommandFactory = safeCommandFactory;
			this._messageDialogService = messageDialogService;
			this._viewSwitch = viewSwitch;

			this.ProcessState = new ProcessState();
			// Going back is allowed only while CanGoBack holds. The Index setter calls
			// RaiseCanExecuteChanged, so the command's enabled state follows navigation.
			this._goBackCommand = safeCommandFactory.FromAsyncHandler( this.ProcessState, this.GoBackAsync, () => this.CanGoBack );
			// Cancel runs through the same ProcessState as the other commands.
			this.CancelCommand = safeCommandFactory.FromSyncHandler( this.ProcessState, base.Cancel );
		}

		public async Task<DialogResult<LocalCourseView>> ShowSelectDialogAsync( IUserSession userSession )
		{
			// The session is stored before the first page is built, because every list view model
			// takes _userSession in its constructor. The cancellation token is not used.
			Func<CancellationToken, Task> initializeAsync = async c =>
			{
				this._userSession = userSession;
				await this.ShowOwnCoursesAsync();
			};

			return await base.ShowDialogAsync( initializeAsync );
		}

		public ProcessState ProcessState { get; }

		private PageIndex Index
		{
			get
			{
				return this._index;
			}
			set
			{
				// Setting the same page again raises nothing. SetContentAsync still announces the
				// slot change.
				if( this._index == value ) return;

				this._index = value;
				base.OnPropertyChanged( nameof( this.StackDepth ) );
				base.OnPropertyChanged( nameof( this.CanGoBack ) );
				this._goBackCommand.RaiseCanExecuteChanged();
			}
		}

		public int StackDepth
		{
			get
			{
				return PageIndexToStackDepth( this.Index );
			}
		}

		/// <summary>
		/// Each case rebuilds the parent page from scratch instead of reusing the kept instance.
		/// OwnCourseList has no case, which matches CanGoBack being false there.
		/// </summary>
		private async Task GoBackAsync()
		{
			switch( this.Index )
			{
				case PageIndex.OtherCourseList:
				case PageIndex.ArchiveYearList:
					await this.ShowOwnCoursesAsync();
					break;

				case PageIndex.ArchiveOwnCourseList:
					await this.ShowArchiveYearsAsync();
					break;

				case PageIndex.ArchiveOtherCourseList:
					// Year has to be read before navigating, because FrontContent depends on Index
					// and this cast holds only while the archive-other page is current.
					var vm = (ArchiveOtherCourseListViewViewModel)this.FrontContent;
					await this.ShowArchiveOwnCoursesAsync( vm.Year );
					break;
			}
		}

		public bool CanGoBack
		{
			get
			{
				return this.Index != PageIndex.OwnCourseList;
			}
		}

		public ICommand GoBackCommand
		{
			get
			{
				return this._goBackCommand;
			}
		}

		public ICommand CancelCommand { get; }

		protected override async Task OnReleaseDialogAsync()
		{
			// Uses asynchronous disposal when it is available and falls back to IDisposable. An
			// empty slot passes through both as-casts and nothing is disposed.
			for( var i = 0; i < this._doubleBufferedContents.Length; i++ )
			{
				var vm = this._doubleBufferedContents[ i ];
				var disposable = vm as IAsyncDisposable;
				if( disposable != null ) await disposable.DisposeAsync();
				else( vm as IDisposable )?.Dispose();

				this._doubleBufferedContents[ i ] = null;
			}

			this._userSession = null;
		}

		private int GetBufferIndex( int stackDepth )
		{
			// Example: depth 1 gives (1+1)%2 = 0 and depth 4 gives (4+1)%2 = 1. So slot 0 backs
			// Content1 for odd depths and slot 1 backs Content2 for even depths.
			return ( stackDepth + 1 ) % 2;
		}

		private async Task SetContentAsync( PageIndex index, IListPageContentViewModel value )
		{
			var depth = PageIndexToStackDepth( index );
			var i = this.GetBufferIndex( depth );

			// Whatever was last shown at this slot's parity is disposed before it is replaced. For
			// example, going back from depth 4 to depth 3 disposes the old depth-3 page and stores
			// a new one, while the depth-4 page stays in slot 1 until it is overwritten.
			var previous = this._doubleBufferedContents[ i ];
			var disposable = previous as IAsyncDisposable;
			if( disposable != null ) await disposable.DisposeAsync();
			else( previous as IDisposable )?.Dispose();

			this._doubleBufferedContents[ i ] = value;
			this.OnPropertyChanged( i == 0 ? nameof( this.Content1 ) : nameof( this.Content2 ) );
		}

		private async Task ShowOwnCoursesAsync()
		{
			var viewModel = new Course.OwnCourseListViewViewModel( this._resourceLoader, this._messageDialogService, this._safeCommandFactory, this.ProcessState,
				this._viewSwitch.ShowProgressRingState, this._userSession, CurrentNoteProxy.NotOpened, this.SelectCourseAsync,
				this.ShowOtherCoursesAsync, this.ShowArchiveYearsAsync, () => Task.FromResult( false ), () => Task.FromResult( false ),
				isCourseOnly: true, title: this._resourceLoader.GetString( "Code_SelectNoteDestination" ) );
			// Content is replaced before Index changes, so the StackDepth and CanGoBack
			// notifications come after the new page is in its slot.
			await this.SetContentAsync( PageIndex.OwnCourseList, viewModel );
			this.Index = PageIndex.OwnCourseList;
		}

		private async Task ShowOtherCoursesAsync()
		{
			var viewModel = new Course.OtherCourseListViewViewModel( this._resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession,
				CurrentNoteProxy.NotOpened, this.SelectCourseAsync, isCourseOnly: true );
			await this.SetContentAsync( PageIndex.OtherCourseList, viewModel );
			this.Index = PageIndex.OtherCourseList;
		}

		private async Task ShowArchiveYearsAsync()
		{
			var viewModel = new ArchiveYearListViewViewModel( this._resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession,
				CurrentNoteProxy.NotOpened, this.ShowArchiveOwnCoursesAsync );
			await this.SetContentAsync( PageIndex.ArchiveYearList, viewModel );
			this.Index = PageIndex.ArchiveYearList;
		}

		private async Task ShowArchiveOwnCoursesAsync( string year )
		{
			var viewModel = new ArchiveOwnCourseListViewViewModel( this._resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession,
				CurrentNoteProxy.NotOpened, this.SelectCourseAsync, this.ShowArchiveOtherCoursesAsync, year, isCourseOnly: true );
			await this.SetContentAsync( PageIndex.ArchiveOwnCourseList, viewModel );
			this.Index = PageIndex.ArchiveOwnCourseList;
		}

		private async Task ShowArchiveOtherCoursesAsync( string year )
		{
			var viewModel = new ArchiveOtherCourseListViewViewModel( this._resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession,
				CurrentNoteProxy.NotOpened, this.SelectCourseAsync, year, isCourseOnly: true );
			await this.SetContentAsync( PageIndex.ArchiveOtherCourseList, viewModel );
			this.Index = PageIndex.ArchiveOtherCourseList;
		}

		private async Task SelectCourseAsync( LocalCourseView course )
		{
			var commands = new List<DialogCommand>
			{
				new DialogCommand { Id = false, Label = this._resourceLoader.GetString( "Code_Cancel" ), CommandType = DialogCommandType.Cancel, },
				new DialogCommand { Id = true, Label = this._resourceLoader.GetString( "Code_Ok" ), },
			};

			// An empty LocalCourseId marks the free course, which gets a fixed resource title.
			// Other courses show the group and subject names separated by a space.
			var title = course.LocalCourseId == Guid.Empty
				? this._resourceLoader.GetString( "Code_FreeCourse" )
				: string.Format( "{0} {1}", course.UserGroupName, course.SubjectName );

			var message = this._resourceLoader.GetString( "Code_ConfirmCopyNotesMessage" );

			var result = await this._messageDialogService.ShowAsync( message, title, commands );
			// Id false is Cancel and Id true is OK. A null result and false both leave the dialog
			// open on the current page; only true submits.
			switch( (bool?)result )
			{
				case null:
				case false:
					return;
			}

			base.Submit( course );
		}

		public IPageContentViewModel Content1 => this._doubleBufferedContents[ 0 ];
		public IPageContentViewModel Content2 => this._doubleBufferedContents[ 1 ];

		/// <summary>
		/// The current page's view model, found with the same depth-to-slot mapping that
		/// SetContentAsync uses.
		/// </summary>
		private object FrontContent
		{
			get
			{
				var depth = PageIndexToStackDepth( this.Index );

				var i = this.GetBufferIndex( depth );

				return this._doubleBufferedContents[ i ];
			}
		}
	}
}
