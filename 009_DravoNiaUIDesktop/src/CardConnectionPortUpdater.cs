/*
 * Recomputes which ports the links between visible card frames use and stores each choice on the
 * frames. For a link it first evaluates the source-to-destination ranking. It then picks the
 * destination's incoming port, stores it with SetPrevOutletPort, picks the source port nearest
 * that socket and stores it with SetNextSourcePort. A second ranking is held because choosing the
 * incoming port also evaluates the destination's outgoing link. The public methods differ in which
 * links they walk: one group, the groups a series touches, or the links a drag affects.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using DravoNia.Series;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    public class CardConnectionPortUpdater
    {
        private readonly CardConnectionPortRanking _targetRanking;
        private readonly CardConnectionPortRanking _nextRanking;

        /// <summary>
        /// Yields the frames whose groups need updating. Unconnected and Folded give none, and a
        /// frame connecting to a group gives itself. Group members give their group top. Top and
        /// isolated states also give the visible frame before the top, whose group is then walked
        /// too.
        /// </summary>
        private static IEnumerable<CardFrameView> EnumerateUpdatingTargetGroupViews(CardFrameView rootView)
        {
            switch (rootView.NodeState)
            {
                case NodeState.Unconnected:
                case NodeState.Folded:
                    break;
                case NodeState.ConnectingToGroup:
                    yield return rootView;
                    break;
                case NodeState.TopOfGroup:
                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                case NodeState.TopOfFoldedGroup:
                    var topViewInOpeGroup = rootView.GetTopOfGroupView();
                    yield return topViewInOpeGroup;
                    var srcViewInOpeGroup = topViewInOpeGroup.GetVisiblePrevView();
                    if (srcViewInOpeGroup != null)
                    {
                        yield return srcViewInOpeGroup;
                    }
                    break;
                case NodeState.InGroup:
                case NodeState.EndOfGroup:
                case NodeState.EndOfGroupAndConnectingToGroup:
                    yield return rootView.GetTopOfGroupView();
                    break;
                case NodeState.Isolated:
                case NodeState.IsolatedAndConnectingToGroup:
                    var topView = rootView.GetTopOfGroupView();
                    yield return topView;
                    var prevView = topView.GetVisiblePrevView();
                    if (prevView != null)
                    {
                        yield return prevView;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Walks from the group top and yields each frame that has a visible next frame, so each
        /// yield starts a link. After stepping onto a frame whose socket is AsDifferentGroup it
        /// stops, so the link into that frame is included but nothing beyond.
        /// </summary>
        private static IEnumerable<CardFrameView> EnumerateConnectorVisibleViewsInGroup(CardFrameView rootView)
        {
            var currentView = rootView.GetTopOfGroupView();
            CardFrameView outView;
            while ((outView = currentView.GetVisibleNextView()) != null)
            {
                yield return currentView;
                currentView = outView;
                if (currentView.ViewModel.Socket.AsDifferentGroup)
                {
                    break;
                }
            }
        }

        public CardConnectionPortUpdater()
        {
            _targetRanking = new CardConnectionPortRanking();
            _nextRanking = new CardConnectionPortRanking();
        }

        private PortLocation DecideDestinationPort(CardFrameView destinationView,
            bool keepDestinationConnectorPort)
        {
            // A socket from a different group, or a kept connector port, is settled from this
            // link's ranking alone, skipping the disabled destination port.
            if ((destinationView.ViewModel.Socket.AsDifferentGroup) ||
                (keepDestinationConnectorPort))
            {
                var dstBestDstPortEntry0 = _targetRanking
                    .GetBestDestinationPortEntry(destinationView, keepDestinationConnectorPort);
                return dstBestDstPortEntry0.DestinationPort;
            }
            var nextView = destinationView.GetVisibleNextView();
            if (nextView == null)
            {
                return _targetRanking
                    .GetBestDestinationPortEntry(destinationView, false)
                    .DestinationPort;
            }

            CardConnectionPortEntry dstBest, dstSecond;
            _targetRanking
                .GetDestinationPortEntries(destinationView, false, out dstBest, out dstSecond);

            // keepDestinationConnectorPort is false on this path, since a true flag returned
            // above.
            _nextRanking.Evaluate(destinationView, nextView, keepDestinationConnectorPort);
            var dstEntry = _nextRanking.GetBestSourcePortEntry(destinationView, keepDestinationConnectorPort);

            // When the outgoing link would leave by the same side with a lower score, the incoming
            // link gives that side up. E.g. incoming Left at 0.4 against outgoing Left at 0.1
            // takes the second destination port.
            if ((dstBest.DestinationPort == dstEntry.SourcePort)
                && (dstBest.Score > dstEntry.Score))
            {
                return dstSecond.DestinationPort;
            }
            return dstBest.DestinationPort;
        }

        private double GetSourcePortLocationScore(CardFrameView srcView,
                CardConnectionPortEntry portEntry, Point socketPosition)
        {
            var portPosition = srcView.GetCandidatePortPosition(portEntry.SourcePort, false);
            var dx = socketPosition.X - portPosition.X;
            var dy = socketPosition.Y - portPosition.Y;
            // Squared distance suffices because it is only compared.
            return dx*dx + dy*dy;
        }

        private PortLocation DecideSourcePort(CardFrameView srcView,
            CardFrameView dstView, PortLocation socketPort)
        {
            var socketPosition = dstView.GetCandidatePortPosition(socketPort, dstView.HasGroupGrip);

            CardConnectionPortEntry srcBest, srcSecond;
            // Passing true keeps the source's PrevOutletPort out of the two candidates in the
            // states that allow it.
            _targetRanking.GetSourcePortEntries(srcView, true, out srcBest, out srcSecond);

            var bestScore = GetSourcePortLocationScore(srcView, srcBest, socketPosition);
            var secondScore = GetSourcePortLocationScore(srcView, srcSecond, socketPosition);

            // Picks whichever of the two ranked source ports lies closer to the chosen socket; a
            // tie keeps the best.
            return (bestScore > secondScore) ? srcSecond.SourcePort : srcBest.SourcePort;
        }

        private void UpdateConnectionPorts(CardFrameView sourceView,
            CardFrameView destinationView, bool keepDestinationConnectorPort)
        {
            // The destination port is decided first because DecideSourcePort measures distances to
            // that socket.
            _targetRanking.Evaluate(sourceView, destinationView, true);
            var destinationPort = DecideDestinationPort(destinationView,
                keepDestinationConnectorPort);
            destinationView.SetPrevOutletPort(destinationPort);

            var sourcePort = DecideSourcePort(sourceView, destinationView, destinationPort);
            sourceView.SetNextSourcePort(sourcePort);
        }

        public void UpdatePortsInGroup(CardFrameView rootView)
        {
            foreach (var view in EnumerateConnectorVisibleViewsInGroup(rootView))
            {
                var nextView = view.GetVisibleNextView();
                // Never null here, because the enumerator only yields frames that have a visible
                // next frame.
                UpdateConnectionPorts(view, nextView, false);
            }
        }

        public void UpdatePortsInSeries(CardFrameView rootView)
        {
            foreach (var view in EnumerateUpdatingTargetGroupViews(rootView))
            {
                UpdatePortsInGroup(view);
            }
        }

        /// <summary>
        /// While dragging, only the link into the socket card and the link out of the connector
        /// card are refreshed; a connector card in Folded state is handled from the top of its
        /// group.
        /// </summary>
        public void UpdatePortsForDragging(CardFrameView socketSide, CardFrameView connectorSide)
        {
            // The socket side's incoming link is redone with no destination port kept.
            var socketPrevView = socketSide.GetVisiblePrevView();
            if (socketPrevView != null)
            {
                UpdateConnectionPorts(socketPrevView, socketSide, false);
            }
            // A folded connector card's outgoing link starts at its group top, so that frame is
            // the source. Its next frame keeps its connector port.
            if (connectorSide.NodeState == NodeState.Folded)
            {
                var connectorParentView = connectorSide.GetTopOfGroupView();
                var connectorNextView = connectorParentView.GetVisibleNextView();
                if (connectorNextView != null)
                {
                    UpdateConnectionPorts(connectorParentView, connectorNextView, true);
                }
            }
            else
            {
                var connectorNextView = connectorSide.GetVisibleNextView();
                if (connectorNextView != null)
                {
                    UpdateConnectionPorts(connectorSide, connectorNextView, true);
                }
            }
        }
    }
}
