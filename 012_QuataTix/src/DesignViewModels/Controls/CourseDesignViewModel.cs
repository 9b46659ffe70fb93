using DravoNia.UI.Lite;
using QuataTix.ViewModels.SelectNote.Course;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    /// <summary>
    /// コースデザイン用ビューモデル
    /// </summary>
    public sealed class CourseDesignViewModel : ICourseViewModel, IClickableViewData
    {
        // 名前
        public string Name { get; set; }

        // 開いているか
        public bool IsOpen { get; set; }

        // 次画面があるか
        public bool HasNext { get; private set; }

        // クリックコマンド
        public ICommand ClickCommand { get; private set; }
    }
}
