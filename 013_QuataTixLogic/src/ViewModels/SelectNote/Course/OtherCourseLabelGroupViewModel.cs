/*
 * Builds a course group that holds exactly one entry, an OtherCourseLabelViewModel, and exposes it
 * through ICourseGroupViewModel with an empty title. The constructor hands its services to that
 * single item and adapts the plain navigate action into the Task-returning form the item expects.
 * The list is filled once, at construction.
 */
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.UI.Commands;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    /// <summary>
    /// 「その他ノート」カテゴリ用のViewModel。
    /// </summary>
    public sealed class OtherCourseLabelGroupViewModel : ICourseGroupViewModel
    {
        #region 非公開フィールド

        // データソース：ノート群
        readonly List<ICourseViewModel> _courses;

        #endregion // 非公開フィールド

        #region 公開メソッド

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public OtherCourseLabelGroupViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            Action navigateAction)
        {
            // ノート群用のViewModelをまとめて生成
            OtherCourseLabelViewModel otherItemsItem = new OtherCourseLabelViewModel(
                resourceLoader,
                safeCommandFactory,
                processState,
                currentNote,
                () => { navigateAction(); return Task.FromResult(true); },
                new BooleanViewModel());
            // Nothing in this class changes the list after this line, so Courses holds one item.
            _courses = new List<ICourseViewModel> { otherItemsItem };
        }

        /// <summary>
        /// タイトル文字列。
        /// </summary>
        public string Title
        {
            get
            {
                // Empty rather than null, so code reading the title needs no null check.
                return string.Empty;
            }
        }

        /// <summary>
        /// ノートのViewModelのリスト。
        /// </summary>
        public IReadOnlyCollection<ICourseViewModel> Courses
        {
            get
            {
                // The list is returned as a read-only collection view, not copied.
                return _courses;
            }
        }
        #endregion // 公開メソッド

    }
}
