/*
 * Ranks the four directions a link between two card frames can take and maps each direction to a
 * source port and a destination port. Evaluate finds the angle from the source center to the
 * destination center. It scores the nearest direction, the neighbour the angle leans toward and
 * the other neighbour. When the nearest direction is disabled and the offset is small, it ranks
 * the opposite direction instead of the nearest one. The three entries live in fields, so the
 * getters must follow Evaluate and read its last result. Each getter skips an entry whose port is
 * disabled for the frame's NodeState and moves the next entry up.
 */
using System;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNia.Series;

namespace DravoNia.UI.Desktop
{
    /// <summary>
    /// src側で disable ポートを選んだときのdestination スコアは大きくなる.
    /// destination側で disable ポートを選んだときのsrcスコアは大きくなる.
    /// つまりスコアは低いほうが良い.
    /// スコアが等しいとき, 0, 1, 2, 3 の data flow east(0) の順で決まる.
    /// </summary>
    public struct CardConnectionPortEntry
    {
        /// <summary>
        /// Direction index 0 to 3 for Atan2 angles of 0, 90, 180 and 270 degrees, that is +X, +Y,
        /// -X and -Y, used to index the lookup tables.
        /// </summary>
        public int PortIndex { get; set; }
        /// <summary>
        /// The nearest direction scores 0 to 0.5 and its leaning neighbour 0.5 to 1. The other
        /// neighbour scores 1 and the opposite direction 2.
        /// </summary>
        public double Score { get; set; }
        public PortLocation DestinationPort { get; set; }
        public PortLocation SourcePort { get; set; }
    }

    public static class CardConnectionPortLookupTables
    {
        /// <summary>
        /// Indexed by direction; each vector is that direction turned a quarter turn, e.g. index 0
        /// (+X) gives (0,1).
        /// </summary>
        public static readonly Point[] PerpendicularLookupTable = new[]
        {
            new Point(0.0, 1.0), new Point(-1.0, 0.0), new Point(0.0, -1.0), new Point(1.0, 0.0)
        };

        /// <summary>
        /// Port the link leaves the source by for each direction: a destination toward +X is
        /// reached from Right and, per the next table, entered at Left.
        /// </summary>
        public static readonly PortLocation[] SourcePortLookupTable =
        {
            PortLocation.Right, PortLocation.Bottom, PortLocation.Left, PortLocation.Top
        };

        public static readonly PortLocation[] DestinationPortLookupTable =
        {
            PortLocation.Left, PortLocation.Top, PortLocation.Right, PortLocation.Bottom
        };

        /// <summary>
        /// Inverse of SourcePortLookupTable; Nowhere gives -1, which equals no direction index, so
        /// no direction is disabled.
        /// </summary>
        public static int SourcePortToIndex(PortLocation portLocation)
        {
            switch (portLocation)
            {
                case PortLocation.Nowhere:
                    return -1;
                case PortLocation.Left:
                    return 2;
                case PortLocation.Top:
                    return 3;
                case PortLocation.Right:
                    return 0;
                case PortLocation.Bottom:
                    return 1;
                default:
                    throw new ArgumentOutOfRangeException(nameof(portLocation));
            }
        }

        /// <summary>
        /// Inverse of DestinationPortLookupTable, again -1 for Nowhere. Source Left and destination
        /// Right both map to 2, the -X direction.
        /// </summary>
        public static int DestinationPortToIndex(PortLocation portLocation)
        {
            switch (portLocation)
            {
                case PortLocation.Nowhere:
                    return -1;
                case PortLocation.Left:
                    return 0;
                case PortLocation.Top:
                    return 1;
                case PortLocation.Right:
                    return 2;
                case PortLocation.Bottom:
                    return 3;
                default:
                    throw new ArgumentOutOfRangeException(nameof(portLocation));
            }
        }
    }

    public sealed class CardConnectionPortRanking
    {
        /// <summary>
        /// Ranked entries from the last Evaluate call; the instance is reused, so each Evaluate
        /// overwrites all three.
        /// </summary>
        private CardConnectionPortEntry _best;
        private CardConnectionPortEntry _second;
        private CardConnectionPortEntry _third;

        private static Rect GetSourceBounds(CardFrameView frameView)
        {
            return frameView.FrameBounds;
        }

