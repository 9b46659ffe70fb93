/*
 * Builds the list groups used for selecting a course: groups of courses, the labels for other and
 * archived courses, the out-of-class entry, archive years, and the add-course or join-group
 * command. Each method wraps its items in a ListItemGroupViewModel and passes the same command
 * factory, ProcessState and selection state into every item it creates. This lets the items of one
 * list share one processing state. The user's role decides which items appear in two of the
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    /// <summary>類コースグループビューモデルを作成する機能を提供します。</summary>
    public static class CourseGroupViewModelFactory
    {
        /// <summary>コースグループビューモデルを作成します。</summary>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="courseGroup">コースグループの表示モデル。</param>
        /// <param name="currentNote">参照中のノート。</param>
        /// <param name="selectFunc">コース選択時の制御関数。</param>
        /// <param name="hasNext">更に後続のデータが存在するか。</param>
        /// <returns>ビューモデル。</returns>
        public static IListItemGroupViewModel CreateCourseGroupViewModel(ISafeCommandFactory safeCommandFactory, ProcessState processState, LocalCourseGroupView courseGroup, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext, IBooleanViewModel isSelecting, IChangedEventSource changedEventSource)
        {
            // When the group has no course list, the result is a group with only its header and no
            // items. Otherwise there is one CourseViewModel per course, in the order given.
            if (courseGroup.Courses != null)
            {
                // Every item gets the group's GroupBy, so all courses in a group label themselves
                // by the same field, and every item gets the same hasNext value. The List
                // constructor enumerates the Select at once, so the items are built here and not
                // lazily.
                return ListItemGroupViewModel.Create(
                courseGroup.Header,
                    new List<IListItemViewModel>(
                        courseGroup.Courses.Select(entry =>
                            new CourseViewModel(safeCommandFactory, processState, courseGroup.GroupBy, entry, currentNote, selectFunc, hasNext, isSelecting, changedEventSource))));
            }
            return ListItemGroupViewModel.Create(courseGroup.Header);
        }

        /// <summary>他のコースのコースグループビューモデルを作成します。</summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="currentNote">参照中のノート。</param>
        /// <param name="showOtherCourseAction">他のコース表示時のコールバック。</param>
        /// <param name="showArchiveCourseAction">アーカイブされたコースを表示時のコールバック。</param>
        /// <param name="role">ユーザーの役割。</param>
        /// <returns>ビューモデル。</returns>
        public static IListItemGroupViewModel CreateOtherCourseGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<Task> showOtherCourseAction, Func<Task> showArchiveCourseAction, Role role, IBooleanViewModel isSelecting)
        {
            // This group starts empty and is filled with AddItem, unlike the other methods, which
            // pass a ready list to Create.
            var viewmodel = new ListItemGroupViewModel();
            // Teachers get the other-course label first and the archive label second. Any other
            // role gets only the archive label, and showOtherCourseAction is then not used.
            if (role == Role.Teacher)
            {
                viewmodel.AddItem(
                    new OtherCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, showOtherCourseAction, isSelecting));
            }
            viewmodel.AddItem(
                    new ArchiveCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, showArchiveCourseAction, isSelecting));
            return viewmodel;
        }

        /// <summary>授業外ビューモデルを作成します。</summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="currentNote">参照中のノート。</param>
        /// <param name="selectFunc">コース選択時の制御関数。</param>
        /// <param name="hasNext">更に後続のデータが存在するか。</param>
        /// <returns>ビューモデル。</returns>
        public static IListItemGroupViewModel CreateFreeCourseGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext, IBooleanViewModel isSelecting)
        {
            // Always a group of exactly one item. selectFunc and hasNext go to that label
            // unchanged.
            return ListItemGroupViewModel.Create(new List<IListItemViewModel>
            {
                new FreeCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, selectFunc, hasNext, isSelecting),
            });
        }

        /// <summary>アーカイブされた年度ビューモデルを作成します。</summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="currentNote">参照中のノート。</param>
        /// <param name="years">有効年度のリスト。</param>
        /// <param name="navigateFunc">ナビゲートするファンクション。</param>
        /// <returns>ビューモデル。</returns>
        public static IListItemGroupViewModel CreateArchiveYearGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, IEnumerable<string> years, Func<string, Task> navigateFunc)
        {
            // Creates one ArchiveYearViewModel per year, in the order of the sequence, all sharing
            // navigateFunc. An empty sequence gives an empty group, and a null one throws from
            // Select. ToList builds the items immediately.
            return ListItemGroupViewModel.Create(years.Select<string, IListItemViewModel>(year => new ArchiveYearViewModel(resourceLoader, safeCommandFactory, processState, currentNote, year, navigateFunc)).ToList());
        }

        /// <summary>アーカイブされた年度ビューモデルを作成します。</summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="currentNote">参照中のノート。</param>
        /// <param name="year">見るべき年度。</param>
        /// <param name="navigateFunc">ナビゲートするファンクション。</param>
        /// <returns>ビューモデル。</returns>
        public static IListItemGroupViewModel CreateArchiveOtherCourseLabelGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, string year, Func<string, Task> navigateFunc)
        {
            // A one-item group; the label receives the year and navigateFunc as given.
            return ListItemGroupViewModel.Create(new List<IListItemViewModel>
            {
                new ArchiveOtherCourseLabelViewModel(resourceLoader, safeCommandFactory, processState, currentNote, year, navigateFunc),
            });
        }

        /// <summary>コース追加系ビューモデルを作成します。</summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="addCourseAsync">コース追加を行うファンクションです。</param>
        /// <param name="joinUserGroupAsync">授業グループ追加を行うファンクションです。</param>
        /// <param name="role">ユーザーの権限。</param>
        /// <returns>ビューモデル。</returns>
        public static IListItemGroupViewModel CreateCouserExtensionGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, Func<Task> addCourseAsync, Func<Task> joinUserGroupAsync, Role role, IBooleanViewModel isSelecting)
        {
            // The role picks exactly one command: teachers get add course, and every other role
            // gets join user group. Only the matching function is passed on, so the other one is
            // not used for that role.
            if (role == Role.Teacher)
            {
                return ListItemGroupViewModel.Create(new List<IListItemViewModel>
                {
                    new AddCourseCommandViewModel(resourceLoader, safeCommandFactory, processState, addCourseAsync, isSelecting),
                });
            }

            // Reached for any role other than Teacher.
            return ListItemGroupViewModel.Create(new List<IListItemViewModel>
            {
                new JoinUserGroupCommandViewModel(resourceLoader, safeCommandFactory, processState, joinUserGroupAsync, isSelecting),
            });
        }
    }
}
