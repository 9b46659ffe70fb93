using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.Generic;

namespace QuataTix.ViewModels.SelectNote.Course
{
    /// <summary>
    /// 授業一覧のインターフェイスを表現するインターフェイス
    /// </summary>
    public interface ICourseListViewViewModel
    {
        #region Properties

        /// <summary>
        /// 分類された授業一覧
        /// </summary>
        IReadOnlyList<ICourseGroupViewModel> CourseGroups { get; }

        /// <summary>
        /// 読み込み状態
        /// </summary>
        ProcessState LoadingState { get; }

        /// <summary>
        /// ページタイトル
        /// </summary>
        string Title { get; }

        /// <summary>
        /// ページサブタイトル
        /// </summary>
        string Subtitle { get; }

        /// <summary>
        /// 授業が 1 つもない場合 True となる値
        /// </summary>
        BooleanViewModel IsEmpty { get; }

        #endregion
    }
}
