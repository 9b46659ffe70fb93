namespace DravoNia.UI.DX
{
    /// <summary>
    /// プレビューの状態
    /// <para lang="ja">プレビューの状態</para>
    /// </summary>
    public enum DXPreviewState
    {
        /// <summary>
        /// <para lang="ja">未読込</para>
        /// </summary>
        Unloaded,

        /// <summary>
        /// <para lang="ja">読込中</para>
        /// </summary>
        Loading,

        /// <summary>
        /// <para lang="ja">読込済</para>
        /// </summary>
        Loaded,

        /// <summary>
        /// <para lang="ja">読込失敗</para>
        /// </summary>
        Failed,
    }
}
