/*
 * Represents the add-course entry of a course list as a command row. Clicking it runs the
 * caller-supplied addCourseAsync delegate through a command that the safe command factory builds
 * with the shared ProcessState. Every list-item property is a fixed value, apart from the
 * localized text.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class AddCourseCommandViewModel : IListItemViewModel
    {
        readonly Func<Task> _addCourseAsync;
        readonly IResourceLoader _resourceLoader;

        public AddCourseCommandViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, Func<Task> addCourseAsync, IBooleanViewModel isSelecting)
        {
            IsSelecting = isSelecting;
            _resourceLoader = resourceLoader;
            _addCourseAsync = addCourseAsync;
            // The command wraps SelectAsync, so the add delegate runs only when the command
            // executes and never during construction.
            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _addCourseAsync();
        }

        #region IHasListItem
        public ICommand ClickCommand { get; }

        /// <summary>
        /// The text is looked up in the resource loader on each read instead of being cached.
        /// </summary>
        public string ItemText { get { return _resourceLoader.GetString("Code_AddCourse"); } }

        public string ItemSubText { get { return string.Empty; } }

        /// <summary>
        /// IsCommand true together with CanSelecting false marks this row as an action rather than
        /// a selectable course.
        /// </summary>
        public bool IsCommand { get { return true; } }

        public bool IsItemChecked { get { return false; } }

        public bool HasNext { get { return false; } }
        public IBooleanViewModel IsSelecting { get; }
        public bool CanSelecting { get { return false; } }
        public bool IsSelected { get; set; }
        #endregion
    }
}
