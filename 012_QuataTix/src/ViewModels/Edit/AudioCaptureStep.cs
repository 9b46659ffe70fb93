namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// オーディオキャプチャの状況を表す値を提供します。
    /// </summary>
    public enum AudioCaptureStep
    {
        /// <summary>
        /// 待機中
        /// </summary>
        Ready,

        /// <summary>
        /// 再生中
        /// </summary>
        Started,

        /// <summary>
        /// 停止中
        /// </summary>
        Stopped,

        /// <summary>
        /// 累計100秒を超えたので再生終了。もう操作を受け付けない
        /// </summary>
        Ended
    }
}
