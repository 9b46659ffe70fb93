namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    // 比較画面共有のレポートを行うタスクへの命令。
    internal enum OperationReportTaskCommand
    {
        // カードの表示を行う命令。
        // カード入れ替えアニメーションと同期させるため、カード切り替えのタイミングを
        // 少し遅らせてから行う必要がある。
        Send,

        // 少し時間を起き、カードをプレビューする命令を呼び出す。
        // Send 直後の待機に用いる
        Delay
    }
}
