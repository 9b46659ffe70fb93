/*
 * Client status whose Preparing and Readied carry 5 and 6, not the 1 and 2 of
 * ScreenSharingClientReadyState, so casting one enum to the other by number would mismatch them.
 */
namespace QuataTix.ViewModels.ScreenSharing
{
    // 比較表示の準備状態と、クライアントの状況を表します。
    // 値は、サーバ実装に依存します。変更しないでください。
    public enum ScreenSharingClientStatus
    {
        Unknown = 0,

        // 未認証。
        LoggedOut = 1,

        // コースを受講していない。
        InvalidCourse = 2,

        // クライアントが背面にいるなどの理由により、クライアントから状態を確認できない。
        IsClientBackground = 3,

        // 比較表示の準備をしていない。
        Idle = 4,

        // 比較表示の準備中。
        Preparing = 5,

        // 比較表示の準備完了。
        Readied = 6
    }
}
