using QuataTix.Launcher.Views;
using System;
using System.Threading.Tasks;
using System.Windows;
using Windows.ApplicationModel.Activation;

namespace QuataTix.Launcher {
  public partial class MainWindow : Window {

    private readonly MainWindowViewModel _mainWindowViewModel;

    public MainWindow() {
      InitializeComponent();
      // The window stays hidden unless an installation is needed, so a plain launch shows no UI.
      Visibility = Visibility.Hidden;

      var log = new LauncherLog();
      log.Append(Properties.Resources.LauncherStarting);
      _mainWindowViewModel = new MainWindowViewModel(log);
      DataContext = _mainWindowViewModel;

      Loaded += OnLoaded;

      // This is necessary to avoid migration's call issue & to avoid diaglog's message corruption.
      Process();
    }

    private async void Process() {
      try {
        await PrepareAppAsync();
      } catch (TaskCanceledException ex) {
        Console.WriteLine(ex);
        Application.Current.Shutdown();
        return;
      } catch (Exception ex) {
        Console.WriteLine(ex);
        await ShowErrorDialogAsync(ex.Message);
        Application.Current.Shutdown();
        return;
      }

      // The launch runs only after a successful preparation, and the finally block always shuts down
      // the application.
      try {
        await _mainWindowViewModel.LaunchAppAsync();
      } catch (Exception ex) {
        Console.WriteLine(ex);
        await ShowErrorDialogAsync(ex.Message);
      } finally {
        Application.Current.Shutdown();
      }
    }

    private async Task PrepareAppAsync() {
      if (_mainWindowViewModel.NeedsInstall) {
        // App installation part
        Visibility = Visibility.Visible;
        // Copy files
        await _mainWindowViewModel.InstallAsync();
        // App settings migration
        if (_mainWindowViewModel.NeedsSettingsMigration) {
          // https://msdn.microsoft.com/library/system.windows.window.visibility(v=vs.110).aspx
          // Have to wait for showing migration dialog.
          // Otherwise, the dialog can't be shown.
          await Task.Delay(500);

          bool retry = false;
          // The loop exits on success or when the user picks Skip (the right button), whose dialog
          // result is true. Retry (the left button) gives false and runs the migration again.
          while (!retry) {
            if (_mainWindowViewModel.TryMigrateSettingsRepo()) {
              break;
            } else {
              retry = await ShowConfirmationDialogAsync(
                Properties.Resources.SettingsRepoCopyRetryConfirmTitle,
                Properties.Resources.SettingsRepoCopyRetryConfirmMsg,
                Properties.Resources.RetryButtonContent,
                Properties.Resources.SkipButtonContent);
            }
          }
        }
      }
    }

    #region Event handlers
    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs) {
      System.Windows.Rect workingArea = SystemParameters.WorkArea;
      Left = (workingArea.Width - Width) / 2;
      Top = (workingArea.Height - Height) / 2;
    }
    #endregion Event handlers

    /// <summary>
    /// Hides the main window and completes when the dialog closes, so the caller can await the user
    /// dismissing it.
    /// </summary>
    private Task ShowErrorDialogAsync(string message) {
      Visibility = Visibility.Hidden;
      var task = new TaskCompletionSource<object>();
      var dialog = new ErrorMessageDialog(message);
      dialog.Closed += (sender, args) => task.SetResult(null);
      dialog.Show();
      return task.Task;
    }

    private Task<bool> ShowConfirmationDialogAsync(string title, string message, string leftButtonContent, string rightButtonContent) {
      Visibility = Visibility.Hidden;
      var task = new TaskCompletionSource<bool>();
      var confirmDialog = new ConfirmationDialog(title, message, leftButtonContent, rightButtonContent);
      // The result is read when the dialog closes, after the user has made a choice.
      confirmDialog.Closed += (sender, args) => task.SetResult(confirmDialog.Result);
      confirmDialog.Show();
      return task.Task;
    }
  }
}
