using DravoNia.UI;
using System.Collections.Generic;

namespace QuataTix.ViewModels.SelectNote.Course
{
    /// <summary>
    /// <see cref="ICourseViewModel"/> のコレクションを分類するグループ
    /// </summary>
    public interface ICourseGroupViewModel
    {
        #region Properties

        /// <summary>
        /// 分類する為のタイトル
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 分類する <see cref="ICourseViewModel"/> のコレクション
        /// </summary>
        IReadOnlyCollection<ICourseViewModel> Courses { get; }

        #endregion
    }
}
