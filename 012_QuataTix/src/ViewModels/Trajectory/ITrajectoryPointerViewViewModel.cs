using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.Trajectory
{
    /// <summary>
    /// Begin and end calls should be made as a pair around each display of the pointer.
    /// </summary>
    public interface ITrajectoryPointerViewViewModel : ITrajectoryPointerSwitch
    {
        /// <summary>
        /// トラジェクトリポインタを表す UI を取得します。
        /// </summary>
        TrajectoryPointer TrajectoryPointer { get; }

        /// <summary>
        /// トラジェクトリポインタの表示を開始します。
        /// </summary>
        void BeginTrajectoryPointer();

        /// <summary>
        /// トラジェクトリポインタの表示を終了ます。
        /// </summary>
        void EndTrajectoryPointer();
    }
}
