/*
 * A list entry that acts as a command rather than a selectable choice: clicking it runs the
 * caller-supplied asynchronous add-course delegate. The constructor wraps that delegate in a
 * command from the safe command factory, together with the given process state. The entry's text
 * is a localized resource string, and its fixed flags keep it unchecked, unselectable as a choice
 * and without a next level.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class AddCourseCommandViewModel : IListItemViewModel
    {
        private readonly Func<Task> _addCourseAsync;
        private readonly IResourceLoader _resourceLoader;

        public AddCourseCommandViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            Func<Task> addCourseAsync)
        {
            this._resourceLoader = resourceLoader;
            this._addCourseAsync = addCourseAsync;
            // SelectAsync only awaits the stored delegate, so the command's whole effect comes
            // from the addCourseAsync passed in.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        public ICommand ClickCommand { get; }


        public string ItemText => _resourceLoader.GetString("Code_AddCourse");
        public bool IsCommand => true;
        public bool IsChoice => false;
        public bool IsItemChecked => false;
        public bool HasNext => false;

        // ダミー部分
        public bool IsSelected { get; set; }
        public string ItemSubText => String.Empty;
        /// <summary>
        /// The entry is enabled only when the click capability allows the current view mode's
        /// selection mode.
        /// </summary>
        public bool IsEnabled(CompatListViewMode mode)
        {
            return CompatListViewItemCaps.Click.IsEnabled(mode.SelectionMode);
        }

        private async Task SelectAsync()
        {
            await this._addCourseAsync();
        }
    }
}
