namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    /// <summary>
    /// Status a client reports to the sharing host; values run from not yet heard from, through
    /// unusable states, to Idle, Preparing and Readied.
    /// </summary>
    public enum ScreenSharingClientStatus
    {
        /// <summary>
        /// （初期状態）クライアントからの同期指示はまだ到着していない。
        /// </summary>
        Unknown,
        /// <summary>
        /// サインインしていない。
        /// </summary>
        LoggedOut,
        /// <summary>
        /// 無効なコースを開いている。
        /// </summary>
        InvalidCourse,
        /// <summary>
        /// クライアントがバックグラウンドにある。
        /// </summary>
        IsClientBackground,
        /// <summary>
        /// 待機中（ファイルはダウンロードされていない、あるいは先生が書き込み中）。
        /// </summary>
        Idle,
        /// <summary>
        /// 同期処理中（ファイルは全て受信できていない状態）。
        /// </summary>
        Preparing,
        /// <summary>
        /// 同期完了（ファイルは全て受信できた状態）。
        /// </summary>
        Readied,
    }

    /// <summary>
    /// Narrower readiness view holding only the file-receipt stages of ScreenSharingClientStatus.
    /// </summary>
    public enum ScreenSharingClientReadyState
    {
        /// <summary>
        /// No readiness report has arrived yet.
        /// </summary>
        Unknown,
        /// <summary>
        /// 同期処理中（ファイルは全て受信できていない状態）。
        /// </summary>
        Preparing,
        /// <summary>
        /// 同期完了（ファイルは全て受信できた状態）。
        /// </summary>
        Readied,
    }

    /// <summary>
    /// Role this device plays while showing shared content, split by fullscreen or comparison view.
    /// </summary>
    public enum ScreenReceiverBehavior
    {
        Idle,
        AsPublisherInFullscreen,
        AsPublisherInComparison,
        AsObserverInFullscreen,
        AsReceiverInComparison,
        AsReceiverInFullscreen,
        AsPresenterInFullscreen,
    }
}
