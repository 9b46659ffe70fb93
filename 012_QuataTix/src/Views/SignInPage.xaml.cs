/*
 * Sign-in page that turns the entered local part, domain and password into a Credential and runs
 * the view model's SignInCommand. The button and the Enter key both reach SignInAsync. Enter first
 * moves focus from the domain box to the local-part box and then to the password box, and signs in
 * only when neither text box has focus. A ProcessState keeps a second Enter press from acting
 * while the first is still awaited.
 */
using System;
using System.Threading.Tasks;
using QuataTix.Models.Remote;
using QuataTix.ViewModels;
using DravoNia.Foundation;
using Prism.Windows.Mvvm;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace QuataTix.Views
{
    /// <summary>
    /// サインインページです。
    /// </summary>
    public sealed partial class SignInPage : SessionStateAwarePage
    {
        /// <summary>
        /// Shared by every Enter press on this page; IsProcessing is checked before a new press is
        /// handled.
        /// </summary>
        private readonly ProcessState _processState;

        /// <summary>
        /// SignInPage のコンストラクタです。
        /// </summary>
        public SignInPage()
        {
            this.InitializeComponent();

            this._processState = new ProcessState();
        }

        /// <summary>
        /// ViewModel を取得します。
        /// </summary>
        private ISignInPageViewModel ViewModel => base.DataContext as ISignInPageViewModel;

        /// <summary>
        /// Returns without doing anything when DataContext is not an ISignInPageViewModel.
        /// </summary>
        private async Task SignInAsync()
        {
            if (ViewModel != null)
            {
                var localPart = LocalPartTextBox.Text.Trim();
                var domain = DomainTextBox.Text.Trim();
                var signInId = new SignInId(localPart, domain);
                // The two text boxes are trimmed, but the password is passed exactly as typed.
                var credential = Credential.FromClearPassword(signInId, PasswordBox.Password);
                await this.ViewModel.SignInCommand.ExecuteAsync(credential);
            }
        }

        /// <summary>
        /// VirtualKey.Enter キーが押された時の処理をする。
        /// </summary>
        /// <param name="e"></param>
        protected override async void OnKeyDown(KeyRoutedEventArgs e)
        {
            base.OnKeyDown(e);

            const VirtualKey enterKey = VirtualKey.Enter;
            if (e.Key == enterKey)
            {
                // サインインページでは、トライアルにより遷移してきたエントリーコードによる
                // サインイン試行の可能性がある。よって、以下の記述が必要になる。
                if (this.ViewModel != null &&
                    !this.ViewModel.TrialSchoolEntryViewViewModel.IsEnabled &&
                    !this._processState.IsProcessing)
                {
                    // The processing scope is disposed only after the awaited sign-in completes,
                    // because the await sits inside the using block.
                    using (this._processState.BeginProcessing())
                    {
                        e.Handled = true;

                        // A box without focus reports Unfocused, so any other value means that box
                        // currently holds focus.
                        if (this.DomainTextBox.FocusState != FocusState.Unfocused)
                        {
                            this.LocalPartTextBox.Focus(FocusState.Programmatic);
                        }
                        else if (this.LocalPartTextBox.FocusState != FocusState.Unfocused)
                        {
                            this.PasswordBox.Focus(FocusState.Programmatic);
                        }
                        else
                        {
                            await this.SignInAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// サインインボタンが押されたら、サインインを行う。
        /// </summary>
        /// <param name="sender">イベントの発生源。</param>
        /// <param name="e">イベント データ。</param>
        private async void SignInButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Unlike the Enter path, this path does not check _processState or the trial entry
            // view state.
            await this.SignInAsync();
        }
    }
}
