/*
 * Drives the zoom-in and zoom-out transitions of ZoomInOutPanel by turning layout geometry into
 * scale-and-translate values that the control template can read. UpdateZoomState compares the
 * visibility last acted on with IsVisibleContent and calls ShowContent or HideContent. Each one
 * builds a transform from the padded client rectangle, the origin rectangle and ContentSize,
 * writes it into TempScaleTranslationSettings and TargetScaleTranslationSettings, and moves
 * through ZoomChange into ZoomIn or ZoomOut. VisibleStateCore then goes from Showing or Hiding to
 * Shown or Hidden when the storyboard completes. When any rectangle is unusable, a fixed 0.8 scale
 * with no offset is used instead.
 */
using System;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
    public sealed partial class ZoomInOutPanel
    {
        /// <summary>
        /// Fallback pose with 0.8 on both axes and no translation. In zoom-out it is also the size
        /// the origin rectangle must nearly match before the content is sent back to the origin.
        /// </summary>
        private const double DefaultTransitionScale = 0.8;
        private static readonly ScaleTranslation DefaultOrignTransform =
            new ScaleTranslation(DefaultTransitionScale, DefaultTransitionScale, new Point(0.0, 0.0));

        /// <summary>
        /// Fails until an arrange has stored a finite, non-zero size. Otherwise the arranged area
        /// is inset by ContentPadding, with each side kept at 1 or more. For example, 400x300 with
        /// a padding of 10 gives (10, 10, 380, 280).
        /// </summary>
        private bool TryGetClientRect(out Rect rect)
        {
            if (Math2D.IsNaNOrInfinityOrZero(_arrangeSize.Width, Math2D.Epsilon) ||
                Math2D.IsNaNOrInfinityOrZero(_arrangeSize.Height, Math2D.Epsilon))
            {
                rect = Rect.Empty;
                return false;
            }

            var thickness = ContentPadding;
            rect = new Rect(
                thickness.Left,
                thickness.Top,
                Math.Max(1.0, _arrangeSize.Width - thickness.Left - thickness.Right),
                Math.Max(1.0, _arrangeSize.Height - thickness.Top - thickness.Bottom));
            return true;
        }

        /// <summary>
        /// Succeeds only when OriginRect implements IKnownScreenRect and reports a finite position
        /// and a finite, non-zero size.
        /// </summary>
        private bool TryGetOriginRect(out Rect rect)
        {
            var screenRectProvider = this.OriginRect as IKnownScreenRect;
            if (screenRectProvider == null)
            {
                rect = Rect.Empty;
                return false;
            }

            var r = screenRectProvider.GetScreenRect();
            if (Math2D.IsNaNOrInfinity(r.X) ||
                Math2D.IsNaNOrInfinity(r.Y) ||
                Math2D.IsNaNOrInfinityOrZero(r.Width, Math2D.Epsilon) ||
                Math2D.IsNaNOrInfinityOrZero(r.Height, Math2D.Epsilon))
            {
                rect = Rect.Empty;
                return false;
            }
            // The origin rectangle is mapped from root coordinates into this panel's coordinates
            // before it is compared with the client rectangle.
            var childToParent = this.TransformToVisual(null)?.Inverse;

            // A null inverse leaves no way to map the origin into this panel, so callers fall back
            // to the default pose.
            if (childToParent == null)
            {
                rect = Rect.Empty;
                return false;
            }

            rect = childToParent.TransformBounds(r);
            return true;

        }

        /// <summary>
        /// Rejects a width or height that is NaN, infinite or near zero. Callers then compare whole
        /// rectangles instead of content rectangles that keep the aspect ratio.
        /// </summary>
        private bool TryGetContentSize(out Size size)
        {
            size = this.ContentSize;
            if (Math2D.IsNaNOrInfinityOrZero(size.Width, Math2D.Epsilon) ||
                Math2D.IsNaNOrInfinityOrZero(size.Height, Math2D.Epsilon))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The scale on each axis is fromBounds over toBounds, and the translation runs from the
        /// centre of toBounds to the centre of fromBounds. For example, from (0, 0, 100, 50) and to
        /// (0, 0, 200, 100) give scale 0.5 and translation (-50, -25).
        /// </summary>
        private static ScaleTranslation GetTransform(Rect fromBounds, Rect toBounds)
        {
            var scaleX = fromBounds.Width / toBounds.Width;
            var scaleY = fromBounds.Height / toBounds.Height;
            var dx = fromBounds.X + (fromBounds.Width * 0.5) - (toBounds.X + (toBounds.Width * 0.5));
            var dy = fromBounds.Y + (fromBounds.Height * 0.5) - (toBounds.Y + (toBounds.Height * 0.5));
            return new ScaleTranslation(scaleX, scaleY, dx, dy);
        }

        /// <summary>
        /// One scale serves both axes, taken from whichever axis differs more in size; on a tie the
        /// height ratio is used. For example, from 100x50 and to 300x100 give dw 200 and dh 50, so
        /// the scale is 100/300.
        /// </summary>
        private static ScaleTranslation GetKeepAspectRatioTransform(Rect fromContentBounds, Rect toContentBounds)
        {
            var dw = toContentBounds.Width - fromContentBounds.Width;
            var dh = toContentBounds.Height - fromContentBounds.Height;

            double s;
            if (Math.Abs(dw) > Math.Abs(dh))
            {
                s = fromContentBounds.Width / toContentBounds.Width;
            }
            else
            {
                s = fromContentBounds.Height / toContentBounds.Height;
            }

            var dx = fromContentBounds.X + (fromContentBounds.Width * 0.5) - (toContentBounds.X + (toContentBounds.Width * 0.5));
            var dy = fromContentBounds.Y + (fromContentBounds.Height * 0.5) - (toContentBounds.Y + (toContentBounds.Height * 0.5));
            return new ScaleTranslation(s, s, dx, dy);
        }


        /// <summary>
        /// Start pose for zoom-in. The helpers receive the origin first and the client second, so
        /// the scale is origin size over client size.
        /// </summary>
        private ScaleTranslation GetZoomInOriginTransform()
        {
            Rect fromBounds;
            if (!this.TryGetClientRect(out fromBounds))
            {
                return DefaultOrignTransform;
            }

            Rect toBounds;
            if (!this.TryGetOriginRect(out toBounds))
            {
                return DefaultOrignTransform;
            }

            Size contentSize;
            if (!this.TryGetContentSize(out contentSize))
            {
                return GetTransform(toBounds, fromBounds);
            }

            // Both rectangles are first passed through Math2D.CreateUniformRect with ContentSize,
            // so one scale is used for both axes.
            var fromContentBounds = Math2D.CreateUniformRect(contentSize, toBounds);
            var toContentBounds = Math2D.CreateUniformRect(contentSize, fromBounds);
            return GetKeepAspectRatioTransform(fromContentBounds, toContentBounds);
        }

        /// <summary>
        /// Requires both size ratios to lie within threshold of 1 and the overlap to cover at least
        /// (0.5 - threshold) of baseRect's area. With threshold 0.1, 100x100 against 95x105 passes
        /// the ratio test and then needs an overlap of at least 4000.
        /// </summary>
        private bool IsNearlyEqualsBounds(Rect baseRect, Rect validateRect, double threshold)
        {
            var scaleX = baseRect.Width / validateRect.Width;
            var scaleY = baseRect.Height / validateRect.Height;
            if (Math.Abs(scaleX - 1.0) > threshold ||
                Math.Abs(scaleY - 1.0) > threshold)
            {
                return false;
            }

            var rInsec = RectHelper.Intersect(baseRect, validateRect);
            if (rInsec.IsEmpty)
            {
                return false;
            }

            var insecSquare = rInsec.Width * rInsec.Height;
            var validationThreshold = baseRect.Width * baseRect.Height * Math.Max(0, 0.5 - threshold);
            if (insecSquare < validationThreshold)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Target pose for zoom-out. The content returns to the origin only when the origin nearly
        /// matches the client rectangle scaled by the default 0.8. Otherwise the default pose is
        /// used and isClipped is true.
        /// </summary>
        private ScaleTranslation GetZoomOutTargetTransform(out bool isClipped)
        {
            var transform = DefaultOrignTransform;

            Rect fromBounds;
            if (!this.TryGetClientRect(out fromBounds))
            {
                isClipped = true;
                return transform;
            }

            Rect toBounds;
            if (!this.TryGetOriginRect(out toBounds))
            {
                isClipped = true;
                return transform;
            }

            Size contentSize;
            if (!this.TryGetContentSize(out contentSize))
            {
                var tr = transform.TransformRect(fromBounds);
                if (IsNearlyEqualsBounds(tr, toBounds, 0.1))
                {
                    isClipped = false;
                    // The origin is passed first, as in GetZoomInOriginTransform, so this ends at
                    // the pose a zoom-in starts from.
                    return GetTransform(toBounds, fromBounds);
                }
                isClipped = true;
                return transform;
            }

            Rect toContentBounds = Math2D.CreateUniformRect(contentSize, toBounds);
            Rect fromContentBounds = Math2D.CreateUniformRect(contentSize, fromBounds);
            var outSideContentBounds = transform.TransformRect(fromContentBounds);
            if (IsNearlyEqualsBounds(outSideContentBounds, toContentBounds, 0.1))
            {
                isClipped = false;
                // Same argument order as the zoom-in start pose, with origin content first and
                // client content second.
                return GetKeepAspectRatioTransform(toContentBounds, fromContentBounds);
            }

            isClipped = true;
            return transform;
        }

        /// <summary>
        /// The Temp settings are reset to identity before the non-animated jump to ZoomChange.
        /// _isClipped and the target are set before VisibleStateCore changes, so the Hiding event
        /// already reports the new clipping result. _isVisibleContent changes first, so a handler
        /// that sets IsVisibleContent again is compared against the new direction.
        /// </summary>
        private void HideContent()
        {
            this.PreviousVisibleStateCore = (int)VisibleState.Hidden;
            this.PreviousBackgroundOpacity = 1.0;

            this.TempScaleTranslationSettings.ScaleX = 1.0;
            this.TempScaleTranslationSettings.ScaleY = 1.0;
            this.TempScaleTranslationSettings.Translation = new Point(0.0, 0.0);
            VisualStateManager.GoToState(this, "ZoomChange", false);

            var transform = GetZoomOutTargetTransform(out _isClipped);
            this.TargetScaleTranslationSettings.ScaleX = transform.ScaleX;
            this.TargetScaleTranslationSettings.ScaleY = transform.ScaleY;
            this.TargetScaleTranslationSettings.Translation = transform.Translation;

            _isVisibleContent = false;
            this.VisibleStateCore = (int)VisibleState.Hiding;
            VisualStateManager.GoToState(this, "ZoomOut", !this.IsAnimationSuspended);
            EndZoomUnlessAnimated(_zoomOutStoryboard);
        }

        /// <summary>
        /// _isClipped is cleared first, so the Showing and Shown events report false. Temp and
        /// Target settings both receive the origin pose. The Previous values mirror those of
        /// HideContent.
        /// </summary>
        private void ShowContent()
        {
            _isClipped = false;

            var transform = GetZoomInOriginTransform();

            this.PreviousVisibleStateCore = (int)VisibleState.Shown;
            this.PreviousBackgroundOpacity = 0.0;

            this.TempScaleTranslationSettings.ScaleX = transform.ScaleX;
            this.TempScaleTranslationSettings.ScaleY = transform.ScaleY;
            this.TempScaleTranslationSettings.Translation = transform.Translation;
            VisualStateManager.GoToState(this, "ZoomChange", false);

            this.TargetScaleTranslationSettings.ScaleX = transform.ScaleX;
            this.TargetScaleTranslationSettings.ScaleY = transform.ScaleY;
            this.TargetScaleTranslationSettings.Translation = transform.Translation;

            _isVisibleContent = true;
            this.VisibleStateCore = (int)VisibleState.Showing;
            VisualStateManager.GoToState(this, "ZoomIn", !this.IsAnimationSuspended);
            EndZoomUnlessAnimated(_zoomInStoryboard);
        }

        private Storyboard _zoomInStoryboard;
        private Storyboard _zoomOutStoryboard;

        /// <summary>
        /// A missing state, or a state without a storyboard, yields null. EndZoomUnlessAnimated
        /// then treats that zoom as instant.
        /// </summary>
        private Storyboard HookZoomStoryboard(string stateName)
        {
            var storyboard = (GetTemplateChild(stateName) as VisualState)?.Storyboard;
            if (storyboard != null)
            {
                storyboard.Completed += (s, e) => this.EndZoom();
            }
            return storyboard;
        }

        /// <summary>
        /// A zoom ends when its state's storyboard completes; a state without one, or a change made
        /// while IsAnimationSuspended is set, ends at once.
        /// </summary>
        private void EndZoomUnlessAnimated(Storyboard storyboard)
        {
            if (storyboard == null || this.IsAnimationSuspended)
            {
                this.EndZoom();
            }
        }

        /// <summary>
        /// Only promotes Showing or Hiding, as EdgeInOutPanel does, so a zoom that was reversed
        /// before it ended keeps the state set by the newer one.
        /// </summary>
        private void EndZoom()
        {
            if (_isVisibleContent && this.VisibleState == VisibleState.Showing)
            {
                this.VisibleStateCore = (int)VisibleState.Shown;
            }
            else if (!_isVisibleContent && this.VisibleState == VisibleState.Hiding)
            {
                this.VisibleStateCore = (int)VisibleState.Hidden;
            }
        }

        /// <summary>
        /// Acts only after a template is applied and an arrange has stored a size. It runs from the
        /// IsVisibleContent callback, OnApplyTemplate and each arrange, so a change made before
        /// layout takes effect on the first arrange. Both values start false, so a panel created
        /// with IsVisibleContent true zooms in once ready.
        /// </summary>
        private void UpdateZoomState()
        {
            if (!_isSizeAvailable || !_isTemplateAvailable)
            {
                return;
            }

            if ((!_isVisibleContent && !this.IsVisibleContent) ||
                (_isVisibleContent && this.IsVisibleContent))
            {
                // 変更を認識しない --> 何もしない                               
                return;
            }

            if ((!_isVisibleContent && this.IsVisibleContent))
            {
                ShowContent();
                return;
            }

            if ((_isVisibleContent && !this.IsVisibleContent))
            {
                HideContent();
                return;
            }
        }
    }
}
