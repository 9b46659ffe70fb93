/*
 * Supplies the page content for the other-courses list. It creates its own empty-message
 * StringViewModel and a separate loading ProcessState, then passes both to an
 * OtherCourseGroupViewModelCollection, which starts loading as soon as it is built. The collection
 * writes to those shared objects, and the page exposes them as EmptyMessage and LoadingState.
 * Title, header and message members return fixed values, and disposal is forwarded to the
 * collection.
 */
using DravoNia.Foundation;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using System;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseListViewViewModel : IListPageContentViewModel
    {
        #region CONSTRUCTOR

        private readonly IResourceLoader _resourceLoader;

        private readonly OtherCourseGroupViewModelCollection _itemGroups;

        private readonly ProcessState _loadingState;

        public OtherCourseListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            ProcessState processState, IUserSession userSession, ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, bool isCourseOnly)
        {
            // リソースローダー
            _resourceLoader = resourceLoader;
            // メッセージ
            var message = new StringViewModel();
            // The same instance is passed to the collection below, so messages it writes show
            // through EmptyMessage.
            EmptyMessage = message;
            // ローディング
            _loadingState = new ProcessState();
            // 選択中
            IsSelecting = BooleanViewModel.FalseValue;
            // アイテム
            _itemGroups = new OtherCourseGroupViewModelCollection(resourceLoader, safeCommandFactory, _loadingState,
                processState,
                message, userSession, currentNote, selectFunc, isCourseOnly);
        }

        #endregion

        #region IListPageContentViewModel

        public string Title
        {
            get { return _resourceLoader.GetString("Code_OtherCourses"); }
        }

        public string Subtitle
        {
            get { return string.Empty; }
        }

        public bool HasMessage
        {
            get { return false; }
        }

        public string Message
        {
            get { return string.Empty; }
        }

        public IStringViewModel EmptyMessage { get; }

        public IBooleanViewModel IsSelecting { get; }

        public bool HasHeaderButton
        {
            get { return false; }
        }

        public string HeaderButtonText
        {
            get { return string.Empty; }
        }

        public ICommand HeaderButtonClickCommand
        {
            // This returns null, consistent with HasHeaderButton being false.
            get { return null; }
        }

        public IEnumerable<IListItemGroupViewModel> ItemGroups
        {
            get { return _itemGroups; }
        }

        public ProcessState LoadingState
        {
            get { return _loadingState; }
        }

        #endregion

        #region IAsyncDisposable

        public async Task DisposeAsync()
        {
            // Awaiting this waits for the collection to cancel and finish its load.
            await _itemGroups.DisposeAsync();
        }

        #endregion
    }
}
