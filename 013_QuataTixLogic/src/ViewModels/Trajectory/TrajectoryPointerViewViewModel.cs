/*
 * Connects a core-window pointer tracker to a local TrajectoryPointer and to the
 * TrajectoryPointerEvent on the event aggregator. Subscribe hooks the tracker's events and
 * Unsubscribe releases them. Begin and End switch the tracker on and off. Each batch of tracked
 * points is published to the aggregator and also pushed into the local pointer, so the drawing
 * shows up both locally and wherever the event is handled.
 */
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.ScreenSharing;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.ViewModels.Trajectory
{
    public sealed class TrajectoryPointerViewViewModel : BindableBase, ITrajectoryPointerViewViewModel, ITrajectoryPointerSwitch
    {
        private readonly ICoreWindowPointerTracker _pointerTracker;
        private readonly TrajectoryPointer _trajectoryPointer;
        private readonly TrajectoryPointerEvent _trajectoryPointerEvent;

        public TrajectoryPointerViewViewModel(IEventAggregator eventAggregator, ICoreWindowPointerTracker pointerTracker)
        {
            this._pointerTracker = pointerTracker;
            this._trajectoryPointer = new TrajectoryPointer();
            this._trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
        }

        public void EndTrajectoryPointer()
        {
            this.IsTrajectoryPointerEnabled = false;
        }

        public void BeginTrajectoryPointer()
        {
            this.IsTrajectoryPointerEnabled = true;
        }

        public void Subscribe()
        {
            // The tracker is disabled before hooking up, so tracking starts only after
            // BeginTrajectoryPointer. The property notice then tells the view the current IsActive
            // value.
            this._pointerTracker.IsEnabled = false;
            this._pointerTracker.NotifyTrajectoryPoints += this.NotifyTrajectoryPoints;
            this._pointerTracker.StateChanged += this.PointerTrackerStateChanged;
            this.OnPropertyChanged(nameof(this.IsTrajectoryPointerEnabled));
        }

        public void Unsubscribe()
        {
            this._pointerTracker.NotifyTrajectoryPoints -= this.NotifyTrajectoryPoints;
            this._pointerTracker.StateChanged -= this.PointerTrackerStateChanged;
            // Disabling after unhooking leaves the tracker switched off after its handlers are
            // gone.
            this._pointerTracker.IsEnabled = false;
        }

        /// <summary>
        /// Each batch is published to the aggregator as a whole, then every point of every
        /// trajectory is pushed into the local pointer in order.
        /// </summary>
        private void NotifyTrajectoryPoints(object sender, NotifyTrajectoryPointsEventArgs e)
        {
            // Sender
            this._trajectoryPointerEvent.Publish(e.Trajectories);

            // Local
            foreach (var trajectory in e.Trajectories)
            {
                foreach (var trajectoryPoint in trajectory.Value)
                {
                    this._trajectoryPointer.PushPoint(trajectoryPoint);
                }
            }
        }

        private void PointerTrackerStateChanged(object sender, System.EventArgs e)
        {
            this.OnPropertyChanged(nameof(this.IsTrajectoryPointerEnabled));
        }

        /// <summary>
        /// The getter reads IsActive, while the setter writes IsEnabled and raises no notice. Views
        /// learn of the change when the tracker raises StateChanged.
        /// </summary>
        public bool IsTrajectoryPointerEnabled
        {
            get { return this._pointerTracker.IsActive; }
            private set { this._pointerTracker.IsEnabled = value; }
        }

        public TrajectoryPointer TrajectoryPointer
        {
            get { return this._trajectoryPointer; }
        }
    }
}
