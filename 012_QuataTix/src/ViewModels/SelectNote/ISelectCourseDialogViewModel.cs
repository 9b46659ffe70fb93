using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.SelectNote.Course;

namespace QuataTix.ViewModels.SelectNote
{
    /// <summary>
    /// 授業選択ダイアログで使用する
    /// ViewModel の基となるインターフェイスを表現するインターフェイス
    /// </summary>
    public interface ISelectCourseDialogViewModel
    {
        #region Properties

        /// <summary>
        /// 選択肢の状態を返す
        /// </summary>
        ProcessState ProcessState { get; }

        /// <summary>
        /// 戻る回数を返す
        /// </summary>
        int StackDepth { get; }

        /// <summary>
        /// 戻るボタンを表示すべきかどうかを返す
        /// </summary>
        bool CanGoBack { get; }

        /// <summary>
        /// 戻るコマンドを返す
        /// </summary>
        IAsyncCommand GoBackCommand { get; }

        /// <summary>
        /// 閉じるコマンドを返す
        /// </summary>
        ISyncCommand CancelCommand { get; }

        /// <summary>
        /// 授業選択 1 ページ目
        /// </summary>
        ICourseListViewViewModel Content1 { get; }

        /// <summary>
        /// 授業選択 2 ページ目
        /// </summary>
        ICourseListViewViewModel Content2 { get; }

        #endregion
    }
}
