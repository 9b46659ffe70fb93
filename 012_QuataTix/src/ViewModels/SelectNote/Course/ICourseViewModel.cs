using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.SelectNote.Course
{
    /// <summary>
    /// 授業選択ビューで使われる授業を表現するインターフェイス
    /// </summary>
    public interface ICourseViewModel : IClickableViewData
    {
        #region Properties

        /// <summary>
        /// 授業の名前を返す
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 授業が現在開かれているかどうかを返す
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// 先へ進むことができるかを返す
        /// </summary>
        bool HasNext { get; }

        #endregion
    }
}
