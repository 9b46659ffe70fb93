/*
 * Supplies fixed sample values for the course selection dialog: one ProcessState, a back flag set
 * to true, a stack depth of 1 and two independent sample course lists. Each property has a private
 * setter, so these values stay as the constructor leaves them.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.SelectNote.Course;

namespace QuataTix.DesignViewModels.Controls
{
    /// <summary>
    /// コース選択ダイアログビューのデザイン用ビューモデル
    /// </summary>
    public sealed class SelectCourseDialogDesignViewModel : ISelectCourseDialogViewModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectCourseDialogDesignViewModel()
        {
            // This ProcessState belongs to the dialog and is not shared with the content lists,
            // which each create their own loading state.
            ProcessState = new ProcessState();

            CanGoBack = true;
            // Content1 and Content2 each get a separate CourseListViewDesignViewModel, so each
            // holds its own nine sample courses rather than sharing one instance.
            Content1 = new CourseListViewDesignViewModel();
            Content2 = new CourseListViewDesignViewModel();
            StackDepth = 1;
        }

        /// <summary>
        /// 処理状態
        /// </summary>
        public ProcessState ProcessState { get; private set; }

        /// <summary>
        /// スタック深さ
        /// </summary>
        public int StackDepth { get; private set; }

        /// <summary>
        /// 戻れる場合はtrue
        /// </summary>
        public bool CanGoBack { get; private set; }

        /// <summary>
        /// 戻るコマンド
        /// </summary>
        public IAsyncCommand GoBackCommand { get; private set; }

        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        public ISyncCommand CancelCommand { get; private set; }

        /// <summary>
        /// コンテンツ
        /// </summary>
        public ICourseListViewViewModel Content1 { get; private set; }

        /// <summary>
        /// コンテンツ
        /// </summary>
        public ICourseListViewViewModel Content2 { get; private set; }
    }
}
