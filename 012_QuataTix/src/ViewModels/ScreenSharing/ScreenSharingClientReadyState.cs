/*
 * Unknown is zero, so a default or unset value reads as Unknown.
 */
namespace QuataTix.ViewModels.ScreenSharing
{
    // 比較表示の準備状態を表します。
    // 値は、サーバ実装に依存します。変更しないでください。
    public enum ScreenSharingClientReadyState
    {
        Unknown = 0,

        // 比較表示の準備中。
        Preparing = 1,

        // 比較表示の準備完了。
        Readied = 2
    }
}
