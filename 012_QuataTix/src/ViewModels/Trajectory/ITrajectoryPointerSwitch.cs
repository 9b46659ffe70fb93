/*
 * Single-flag interface, exposed by the edit and full screen receiver view models and extended by
 * ITrajectoryPointerViewViewModel.
 */
namespace QuataTix.ViewModels.Trajectory
{
    public interface ITrajectoryPointerSwitch
    {
        /// <summary>
        /// トラジェクトリポインタが表示されているか否かを示す値を取得します。
        /// </summary>
        bool IsTrajectoryPointerEnabled { get; }
    }
}
