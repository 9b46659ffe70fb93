/*
 * Supplies a fixed sample course list: three groups, each building its own three courses, plus
 * constant title and subtitle values.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.SelectNote.Course;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuataTix.DesignViewModels.Controls
{
    /// <summary>
    /// コースリストビューデザイン用ビューモデル
    /// </summary>
    public sealed class CourseListViewDesignViewModel : ICourseListViewViewModel
    {
        // コンストラクタ
        public CourseListViewDesignViewModel()
        {
            // A fresh ProcessState is created for each instance, so each list has its own loading
            // state.
            LoadingState = new ProcessState();

            // Every group constructor adds three courses, so this list holds 3 × 3 = 9 sample
            // courses; the ObservableCollection is exposed only as a read-only list.
            CourseGroups = new ObservableCollection<ICourseGroupViewModel>()
            {
                new CourseGroupDesignViewModel() { Title = "グループ１" },
                new CourseGroupDesignViewModel() { Title = "グループ２" },
                new CourseGroupDesignViewModel() { Title = "グループ３" }
            };
        }

        // グループ配列
        public IReadOnlyList<ICourseGroupViewModel> CourseGroups { get; private set; }

        // ローディング状態
        public ProcessState LoadingState { get; private set; }

        // タイトル
        public string Title
        {
            get { return "授業"; }
        }

        // サブタイトル
        public string Subtitle
        {
            get { return string.Empty; }
        }

        // 空であるか
        public BooleanViewModel IsEmpty { get; private set; }
    }
}
