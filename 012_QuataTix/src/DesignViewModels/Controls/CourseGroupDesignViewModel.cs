/*
 * Supplies a fixed sample course group: the constructor fills Courses with three entries, and
 * Title comes from the creator's object initializer.
 */
using QuataTix.ViewModels.SelectNote.Course;
using System.Collections.Generic;

namespace QuataTix.DesignViewModels.Controls
{
    /// <summary>
    /// コースグループデザイン用ビューモデル
    /// </summary>
    public sealed class CourseGroupDesignViewModel : ICourseGroupViewModel
    {
        // コンストラクタ
        public CourseGroupDesignViewModel()
        {
            // Only the first entry sets IsOpen, giving one open course followed by two closed
            // ones.
            Courses = new List<ICourseViewModel>()
            {
                new CourseDesignViewModel() { Name = "コース１", IsOpen = true },
                new CourseDesignViewModel() { Name = "コース２" },
                new CourseDesignViewModel() { Name = "コース３" }
            };
        }

        // タイトル
        public string Title { get; set; }

        // コース
        public IReadOnlyCollection<ICourseViewModel> Courses { get; private set; }
    }
}
