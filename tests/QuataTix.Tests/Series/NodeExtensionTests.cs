/*
 * Tests the Series linking extensions on a minimal Node that only stores Socket, Connector and
 * IsFolded and counts group-change notifications. A Socket refers back to the source node and a
 * Connector forward to the destination, each flagged as same group or different group.
 * TryConnectTo, Disconnect, GetOutOfConnection, TryInterruptInto and the fold calls rewrite these
 * links, and GetNodeState, ToConnectorState and FoldingTransitionFrom derive display states from
 * them. Chains are built with Link, which asserts that each connection succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using DravoNia.Series;
using Xunit;

namespace QuataTix.Tests.Series
{
    public class NodeExtensionTests
    {
        /// <summary>
        /// Node has no linking logic of its own; the extensions read and write its properties, and
        /// Notified counts NotifyGroupConnectionChanged calls.
        /// </summary>
        sealed class Node : INode<Node>
        {
            public Node(string name) { Name = name; }
            public string Name { get; }
            public int Notified;
            public bool IsFolded { get; set; }
            public ISocket<Node> Socket { get; set; }
            public IConnector<Node> Connector { get; set; }
            public void NotifyGroupConnectionChanged() { Notified++; }
        }

        static Node[] Nodes(string names) => names.Select(c => new Node(c.ToString())).ToArray();
        static string Names(IEnumerable<Node> nodes) => string.Concat(nodes.Select(n => n.Name));
        /// <summary>
        /// Link fails the test when a connection is refused, so tests that expect a refusal call
        /// TryConnectTo directly.
        /// </summary>
        static void Link(Node from, Node to, bool same) =>
            Assert.True(from.TryConnectTo(to, same ? ConnectingOption.AsSameGroup : ConnectingOption.AsDifferentGroup));

        // socket / connector: 0 nothing, 1 same group, 2 different group.
        [Theory]
        [InlineData(0, 0, false, NodeState.Unconnected)]
        [InlineData(0, 1, false, NodeState.TopOfGroup)]
        [InlineData(0, 1, true, NodeState.TopOfFoldedGroup)]
        [InlineData(0, 2, true, NodeState.ConnectingToGroup)]
        [InlineData(1, 0, false, NodeState.EndOfGroup)]
        [InlineData(1, 1, false, NodeState.InGroup)]
        [InlineData(1, 2, false, NodeState.EndOfGroupAndConnectingToGroup)]
        [InlineData(1, 2, true, NodeState.Folded)]
        [InlineData(2, 0, false, NodeState.Isolated)]
        [InlineData(2, 1, false, NodeState.TopOfGroup)]
        [InlineData(2, 1, true, NodeState.TopOfFoldedGroup)]
        [InlineData(2, 2, false, NodeState.IsolatedAndConnectingToGroup)]
        public void NodeStateFollowsLinksAndFolding(int socket, int connector, bool folded, NodeState expected)
        {
            // The middle node gets its socket from p and its connector to x by direct assignment,
            // bypassing TryConnectTo, so each combination is judged on its own. For example, a
            // same-group socket with a different-group connector gives
            // EndOfGroupAndConnectingToGroup, or Folded when the node is folded.
            var n = Nodes("pnx");
            if (socket > 0) n[1].Socket = new Socket<Node>(n[0], socket == 2);
            if (connector > 0) n[1].Connector = new Connector<Node>(n[2], connector == 2);
            n[1].IsFolded = folded;
            Assert.Equal(expected, n[1].GetNodeState());
        }

        [Fact]
        public void FoldedTopReportsWhetherItsGroupEndLinksOn()
        {
            var n = Nodes("ABC");
            Link(n[0], n[1], true);
            n[0].FoldGroup();
            Assert.Equal(NodeState.TopOfFoldedGroup, n[0].GetNodeState());
            // Once the group's end B links on to C as a different group, the folded top A also
            // reports that its group connects on.
            Link(n[1], n[2], false);
            Assert.Equal(NodeState.TopOfFoldedGroupAndConnectingToGroup, n[0].GetNodeState());
        }

        [Fact]
        public void GroupsAndSeriesAreWalkedAcrossLinks()
        {
            var n = Nodes("ABCD");
            Link(n[0], n[1], true);
            Link(n[1], n[2], true);
            Link(n[2], n[3], false);
            Assert.Equal("ABC", Names(n[0].EnumerateUntilEndOfGroup()));
            Assert.Equal("CBA", Names(n[2].EnumerateUntilTopOfGroup()));
            Assert.Equal("BCD", Names(n[1].EnumerateUntilEndOfSeries()));
            Assert.Equal("DCBA", Names(n[3].EnumerateUntilTopOfSeries()));
            Assert.Same(n[0], n[2].GetTopOfGroup());
            Assert.Same(n[2], n[0].GetEndOfGroup());
            Assert.Same(n[3], n[3].GetTopOfGroup());
            Assert.Same(n[0], n[3].GetTopOfSeries());
            Assert.Same(n[3], n[0].GetEndOfSeries());
            Assert.Same(n[1].Socket, n[0].Connector);
        }

        // AsSameGroupIfPossible joins a lone node or a folded group's top as another group.
        [Theory]
        [InlineData("lone", true)]
        [InlineData("group", false)]
        [InlineData("folded", true)]
        public void ConnectIfPossibleChoosesGroupByDestination(string destination, bool asDifferentGroup)
        {
            var n = Nodes("ABC");
            if (destination != "lone") Link(n[1], n[2], true);
            if (destination == "folded") n[1].FoldGroup();
            // B's socket source becomes A in every case; only the unfolded B-C group makes A join
            // as the same group.
            Assert.True(n[0].TryConnectTo(n[1]));
            Assert.Equal(asDifferentGroup, n[0].Connector.AsDifferentGroup);
            Assert.Same(n[0], n[1].GetSocketSource());
        }

        [Theory]
        [InlineData(2, 0)]
        [InlineData(1, 1)]
        public void ConnectRefusesLoops(int from, int to)
        {
            var n = Nodes("ABC");
            Link(n[0], n[1], true);
            Link(n[1], n[2], true);
            // Linking C to A would close a loop, and B to B would link a node to itself. Both are
            // refused, the chain stays A-B-C, and A still has no socket.
            Assert.False(n[from].TryConnectTo(n[to]));
            Assert.Equal("ABC", Names(n[0].EnumerateUntilEndOfSeries()));
            Assert.Null(n[0].Socket);
        }

        [Fact]
        public void ConnectFromFoldedNodeRefusesANodeOfItsOwnGroup()
        {
            var n = Nodes("AB");
            Link(n[0], n[1], true);
            n[0].FoldGroup();
            // A folded top may not connect to a node inside its own group, so B keeps its socket
            // from A and gains no connector.
            Assert.False(n[0].TryConnectTo(n[1], ConnectingOption.AsDifferentGroup));
            Assert.Null(n[1].Connector);
            Assert.Same(n[0], n[1].GetSocketSource());
        }

        [Fact]
        public void ConnectMovesDestinationFromItsOldParent()
        {
            var n = Nodes("ABCX");
            Link(n[1], n[2], true);
            Link(n[0], n[3], true);
            // C, already linked from B, moves under A: B loses its connector and ends up
            // unconnected, and A's previous destination X loses its socket, leaving the series
            // A-C.
            Link(n[0], n[2], true);
            Assert.Null(n[1].Connector);
            Assert.Null(n[3].Socket);
            Assert.Equal("AC", Names(n[0].EnumerateUntilEndOfSeries()));
            Assert.Equal(NodeState.Unconnected, n[1].GetNodeState());
        }

        [Fact]
        public void ConnectFromFoldedNodeLinksItsGroupEndAndNotifiesTop()
        {
            var n = Nodes("ABX");
            Link(n[0], n[1], true);
            n[0].FoldGroup();
            // From the folded top A, the new link starts at the group's end B as a different
            // group, and A is notified exactly once.
            Assert.True(n[0].TryConnectTo(n[2]));
            Assert.Same(n[1], n[2].GetSocketSource());
            Assert.True(n[1].Connector.AsDifferentGroup);
            Assert.Equal(1, n[0].Notified);
            Assert.Equal(NodeState.TopOfFoldedGroupAndConnectingToGroup, n[0].GetNodeState());
        }

        [Fact]
        public void FoldAndUnfoldCoverWholeGroupsOnly()
        {
            var n = Nodes("ABCDE");
            Link(n[0], n[1], true);
            Link(n[1], n[2], false);
            Link(n[2], n[3], true);
            // Folding from B covers only the group A-B, because B-C is a different-group link.
            // Unfolding from A clears it, and folding from the unconnected E folds nothing.
            // FoldSeries from B then folds A through D but not E.
            n[1].FoldGroup();
            Assert.Equal(new[] { true, true, false, false, false }, n.Select(x => x.IsFolded));
            n[0].UnfoldGroup();
            n[4].FoldGroup();
            Assert.All(n, x => Assert.False(x.IsFolded));
            n[1].FoldSeries();
            Assert.Equal(new[] { true, true, true, true, false }, n.Select(x => x.IsFolded));
            Assert.Equal(NodeState.Folded, n[3].GetNodeState());
        }

        [Fact]
        public void DisconnectCutsLinkAndClearsFoldOfLoneNodes()
        {
            var n = Nodes("ABCD");
            Link(n[0], n[1], true);
            Link(n[1], n[2], true);
            n[0].FoldGroup();
            Link(n[2], n[3], false);
            n[0].Disconnect(); // folded: the link leaving the group's end is cut
            Assert.Null(n[2].Connector);
            Assert.Null(n[3].Socket);
            Assert.True(n[0].Notified > 0);
            n[0].UnfoldGroup();
            // With the group unfolded, disconnecting B cuts B-C: B remains the end of A's group,
            // and C becomes unconnected.
            n[1].Disconnect();
            Assert.Equal(NodeState.EndOfGroup, n[1].GetNodeState());
            Assert.Equal(NodeState.Unconnected, n[2].GetNodeState());
        }

        [Theory]
        [InlineData(true, true, false)]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        public void GetOutOfConnectionJoinsNeighbours(bool sameBefore, bool sameAfter, bool joinedAsDifferent)
        {
            var n = Nodes("ABC");
            Link(n[0], n[1], sameBefore);
            Link(n[1], n[2], sameAfter);
            // Taking B out links A directly to C. The new link is same group only when both
            // removed links were same group.
            n[1].GetOutOfConnection();
            Assert.Equal(NodeState.Unconnected, n[1].GetNodeState());
            Assert.Same(n[2], n[0].GetConnectorDestination());
            Assert.Equal(joinedAsDifferent, n[0].Connector.AsDifferentGroup);
        }

        [Fact]
        public void InterruptInsertsBetweenConnectionEnds()
        {
            var n = Nodes("ABX");
            Link(n[0], n[1], true);
            // A null connection is refused. Interrupting A-B places X between them, and a second
            // attempt on A's connection, which is now A-X, fails because X is already part of it.
            Assert.False(n[2].TryInterruptInto(null));
            Assert.True(n[2].TryInterruptInto(n[0].GetOwnedConnection()));
            Assert.Equal("AXB", Names(n[0].EnumerateUntilEndOfSeries()));
            Assert.False(n[2].TryInterruptInto(n[0].GetOwnedConnection()));
        }

        [Theory]
        [InlineData(NodeState.Unconnected, WaitTransitionUsage.NotWait, ConnectorState.Invisible)]
        [InlineData(NodeState.Folded, WaitTransitionUsage.NotWait, ConnectorState.Invisible)]
        [InlineData(NodeState.ConnectingToGroup, WaitTransitionUsage.NotWait, ConnectorState.Node2Group)]
        [InlineData(NodeState.TopOfGroup, WaitTransitionUsage.NotWait, ConnectorState.Node2Node)]
        [InlineData(NodeState.TopOfGroup, WaitTransitionUsage.UnfoldingGroup, ConnectorState.Invisible)]
        [InlineData(NodeState.TopOfGroup, WaitTransitionUsage.UnfoldingConnectedGroup, ConnectorState.Node2Group)]
        [InlineData(NodeState.TopOfFoldedGroupAndConnectingToGroup, WaitTransitionUsage.NotWait, ConnectorState.Group2Group)]
        [InlineData(NodeState.InGroup, WaitTransitionUsage.UnfoldingGroup, ConnectorState.Node2Node)]
        [InlineData(NodeState.EndOfGroupAndConnectingToGroup, WaitTransitionUsage.NotWait, ConnectorState.Node2Group)]
        [InlineData(NodeState.Isolated, WaitTransitionUsage.NotWait, ConnectorState.Invisible)]
        public void ConnectorStateFollowsNodeState(NodeState state, WaitTransitionUsage usage, ConnectorState expected)
        {
            // TopOfGroup, for example, maps to Node2Node normally, to Invisible while its group
            // unfolds, and to Node2Group while a connected group unfolds.
            Assert.Equal(expected, state.ToConnectorState(usage));
        }

        [Theory]
        [InlineData(NodeState.InGroup, NodeState.Folded, FoldingTransition.FoldingToUnder)]
        [InlineData(NodeState.Folded, NodeState.InGroup, FoldingTransition.UnfoldingFromUnder)]
        [InlineData(NodeState.Folded, NodeState.TopOfFoldedGroup, FoldingTransition.UnfoldingFromUnder)]
        [InlineData(NodeState.TopOfGroup, NodeState.TopOfFoldedGroup, FoldingTransition.FoldingToOver)]
        [InlineData(NodeState.TopOfFoldedGroupAndConnectingToGroup, NodeState.TopOfGroup, FoldingTransition.UnfoldingFromOver)]
        [InlineData(NodeState.TopOfFoldedGroup, NodeState.TopOfFoldedGroupAndConnectingToGroup, FoldingTransition.Unchanged)]
        [InlineData(NodeState.InGroup, NodeState.EndOfGroup, FoldingTransition.Unchanged)]
        public void FoldingTransitionComparesStates(NodeState from, NodeState to, FoldingTransition expected)
        {
            // InGroup to Folded is FoldingToUnder and TopOfGroup to TopOfFoldedGroup is
            // FoldingToOver, while state changes that leave the node's folding as it was report
            // Unchanged.
            Assert.Equal(expected, NodeStateExtension.FoldingTransitionFrom(from, to));
        }
    }
}
