/*
 * A list row for one note year: it shows the year through a resource format, reports itself
 * checked only when the open note is an archive of that same year, and on click passes the year to
 * the navigation callback. The click command wraps SelectAsync through the command factory with
 * the given ProcessState. The row cannot be selected, since IsSelecting is fixed false and
 * CanSelecting returns false.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;

namespace QuataTix.Logic.ViewModels.SelectNote.Course {
  /// <summary>
  /// noteOpenSelector画面の2段目リスト要素となるViewModel
  /// ノートを年度単位で切り出し開く機能
  /// </summary>
  public sealed class ArchiveYearViewModel : IListItemViewModel {
    private readonly IResourceLoader _resourceLoader;
    private readonly ICurrentNoteProxy _currentNote;

    /// <summary>
    /// Compared as plain text with the open note's course creation year, so both must use the same
    /// format, e.g. "2015" matches only "2015".
    /// </summary>
    private readonly string _year; //ノート作成年度(切り出し年度になるので、実際の年度とは異なる場合があります)
    private readonly Func<string, Task> _navigateFunc;

    public ArchiveYearViewModel(
        IResourceLoader resourceLoader,
        ISafeCommandFactory safeCommandFactory,
        ProcessState processState,
        ICurrentNoteProxy currentNote,
        string year, //ノート作成年度(切り出し年度になるので、実際の年度とは異なる場合があります)
        Func<string, Task> navigateFunc
        ) {
      IsSelecting = BooleanViewModel.FalseValue;

      _resourceLoader = resourceLoader;
      _currentNote = currentNote;

      _year = year;
      _navigateFunc = navigateFunc;

      ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
    }

    private async Task SelectAsync() {
      // ただのページ遷移なので、特別な処理はなし
      await _navigateFunc(_year);
    }

    public ICommand ClickCommand { get; private set; }

    public string ItemText {
      get {
        // The resource is looked up on each read and used as a composite format with the year as
        // argument {0}.
        return string.Format(_resourceLoader.GetString("Code_ArchiveYearFormat"), _year);
      }
    }

    /// <summary>
    /// Never assigned here, so it stays null.
    /// </summary>
    public string ItemSubText { get; private set; }
    public bool IsCommand { get { return false; } }

    /// <summary>
    /// Checked only when a note is open, that note is an archive, and its creation year string
    /// equals this row's year; GetView is called only after the open check.
    /// </summary>
    public bool IsItemChecked {
      get {
        if (!_currentNote.IsOpened) {
          return false;
        }

        var currentNoteView = _currentNote.GetView();
        if (!currentNoteView.IsArchive) {
          return false;
        }

        var currentItemYear = currentNoteView.GetCourseCreationYear();
        return _year == currentItemYear;
      }
    }

    public bool HasNext { get { return true; } }
    #region ISelectableViewModel

    public IBooleanViewModel IsSelecting { get; private set; }
    public bool CanSelecting { get { return false; } }
    public bool IsSelected { get; set; }
    #endregion
  }
}
