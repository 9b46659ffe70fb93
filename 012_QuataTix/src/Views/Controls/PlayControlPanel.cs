/*
 * A templated Control with no logic of its own. Dependency properties carry the play state, the
 * seek state, the media position and the clip bounds in seconds, and three commands for the
 * template's buttons and seek bar to run. Two computed properties give the clip length and the
 * position measured from InSeconds. These two are worked out on every read and raise no change
 * notification of their own, so only code that reads them again sees new values.
 */
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. A templated play bar: the position within the clip from InSeconds to OutSeconds, and the commands that its buttons and seek bar run.
    /// </summary>
    public sealed class PlayControlPanel : Control
    {
        /// <summary>
        /// The two flags default to false, the second values default to 0, and the command
        /// properties default to null.
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(PlayControlPanel), new PropertyMetadata(false));
        public static readonly DependencyProperty DurationSecondsProperty = DependencyProperty.Register("DurationSeconds", typeof(double), typeof(PlayControlPanel), new PropertyMetadata(0d));
        public static readonly DependencyProperty CurrentSecondsProperty = DependencyProperty.Register("CurrentSeconds", typeof(double), typeof(PlayControlPanel), new PropertyMetadata(0d));
        public static readonly DependencyProperty InSecondsProperty = DependencyProperty.Register("InSeconds", typeof(double), typeof(PlayControlPanel), new PropertyMetadata(0d));
        public static readonly DependencyProperty OutSecondsProperty = DependencyProperty.Register("OutSeconds", typeof(double), typeof(PlayControlPanel), new PropertyMetadata(0d));
        public static readonly DependencyProperty IsSeekingProperty = DependencyProperty.Register("IsSeeking", typeof(bool), typeof(PlayControlPanel), new PropertyMetadata(false));
        /// <summary>
        /// Seeking is split into a begin command and an end command. A seek bar can then signal the
        /// start and the end of a drag separately, next to the IsSeeking flag.
        /// </summary>
        public static readonly DependencyProperty BeginSeekingCommandProperty = DependencyProperty.Register("BeginSeekingCommand", typeof(ICommand), typeof(PlayControlPanel), new PropertyMetadata(null));
        public static readonly DependencyProperty EndSeekingCommandProperty = DependencyProperty.Register("EndSeekingCommand", typeof(ICommand), typeof(PlayControlPanel), new PropertyMetadata(null));
        /// <summary>
        /// A single command serves both play and pause. Which one applies is left to the command's
        /// owner, and IsPlaying can show the current state.
        /// </summary>
        public static readonly DependencyProperty TogglePlayCommandProperty = DependencyProperty.Register("TogglePlayCommand", typeof(ICommand), typeof(PlayControlPanel), new PropertyMetadata(null));

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public double DurationSeconds
        {
            get { return (double)GetValue(DurationSecondsProperty); }
            set { SetValue(DurationSecondsProperty, value); }
        }

        public double CurrentSeconds
        {
            get { return (double)GetValue(CurrentSecondsProperty); }
            set { SetValue(CurrentSecondsProperty, value); }
        }

        public double InSeconds
        {
            get { return (double)GetValue(InSecondsProperty); }
            set { SetValue(InSecondsProperty, value); }
        }

        public double OutSeconds
        {
            get { return (double)GetValue(OutSecondsProperty); }
            set { SetValue(OutSecondsProperty, value); }
        }

        public bool IsSeeking
        {
            get { return (bool)GetValue(IsSeekingProperty); }
            set { SetValue(IsSeekingProperty, value); }
        }

        public ICommand BeginSeekingCommand
        {
            get { return (ICommand)GetValue(BeginSeekingCommandProperty); }
            set { SetValue(BeginSeekingCommandProperty, value); }
        }

        public ICommand EndSeekingCommand
        {
            get { return (ICommand)GetValue(EndSeekingCommandProperty); }
            set { SetValue(EndSeekingCommandProperty, value); }
        }

        public ICommand TogglePlayCommand
        {
            get { return (ICommand)GetValue(TogglePlayCommandProperty); }
            set { SetValue(TogglePlayCommandProperty, value); }
        }

        /// <summary>
        /// For example, InSeconds 12.5 and OutSeconds 42.5 give 30. Nothing is clamped here, so
        /// OutSeconds below InSeconds gives a negative length. DurationSeconds takes no part in
        /// this value.
        /// </summary>
        public double ClipDurationSeconds => OutSeconds - InSeconds;

        /// <summary>
        /// For example, CurrentSeconds 20 with InSeconds 12.5 gives 7.5. A position before
        /// InSeconds gives a negative value, and one past OutSeconds gives a value above
        /// ClipDurationSeconds, since nothing is clamped.
        /// </summary>
        public double DisplayCurrentSeconds => CurrentSeconds - InSeconds;
    }
}
