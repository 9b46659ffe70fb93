using System;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// Kind of screen currently being shared; None means nothing is shared.
    /// </summary>
    public enum ScreenSharingType
    {
        None,
        /// <summary>
        /// コアページ
        /// </summary>
        Fullscreen,
        /// <summary>
        /// 比較
        /// </summary>
        Comparison,
    }
}