        /// <summary>
        /// A frame with a group grip is entered through its grip, so the destination's center and
        /// size come from GripBounds.
        /// </summary>
        private static Rect GetDestinationBounds(CardFrameView frameView)
        {
            return frameView.HasGroupGrip ? frameView.GripBounds : frameView.FrameBounds;
        }

        /// <summary>
        /// Direction the source may not leave by: Left (index 2) for a grip frame, otherwise its
        /// PrevOutletPort when keepSocketPort is set, else -1.
        /// </summary>
        private static int GetSouceDisablePortIndex(CardFrameView frameView, bool keepSocketPort = false)
        {
            if (frameView.HasGroupGrip)
            {
                return CardConnectionPortLookupTables.SourcePortToIndex(PortLocation.Left);
            }
            if (keepSocketPort)
            {
                return CardConnectionPortLookupTables.SourcePortToIndex(frameView.PrevOutletPort);
            }
            return CardConnectionPortLookupTables.SourcePortToIndex(PortLocation.Nowhere);
        }

        /// <summary>
        /// Same rule for the destination, using Right (index 2). Evaluate passes no flag, so only
        /// the grip case disables a destination direction there.
        /// </summary>
        private static int GetDestinationDisablePortIndex(CardFrameView frameView, bool keepConnectorPort = false)
        {
            if (frameView.HasGroupGrip)
            {
                return CardConnectionPortLookupTables.DestinationPortToIndex(PortLocation.Right);
            }
            if (keepConnectorPort)
            {
                return CardConnectionPortLookupTables.DestinationPortToIndex(frameView.NextSourcePort);
            }
            return CardConnectionPortLookupTables.DestinationPortToIndex(PortLocation.Nowhere);
        }

