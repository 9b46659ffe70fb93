/*
 * Provides a do-nothing trajectory pointer. Begin and End have no effect, the enabled flag stays
 * false and TrajectoryPointer stays null.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace QuataTix.Logic.ViewModels.Trajectory
{
    internal sealed class NullTrajectoryPointerViewViewModel : ITrajectoryPointerViewViewModel, ITrajectoryPointerSwitch
    {
        public bool IsTrajectoryPointerEnabled { get; private set; }

        public DravoNia.UI.Lite.TrajectoryPointer TrajectoryPointer { get; private set; }

        public void BeginTrajectoryPointer()
        {
        }

        public void EndTrajectoryPointer()
        {
        }
    }
}
