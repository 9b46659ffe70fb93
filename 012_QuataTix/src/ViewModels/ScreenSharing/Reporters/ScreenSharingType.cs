using System;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    // 画面共有の種類を表す値。
    public enum ScreenSharingType
    {
        // 現在画面共有を行っていない。
        None,

        // 画面共有がフルスクリーン モードで動作中。
        Fullscreen,

        // 画面共有が比較モードで動作中。
        Comparison,
    }
}
