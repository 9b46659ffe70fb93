using System;
using System.Windows;
using System.Windows.Input;

namespace QuataTix.Launcher.Views
{
    /// <summary>
    /// 確認ダイアログ
    /// </summary>
    public partial class ConfirmationDialog
    {
        /// <summary>
        /// ダイアログの処理結果
        /// </summary>
        public bool Result;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">ダイアログタイトル</param>
        /// <param name="message">ダイアログメッセージ</param>
        /// <param name="leftButtonContent">ダイアログの左側に表示されるボタンに書くテキスト</param>
        /// <param name="rightButtonContent">ダイアログの右側に表示されるボタンに書くテキスト</param>
        public ConfirmationDialog(
            string title, string message, string leftButtonContent, string rightButtonContent)
        {
            InitializeComponent();
            // Positioning waits for Loaded because that is when Width and Height are final.
            Loaded += OnLoaded;

            TitleTextBlock.Text = title;
            MessageTextBlock.Text = message;
            LeftButton.Content = leftButtonContent;
            RightButton.Content = rightButtonContent;
        }

        /// <summary>
        /// ユーザーが右側のボタンを押したときの処理
        /// </summary>
        /// <param name="sender">ボタンオブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Accept(object sender, EventArgs e)
        {
            // Only the right button sets Result to true; closing by any other path leaves it
            // false.
            Result = true;
            Close();
        }

        /// <summary>
        /// ユーザーが左側のボタンを押したときの処理
        /// </summary>
        /// <param name="sender">ボタンオブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Cancel(object sender, EventArgs e)
        {
            Result = false;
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
            // Centres the dialog inside the work area, the screen minus the taskbar; for example,
            // a 1920 pixel wide area with a 480 pixel dialog gives Left = 720. Any work area
            // offset is ignored.
            Left = (workArea.Width - Width) / 2;
            Top = (workArea.Height - Height) / 2;

            // Enter, ESC キーを受け付けるために最大限の注意を払います
            Activate();
            // The window is Topmost and hidden from the taskbar, so it is activated and focused
            // explicitly so that key presses reach OnKeyDown.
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
                // Enter and Esc both close without setting Result, so either key reads as the left
                // (cancel) choice.
                Close();
            }
        }
    }
}
