/*
 * Null-object version of the pointer view model: Begin and End do nothing, and no code assigns the
 * properties, so they keep their default values.
 */
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.Trajectory
{
    sealed class NullTrajectoryPointerViewViewModel
        : ITrajectoryPointerViewViewModel, ITrajectoryPointerSwitch
    {
        public bool IsTrajectoryPointerEnabled { get; private set; }

        public TrajectoryPointer TrajectoryPointer { get; private set; }

        public void BeginTrajectoryPointer()
        {
            /* nop */
        }

        public void EndTrajectoryPointer()
        {
            /* nop */
        }
    }
}
