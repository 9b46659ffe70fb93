using System;
using System.Windows;
using System.Windows.Input;

namespace QuataTix.Launcher.Views
{
    /// <summary>
    /// エラーメッセージダイアログ
    /// </summary>
    public partial class ErrorMessageDialog
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">ダイアログに表示するメッセージ</param>
        public ErrorMessageDialog(string message)
        {
            InitializeComponent();

            // Positioning is deferred to Loaded, as in the confirmation dialog.
            Loaded += OnLoaded;
            MessageDialogMessageTextBlock.Text = message;
        }

        /// <summary>
        /// OK ボタンを押したときに実行する処理
        /// </summary>
        /// <param name="sender">ボタンの <c>object</c></param>
        /// <param name="e">イベントデータ</param>
        private void DialogCloseRequested(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// ダイアログ読み込み後の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // 中心に配置する
            var workArea = SystemParameters.WorkArea;
            // Centres the dialog in the work area; for example, a 1080 pixel high area with a 240
            // pixel dialog gives Top = 420.
            Left = (workArea.Width - Width) / 2;
            Top = (workArea.Height - Height) / 2;

            // Enter, ESC キーを受け付けるために最大限の注意を払います
            Activate();
            // Focus is taken so that Enter and Esc close the dialog without needing a click first.
            Focus();
        }

        /// <summary>
        /// ダイアログがアクティブで OS が処理を終えた状態でキーが押されたときの処理
        /// </summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Enter ESC キーで閉じる
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                // Enter and Esc act the same as the OK button.
                Close();
            }
        }
    }
}
