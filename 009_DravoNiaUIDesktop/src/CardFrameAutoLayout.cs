/*
 * Places cards on the desktop relative to one another. A card's Position is the center of its
 * frame, and the frame's size comes from fitting its content into the desktop area. The helpers
 * either compute a point beside or below a rectangle, or write that point into a view model's
 * Position. AvoidDesktopPosition finds where an added card overlaps visible cards or their grips,
 * then pushes those cards, or whole groups, right by one card slot. LayoutGroupView wraps the
 * views of one group into rows of four.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using DravoNia.Series;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    public static class CardFrameAutoLayout
    {
        private const double DefaultCardWidth = 100;
        private const double DefaultCardHeight = 75;
        private const double GroupGripWidth = 50;
        private const double GroupGripHeight = 34.5;
        /// <summary>
        /// ClipSpaceH is 100 * 0.75 + 0.5 = 75.5, so a beside position lies 100 + 75.5 = 175.5
        /// right of the target's center. ClipSpaceV leaves 56.625 between a row's bottom and the
        /// top of a default-height card placed below it.
        /// </summary>
        private const double ClipSpaceH = DefaultCardWidth * 0.75 + 0.5;
        private const double ClipSpaceV = 56.625;

        /// <summary>
        /// Centers the fitted size on Position: a card at (200, 100) fitted to 100 x 75 gets the
        /// rect (150, 62.5, 100, 75).
        /// </summary>
        private static Rect GetFrameBounds(ICardViewModel viewModel)
        {
            var actualSize = Math2D.FitWithinArea(viewModel.DesktopArea, viewModel.ContentSize);
            var position = viewModel.Position;
            var x = position.X - (actualSize.Width * 0.5);
            var y = position.Y - (actualSize.Height * 0.5);
            return new Rect(x, y, actualSize.Width, actualSize.Height);
        }

        /// <summary>
        /// Returns a square of side GroupGripHeight whose left edge is GroupGripWidth left of the
        /// frame and whose middle is level with the frame's middle. For the frame (150, 62.5, 100,
        /// 75) that is (100, 82.75, 34.5, 34.5).
        /// </summary>
        private static Rect GetGripBounds(Rect frameBounds)
        {
            var cardHalfHeight = frameBounds.Height * 0.5;
            var x = frameBounds.Left - GroupGripWidth;
            var y = frameBounds.Top + cardHalfHeight - (GroupGripHeight * 0.5);
            return new Rect(x, y, GroupGripHeight, GroupGripHeight);
        }

        /// <summary>
        /// The returned center lies right of target at the same height: for (150, 62.5, 100, 75) it
        /// is (375.5, 100).
        /// </summary>
        public static Point GetLeftBesidePosition(Rect target)
        {
            var x = target.Left + (target.Width * 0.5) + DefaultCardWidth + ClipSpaceH;
            var y = target.Top + (target.Height * 0.5);
            return new Point(x, y);
        }

        /// <summary>
        /// Keeps target's horizontal center and puts the new center 37.5 + 56.625 = 94.125 below
        /// rowBottom.
        /// </summary>
        public static Point GetBottomBesidePosition(Rect target, double rowBottom)
        {
            var x = target.Left + (target.Width * 0.5);
            var y = rowBottom + (DefaultCardHeight * 0.5) + ClipSpaceV;
            return new Point(x, y);
        }

        public static void SetDesktopPositionOnOver(ICardViewModel current, ICardViewModel adding)
        {
            adding.Position = current.Position;
        }

        public static void SetDesktopPositionOnRight(ICardViewModel current, ICardViewModel adding)
        {
            var frameBounds = GetFrameBounds(current);
            adding.Position = GetLeftBesidePosition(frameBounds);
        }

        /// <summary>
        /// Works in two passes. The first collects every intersection between the adding card's
        /// frame and the other visible cards, grips included, across all groups of current's
        /// series. The second shifts cards right by 175.5 to clear those intersections. Nothing
        /// moves when no intersection is found.
        /// </summary>
        public static void AvoidDesktopPosition(ICardViewModel current, ICardViewModel adding)
        {
            var index = current.GetGroupIndex();
            var topOfEachGroup =
                NodeExtension.EnumerateUntilEndOfSeries(current.GetTopOfSeries())
                             .Where(it => it.State.IsTopOfGroup())
                             .ToList();
            var frameBounds = GetFrameBounds(adding);
            var intersectClips = new List<ICardViewModel>();
            var intersectRects = new List<Rect>();
            foreach (var entry in topOfEachGroup)
            {
                foreach (var clip in entry.EnumerateUntilEndOfGroup())
                {
                    if (clip == adding || !clip.State.IsVisible())
                    {
                        continue;
                    }
                    var clipRect = GetFrameBounds(clip);
                    if (clip.State.HasGroupGrip())
                    {
                        clipRect.Union(GetGripBounds(clipRect));
                    }
                    // Rect.Intersect leaves the rect empty when the two do not meet, and the next
                    // check tests for that; Union and Intersect only change this local copy.
                    clipRect.Intersect(frameBounds);
                    if (clipRect.IsEmpty)
                    {
                        continue;
                    }

                    // The group's top is stored rather than the overlapping card, which lets the
                    // second pass match other groups by their top.
                    intersectClips.Add(entry);
                    intersectRects.Add(clipRect);
                }
            }
            if (intersectClips.Count <= 0)
            {
                return;
            }

            const double clipHorizontalMargin = DefaultCardWidth + ClipSpaceH;
            var j = 0;
            foreach (var entry in topOfEachGroup)
            {
                // The finally block advances j even when the else branch leaves through continue,
                // keeping j equal to the group's position in topOfEachGroup.
                try
                {
                    if (j == index)
                    {
                        foreach (var clip in entry.EnumerateUntilEndOfGroup())
                        {
                            if (clip == adding)
                            {
                                continue;
                            }
                            var clipRect = GetFrameBounds(clip);
                            // A card in current's own group counts as overlapped when an
                            // intersection starts left of the card's right edge and shares
                            // vertical range with it. Cards lying further right on the same band
                            // are therefore pushed too, and the rest of the group stays put.
                            if (!intersectRects.Any(rect =>
                                    rect.Left < clipRect.Right && rect.Top < clipRect.Bottom && clipRect.Top < rect.Bottom))
                            {
                                continue;
                            }
                            clip.Position = new Point(clip.Position.X + clipHorizontalMargin, clip.Position.Y);
                        }
                    }
                    else
                    {
                        // Another group moves only if one of its visible cards, other than the
                        // adding one, is a recorded group top or passes the same overlap test. In
                        // that case every card of the group, hidden ones included, shifts.
                        if (!entry.EnumerateUntilEndOfGroup().Any(clip =>
                        {
                            if (clip == adding || !clip.State.IsVisible())
                            {
                                return false;
                            }
                            if (intersectClips.Contains(clip))
                            {
                                return true;
                            }
                            var clipRect = GetFrameBounds(clip);
                            return intersectRects.Any(rect =>
                                    rect.Left < clipRect.Right && rect.Top < clipRect.Bottom && clipRect.Top < rect.Bottom);
                        }))
                        {
                            continue;
                        }
                        foreach (var clip in entry.EnumerateUntilEndOfGroup())
                        {
                            clip.Position = new Point(clip.Position.X + clipHorizontalMargin, clip.Position.Y);
                        }
                    }
                }
                finally
                {
                    ++j;
                }
            }
        }

        /// <summary>
        /// Without a connector, or when the connector leads to a different group, nothing happens;
        /// otherwise the destination goes one slot to the right.
        /// </summary>
        private static void LayoutConnectorDestination(ICardViewModel viewModel)
        {
            if (viewModel.Connector == null || viewModel.Connector.AsDifferentGroup)
            {
                return;
            }
            var frameBounds = GetFrameBounds(viewModel);
            viewModel.Connector.Destination.Position = GetLeftBesidePosition(frameBounds);
        }

        /// <summary>
        /// Returns Rect.Empty for unfolded cards, and for folded cards without a same-group socket
        /// after laying out their connector destination. Any other folded card goes below its
        /// group's top card when prev is empty, or beside prev otherwise. Its new bounds are
        /// returned so they can serve as the next prev.
        /// </summary>
        public static Rect LayoutOutOfConnection(ICardViewModel viewModel, Rect prev)
        {
            if (!viewModel.IsFolded)
            {
                return Rect.Empty;
            }
            if (viewModel.Socket == null || viewModel.Socket.AsDifferentGroup)
            {
                LayoutConnectorDestination(viewModel);
                return Rect.Empty;
            }
            if (prev.IsEmpty)
            {
                var groupFrameBounds = GetFrameBounds(viewModel.GetTopOfGroup());
                viewModel.Position = GetBottomBesidePosition(groupFrameBounds, groupFrameBounds.Bottom);
            }
            else
            {
                viewModel.Position = GetLeftBesidePosition(prev);
            }
            return GetFrameBounds(viewModel);
        }

        /// <summary>
        /// index counts cards in the current row, with the top card as 1. The 2nd to 4th cards go
        /// right of the previous one. The 5th starts a new row, centered under the row's first
        /// card, below the lowest bottom seen in that row.
        /// </summary>
        public static void LayoutGroupView(CardFrameView view)
        {
            var topOfGroupView = view.GetTopOfGroupView();
            var current = topOfGroupView.FrameBounds;
            var currentFirstBounds = current;
            var currentRowBottom = current.Bottom;
            var index = 1;
            foreach (var groupView in topOfGroupView.EnumerateUntilEndOfGroupView().Skip(1))
            {
                if (index >= 4)
                {
                    var position = GetBottomBesidePosition(current, currentRowBottom);
                    groupView.SetViewModelPosition(position);
                    current = groupView.FrameBounds;
                    currentFirstBounds = current;
                    currentRowBottom = current.Bottom;
                    index = 1;
                }
                else
                {
                    var position = GetLeftBesidePosition(currentFirstBounds);
                    groupView.SetViewModelPosition(position);
                    // Holds the card just placed, so the next one lands right of it; the row's
                    // first card stays in current.
                    currentFirstBounds = groupView.FrameBounds;
                    currentRowBottom = Math.Max(currentRowBottom, currentFirstBounds.Bottom);
                    ++index;
                }
            }
        }
    }
}