        /// <summary>
        /// Port the getters treat as unusable on the source, chosen by NodeState. Ranked ports come
        /// from the lookup tables, so Nowhere excludes nothing. Unlisted states throw.
        /// </summary>
        private static PortLocation GetSourceDisablePort(CardFrameView frameView, bool keepSocketPort)
        {
            switch (frameView.NodeState)
            {
                case NodeState.Unconnected:
                    return PortLocation.Nowhere;
                case NodeState.Folded:
                    return keepSocketPort ? frameView.PrevOutletPort : PortLocation.Nowhere;
                case NodeState.ConnectingToGroup:
                    return PortLocation.Nowhere;
                case NodeState.TopOfGroup:
                case NodeState.TopOfFoldedGroup:
                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                    return PortLocation.Left;
                case NodeState.InGroup:
                    return keepSocketPort ? frameView.PrevOutletPort : PortLocation.Nowhere;
                case NodeState.EndOfGroup:
                case NodeState.EndOfGroupAndConnectingToGroup:
                    return keepSocketPort ? frameView.PrevOutletPort : PortLocation.Nowhere;
                case NodeState.Isolated:
                    return PortLocation.Left;
                case NodeState.IsolatedAndConnectingToGroup:
                    return PortLocation.Left;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Top-of-group and isolated frames refuse Right here. Frames that connect onward refuse
        /// their NextSourcePort only when keepConnectorPort is set.
        /// </summary>
        private static PortLocation GetDestinationDisablePort(CardFrameView frameView, bool keepConnectorPort)
        {
            switch (frameView.NodeState)
            {
                case NodeState.Unconnected:
                    return PortLocation.Nowhere;
                case NodeState.Folded:
                    return PortLocation.Nowhere;
                case NodeState.ConnectingToGroup:
                    return keepConnectorPort ? frameView.NextSourcePort : PortLocation.Nowhere;
                case NodeState.TopOfGroup:
                case NodeState.TopOfFoldedGroup:
                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                    return PortLocation.Right;
                case NodeState.InGroup:
                    return keepConnectorPort ? frameView.NextSourcePort : PortLocation.Nowhere;
                case NodeState.EndOfGroup:
                    return PortLocation.Nowhere;
                case NodeState.EndOfGroupAndConnectingToGroup:
                    return keepConnectorPort ? frameView.NextSourcePort : PortLocation.Nowhere;
                case NodeState.Isolated:
                    return PortLocation.Right;
                case NodeState.IsolatedAndConnectingToGroup:
                    return PortLocation.Right;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public CardConnectionPortRanking()
        {
            _best = new CardConnectionPortEntry();
            _second = new CardConnectionPortEntry();
            _third = new CardConnectionPortEntry();
        }

        /// <summary>
        /// src, dstのポート順位を計算する
        /// </summary>
        public void Evaluate(CardFrameView srcView, CardFrameView dstView, bool keepSrcSocketPort)
        {
            var srcBounds = GetSourceBounds(srcView);
            var srcCenter = srcBounds.Center();
            var srcDisablePortIndex = GetSouceDisablePortIndex(srcView, keepSrcSocketPort);
            var dstBounds = GetDestinationBounds(dstView);
            var dstCenter = dstBounds.Center();
            var dstDisablePortIndex = GetDestinationDisablePortIndex(dstView);

            var centerOffset = dstCenter.Subtract(srcCenter);
            // Angle of the center offset in quarter turns within [0,4); +360 and %360 lift Atan2's
            // negative degrees. E.g. offset (100,30) is 16.7 degrees, giving 0.186.
            var centerOffsetDOA = (Math2D.ToDegree(Math.Atan2(centerOffset.Y, centerOffset.X)) + 360.0)%360.0/90.0%4;
            // Rounding gives 4 for angles just under 360 degrees. The %4 below folds that to 0,
            // while centerOffsetIdx keeps 4 so the signed residual stays small.
            var centerOffsetIdx = (int) Math.Round(centerOffsetDOA);
            var nominalIndex = centerOffsetIdx%4;

            // Residual in [-0.5,0.5]; its sign picks the neighbour the angle leans toward. For
            // 0.186: nominal 0 scores 0.186, candidate 1 (+Y) scores 0.814.
            var candidateDisplacement = Math.Abs(centerOffsetDOA - centerOffsetIdx);
            var candidateCoef = centerOffsetDOA - centerOffsetIdx;
            var candidateIndex = ((int) (nominalIndex + Math.Sign(candidateCoef)*Math.Ceiling(Math.Abs(candidateCoef)))
                                + 4)%4;
            // An exact axis angle has residual 0 and would repeat the nominal index, so the next
            // index is used.
            if (nominalIndex == candidateIndex) candidateIndex = (nominalIndex + 1)%4;

            var fallbackDisplacement = 1.0 - candidateDisplacement;
            // The other neighbour, one step the opposite way from the candidate. Nominal 0 with
            // candidate 1 gives 3; DOA 3.7 (idx 4, nominal 0, candidate 3) gives 1.
            var fallbackIndex = (centerOffsetIdx - (candidateIndex - nominalIndex) + 4)%4;
            var oppositeIndex = (nominalIndex + 2)%4;

            Point perpendicularVector = CardConnectionPortLookupTables.PerpendicularLookupTable[nominalIndex];
            // Half the smaller of the lengths from multiplying the perpendicular vector with each
            // bounds' size; the threshold for the test below.
            var halfOpposingLength = Math.Min(
                perpendicularVector.Multiply(dstBounds.SizeAsPoint()).Length(),
                perpendicularVector.Multiply(srcBounds.SizeAsPoint()).Length())*0.5;

            // The nominal direction is demoted only when it is disabled on either side and the
            // offset, multiplied the same way, stays under the threshold. Otherwise it still ranks
            // first and the getters' NodeState check decides.
            if (((nominalIndex == dstDisablePortIndex)
                &&
                (perpendicularVector.Multiply(centerOffset).Length() < halfOpposingLength))
                || ((nominalIndex == srcDisablePortIndex)
                    &&
                    (perpendicularVector.Multiply(centerOffset).Length() < halfOpposingLength)))
            {
                // 対面スキャンブロック: 接続方向へのプロジェクションが小さい場合は特別処理
                _best.PortIndex = candidateIndex;
                // The leaning neighbour keeps its score, the other neighbour gets 1.0 and the
                // opposite direction 2.0, so the opposite is the last choice.
                _best.Score = fallbackDisplacement;
                _best.SourcePort = CardConnectionPortLookupTables.SourcePortLookupTable[candidateIndex];
                _best.DestinationPort = CardConnectionPortLookupTables.DestinationPortLookupTable[candidateIndex];

                _second.PortIndex = fallbackIndex;
                _second.Score = 1.0;
                _second.SourcePort = CardConnectionPortLookupTables.SourcePortLookupTable[fallbackIndex];
                _second.DestinationPort = CardConnectionPortLookupTables.DestinationPortLookupTable[fallbackIndex];

                _third.PortIndex = oppositeIndex;
                _third.Score = 2.0;
                _third.SourcePort = CardConnectionPortLookupTables.SourcePortLookupTable[oppositeIndex];
                _third.DestinationPort = CardConnectionPortLookupTables.DestinationPortLookupTable[oppositeIndex];
            }
            else
            {
                // The usual order is nominal, then the leaning neighbour, then the other
                // neighbour; the opposite direction is not ranked.
                _best.PortIndex = nominalIndex;
                _best.Score = candidateDisplacement;
                _best.SourcePort = CardConnectionPortLookupTables.SourcePortLookupTable[nominalIndex];
                _best.DestinationPort = CardConnectionPortLookupTables.DestinationPortLookupTable[nominalIndex];

                _second.PortIndex = candidateIndex;
                _second.Score = fallbackDisplacement;
                _second.SourcePort = CardConnectionPortLookupTables.SourcePortLookupTable[candidateIndex];
                _second.DestinationPort = CardConnectionPortLookupTables.DestinationPortLookupTable[candidateIndex];

                _third.PortIndex = fallbackIndex;
                _third.Score = 1.0;
                _third.SourcePort = CardConnectionPortLookupTables.SourcePortLookupTable[fallbackIndex];
                _third.DestinationPort = CardConnectionPortLookupTables.DestinationPortLookupTable[fallbackIndex];
            }
        }

        /// <summary>
        /// Only the best entry is checked; when its source port is disabled, the second is returned
        /// unchecked.
        /// </summary>
        public CardConnectionPortEntry GetBestSourcePortEntry(CardFrameView srcView, bool keepSourceSocketPort)
        {
            var invalidSourcePort = GetSourceDisablePort(srcView, keepSourceSocketPort);
            return (_best.SourcePort == invalidSourcePort) ? _second : _best;
        }

        /// <summary>
        /// Returns the first two of the three entries whose source port is not disabled. The three
        /// directions differ and map to distinct ports, so at most one entry is skipped.
        /// </summary>
        public void GetSourcePortEntries(CardFrameView srcView, bool keepSourceSocketPort,
            out CardConnectionPortEntry dstBest, out CardConnectionPortEntry dstSecond)
        {
            var invalidSourcePort = GetSourceDisablePort(srcView, keepSourceSocketPort);
            if (_best.SourcePort == invalidSourcePort)
            {
                dstBest = _second;
                dstSecond = _third;
            }
            else if (_second.SourcePort == invalidSourcePort)
            {
                dstBest = _best;
                dstSecond = _third;
            }
            else
            {
                dstBest = _best;
                dstSecond = _second;
            }
        }

        /// <summary>
        /// Destination counterpart of GetBestSourcePortEntry, comparing DestinationPort.
        /// </summary>
        public CardConnectionPortEntry GetBestDestinationPortEntry(CardFrameView dstView,
            bool keepDestinationConnectorPort)
        {
            var invalidDestinationPort = GetDestinationDisablePort(dstView, keepDestinationConnectorPort);
            return (_best.DestinationPort == invalidDestinationPort) ? _second : _best;
        }

        /// <summary>
        /// Same skipping as GetSourcePortEntries, checked against the destination's disabled port.
        /// </summary>
        public void GetDestinationPortEntries(CardFrameView dstView, bool keepDestinationConnectorPort,
            out CardConnectionPortEntry dstBest, out CardConnectionPortEntry dstSecond)
        {
            var invalidDestinationPort = GetDestinationDisablePort(dstView, keepDestinationConnectorPort);
            if (_best.DestinationPort == invalidDestinationPort)
            {
                dstBest = _second;
                dstSecond = _third;
            }
            else if (_second.DestinationPort == invalidDestinationPort)
            {
                dstBest = _best;
                dstSecond = _third;
            }
            else
            {
                dstBest = _best;
                dstSecond = _second;
            }
        }
    }
}
