/*
 * Value sets for the node-series logic: what a link leads to, how a new link should be grouped, a
 * node's derived state, how its connector line is drawn, and which folding change a state
 * transition represents.
 */
namespace DravoNia.Series
{
    public enum ConnectionTarget
    {
        Nothing,        // どこにも繋がっていない
        SameGroup,      // 同じグループ
        DifferentGroup, // 異なるグループ
    }

    public enum ConnectingOption
    {
        /// <summary>
        /// TryConnectTo falls back to a separate group when the destination is unconnected or heads
        /// a folded group.
        /// </summary>
        AsSameGroupIfPossible,
        AsSameGroup,
        AsDifferentGroup,
    }

    // ノードの状態
    public enum NodeState
    {
        // 未接続
        Unconnected,
        // 折り畳まれたノード
        Folded,

        // 異なるグループに接続しようとしているノード（すなわち以下のIsolatedノードに相当）
        ConnectingToGroup,

        // 単一または複数ノードのグループの先頭にあるノード
        TopOfGroup,
        // 折り畳まれた単一または複数ノードのグループの先頭にあるノード
        TopOfFoldedGroup,
        // 折り畳まれた単一ノードのグループの先頭にあるノードで、かつ異なるグループに繋がれている
        TopOfFoldedGroupAndConnectingToGroup,

        // 単一または複数ノードのグループ内にあるノード（但し先頭・末尾ではない）
        InGroup,
        // 単一または複数ノードのグループの末端にあるノード
        EndOfGroup,
        // 単一または複数ノードのグループの末端にあるノードで、かつ異なるグループに繋がれている
        EndOfGroupAndConnectingToGroup,

        /// <summary>
        /// The socket crosses a group boundary and there is no connector; GetNodeState ignores
        /// folding here.
        /// </summary>
        Isolated,
        /// <summary>
        /// Both the socket and the connector cross group boundaries.
        /// </summary>
        IsolatedAndConnectingToGroup,
    }

    // コネクタの状態
    public enum ConnectorState
    {
        // 不可視（折り畳まれノードによって隠されているか、単一ノードでグループ化されていない。
        //         ノード同士が接続されていない場合は重ねて表示させないための効果がある。
        Invisible,
        // ノード同士が繋がれている状態
        Node2Node,
        // ノードがグループに繋がれている状態
        Node2Group,
        // グループ同士が繋がれている状態
        Group2Group,
    }

    public enum WaitTransitionUsage
    {
        NotWait,
        FoldingGroup,
        UnfoldingGroup,     // グループを展開する
        UnfoldingConnectedGroup,    // 展開すると繋がっているグループにもつられて展開する
    }

    public enum FoldingTransition
    {
        Unchanged,      // 未変化
        FoldingToUnder, // アンダー側から畳まれた
        UnfoldingFromUnder, // アンダー側から復元
        FoldingToOver,      // オーバー側から畳まれた
        UnfoldingFromOver,  // オーバー側から復元
    }
}
