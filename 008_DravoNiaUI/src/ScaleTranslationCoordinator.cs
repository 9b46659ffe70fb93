/*
 * Animates a CompositeTransform toward a target ScaleTranslation using one Storyboard with four
 * 500 ms quartic ease-out DoubleAnimations, for ScaleX, ScaleY, TranslateX and TranslateY.
 * SetTarget binds the animations to a transform and ResetTarget unbinds them. Navigate, Cancel and
 * the Transfrom setter do nothing while no target is set. _cache remembers the last destination,
 * so Cancel can jump straight to it.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Point = Windows.Foundation.Point;
using DravoNia.Logging;

namespace DravoNia.UI
{
    public sealed class ScaleTranslationCoordinator
    {
        private readonly Storyboard _storyboard;
        private readonly DoubleAnimation _animationScaleX;
        private readonly DoubleAnimation _animationScaleY;
        private readonly DoubleAnimation _animationTranslateX;
        private readonly DoubleAnimation _animationTranslateY;
        /// <summary>
        /// null means no target; the Transfrom getter and setter, Navigate and Cancel all test
        /// this.
        /// </summary>
        private CompositeTransform _transform;
        /// <summary>
        /// Last value set or navigated to; Cancel writes it back so a cut-short animation still
        /// lands on its destination.
        /// </summary>
        private ScaleTranslation _cache;

        public ScaleTranslationCoordinator()
        {
            // Each animation starts at once and runs the full 500 ms. From is never set, so each
            // run starts from the property's current value.
            var durationValue = TimeSpan.Zero;
            var totalDurationValue = TimeSpan.FromMilliseconds(500);
            var easingFunction = new QuarticEase { EasingMode = EasingMode.EaseOut };

            _storyboard = new Storyboard { BeginTime = durationValue, Duration = totalDurationValue };

            _animationScaleX = new DoubleAnimation { BeginTime = durationValue, Duration = totalDurationValue, EasingFunction = easingFunction };
            _storyboard.Children.Add(_animationScaleX);

            _animationScaleY = new DoubleAnimation { BeginTime = durationValue, Duration = totalDurationValue, EasingFunction = easingFunction };
            _storyboard.Children.Add(_animationScaleY);

            _animationTranslateX = new DoubleAnimation { BeginTime = durationValue, Duration = totalDurationValue, EasingFunction = easingFunction };
            _storyboard.Children.Add(_animationTranslateX);

            _animationTranslateY = new DoubleAnimation { BeginTime = durationValue, Duration = totalDurationValue, EasingFunction = easingFunction };
            _storyboard.Children.Add(_animationTranslateY);
        }

        #region イベント

        /// <summary>
        /// Handlers attach to the storyboard itself, so they stay attached across SetTarget and
        /// ResetTarget, which only retarget the child animations.
        /// </summary>
        public event EventHandler<object> Completed
        {
            add { _storyboard.Completed += value; }
            remove { _storyboard.Completed -= value; }
        }

        #endregion

        #region プロパティ

        public bool HasTarget
        {
            get { return _transform != null; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Stops any run first, then points all four animations at a fresh DummyObject with an
        /// empty property path so they no longer refer to the old transform. Any failure is logged
        /// as a warning instead of propagating.
        /// </summary>
        public void ResetTarget()
        {
            try
            {
                _storyboard.Stop();

                _transform = null;
                _cache = ScaleTranslation.Identity;

                var obj = new DummyObject();
                Storyboard.SetTarget(_animationScaleX, obj);
                Storyboard.SetTargetProperty(_animationScaleX, string.Empty);

                Storyboard.SetTarget(_animationScaleY, obj);
                Storyboard.SetTargetProperty(_animationScaleY, string.Empty);

                Storyboard.SetTarget(_animationTranslateX, obj);
                Storyboard.SetTargetProperty(_animationTranslateX, string.Empty);

                Storyboard.SetTarget(_animationTranslateY, obj);
                Storyboard.SetTargetProperty(_animationTranslateY, string.Empty);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public void SetTarget(CompositeTransform transform)
        {
            // A null argument is ignored and leaves the current target in place.
            if (transform == null) return;

            _storyboard.Stop();

            _transform = transform;
            // _transform is assigned first, so this reads the new target's present values rather
            // than Identity.
            _cache = this.Transfrom;

            Storyboard.SetTarget(_animationScaleX, transform);
            Storyboard.SetTargetProperty(_animationScaleX, "ScaleX");
            Storyboard.SetTarget(_animationScaleY, transform);
            Storyboard.SetTargetProperty(_animationScaleY, "ScaleY");
            Storyboard.SetTarget(_animationTranslateX, transform);
            Storyboard.SetTargetProperty(_animationTranslateX, "TranslateX");
            Storyboard.SetTarget(_animationTranslateY, transform);
            Storyboard.SetTargetProperty(_animationTranslateY, "TranslateY");
        }

        /// <summary>
        /// The getter reads live values, including mid-animation ones, and returns Identity without
        /// a target. The setter writes all four properties directly, with no animation.
        /// </summary>
        public ScaleTranslation Transfrom
        {
            get 
            {
                if (_transform == null)
                {
                    return ScaleTranslation.Identity;
                }
                return new ScaleTranslation(_transform.ScaleX, _transform.ScaleY, new Point(_transform.TranslateX, _transform.TranslateY)); 
            }
            set 
            {
                if (_transform == null) return;

                _transform.ScaleX = value.ScaleX;
                _transform.ScaleY = value.ScaleY;
                _transform.TranslateX = value.Translation.X;
                _transform.TranslateY = value.Translation.Y;
                _cache = value;
            }
        }

        public void Navigate(ScaleTranslation transform)
        {
            // Only To is set below, so the run starts from wherever the transform is now, even
            // partway through an earlier Navigate.
            if (_transform == null) return;

            _cache = transform;

            _animationScaleX.To = transform.ScaleX;
            _animationScaleY.To = transform.ScaleY;
            _animationTranslateX.To = transform.Translation.X;
            _animationTranslateY.To = transform.Translation.Y;
            _storyboard.Begin();
        }

        /// <summary>
        /// Acts only while the storyboard is Active: it seeks to the full duration, then assigns
        /// _cache so the properties hold the destination values. A stopped or filling storyboard is
        /// left alone.
        /// </summary>
        public void Cancel()
        {
            if (_transform == null) return;

            var m = _storyboard.GetCurrentState();
            if (m == ClockState.Active)
            {
                _storyboard.SeekAlignedToLastTick(_storyboard.Duration.TimeSpan);
                this.Transfrom = _cache;
            }
        }

        #endregion
    }
}
