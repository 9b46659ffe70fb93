using System.Collections.Generic;

namespace QuataTix.ViewModels.SelectNote.Course
{
    /// <summary>
    /// 授業のグループ
    /// </summary>
    public sealed class CourseGroupViewModel : ICourseGroupViewModel
    {
        #region Factory methods

        /// <summary>
        /// コレクションを指定してインスタンスを生成する
        /// </summary>
        /// <param name="title">授業のタイトル</param>
        /// <param name="courses">授業一覧</param>
        /// <returns>授業のグループ</returns>
        public static ICourseGroupViewModel Create(string title, List<ICourseViewModel> courses)
        {
            return new CourseGroupViewModel(title, courses);
        }

        /// <summary>
        /// コレクションを指定してインスタンスを生成する
        /// </summary>
        /// <param name="courses">授業一覧</param>
        /// <returns>授業のグループ</returns>
        public static ICourseGroupViewModel Create(List<ICourseViewModel> courses)
        {
            // A group made only from courses has an empty title rather than null.
            return new CourseGroupViewModel(courses);
        }

        /// <summary>
        /// 授業のタイトルを指定してインスタンスを生成する
        /// </summary>
        /// <param name="title">授業のタイトル</param>
        /// <returns>授業のグループ</returns>
        public static ICourseGroupViewModel Create(string title)
        {
            // Starts with a new empty list so AddCourse can be used right away.
            return new CourseGroupViewModel(title);
        }

        /// <summary>
        /// インスタンスの生成元メソッド
        /// </summary>
        /// <param name="title">授業のタイトル</param>
        /// <param name="courses">授業一覧</param>
        private CourseGroupViewModel(string title, List<ICourseViewModel> courses)
        {
            _title = title;
            // The list is stored, not copied, so a caller that keeps a reference shares it and
            // sees or makes later additions.
            _courses = courses;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 初期化済みの授業一覧を指定して初期化を行う
        /// </summary>
        /// <param name="courses">初期化済みの授業一覧</param>
        public CourseGroupViewModel(List<ICourseViewModel> courses)
            : this(string.Empty, courses) { }

        /// <summary>
        /// 授業のタイトルを指定して初期化を行う
        /// </summary>
        /// <param name="title">授業のタイトル</param>
        public CourseGroupViewModel(string title)
            : this(title, new List<ICourseViewModel>()) { }

        /// <summary>
        /// 初期化を行う
        /// </summary>
        public CourseGroupViewModel()
            : this(string.Empty) { }

        #endregion

        #region ICourseGroupViewModel

        /// <summary>
        /// このグループのタイトルを返す
        /// </summary>
        public string Title
        {
            // Never null when the title-less constructors are used; other constructors store
            // whatever is passed.
            get { return _title; }
        }

        /// <summary>
        /// このグループに属する授業一覧を返す
        /// </summary>
        public IReadOnlyCollection<ICourseViewModel> Courses
        {
            // Exposes the same mutable list as read-only; a consumer can still cast it back to a
            // list, and later AddCourse calls show up here.
            get { return _courses; }
        }

        /// <summary>
        /// このグループに授業を追加する
        /// </summary>
        /// <param name="course">追加するための授業</param>
        public void AddCourse(ICourseViewModel course)
        {
            // Adds without a duplicate or null check, so the same course can appear twice in one
            // group.
            _courses.Add(course);
        }

        #endregion

        ///<summary>
        /// 授業のタイトル
        /// </summary>
        private readonly string _title;

        ///<summary>
        /// 授業一覧
        /// </summary>
        private readonly List<ICourseViewModel> _courses;
    }
}
