/*
 * Presents the user's own courses as a titled list for course selection. It creates the empty flag
 * and loading state itself and hands both, along with the caller's services and callbacks, to an
 * OwnCourseGroupCollection, which it then exposes as CourseGroups. Disposing this view model
 * disposes that collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.SelectNote.Course;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed class OwnCourseListViewViewModel : ICourseListViewViewModel, IDisposable
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly OwnCourseGroupCollection _courseGroups;
		private readonly BooleanViewModel _isEmpty;
		private readonly ProcessState _loadingState;

		public OwnCourseListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, Action showOtherCourseAction, bool isCourseOnly)
		{
			_resourceLoader = resourceLoader;
			// The empty flag and loading state are created before the collection because its
			// constructor receives these same instances, LoadingState being read through its
			// property.
			_isEmpty = new BooleanViewModel();
			_loadingState = new ProcessState();
			_courseGroups = new OwnCourseGroupCollection(resourceLoader: resourceLoader,
													    safeCommandFactory: safeCommandFactory,
                                                        loadingState:LoadingState,
													    processState: processState,
														isEmpty: _isEmpty,
													    userSession: userSession,
													    currentNote: currentNote,
													    selectFunc: selectFunc,
													    showOtherCourseAction: showOtherCourseAction,
                                                        isCourseOnly:isCourseOnly);
		}

		public IReadOnlyList<ICourseGroupViewModel> CourseGroups
		{
			get { return _courseGroups; }
		}

		public string Title
		{
			// Looked up from resources on each read rather than stored.
			get { return _resourceLoader.GetString("Code_Courses"); }
		}

		public BooleanViewModel IsEmpty
		{
			get { return _isEmpty; }
		}

        public ProcessState LoadingState
		{
			get { return _loadingState; }
		}

		public void Dispose()
		{
			_courseGroups.Dispose();
		}
	}
}
