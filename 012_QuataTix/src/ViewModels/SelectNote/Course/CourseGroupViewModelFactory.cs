/*
 * Static helpers that assemble ListItemGroupViewModel groups for the course selection lists. Each
 * helper wraps item view models: courses from a local group, free-course, other-course and archive
 * labels, archive years, or an add-course or join-group command. Every item in a group receives
 * the same command factory, process state and callbacks. The caller's Role decides which label and
 * command items appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
	/// <summary>
	/// 講義グループの ViewModel のコレクションを生成するためのファクトリを提供します。
	/// </summary>
	public static class CourseGroupViewModelFactory
	{
		/// <summary>
		/// 通常講義グループの ViewModel のコレクションを生成します。
		/// </summary>
		public static IListItemGroupViewModel CreateCourseGroupViewModel(ISafeCommandFactory safeCommandFactory, ProcessState processState, LocalCourseGroupView courseGroup, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext, IChangedEventSource changedEventSource)
		{
			// A group with null Courses still yields a group, created with only its header and no
			// items.
			if (courseGroup.Courses != null)
			{
				return ListItemGroupViewModel.Create(
					courseGroup.Header,
					new List<IListItemViewModel>(
						courseGroup.Courses.Select((entry) =>
						{
							// Every course in the group shares the group's GroupBy value, hasNext,
							// changedEventSource and selectFunc. GroupBy decides each row's
							// displayed text in CourseViewModel.
							return new CourseViewModel(safeCommandFactory, processState, courseGroup.GroupBy, entry, currentNote, selectFunc, hasNext, changedEventSource);
						})));
			}
			else
			{
				return ListItemGroupViewModel.Create(courseGroup.Header);
			}
		}

		/// <summary>
		/// その他講義、アーカイブコマンドのグループの ViewModel を生成します。
		/// </summary>
		public static IListItemGroupViewModel CreateOtherCourseGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<Task> showOtherCourseAction, Func<Task> showArchiveCourseAction, Role role)
		{
			ListItemGroupViewModel group = new ListItemGroupViewModel();

			// The other-course label is added only for Role.Teacher.
			if (role == Role.Teacher)
			{
				group.AddItem(new OtherCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, showOtherCourseAction));
			}
			// The archive label is added for every role, after the optional other-course label.
			// For a teacher the group holds two items, otherwise one.
			group.AddItem(new ArchiveCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, showArchiveCourseAction));

			return group;
		}

		/// <summary>
		/// フリー講義グループの ViewModel を生成します。
		/// </summary>
		public static IListItemGroupViewModel CreateFreeCourseGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext)
		{
			// Always a single-item group holding one FreeCourseLabelViewModel.
			return ListItemGroupViewModel.Create(new List<IListItemViewModel>()
			{
				new FreeCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, selectFunc, hasNext)
			});
		}

		public static IListItemGroupViewModel CreateArchiveYearGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, IEnumerable<string> years, Func<string, Task> navigateFunc)
		{
			// One ArchiveYearViewModel per year, in the order of the input sequence. ToList
			// enumerates the years once, so the rows are created here. An empty sequence yields an
			// empty group.
			return ListItemGroupViewModel.Create(years.Select<string, IListItemViewModel>((year) => new ArchiveYearViewModel(resourceLoader, safeCommandFactory, processState, currentNote, year, navigateFunc)).ToList());
		}

		public static IListItemGroupViewModel CreateArchiveOtherCourseLabelGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, string year, Func<string, Task> navigateFunc)
		{
			// A single-item group around one label for the given year.
			return ListItemGroupViewModel.Create(new List<IListItemViewModel>()
			{
				new ArchiveOtherCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, year, navigateFunc)
			});
		}

		public static IListItemGroupViewModel CreateCouserExtensionGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, Func<Task> addCourseAsync, Func<Task> joinUserGroupAsync, Role role)
		{
			// Teachers get an add-course command. Every other role gets a join-user-group command,
			// so the group always has exactly one item.
			if (role == Role.Teacher)
			{
				return ListItemGroupViewModel.Create(new List<IListItemViewModel>()
				{
					new AddCourseCommandViewModel(resourceLoader, safeCommandFactory, processState, addCourseAsync)
				});
			}
			else
			{
				return ListItemGroupViewModel.Create(new List<IListItemViewModel>()
				{
					new JoinUserGroupCommandViewModel(resourceLoader, safeCommandFactory, processState, joinUserGroupAsync)
				});
			}
		}
	}
}
