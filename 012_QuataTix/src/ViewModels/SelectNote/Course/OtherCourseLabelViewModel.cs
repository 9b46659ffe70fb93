/*
 * A list entry showing the "other courses" text whose click runs the given navigate function
 * through a command built by the safe command factory with processState. It is shown as checked
 * when an open note's view is neither archived nor own. It always reports HasNext and never counts
 * as a command or a choice.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseLabelViewModel : IListItemViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<Task> _navigateFunc;

        public OtherCourseLabelViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            Func<Task> navigateFunc)
        {
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _navigateFunc = navigateFunc;
            // The command is built once here and is tied to the shared processState that the
            // factory receives.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _navigateFunc();
        }

        public ICommand ClickCommand { get; }

        public string ItemText
        {
            get { return _resourceLoader.GetString("Code_OtherCourses"); }
        }

        public string ItemSubText
        {
            get { return string.Empty; }
        }

        public bool IsCommand
        {
            get { return false; }
        }

        public bool IsChoice
        {
            get { return false; }
        }

        public bool IsItemChecked
        {
            get
            {
                // With no opened note, GetView is not called and the entry is unchecked.
                if (!_currentNote.IsOpened)
                {
                    return false;
                }

                var view = _currentNote.GetView();
                // For example, an open note whose view has IsArchive false and IsOwn false is
                // checked, while an own or archived one is not.
                return !view.IsArchive && !view.IsOwn;
            }
        }

        public bool HasNext
        {
            get { return true; }
        }

        public bool IsEnabled(CompatListViewMode mode)
        {
            // Whether the entry is enabled depends only on the mode's SelectionMode, checked
            // against the NavigationCompletely caps.
            return CompatListViewItemCaps.NavigationCompletely.IsEnabled(mode.SelectionMode);
        }

        public bool IsSelected { get; set; }
    }
}
