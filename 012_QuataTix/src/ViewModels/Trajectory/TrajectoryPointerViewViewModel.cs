/*
 * Connects a window pointer tracker to the view. The enabled flag writes the tracker's IsEnabled
 * but reads back its IsActive, and each tracker state change re-raises the flag's change
 * notification. Subscribe must run before the tracker's events reach this object; it first
 * switches the tracker off. Unsubscribe detaches the handlers and switches the tracker off again.
 * Each batch of trajectories the tracker reports is published on the event aggregator and also
 * fed, point by point, into the single TrajectoryPointer owned here.
 */
using Prism.Events;
using Prism.Mvvm;
using QuataTix.Events.ScreenSharing;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.Trajectory
{
    public sealed class TrajectoryPointerViewViewModel
        : BindableBase, ITrajectoryPointerViewViewModel, ITrajectoryPointerSwitch
    {
        private readonly ICoreWindowPointerTracker _pointerTracker;

        private readonly TrajectoryPointer _trajectoryPointer;
        private readonly TrajectoryPointerEvent _trajectoryPointerEvent;

        public TrajectoryPointerViewViewModel(IEventAggregator eventAggregator, ICoreWindowPointerTracker pointerTracker)
        {
            _pointerTracker = pointerTracker;

            _trajectoryPointer = new TrajectoryPointer();
            _trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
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
            // Removing a handler before adding it means a repeated Subscribe does not attach the
            // handler twice.
            _pointerTracker.IsEnabled = false;
            _pointerTracker.NotifyTrajectoryPoints -= NotifyTrajectoryPoints;
            _pointerTracker.NotifyTrajectoryPoints += NotifyTrajectoryPoints;

            _pointerTracker.StateChanged -= PointerTrackerStateChanged;
            _pointerTracker.StateChanged += PointerTrackerStateChanged;

            // Lets bindings reread the flag, which now reflects the tracker that was just switched
            // off.
            this.OnPropertyChanged("IsTrajectoryPointerEnabled");
        }

        public void Unsubscribe()
        {
            _pointerTracker.NotifyTrajectoryPoints -= NotifyTrajectoryPoints;
            _pointerTracker.StateChanged -= PointerTrackerStateChanged;
            _pointerTracker.IsEnabled = false;
        }

        /// <summary>
        /// データ再取得イベント
        /// </summary>
        private void NotifyTrajectoryPoints(object sender, NotifyTrajectoryPointsEventArgs e)
        {
            // Subscribers get the whole batch first; the local pointer then receives every point
            // of every trajectory in enumeration order.
            _trajectoryPointerEvent.Publish(e.Trajectories);

            foreach (var trajectory in e.Trajectories)
            {
                foreach (var point in trajectory.Value)
                {
                    _trajectoryPointer.PushPoint(point);
                }
            }
        }

        private void PointerTrackerStateChanged(object sender, System.EventArgs e)
        {
            this.OnPropertyChanged("IsTrajectoryPointerEnabled");
        }

        public bool IsTrajectoryPointerEnabled
        {
            // Reads IsActive rather than the IsEnabled value written by the setter, so the
            // reported state follows the tracker itself.
            get { return _pointerTracker.IsActive; }

            private set
            {
                _pointerTracker.IsEnabled = value;
            }
        }

        /// <summary>
        /// ポインター描画用の軌跡を表示する<see cref="TrajectoryPointer"/>を取得します。
        /// 有効・無効にかかわらず取得することが出来ます。
        /// </summary>
        public TrajectoryPointer TrajectoryPointer
        {
            get { return _trajectoryPointer; }
        }
    }
}
