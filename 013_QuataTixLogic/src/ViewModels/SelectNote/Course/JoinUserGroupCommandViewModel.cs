/*
 * A command row whose click awaits the supplied join-user-group callback, with text taken from a
 * fixed resource key. Unlike a year row, it reports itself as a command, is never checked and has
 * no next level. Its IsSelecting object comes from the caller, who therefore controls that state.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;

namespace QuataTix.Logic.ViewModels.SelectNote.Course {
  public sealed class JoinUserGroupCommandViewModel : IListItemViewModel  {
    private readonly IResourceLoader _resourceLoader;
    private readonly Func<Task> _joinUserGroupAsync;

    public JoinUserGroupCommandViewModel(
      IResourceLoader resourceLoader,
      ISafeCommandFactory safeCommandFactory,
      ProcessState processState,
      Func<Task> joinUserGroupAsync, //ログイン画面で参加ユーザーグループを選択したときに実行する処理
      IBooleanViewModel isSelecting
      ) {
      // The caller's object is kept as is, so its changes show through this row.
      IsSelecting = isSelecting;

      _resourceLoader = resourceLoader;
      _joinUserGroupAsync = joinUserGroupAsync;

      // Built once, over SelectAsync and the given ProcessState.
      ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
    }

    private async Task SelectAsync() {
      // Awaited so the command's task completes only after the join callback finishes.
      await _joinUserGroupAsync();
    }

    public ICommand ClickCommand { get; private set; }

    public string ItemText {
      get {
        return _resourceLoader.GetString("Code_JoinUserGroup");
      }
    }

    /// <summary>
    /// Never assigned here, so it stays null.
    /// </summary>
    public string ItemSubText { get; private set; }
    public bool IsCommand { get { return true; } }

    public bool IsItemChecked { get { return false; } }

    public bool HasNext { get { return false; } }
    #region ISelectableViewModel

    public IBooleanViewModel IsSelecting { get; private set; }
    public bool CanSelecting { get { return false; } }
    public bool IsSelected { get; set; }
    #endregion

  }
}
