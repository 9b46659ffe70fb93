/*
 * Hosts a content area between a top bar and a bottom bar that slide in and out when their open
 * flags change. Flag changes reach UpdateBarVisiility once OnApplyTemplate has found the template
 * parts. It queues work on the dispatcher that measures the bar, seeds the translate offsets and
 * key-frame values, and starts the shared storyboard. ArrangeOverride then turns the open bars'
 * heights into ContentPadding, and the storyboard's Completed handler collapses any bar that ended
 * up closed.
 */
using System;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
    public sealed partial class AppPanel
    {
        /// <summary>
        /// Template parts found by name in OnApplyTemplate. A missing or mistyped part is null, and
        /// the open, close and sync code expects all of them to be present.
        /// </summary>
        private FrameworkElement _topBarContainer;
        private FrameworkElement _bottomBarContainer;
        /// <summary>
        /// Set only after the parts are fetched. Until then, flag changes do nothing, and
        /// ArrangeOverride and the Completed handler leave state alone.
        /// </summary>
        private bool _isTemplateReadied;
        private Storyboard _storyboard;
        private SplineDoubleKeyFrame _topBarSpline;
        private TranslateTransform _topBarTranslate;
        private SplineDoubleKeyFrame _topBarPlaceholderSpline;
        private SplineDoubleKeyFrame _bottomBarSpline;
        private TranslateTransform _bottomBarTranslate;
        private SplineDoubleKeyFrame _bottomBarPlaceholderSpline;

        /// <summary>
        /// Open state last applied to each container. The dispatched update animates a bar only
        /// when its current flag differs from this, so a repeat update with no change starts
        /// nothing.
        /// </summary>
        private bool _prevIsTopBarOpen;
        private bool _prevIsBottomBarOpen;
        /// <summary>
        /// Generation counter. Each dispatched update records it when queued and runs only if it is
        /// still unchanged; a run that passes this check increments it.
        /// </summary>
        private long _syncCount;

        public AppPanel()
        {
            DefaultStyleKey = typeof(AppPanel);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _bottomBarContainer = GetTemplateChild("BottomBarContainer") as FrameworkElement;
            _topBarContainer = GetTemplateChild("TopBarContainer") as FrameworkElement;
            _storyboard = GetTemplateChild("Storyboard") as Storyboard;
            _topBarSpline = GetTemplateChild("TopBarSpline") as SplineDoubleKeyFrame;
            _topBarTranslate = GetTemplateChild("TopBarTranslate") as TranslateTransform;
            _bottomBarSpline = GetTemplateChild("BottomBarSpline") as SplineDoubleKeyFrame;
            _bottomBarTranslate = GetTemplateChild("BottomBarTranslate") as TranslateTransform;
            _topBarPlaceholderSpline = GetTemplateChild("TopBarPlaceholderSpline") as SplineDoubleKeyFrame;
            _bottomBarPlaceholderSpline = GetTemplateChild("BottomBarPlaceholderSpline") as SplineDoubleKeyFrame;
            if (_storyboard != null)
                _storyboard.Completed += _storyboard_Completed;
            _isTemplateReadied = true;
            // Applies the current flags at once, without animation, so the first later change
            // animates from the state actually shown.
            SyncVisibility();
        }

        private void OnIsBottomBarOpenChanged()
        {
            // A flag change while the bar has no content is ignored, and the recorded previous
            // state stays as it was.
            if (BottomBar == null)
                return;
            UpdateBarVisiility();
        }

        private void OnIsTopBarOpenChanged()
        {
            if (TopBar == null)
                return;
            UpdateBarVisiility();
        }

        /// <summary>
        /// The work runs later on the UI dispatcher and reads the flags as they are then, not as
        /// they were when queued.
        /// </summary>
        private async void UpdateBarVisiility()
        {
            if (_isTemplateReadied)
            {
                if (Windows.ApplicationModel.DesignMode.DesignModeEnabled)
                {
                    SyncVisibility();
                }
                else
                {
                     // Trace: two flag changes before the dispatcher runs both capture 0. The
                     // first run applies both current flags and raises the counter to 1; the
                     // second sees 0 != 1 and returns.
                     var syncCount = _syncCount;
                    await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        if (syncCount != _syncCount)
                            return;

                        var needsAnimating = false;
                        if (_prevIsTopBarOpen != IsTopBarOpen)
                        {
                            if (IsTopBarOpen && TopBar != null)
                            {
                                //
                                // トップバーを開く
                                //
                                _topBarContainer.Visibility = Visibility.Visible;
                                // The container may have been collapsed, so it is measured against
                                // the panel's size to get its height before the animation starts.
                                _topBarContainer.Measure(new Size(this.ActualWidth, this.ActualHeight));
                                var size = _topBarContainer.DesiredSize;
                                // For a 48-high bar: the translate starts at Y = -48, the bar key
                                // frame targets 0, and the placeholder key frame targets 48.
                                _topBarTranslate.Y = -size.Height;
                                _topBarSpline.Value = 0;
                                _topBarPlaceholderSpline.Value = size.Height;
                            }
                            else
                            {
                                //
                                // トップバーを閉じる
                                //
                                var size = _topBarContainer.DesiredSize;
                                _topBarTranslate.Y = 0;
                                _topBarSpline.Value = -size.Height;
                                _topBarPlaceholderSpline.Value = 0;
                            }
                            _prevIsTopBarOpen = IsTopBarOpen;
                            needsAnimating = true;
                        }

                        if (_prevIsBottomBarOpen != IsBottomBarOpen)
                        {
                            if (IsBottomBarOpen && BottomBar != null)
                            {
                                //
                                // ボトムバーを開く
                                //
                                _bottomBarContainer.Visibility = Visibility.Visible;
                                _bottomBarContainer.Measure(new Size(this.ActualWidth, this.ActualHeight));
                                var size = _bottomBarContainer.DesiredSize;
                                // Mirrors the top bar with the opposite sign: the translate starts
                                // at Y = +48 when opening, and the key frame targets +48 when
                                // closing.
                                _bottomBarTranslate.Y = size.Height;
                                _bottomBarSpline.Value = 0;
                                _bottomBarPlaceholderSpline.Value = size.Height;
                            }
                            else
                            {
                                //
                                // ボトムバーを閉じる
                                //
                                var size = _bottomBarContainer.DesiredSize;
                                _bottomBarTranslate.Y = 0;
                                _bottomBarSpline.Value = size.Height;
                                _bottomBarPlaceholderSpline.Value = 0;
                            }
                            _prevIsBottomBarOpen = IsBottomBarOpen;
                            needsAnimating = true;
                        }

                        if (needsAnimating)
                        {
                            // Makes ArrangeOverride recompute the visible heights and
                            // ContentPadding for the new flags before the storyboard runs.
                            InvalidateArrange();
                            _storyboard.Begin();
                        }

                        // Raised on every run that passes the check, even when nothing changed,
                        // which retires any updates still queued with the older value.
                        _syncCount++;
                    });
                }
            }
        }

        /// <summary>
        /// Sets visibility directly from the flags and records it as the applied state. A bar
        /// counts as open only when its flag is true and it has content.
        /// </summary>
        private void SyncVisibility()
        {
            if (IsTopBarOpen && TopBar != null)
            {
                _topBarContainer.Visibility = Visibility.Visible;
                _prevIsTopBarOpen = true;
            }
            else
            {
                _topBarContainer.Visibility = Visibility.Collapsed;
                _prevIsTopBarOpen = false;
            }
            if (IsBottomBarOpen && BottomBar != null)
            {
                _bottomBarContainer.Visibility = Visibility.Visible;
                _prevIsBottomBarOpen = true;
            }
            else
            {
                _bottomBarContainer.Visibility = Visibility.Collapsed;
                _prevIsBottomBarOpen = false;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var answer = base.ArrangeOverride(finalSize);

            if (_isTemplateReadied)
            {
                // Example: a top bar open with a 48-high container and a closed bottom bar give
                // heights 48 and 0 and ContentPadding (0, 48, 0, 0).
                TopBarVisibleHeight = (IsTopBarOpen && TopBar != null) ? _topBarContainer.ActualHeight : 0;
                BottomBarVisibleHeight = (IsBottomBarOpen && BottomBar != null) ? _bottomBarContainer.ActualHeight : 0;

                ContentPadding = new Thickness(0, TopBarVisibleHeight, 0, BottomBarVisibleHeight);
            }

            return answer;
        }

        /// <summary>
        /// Runs when the shared storyboard finishes. A bar whose flag is false by then is collapsed
        /// so it no longer takes part in layout; open bars stay visible.
        /// </summary>
        private void _storyboard_Completed(object sender, object e)
        {
            if (!_isTemplateReadied)
                return;
            if (!IsBottomBarOpen)
                _bottomBarContainer.Visibility = Visibility.Collapsed;
            if (!IsTopBarOpen)
                _topBarContainer.Visibility = Visibility.Collapsed;
        }
    }
}
