/*
 * Adds the pointer object and begin and end calls to the enabled flag.
 */
using DravoNia.UI.Lite;

namespace QuataTix.Logic.ViewModels.Trajectory
{
    public interface ITrajectoryPointerViewViewModel : ITrajectoryPointerSwitch
    {
        TrajectoryPointer TrajectoryPointer { get; }

        void BeginTrajectoryPointer();
        void EndTrajectoryPointer();
    }
}
