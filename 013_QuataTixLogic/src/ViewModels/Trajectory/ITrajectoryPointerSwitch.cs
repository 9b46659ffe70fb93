/*
 * Single flag telling whether the trajectory pointer is enabled.
 */
namespace QuataTix.Logic.ViewModels.Trajectory
{
    public interface ITrajectoryPointerSwitch
    {
        bool IsTrajectoryPointerEnabled { get; }
    }
}
